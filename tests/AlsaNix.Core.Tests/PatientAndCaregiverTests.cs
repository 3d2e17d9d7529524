/*
 * Exercises patient search and the caregiver service against the database of a staff member logged
 * in through AppFixture. Patients are inserted straight into the staff connection and then
 * searched through IPatientService. Caregivers are created through ICaregiverService and read back
 * both as list projections and as raw ContactPerson rows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Models.Network;
using AlsaNix.Core.Services.Caregiver;
using AlsaNix.Core.Services.Patient;
using Xunit;

namespace AlsaNix.Core.Tests
{
	public class PatientAndCaregiverTests
	{
		[Fact]
		public async Task PatientSearch_FoldsUmlautsMatchesNumbersAndListsAllWhenBlank()
		{
			using var app = new AppFixture();
			var staff = await app.Login();
			await staff.Connection.RunInTransaction(c => c.InsertAsync(new Patient { PatientId = 1001, Firstname = "Jörg", Lastname = "Müller" }));
			await staff.Connection.RunInTransaction(c => c.InsertAsync(new Patient { PatientId = 1002, Firstname = "Anna", Lastname = "Meier" }));
			await staff.Connection.RunInTransaction(c => c.InsertAsync(new Patient { PatientId = 1003, Firstname = "Özlem", Lastname = "Schär" }));
			var patients = app.Get<IPatientService>();

			// Reduces each search result to its patient ids in the order returned, so the
			// assertions also check ordering.
			async Task<int[]> Found(string text) => (await patients.Search(text)).Select(p => p.PatientId).ToArray();

			// Umlauts fold to plain vowels, so "muller" finds the last name with an umlaut, and a
			// prefix typed with the umlaut matches too.
			Assert.Equal(new[] { 1001 }, await Found("muller"));
			Assert.Equal(new[] { 1001 }, await Found("Mül"));
			Assert.Equal(new[] { 1003 }, await Found("ozlem"));
			// A text of digits matches the patient id.
			Assert.Equal(new[] { 1002 }, await Found("1002"));
			// A blank text lists all three patients in the order 1002, 1001, 1003, which is
			// neither id order nor insertion order.
			Assert.Equal(new[] { 1002, 1001, 1003 }, await Found("  "));
			// The display name is last name, comma, first name, then the id in parentheses.
			Assert.Equal("Meier, Anna (1002)", (await patients.GetClientProjection(1002)).DisplayName);
		}

		[Fact]
		public async Task CreatedCaregiver_IsListedForItsPatientOnlyAndWaitsForUpload()
		{
			using var app = new AppFixture();
			var staff = await app.Login();
			var caregivers = app.Get<ICaregiverService>();

			await caregivers.CreateCaregiver(new CaregiverCreateProjection
			{
				PatientId = 1001, FirstName = "Hans", LastName = "Muster", BirthDate = new DateTime(1950, 3, 5),
				CivilState = "verheiratet", Relationship = "Ehemann", Cohabitant = "ja", Profession = "Schreiner"
			});

			var listed = Assert.Single(await caregivers.LoadCaregivers(1001));
			// The first caregiver created gets the number 1 in its display name.
			Assert.Equal("Muster, Hans (1)", listed.DisplayName);
			// The list is filtered by patient, so another patient gets none.
			Assert.Empty(await caregivers.LoadCaregivers(1002));
			var stored = await staff.Connection.RunInTransaction(c => c.GetAsync<ContactPerson>(listed.Id));
			// The raw row carries the code "4", the birth date as text with the day padded and the
			// month not, and the relationship unchanged.
			Assert.Equal(("4", "05.3.1950", "Ehemann"), (stored.Codtr, stored.Birthdate, stored.Relationship));
			var opened = await caregivers.GetCaregiver(listed.Id);
			Assert.Equal(("Hans", "Muster"), (opened.FirstName, opened.LastName));
		}
	}
}
