// Stand-in for MvvmCross's Android side (not available from any registry here): fluent binding sets
// (CreateBindingSet, Bind, For, To, OneTime, OneWay, WithConversion, Apply) and ClearAllBindings.
// Written from this repo's callers.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Converters;

namespace MvvmCross.Binding.BindingContext
{
	public static class MvxBindingContextOwnerExtensions
	{
		public static MvxFluentBindingDescriptionSet<TOwner, TSource> CreateBindingSet<TOwner, TSource>(this TOwner owner)
			where TOwner : class, IMvxBindingContextOwner
			=> new MvxFluentBindingDescriptionSet<TOwner, TSource>(owner);

		public static void ClearAllBindings(this IMvxBindingContextOwner owner)
			=> owner.BindingContext?.ClearAllBindings();
	}

	/// <summary>
	/// Collects bindings against the owner's DataContext (of type TSource); Apply adds them to the
	/// owner's binding context.
	/// </summary>
	public class MvxFluentBindingDescriptionSet<TOwner, TSource>
		where TOwner : class, IMvxBindingContextOwner
	{
		private readonly TOwner _owner;
		private readonly List<Func<IMvxUpdateableBinding>> _descriptions = new List<Func<IMvxUpdateableBinding>>();

		internal MvxFluentBindingDescriptionSet(TOwner owner)
			=> _owner = owner;

		public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target)
			where TTarget : class
		{
			var description = new MvxFluentBindingDescription<TTarget, TSource>(target);
			_descriptions.Add(description.CreateBinding);
			return description;
		}

		public void Apply()
		{
			_descriptions.ForEach(description => _owner.BindingContext.RegisterBinding(description()));
			_descriptions.Clear();
		}
	}

	public class MvxFluentBindingDescription<TTarget, TSource>
		where TTarget : class
	{
		private readonly TTarget _target;
		private string _targetName;
		private string _sourcePath;
		private MvxBindingMode _mode;
		private IMvxValueConverter _converter;

		internal MvxFluentBindingDescription(TTarget target)
			=> _target = target;

		/// <summary>
		/// A member (t => t.Text), or a method naming the target (t => t.BindClick()).
		/// </summary>
		public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
		{
			_targetName = Unconvert(targetPropertyPath.Body) is MethodCallExpression
				              ? (string)targetPropertyPath.Compile()(_target)
				              : PathOf(targetPropertyPath);
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePropertyPath)
		{
			_sourcePath = PathOf(sourcePropertyPath);
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> OneTime()
		{
			_mode = MvxBindingMode.OneTime;
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> OneWay()
		{
			_mode = MvxBindingMode.OneWay;
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName)
			=> WithConversion(Mvx.IoCProvider.Resolve<IMvxValueConverterRegistry>().Find(converterName)
			                  ?? throw new KeyNotFoundException("No value converter named " + converterName));

		public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter)
		{
			_converter = converter;
			return this;
		}

		internal IMvxUpdateableBinding CreateBinding()
		{
			MvxSourceStep source = new MvxPathSourceStep(_sourcePath);
			if (_converter != null)
				source = new MvxConverterSourceStep(_converter, source, null);
			return new MvxBinding(_target, _targetName ?? MvxBinding.DefaultTargetName(_target), source, _mode);
		}

		/// <summary>
		/// The member names from the lambda's parameter on: vm => vm.A.B gives "A.B".
		/// </summary>
		private static string PathOf(LambdaExpression expression)
		{
			// Only member accesses make the path. An indexer such as vm => vm.Items[0] stops the
			// walk at once and gives an empty path here, where MvvmCross's expression parser keeps
			// "Items[0]".
			var names = new List<string>();
			for (var body = Unconvert(expression.Body); body is MemberExpression member; body = Unconvert(member.Expression))
				names.Insert(0, member.Member.Name);
			return string.Join(".", names);
		}

		private static Expression Unconvert(Expression expression)
			=> expression is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : expression;
	}
}
