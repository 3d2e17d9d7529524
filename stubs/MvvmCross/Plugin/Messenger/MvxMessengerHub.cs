// Stand-in for MvvmCross's Messenger plugin (not available from any registry here): publish and
// subscribe, delivered on the publishing thread; a subscription lasts until its token is disposed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MvvmCross.Plugin.Messenger
{
	public abstract class MvxMessage
	{
		/// <summary>
		/// Unlike MvvmCross, whose MvxMessage keeps the sender as its Sender property, this stub
		/// ignores the sender argument.
		/// </summary>
		protected MvxMessage(object sender)
		{
		}
	}

	public sealed class MvxSubscriptionToken : IDisposable
	{
		private Action _unsubscribe;

		internal MvxSubscriptionToken(Action unsubscribe)
		{
			_unsubscribe = unsubscribe;
		}

		public void Dispose()
			=> Interlocked.Exchange(ref _unsubscribe, null)?.Invoke();
	}

	public interface IMvxMessenger
	{
		MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;

		void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
	}

	public class MvxMessengerHub : IMvxMessenger
	{
		private readonly Dictionary<MvxSubscriptionToken, (Type MessageType, Action<MvxMessage> Deliver)> _subscriptions
			= new Dictionary<MvxSubscriptionToken, (Type, Action<MvxMessage>)>();

		/// <summary>
		/// Until its token is disposed, this stub holds the delivery action strongly, whereas
		/// MvvmCross's Subscribe holds it weakly by default.
		/// </summary>
		public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
		{
			MvxSubscriptionToken token = null;
			token = new MvxSubscriptionToken(() =>
			{
				lock (_subscriptions)
					_subscriptions.Remove(token);
			});
			lock (_subscriptions)
				_subscriptions[token] = (typeof(TMessage), message => deliveryAction((TMessage)message));
			return token;
		}

		public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
		{
			List<Action<MvxMessage>> receivers;
			lock (_subscriptions)
				receivers = _subscriptions.Values.Where(s => s.MessageType.IsInstanceOfType(message)).Select(s => s.Deliver).ToList();
			receivers.ForEach(deliver => deliver(message));
		}
	}
}
