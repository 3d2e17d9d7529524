/*
 * Runs the sync against BackendApp's in-process server store and its log of network requests.
 * FinishedWork seeds local work: a caregiver created through the app and answers inserted straight
 * into the staff connection. Tests read the requests logged after a point with Since, and they
 * force failures by setting Network.Answer to return a status for chosen requests, where null lets
 * the server answer. Then they inspect the local rows and the server store to see what each sync
 * step deleted, kept or rolled back.
 */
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

namespace AlsaNix.Core.Tests
{
	/// <summary>
	/// The rules of the sync beside its job, which the view-level tests run: the order of its
	/// steps, what the download deletes and asks for, and what the upload deletes or rolls back.
	/// </summary>
	public class SyncRuleTests
	{
		/// <summary>
		/// The sync endpoint is a query string, and requests are matched by method plus this route
		/// and any extra parameters.
		/// </summary>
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
			// The caregiver created in the app is the only stored one with the code "4".
			var caregiverId = (await app.Local<ContactPerson>()).Single(c => c.Codtr == "4").ContactPersonId;
			var staff = await app.Get<IStaffService>().GetCurrentUser();
			foreach (var answer in new[]
			         {
				         new Answer { Id = 1, Frage_Id = 0, Patientennummer = 20001, Pos = 1, Extension4 = "2", Wert = caregiverId.ToString(), Codtr = "4" },
				         new Answer { Id = 2, Frage_Id = 201, Patientennummer = 20001, Pos = 1, Wert = "3", Codtr = "4" },
				         new Answer { Id = 3, Frage_Id = 0, Patientennummer = 20002, Pos = 1, Extension4 = "1", Codtr = "2" },
			         })
			{
				// Version and Assessment are set to 1 on each answer before it is inserted.
				answer.Version = answer.Assessment = 1;
				await staff.Connection.RunInTransaction(c => c.InsertAsync(answer));
			}
			return caregiverId;
		}

		/// <summary>
		/// Returns the requests logged after the first count, so a test sees only what its own sync
		/// sent.
		/// </summary>
		private static string[] Since(BackendApp app, int count) => app.Network.Requests.Skip(count).ToArray();

		[Fact]
		public async Task Sync_UploadsThenDownloadsThenConfirmsAndShowsEachStepInThatOrder()
		{
			using var app = new BackendApp();
			await app.SignedInAndSynced();
			await FinishedWork(app);
			var requests = app.Network.Requests.Length;
			var closed = app.Presenter.Count("close SyncViewModel");
			var texts = new List<string>();

			var sync = await app.Sync(progressTexts: texts);

			// Repeated progress texts are collapsed before the comparison, so each step must
			// appear once and in this order.
			Assert.Equal(new[] { "sync_message_upload", "sync_message_download", "sync_message_saving", "message_loading_title", "message_done" }.Select(app.Text),
				texts.Where((text, i) => i == 0 || texts[i - 1] != text));
			// When done, the error text is empty and progress is at 1.
			Assert.Equal(("", 1d), (sync.ErrorText.Value, sync.ProgressPercentage.Value));
			// The upload POST comes before the download GET, and the confirming PUT carries a
			// token and is the last request.
			Assert.Equal(new[] { "POST " + SyncRoute, "GET " + SyncRoute }, Since(app, requests).Take(2));
			Assert.StartsWith("PUT " + SyncRoute + "&token=", app.Network.Requests.Last());
			// The sync itself does not close the sync screen.
			Assert.Equal(closed, app.Presenter.Count("close SyncViewModel"));
		}

		[Fact]
		public async Task Download_DeletesTheRowsThatTheServerSendsWithTheirDeleteCode()
		{
			using var app = new BackendApp();
			var store = app.Server.Store;
			// This answer is on the server before the first sync, so it is downloaded first and
			// then deleted by the later sync.
			store.Save(new Server.Answer { Id = 900, FrageId = 101, Version = 1, PatientId = 20001, Pos = 1, Wert = "2", Codtr = "1" });
			await app.SignedInAndSynced();
			Assert.Single(await app.Local<Answer>());
			Assert.Single(await app.Local<ContactPerson>());

			store.Delete<Server.Patient>(2L);
			store.Delete<Server.Personal>(1002L);
			store.Delete<Server.Form>(2);
			store.Delete<Server.ContactPerson>(1);
			// The question is keyed by id and version as one string.
			store.Delete<Server.Question>("102/1");
			store.Delete<Server.Answer>(900L);
			// Every row deleted in the store is removed from the local tables by the next sync.
			Assert.Equal("", (await app.Sync()).ErrorText.Value);

			Assert.Equal(new long[] { 1, 3, 4, 5 }, (await app.Local<Patient>()).Select(p => p.SpitexId).OrderBy(id => id));
			Assert.Equal(new long[] { 1001 }, (await app.Local<Personal>()).Select(p => p.Id));
			Assert.Equal(new[] { 1 }, (await app.Local<Form>()).Select(f => f.Id));
			Assert.Empty(await app.Local<ContactPerson>());
			// The 19 questions other than 102 stay.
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
			// Only PUT, the confirmation, fails with a server error, and the POST and GET go
			// through.
			app.Network.Answer = request => request.Method == HttpMethod.Put ? HttpStatusCode.InternalServerError : null;

			Assert.Equal(app.Text("error_server"), (await app.Sync()).ErrorText.Value);

			// After the failed confirmation, the answers and the caregiver keep their codes and
			// the patient keeps its old last name, so both the upload deletions and the download
			// were rolled back.
			Assert.Equal(new[] { "4", "4", "2" }, (await app.Local<Answer>()).OrderBy(a => a.Id).Select(a => a.Codtr));
			Assert.Equal("4", (await app.Local<ContactPerson>()).Single(c => c.ContactPersonId == caregiverId).Codtr);
			Assert.Equal("Müller", (await app.Local<Patient>()).Single(p => p.SpitexId == 1).Lastname);

			// The download brings nothing this time, so only the upload changes the local rows.
			app.Network.Answer = request => request.Method == HttpMethod.Get ? HttpStatusCode.OK : null;
			Assert.Equal("", (await app.Sync()).ErrorText.Value);

			// Only the unfinished answer of patient 20002 remains, while the two finished answers
			// and the caregiver were sent and deleted locally.
			Assert.Equal(3L, Assert.Single(await app.Local<Answer>()).Id);
			Assert.DoesNotContain(await app.Local<ContactPerson>(), c => c.ContactPersonId == caregiverId);
			// The server now holds answers 1 and 2 and the caregiver created in the app.
			Assert.Equal(new long[] { 1, 2 }, store.Table<Server.Answer>().Select(a => a.Id).OrderBy(id => id));
			Assert.Single(store.Table<Server.ContactPerson>(), c => c.Profession == "Bäcker");
		}

		[Fact]
		public async Task Download_IsFullOnTheFirstStartAndAfterAConfirmationAsksOnlyForTheChanges()
		{
			using var app = new BackendApp();
			await app.SignedInAndSynced();
			// The first sync after sign-in asks for everything with the full flag.
			Assert.Contains("GET " + SyncRoute + "&full", app.Network.Requests);
			var staff = await app.Get<IStaffService>().GetCurrentUser();
			var local = (await app.Local<Patient>()).Single(p => p.SpitexId == 2);
			local.Lastname = "nur lokal";
			// A change made only locally, to show that a download of changes leaves patients the
			// server did not change alone.
			await staff.Connection.RunInTransaction(c => c.InsertOrReplaceAsync(local));
			app.Server.Store.Save(new Server.Patient { SpitexId = 6, PatientId = 20006, Firstname = "Lea", Lastname = "Bär" });
			var requests = app.Network.Requests.Length;

			await app.Sync();

			// This GET carries no full flag.
			Assert.Contains("GET " + SyncRoute, Since(app, requests));
			var patients = await app.Local<Patient>();
			Assert.Equal("Bär", patients.Single(p => p.SpitexId == 6).Lastname);
			Assert.Equal("nur lokal", patients.Single(p => p.SpitexId == 2).Lastname);
		}

		[Fact]
		public async Task Download_StaysFullUntilTheFirstOneSucceeds()
		{
			using var app = new BackendApp();
			// Only GET requests to the sync route fail, so registration and sign-in still work.
			app.Network.Answer = request => request.Method == HttpMethod.Get && request.RequestUri.Query.StartsWith(SyncRoute) ? HttpStatusCode.InternalServerError : null;
			await app.RegisterCompany();
			await app.SignIn();
			var failed = await app.Shown<SyncViewModel>();
			// Waits until the failed sync offers cancel, then cancels it.
			await app.Presenter.Until(() => failed.CancelButtonVisible.Value);
			await failed.CancelCommand.ExecuteAsync();
			app.Network.Answer = null;
			var requests = app.Network.Requests.Length;

			await app.Sync();

			// No download has succeeded yet, so the next one still asks for the full data.
			Assert.Contains("GET " + SyncRoute + "&full", Since(app, requests));
		}
	}
}
