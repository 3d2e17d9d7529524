// Stand-in for MvvmCross (not available from any registry here): what to show. ParameterValues feed
// a view model's Init method by parameter name; an instance request carries a loaded view model.
using System;
using System.Collections.Generic;

namespace MvvmCross.ViewModels
{
	public class MvxViewModelRequest
	{
		public MvxViewModelRequest(Type viewModelType)
		{
			ViewModelType = viewModelType;
		}

		public Type ViewModelType { get; set; }

		public IDictionary<string, string> ParameterValues { get; set; }
	}

	public class MvxViewModelInstanceRequest : MvxViewModelRequest
	{
		public MvxViewModelInstanceRequest(Type viewModelType)
			: base(viewModelType)
		{
		}

		public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance)
			: base(viewModelInstance.GetType())
		{
			ViewModelInstance = viewModelInstance;
		}

		public IMvxViewModel ViewModelInstance { get; set; }
	}
}
