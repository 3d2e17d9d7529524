using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using MvvmCross.ViewModels;

namespace Prinonor.Common.MvvmCross.ViewModels
{
	/// <summary>
	/// View-model base with a notifying title. A view model loads its data in
	/// <see cref="InitViewModelAsync"/>, which <see cref="Initialize"/> runs.
	/// </summary>
	public abstract class CommonViewModel : MvxViewModel
	{
		private string _title;

		public string Title
		{
			get => _title;
			set => SetProperty(ref _title, value);
		}

		public override async Task Initialize()
		{
			await base.Initialize().AnyContext();
			await InitViewModelAsync().AnyContext();
		}

		/// <summary>
		/// Does nothing unless overridden.
		/// </summary>
		protected virtual Task InitViewModelAsync()
			=> Task.CompletedTask;
	}
}
