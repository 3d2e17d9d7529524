/*
 * Tests that start the whole app: one checks that App.Initialize registers services that resolve,
 * one that three result view models settle their pending result only when their view really
 * finishes, and one that every Text key has a translation. Each test builds its own AppFixture or
 * BackendApp in a using declaration, so the static IoC container is refilled per test and the
 * temporary folder is deleted at the end.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Core.LocalisationResources;
using MvvmCross;
using Prinonor.Common.Sqlite.Services;
using Prinonor.MvvmCross.Plugins.Localisation;
using AlsaNix.Core.Preparer;
using AlsaNix.Core.Services;
using AlsaNix.Core.Services.Caregiver;
using AlsaNix.Core.Services.Database;
using AlsaNix.Core.Services.Password;
using AlsaNix.Core.Services.Patient;
using AlsaNix.Core.Services.Questionnaire;
using AlsaNix.Core.Services.Settings;
using AlsaNix.Core.Services.Staff;
using AlsaNix.Core.Services.Sync;
using AlsaNix.Core.Services.Sync.IdSync;
using AlsaNix.Core.ViewModels;
using Xunit;

namespace AlsaNix.Core.Tests
{
	public class AppTests
	{
		[Fact]
		public void Initialize_RegistersServicesThatAllResolve()
		{
			using var app = new AppFixture();

			// App.Initialize fills the container the fixture has just reset, and each type is
			// resolved from it; Assert.IsAssignableFrom also fails when the result is null.
			var registered = new[]
			{
				typeof(IAppSchemaManager), typeof(IDatabaseConnectionService), typeof(IDatabaseService), typeof(ICryptService),
				typeof(IPasswordService), typeof(IQuestionnaireService), typeof(IAppSettingsService), typeof(ICompanyRegistrationService),
				typeof(IStaffService), typeof(IPatientService), typeof(ICaregiverService), typeof(ISyncSettings), typeof(ISyncService),
				typeof(IAnswerIdSyncService), typeof(IQuestionnairePreparerFactory), typeof(QuestionnaireFormsPreparer), typeof(ITallevioHttpProvider),
			};
			foreach (var type in registered)
				Assert.IsAssignableFrom(type, Mvx.IoCProvider.Resolve(type));

			// The factory's answer for the key (QuestionnaireType.Mds, 2) must be the very
			// instance the container gives for QuestionnaireFormsPreparer.
			Assert.Same(app.Get<QuestionnaireFormsPreparer>(), app.Get<IQuestionnairePreparerFactory>().Get((QuestionnaireType.Mds, 2)));
		}

		[Fact]
		public void ResultViewModels_KeepThePendingResultWhileTheirViewIsOnlyRecreated()
		{
			// BackendApp also registers the view-model loader, the navigation service and a
			// presenter, which AppFixture alone leaves out.
			using var app = new BackendApp();
			var caregivers = Mvx.IoCProvider.IoCConstruct<CaregiverSelectionViewModel>();
			var filter = Mvx.IoCProvider.IoCConstruct<LogFilterViewModel>();
			var login = Mvx.IoCProvider.IoCConstruct<StaffLoginPopupViewModel>();
			// The view models are built with IoCConstruct rather than navigated to, so each
			// completion source is set by hand.
			caregivers.CloseCompletionSource = new TaskCompletionSource<object>();
			filter.CloseCompletionSource = new TaskCompletionSource<object>();
			login.CloseCompletionSource = new TaskCompletionSource<object>();

			// With viewFinishing false the view is only torn down, not finished, so none of the
			// three tasks may complete yet.
			caregivers.ViewDestroy(false);
			filter.ViewDestroy(false);
			login.ViewDestroy(false);
			Assert.False(caregivers.CloseCompletionSource.Task.IsCompleted || filter.CloseCompletionSource.Task.IsCompleted || login.CloseCompletionSource.Task.IsCompleted);

			// With the default viewFinishing of true, the caregiver selection completes with 0,
			// while the filter and the login popup cancel.
			caregivers.ViewDestroy();
			filter.ViewDestroy();
			login.ViewDestroy();
			Assert.Equal(0, caregivers.CloseCompletionSource.Task.Result);
			Assert.True(filter.CloseCompletionSource.Task.IsCanceled && login.CloseCompletionSource.Task.IsCanceled);
		}

		[Fact]
		public void Translations_HoldAGermanTextForEveryTextKey()
		{
			using var app = new AppFixture();
			var binder = new EventedLanguageBinder();

			// Every string constant of Text and of all its nested classes.
			var keys = AllConstants(typeof(Text)).ToList();

			// The fixture's text provider is built with maskErrors true, so a missing text comes
			// back as its name; a result equal to its key is therefore taken as missing.
			Assert.All(keys, key => Assert.NotEqual(key, binder.GetText(key)));
			// The two arguments fill the text's placeholders, here 1 and 5.
			Assert.Equal("Der Wert muss zwischen 1 und 5 liegen.", binder.GetText(Text.Questionnaire.Validation.Between, 1, 5));
		}

		/// <summary>
		/// Public static literal fields are read first, then nested types recursively; a const that
		/// is not a string would fail the cast.
		/// </summary>
		static System.Collections.Generic.IEnumerable<string> AllConstants(Type type)
			=> type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral).Select(f => (string) f.GetRawConstantValue())
				.Concat(type.GetNestedTypes().SelectMany(AllConstants));
	}
}
