using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.Network;
using AlsaNix.Core.Services.Caregiver;
using AlsaNix.Core.Services.Staff;
using AlsaNix.Core.ViewModels;
using Xunit;
using Server = AlsaNix.Backend;

namespace AlsaNix.Sync.Tests
{
	public class SyncTests
	{
		private const string SyncRoute = "?ALSANIXMobile/1_0/sync";

		/// <summary>
		/// Finished work for patient 20001 (a caregiver created in the app, the header of a type-2
		/// form naming it and one answer, all "4") and a form of patient 20002 still being edited.
		/// </summary>
		private static async Task<int> FinishedWork(BackendApp app)
		{
			await app.Get<ICaregiverService>().CreateCaregiver(new CaregiverCreateProjection
			{
				PatientId = 20001, FirstName = "Peter", LastName = "Müller", BirthDate = new DateTime(1960, 1, 2),
				CivilState = "ledig", Relationship = "Sohn", Cohabitant = "nein", Profession = "Bäcker"
			});
			var caregiverId = (await app.Local<ContactPerson>()).Single(c => c.Codtr == "4").ContactPersonId;
			var staff = await app.Get<IStaffService>().GetCurrentUser();
			foreach (var answer in new[]
			         {
				         new Answer { Id = 1, Frage_Id = 0, Patientennummer = 20001, Pos = 1, Extension4 = "2", Wert = caregiverId.ToString(), Codtr = "4" },
				         new Answer { Id = 2, Frage_Id = 201, Patientennummer = 20001, Pos = 1, Wert = "3", Codtr = "4" },
				         new Answer { Id = 3, Frage_Id = 0, Patientennummer = 20002, Pos = 1, Extension4 = "1", Codtr = "2" },
			         })
			{
				answer.Version = answer.Assessment = 1;
				await staff.Connection.RunInTransaction(c => c.InsertAsync(answer));
			}
			return caregiverId;
		}

		private static string[] Since(BackendApp app, int count) => app.Network.Requests.Skip(count).ToArray();

		[Fact]
		public async Task Sync_UploadsFinishedWorkThenDownloadsSavesAndConfirmsWithItsProgressTexts()
		{
			using var app = new BackendApp();
			await app.SignedInAndSynced();

			Assert.Contains("GET " + SyncRoute + "&full", app.Network.Requests);
			Assert.StartsWith("PUT " + SyncRoute + "&token=", app.Network.Requests.Last());
			Assert.Equal(new long[] { 1, 2, 3, 4, 5 }, (await app.Local<Patient>()).Select(p => p.SpitexId).OrderBy(id => id));
			Assert.Contains(await app.Local<Patient>(), p => p.Lastname == "Größ");
			Assert.Equal(20, (await app.Local<Question>()).Count);
			await FinishedWork(app);
			var requests = app.Network.Requests.Length;
			var texts = new List<string>();

			var sync = await app.Sync(progressTexts: texts);

			Assert.Equal(new[] { "sync_message_upload", "sync_message_download", "sync_message_saving", "message_loading_title", "message_done" }.Select(app.Text),
				texts.Where((text, i) => i == 0 || texts[i - 1] != text));
			Assert.Equal(("", 1d), (sync.ErrorText.Value, sync.ProgressPercentage.Value));
			Assert.Equal(new[] { "POST " + SyncRoute, "GET " + SyncRoute }, Since(app, requests).Take(2));
			Assert.Equal(2, app.Presenter.Count("close SyncViewModel"));
			var caregiver = Assert.Single(app.Server.Store.Table<Server.ContactPerson>(), c => c.Profession == "Bäcker");
			Assert.Equal(("Müller", "Peter", 20001L), (caregiver.Prename, caregiver.Name, caregiver.PatientId));
			var header = app.Server.Store.Table<Server.Answer>().OrderBy(a => a.Id).First();
			Assert.Equal((0L, caregiver.ContactPersonId.ToString(), "2"), (header.FrageId, header.Wert, header.Extension4));
		}

		[Fact]
		public async Task Sync_ClosesByItsStateAndAfterAnErrorOnlyOnCancel()
		{
			using var app = new BackendApp();
			await app.SignedInAndSynced();
			var log = app.Presenter.Log.ToList();
			Assert.True(log.IndexOf("close SyncViewModel") < log.IndexOf("show MainViewModel"));

			await app.Sync(SyncViewModel.State.AutoClose);
			Assert.Equal(2, app.Presenter.Count("close SyncViewModel"));

			app.Network.Answer = request => request.Method == HttpMethod.Get ? HttpStatusCode.InternalServerError : null;
			var failed = await app.Sync();

			Assert.Equal((app.Text("error_server"), true), (failed.ErrorText.Value, failed.CancelButtonVisible.Value));
			Assert.Equal(2, app.Presenter.Count("close SyncViewModel"));
			await failed.CancelCommand.ExecuteAsync();
			Assert.Equal(3, app.Presenter.Count("close SyncViewModel"));

			app.Network.Answer = null;
			await app.Sync(SyncViewModel.State.OnLogout);
			await app.Presenter.Until(() => app.Presenter.Log.Contains("show LoginViewModel"));
			Assert.False((await app.Get<IStaffService>().TryGetCurrentUser()).IsValid);
		}

		[Fact]
		public async Task Sync_OnAnExpiredTokenOpensTheReLoginPopupAndSyncsAgainAfterIt()
		{
			using var app = new BackendApp();
			await app.SignedInAndSynced();
			app.Server.Store.IssueToken(app.Server.Store.FindAccount("1001"), "test-device-0001");

			var sync = await app.Sync();

			Assert.Equal(app.Text("error_unauthorized"), sync.ErrorText.Value);
			await app.Presenter.Until(() => app.Presenter.Log.Contains("show StaffLoginPopupViewModel"));
			var popup = app.Presenter.Last<StaffLoginPopupViewModel>();
			await popup.InitializeTask.Task;
			await Task.Delay(100); // the popup's own attempt to log in with the fields as they were
			Assert.Equal(("1001", false), (popup.StaffId.Value, popup.StaffIdVisible.Value));
			popup.Password.Value = "anna1001";
			await popup.LoginCommand.ExecuteAsync();

			await app.Presenter.Until(() => app.Presenter.Count("close SyncViewModel") == 2);
			Assert.Equal(new[] { "close StaffLoginPopupViewModel", "close SyncViewModel" }, app.Presenter.Log.Where(e => e.StartsWith("close")).TakeLast(2));
			Assert.Equal("", sync.ErrorText.Value);
			Assert.Equal(1001L, app.Server.Store.FindToken((await app.Get<IStaffService>().GetCurrentUser()).AccessToken).StaffId);
		}

		[Fact]
		public async Task Download_DeletesTheRowsThatTheServerSendsWithTheirDeleteCode()
		{
			using var app = new BackendApp();
			var store = app.Server.Store;
			store.Save(new Server.Answer { Id = 900, FrageId = 101, Version = 1, PatientId = 20001, Pos = 1, Wert = "2", Codtr = "1" });
			await app.SignedInAndSynced();
			Assert.Single(await app.Local<Answer>());
			Assert.Single(await app.Local<ContactPerson>());

			store.Delete<Server.Patient>(2L);
			store.Delete<Server.Personal>(1002L);
			store.Delete<Server.Form>(2);
			store.Delete<Server.ContactPerson>(1);
			store.Delete<Server.Question>("102/1");
			store.Delete<Server.Answer>(900L);
			Assert.Equal("", (await app.Sync()).ErrorText.Value);

			Assert.Equal(new long[] { 1, 3, 4, 5 }, (await app.Local<Patient>()).Select(p => p.SpitexId).OrderBy(id => id));
			Assert.Equal(new long[] { 1001 }, (await app.Local<Personal>()).Select(p => p.Id));
			Assert.Equal(new[] { 1 }, (await app.Local<Form>()).Select(f => f.Id));
			Assert.Empty(await app.Local<ContactPerson>());
			Assert.Equal(19, (await app.Local<Question>()).Count(q => q.Id != 102));
			Assert.Empty(await app.Local<Answer>());
		}

		[Fact]
		public async Task Upload_DeletesExactlyWhatItSentAndIsRolledBackWhenTheConfirmationFails()
		{
			using var app = new BackendApp();
			await app.SignedInAndSynced();
			var caregiverId = await FinishedWork(app);
			var store = app.Server.Store;
			var patient = store.Table<Server.Patient>().First(p => p.SpitexId == 1);
			patient.Lastname = "Müller-Neu";
			store.Save(patient);
			app.Network.Answer = request => request.Method == HttpMethod.Put ? HttpStatusCode.InternalServerError : null;

			Assert.Equal(app.Text("error_server"), (await app.Sync()).ErrorText.Value);

			Assert.Equal(new[] { "4", "4", "2" }, (await app.Local<Answer>()).OrderBy(a => a.Id).Select(a => a.Codtr));
			Assert.Equal("4", (await app.Local<ContactPerson>()).Single(c => c.ContactPersonId == caregiverId).Codtr);
			Assert.Equal("Müller", (await app.Local<Patient>()).Single(p => p.SpitexId == 1).Lastname);

			// The download brings nothing this time, so only the upload changes the local rows.
			app.Network.Answer = request => request.Method == HttpMethod.Get ? HttpStatusCode.OK : null;
			Assert.Equal("", (await app.Sync()).ErrorText.Value);

			Assert.Equal(3L, Assert.Single(await app.Local<Answer>()).Id);
			Assert.DoesNotContain(await app.Local<ContactPerson>(), c => c.ContactPersonId == caregiverId);
			Assert.Equal(new long[] { 1, 2 }, store.Table<Server.Answer>().Select(a => a.Id).OrderBy(id => id));
			Assert.Single(store.Table<Server.ContactPerson>(), c => c.Profession == "Bäcker");
		}

		[Fact]
		public async Task Download_AfterAConfirmationAsksOnlyForTheChanges()
		{
			using var app = new BackendApp();
			await app.SignedInAndSynced();
			var staff = await app.Get<IStaffService>().GetCurrentUser();
			var local = (await app.Local<Patient>()).Single(p => p.SpitexId == 2);
			local.Lastname = "nur lokal";
			await staff.Connection.RunInTransaction(c => c.InsertOrReplaceAsync(local));
			app.Server.Store.Save(new Server.Patient { SpitexId = 6, PatientId = 20006, Firstname = "Lea", Lastname = "Bär" });
			var requests = app.Network.Requests.Length;

			await app.Sync();

			Assert.Contains("GET " + SyncRoute, Since(app, requests));
			var patients = await app.Local<Patient>();
			Assert.Equal("Bär", patients.Single(p => p.SpitexId == 6).Lastname);
			Assert.Equal("nur lokal", patients.Single(p => p.SpitexId == 2).Lastname);
		}
	}
}
