/*
 * Drives the app end to end as a chain of dependent jobs. Each test sends text commands to the
 * device through Phone and waits until the settled screen contains a given fragment, activity,
 * dialog or text. The backend's Store is read directly to check what a sync uploaded and which
 * token remains. Expected texts are looked up by key through Text, so they follow the app's own
 * localisation.
 */
using System.Linq;
using System.Threading;
using AlsaNix.Backend;
using Xunit;
using static AlsaNix.Droid.Jobs.Tests.Phone;

namespace AlsaNix.Droid.Jobs.Tests
{
	/// <summary>
	/// The jobs of the app, from its launcher through its views on the device stand-in, in the order a
	/// user meets them: register the device, sign in, sync, find a patient, work on forms, sync, read
	/// the log, and log out. Run(command, text) fails unless the screen comes to show the text.
	/// </summary>
	[TestCaseOrderer("AlsaNix.Droid.Jobs.Tests.WrittenOrder", "AlsaNix.Droid.Jobs.Tests")]
	public class JobTests
	{
		/// <summary>
		/// The trailing newline makes the marker match only when PatientSelectionFragment is the
		/// whole fragment line, not the start of a longer one.
		/// </summary>
		private const string PatientList = "fragments: PatientSelectionFragment\n";

		/// <summary>
		/// A sync counts as finished when the sync_progress text view shows the localised done
		/// message.
		/// </summary>
		private static readonly string SyncDone = $"sync_progress TextView \"{Text("message_done")}\"";

		[Fact]
		public void Start_RoutesToTheRegistration_WhichOpensTheLogChecksItsInputAndRegisters()
		{
			// A fresh device opens on the company login.
			WaitFor("fragments: CompanyLoginFragment\n");
			Run("tap VersionText", "activity: LogDisplayActivity");
			Run("back", "activity: (none)");
			Run("launch", "fragments: CompanyLoginFragment\n");

			// Without input, the login reports a configuration failure. Staff 9999 is reported as
			// unknown. Staff 1001 registers and reaches the staff login with its id prefilled.
			Run("tap LoginButton", Text("dialog_config_failure"));
			Run("type CompanyIdInput 4711");
			Run("type StaffIdInput 9999");
			Run("tap LoginButton", Text("error_staffunknown"));
			Run("type StaffIdInput 1001");

			Run("tap LoginButton", "StaffLoginFragment");
			Assert.Equal("1001", Shows("StaffIdInput:1"));
		}

		[Fact]
		public void SignIn_ChecksThePasswordThenSyncsAndShowsThePatients()
		{
			// An empty password and a wrong password each give their own message; the right one
			// signs in, syncs and shows the patients.
			Run("tap LoginButton:1", Text("login_noinput"));
			Run("type PasswordInput falsch");
			Run("tap LoginButton:1", Text("error_unauthorized"));
			Run("type PasswordInput anna1001");

			Assert.Contains("\"Größ, Erika (20002)\"", Run("tap LoginButton:1", PatientList));
			// Settle returns the screen once it stops changing, so the five rows are counted after
			// the list has filled.
			Assert.Contains("listView MvxRecyclerView rows 5", Settle());
		}

		[Fact]
		public void PatientSearch_FindsByNameWithUmlautsFolded()
		{
			// Typing mul finds Müller, so the search folds umlauts; typing nothing clears the
			// filter back to all five rows.
			Run("type editText mul", "rows 1\n");
			Assert.Equal("Müller, Hans (20001)", Shows("DisplayName"));
			Run("type editText", "rows 5\n");
		}

		[Fact]
		public void Forms_AreListedCreatedOpenedAndDeletedAfterConfirmation()
		{
			// The patient starts with no forms. A form created from the action menu opens at once
			// and, after going up, is listed as Unfinished.
			Assert.Contains("rows 0", Run("row listView 0", "title \"Größ, Erika (20002)\" up"));
			Run("menu menu_aktion", "item 0 \"Pflegeassessment\"");
			Run("item 0", "fragments: QuestionnaireFragment");
			Run("up", "State TextView \"Unfinished\"");
			Run("row listView 0", "fragments: QuestionnaireFragment");
			Run("up", "rows 1\n");

			// A long press asks for confirmation: negative keeps the form, positive deletes it.
			Run("longrow listView 0", $"message \"{Text("dialog_deleteform_confirmation")}\"");
			Assert.Contains("rows 1\n", Run("button negative"));
			Run("longrow listView 0");
			Run("button positive", "rows 0\n");
			Run("back", PatientList);
		}

		[Fact]
		public void Caregiver_IsChosenOrCreatedWithABirthDateBeforeTheFormOpens()
		{
			Run("type editText müller", "rows 1\n");
			Run("row listView 0", "fragments: FormSelectionFragment");
			Run("menu menu_aktion", "Angehörigenassessment");
			Run("item 1", "fragments: CaregiverSelectionFragment");
			Assert.Contains("State TextView \"Unfinished\"", Run("back", "fragments: FormSelectionFragment"));

			Run("row listView 0", "fragments: CaregiverSelectionFragment");
			Run("menu menu_aktion", "dialog: AlertDialog \"Neue Bezugsperson\"");
			foreach (var (field, value) in new[] { ("last_name", "Meier"), ("first_name", "Peter"), ("civil_state", "ledig"), ("relationship", "Sohn"), ("cohabitant", "nein"), ("profession", "Bäcker") })
				Run($"type {field}_value {value}");
			// Every text field is filled, but save stays disabled until a birth date is picked.
			Assert.Contains("caregiver_create_button Button \"Speichern\" disabled", Settle());
			Run("tap birthday_value", "- DatePicker");
			Run("date 1960-01-02", "caregiver_create_button Button \"Speichern\"\n");
			// Saving lists the new caregiver by name, followed by a number in brackets.
			Run("tap caregiver_create_button", "\"Meier, Peter (");

			// Choosing the new caregiver opens the form naming Peter Meier as its related person.
			Run("row listView 0", "Bezugsperson: Peter Meier");
		}

		[Fact]
		public void Questionnaire_IsFilledAcrossPagesValidatedAndFinishedAfterConfirmation()
		{
			// Next on an empty mandatory page is blocked with the must-not-be-empty text.
			Run("tap next", Text("questionnaire_general_FieldMustNotBeEmpty"));
			Run("tap \"2 = Tochter/Sohn\"", "[x] \"2 = Tochter/Sohn\"");
			Run("type input 2010");
			Run("swipe left", "\"B 1 Belastung insgesamt\"");
			// Swiping away and back shows the typed year again, so a page change keeps its
			// answers.
			Run("swipe right", "\"A 2 Pflegt seit\"");
			Assert.Equal("2010", Shows("input"));
			Run("tap next", "previous Button \"Zurück\"");
			Run("tap previous", "\"A 1 Beziehung zur gepflegten Person\"");
			Run("tap next", "\"B 1 Belastung insgesamt\"");
			Run("tap \"3\"");
			Run("type input:1 3");
			Run("type input:2 Alles gut");

			// Next on the last page asks before saving: declining stays in the form, confirming
			// finishes it.
			Run("tap next", $"message \"{Text("dialog_AreYouSureToSave")}\"");
			Assert.Contains("fragments: QuestionnaireFragment", Run("button negative"));
			Run("tap next", "dialog: AlertDialog");
			Run("button positive", "State TextView \"Finished\"");
			Run("up", PatientList);
		}

		[Fact]
		public void Sync_FromTheMenu_UploadsTheFinishedFormAndItsCaregiver()
		{
			Do("menu menu_sync");

			// The sync runs in the background, so the store is polled for up to 20 seconds. The
			// uploaded form links to the caregiver through an answer with FrageId 0 whose Wert is
			// the caregiver's id.
			Assert.True(SpinWait.SpinUntil(() => Server.Store.Table<ContactPerson>().Any(c => c.Profession == "Bäcker"), 20000));
			var caregiver = Server.Store.Table<ContactPerson>().Single(c => c.Profession == "Bäcker");
			Assert.Contains(Server.Store.Table<Answer>(), a => a.PatientId == 20001 && a.FrageId == 0 && a.Wert == caregiver.ContactPersonId.ToString());
			WaitFor(SyncDone);
			Run("back", PatientList);
		}

		[Fact]
		public void Log_ShowsTheEntriesThatTheFilterDialogLetsThrough()
		{
			Run("menu memu_log", "title \"Protokoll\"");
			WaitFor("    row 0\n");
			// The filter dialog is not cancelable, so back leaves it showing with info checked.
			// Unchecking all three levels then empties the list, and checking info again brings
			// rows back.
			Run("menu action_filterLogDisplay", "not cancelable");
			Run("back", "CheckInfo AppCompatCheckBox [x]");
			Run("tap CheckInfo");
			Run("tap CheckWarning");
			Run("tap CheckError");
			Run("tap CloseCommandButton", "logRecyclerView MvxRecyclerView rows 0");
			Run("menu action_filterLogDisplay", "CloseCommandButton");
			Run("tap CheckInfo");
			Run("tap CloseCommandButton", "    row 0\n");
			Run("back", PatientList);
		}

		[Fact]
		public void Logout_AsksFirstThenSyncsAndSignInWorksOfflineWhereCancelSkipsTheFailingSync()
		{
			// Back on the patient list asks before logging out. Declining keeps the list;
			// confirming returns to the staff login with the staff name kept.
			Run("back", $"message \"{Text("logout_warning_message")}\"");
			Assert.Contains(PatientList, Run("button negative"));
			Run("back", "dialog: AlertDialog");
			Run("button positive", "fragments: StaffLoginFragment\n");
			Assert.Equal("Anna Schäfer", Shows("StaffNameInput"));

			// With the network off, a wrong password fails the offline check and the right one
			// signs in, but the sync then fails for lack of internet. Cancel leaves it for the
			// patient list. The finally block turns the network back on so later jobs do not run
			// offline.
			Run("network off");
			try
			{
				Run("type PasswordInput falsch");
				Run("tap LoginButton", Text("error_offlineloginfailed"));
				Run("type PasswordInput anna1001");
				Run("tap LoginButton", Text("error_nointernet"));
				// The progress text is either the upload or the download message, since either
				// phase may be showing when the sync fails.
				Assert.Contains(Shows("sync_progress"), new[] { "sync_message_upload", "sync_message_download" }.Select(Text));
				Assert.Contains("activity: SyncActivity", Run("back"));
				Run("tap sync_cancelbutton", PatientList);
			}
			finally
			{
				Run("network on");
			}
		}

		[Fact]
		public void Sync_AfterTheTokenExpired_AsksForThePasswordAndSyncsAgain()
		{
			// A fresh token is issued for the same device, so the one the app holds no longer
			// signs it in. After the password is given again, the old token value is gone from the
			// store.
			var token = Server.Store.Table<Token>().Single(t => t.StaffId == 1001);
			Server.Store.IssueToken(Server.Store.FindAccount("1001"), token.DeviceId);

			Run("menu menu_sync", "fragments: StaffLoginPopupFragment");
			Run("type PasswordInput falsch");
			Run("tap LoginButton", $"ErrorText TextView \"{Text("error_unauthorized")}\"");
			Run("type PasswordInput anna1001");

			Run("tap LoginButton", SyncDone);
			Run("back", PatientList);
			Assert.DoesNotContain(Server.Store.Table<Token>(), t => t.Value == token.Value);
		}

		[Fact]
		public void Logout_FromTheMenu_SyncsAndSignsOutWithoutAsking()
		{
			// Unlike back, logout from the menu goes straight to the staff login without a
			// question.
			Run("menu menu_logout", "fragments: StaffLoginFragment\n");
		}
	}
}
