// Stand-in for MvvmCross (not available from any registry here): builds view models through IoC
// and takes them through Init, Prepare and the start of Initialize. No saved state is ever handed in
// here, so none is reloaded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace MvvmCross.ViewModels
{
	public interface IMvxViewModelLoader
	{
		IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);

		IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState);
	}

	public class MvxViewModelLoader : IMvxViewModelLoader
	{
		public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
		{
			// An instance request for a view model that is already loaded hands that one back.
			if ((request as MvxViewModelInstanceRequest)?.ViewModelInstance is IMvxViewModel loaded)
				return loaded;

			var viewModel = Construct(request);
			viewModel.Prepare();
			viewModel.InitializeTask = MvxNotifyTask.Create(viewModel.Initialize);
			return viewModel;
		}

		public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState)
		{
			var viewModel = Construct(request);
			viewModel.Prepare();
			((IMvxViewModel<TParameter>)viewModel).Prepare(param);
			viewModel.InitializeTask = MvxNotifyTask.Create(viewModel.Initialize);
			return viewModel;
		}

		private static IMvxViewModel Construct(MvxViewModelRequest request)
		{
			var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
			if (request.ParameterValues != null)
				CallInit(viewModel, request.ParameterValues);
			return viewModel;
		}

		/// <summary>
		/// Calls the view model's public Init method, matching each parameter by name to a value.
		/// </summary>
		private static void CallInit(IMvxViewModel viewModel, IDictionary<string, string> values)
		{
			var init = viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == "Init");
			if (init == null)
				return;

			var arguments = init.GetParameters().Select(p => values.TryGetValue(p.Name, out var text)
				                                                 ? Parse(text, p.ParameterType)
				                                                 : p.HasDefaultValue ? p.DefaultValue : Default(p.ParameterType))
			                    .ToArray();
			init.Invoke(viewModel, arguments);
		}

		private static object Parse(string text, Type type)
		{
			var target = Nullable.GetUnderlyingType(type) ?? type;
			if (text == null)
				return Default(type);
			return target.IsEnum
				       ? Enum.Parse(target, text)
				       : Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
		}

		private static object Default(Type type)
			=> type.IsValueType ? Activator.CreateInstance(type) : null;
	}
}
