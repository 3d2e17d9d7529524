/*
 * Sets up the dependency container at startup. Initialize registers database types, then
 * application services, then questionnaire preparers, and finally the HTTP provider, all as
 * singletons in Mvx.IoCProvider. Lazy registrations build their instance on first resolve, while
 * ConstructAndRegisterSingleton builds it at once. The eager ones therefore need their constructor
 * dependencies registered before them.
 */
using Prinonor.Common.Debugging;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using AlsaNix.Core.Preparer;
using AlsaNix.Core.Services;
using AlsaNix.Core.Services.Caregiver;
using AlsaNix.Core.Services.Database;
using AlsaNix.Core.Services.Password;
using AlsaNix.Core.Services.Patient;
using AlsaNix.Core.Services.Questionnaire;
using AlsaNix.Core.Services.Settings;
using AlsaNix.Core.Services.Sync;
using AlsaNix.Core.Services.Sync.IdSync;

namespace AlsaNix.Core
{
	public class App : MvxApplication
	{
		public override void Initialize()
		{
			// The whole registration sequence runs inside a StopwatchUtils scope labelled "App
			// Initialize", which ends when the using block disposes it.
			using (new StopwatchUtils("App Initialize"))
			{
                RegisterDatabase();
				RegisterServices();
                RegisterPreparer();
                
				// set custom http native handler for xamarin
				Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ITallevioHttpProvider, TallevioHttpProvider>();
            }
		}
        
		private static void RegisterDatabase()
		{
            // This is built eagerly and is the first registration, so anything its constructor
            // resolves must already be registered at this point.
            Mvx.IoCProvider.ConstructAndRegisterSingleton<IAppSchemaManager, AppSchemaManager>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<Prinonor.Common.Sqlite.Services.IDatabaseConnectionService, Prinonor.Common.Sqlite.Services.DatabaseConnectionService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDatabaseService, DatabaseService>();
		}

		private static void RegisterServices()
		{
            // Also constructed eagerly, before the password and other services registered after
            // it.
            Mvx.IoCProvider.ConstructAndRegisterSingleton<ICryptService, AESThenHMACCryptService>();
		    Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPasswordService, PasswordService> ();
		    Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IQuestionnaireService, QuestionnaireService>();		  
		    Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppSettingsService, AppSettingsService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ICompanyRegistrationService, CompanyRegistrationService>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<Services.Staff.IStaffService, Services.Staff.StaffService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPatientService, PatientService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ICaregiverService, CaregiverService>();

            // Eager, unlike the sync service registered next, which is only built when first
            // resolved.
            Mvx.IoCProvider.ConstructAndRegisterSingleton<ISyncSettings, SyncSettings>();
		    Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISyncService, SyncService>();            
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAnswerIdSyncService, AnswerIdSyncService>();
        }

        private static void RegisterPreparer()
		{
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IQuestionnairePreparerFactory, QuestionnairePreparerFactory>();
            // Registered under its own concrete type, so consumers resolve
            // QuestionnaireFormsPreparer directly rather than through an interface.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<QuestionnaireFormsPreparer, QuestionnaireFormsPreparer>();
        }
	}
}
