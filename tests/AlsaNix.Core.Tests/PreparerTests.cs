/*
 * Tests how questionnaires are built from raw questions and answers. Prepare runs the preparer
 * that IQuestionnairePreparerFactory returns for the key (Mds, 2) over a RawQuestionnaire. It
 * returns both the built TallevioQuestionnaire and the RawQuestionnaireAnswers, so a test can see
 * the answers the preparer added. The other tests build single items straight from their
 * blueprints: range radios, a date round trip under another calendar, self-filling dates and room
 * groups that hold copies of their questions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.Projections;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;
using AlsaNix.Core.Preparer;
using AlsaNix.Core.Services;
using AlsaNix.Core.Services.Questionnaire;
using Xunit;

namespace AlsaNix.Core.Tests
{
	public class PreparerTests
	{
		/// <summary>
		/// Builds a question of form 5, version 1, whose area description is "Bereich " plus the
		/// area. Raster is the number of comma-separated parts of Content, or null when there is no
		/// content; "1,2,3" gives a Raster of 3.
		/// </summary>
		static Question Q(long id, string area, int? qType, string content = null)
			=> new Question { Id = id, Version = 1, FormId = 5, Area = area, AreaDesc = "Bereich " + area, QType = qType, Content = content, Raster = content?.Split(',').Length };

		/// <summary>
		/// Prepares the questions with the preparer the app registers for a form.
		/// </summary>
		internal static async Task<(TallevioQuestionnaire Questionnaire, RawQuestionnaireAnswers Answers)> Prepare(AppFixture app, List<Question> questions, params Answer[] stored)
		{
			// The same answers object goes into the parameter and back to the caller, so answers
			// the preparer creates show up in it.
			var answers = new RawQuestionnaireAnswers(stored);
			var parameter = new QuestionnairePrepareParameter(new RawQuestionnaire(questions), answers,
				new PatientListEntryProjection { PatientId = 1001 }, new ActiveStaff(7, "Anna Muster", "token", null), () => { }, new Personal());
			var preparer = app.Get<IQuestionnairePreparerFactory>().Get((QuestionnaireType.Mds, 2));
			return (await preparer.Prepare(parameter), answers);
		}

		[Fact]
		public async Task Prepare_MakesOnePagePerArea_WithAnItemForEachQuestionType()
		{
			using var app = new AppFixture();
			var questions = new List<Question>
			{
				Q(1, "A", QuestionType.ShortFreeText), Q(2, "A", QuestionType.TextInput), Q(3, "A", QuestionType.Integer, "1,2,3"), Q(4, "A", 5),
				Q(5, "B", QuestionType.FloatingPoint, "##.##"), Q(6, "B", QuestionType.Checkbox), Q(7, "B", QuestionType.TextOutput),
				Q(8, "C", 9),
			};

			// Answers 50 and 51 store values for questions 3 and 5 in Extension1, and the other
			// questions start without an answer.
			var (questionnaire, answers) = await Prepare(app, questions, new Answer { Id = 50, Frage_Id = 3, Extension1 = "2" }, new Answer { Id = 51, Frage_Id = 5, Extension1 = "12.5" });

			var pages = questionnaire.Root.Cast<QuestionnairePage>().ToList();
			// Area C, whose only question has type 9, gets no page, so three areas give two pages.
			Assert.Equal(new[] { "Bereich A", "Bereich B" }, pages.Select(p => p.HeaderString));
			// Type 5 becomes a calculated text output, and both short free text and text input
			// become text inputs.
			Assert.Equal(new[] { typeof(QuestionnaireTextInput), typeof(QuestionnaireTextInput), typeof(QuestionnaireRadioButton), typeof(QuestionnaireFormsTextCalculatedOutput) },
				pages[0].Select(i => i.GetType()));
			Assert.Equal(new[] { typeof(QuestionnaireFloatInput), typeof(QuestionnaireSingleCheckbox), typeof(QuestionnaireTextOutput) }, pages[1].Select(i => i.GetType()));
			Assert.Equal("12.5", ((QuestionnaireFloatInput) pages[1][0]).Value.Value);
			// Only the TextInput type gives a multiline field.
			Assert.Equal(new[] { false, true }, pages[0].OfType<QuestionnaireTextInput>().Select(t => t.IsMultiline));
			var radio = (QuestionnaireRadioButton) pages[0][2];
			Assert.Equal("2", radio.SelectedItem.Value.AnswerValue);
			// The calculated output shows the radio's selected value, so choosing the third item
			// moves it from 2 to 3.
			Assert.Equal("2", ((QuestionnaireFormsTextCalculatedOutput) pages[0][3]).Value.Value);
			radio.SelectedItem.Value = radio.Items[2];
			Assert.Equal("3", ((QuestionnaireFormsTextCalculatedOutput) pages[0][3]).Value.Value);
			// Eight questions end up with eight answers: one was added for each of the six
			// questions without a stored answer, and answer 50 kept its id.
			Assert.Equal(8, answers.AllAnswers.Count);
			Assert.Equal(50, answers.AnswerForQuestion(3).Id);
		}

		/// <summary>
		/// A distinct answer type, so the test can see that the base preparer creates missing
		/// answers of its own type parameter.
		/// </summary>
		class OwnAnswer : Answer
		{
		}

		/// <summary>
		/// Builds every question as a date that fills itself with today, which fires an update while
		/// the questionnaire is still being built.
		/// </summary>
		class AutofillPreparer : QuestionnaireBasePreparer<OwnAnswer>
		{
			/// <summary>
			/// Every question, whatever its type, becomes an autofill date blueprint.
			/// </summary>
			public AutofillPreparer() : base(new ActionQuestionPreparer((q, a, param) => new QuestionnaireDateInput.AutofillBlueprint()))
			{
			}
		}

		[Fact]
		public async Task BasePreparer_CreatesMissingAnswersOfItsType_AndTakesUpdatesFiredWhileBuilding()
		{
			using var app = new AppFixture();
			var parameter = new QuestionnairePrepareParameter(new RawQuestionnaire(new List<Question> { Q(1, "A", QuestionType.ShortFreeText) }), new RawQuestionnaireAnswers(new Answer[0]),
				new PatientListEntryProjection { PatientId = 1001 }, new ActiveStaff(7, "Anna Muster", "token", null), () => { }, new Personal());

			var questionnaire = await new AutofillPreparer().Prepare(parameter);

			var date = (QuestionnaireDateInput) ((QuestionnairePage) questionnaire.Root[0])[0];
			// The date filled in while the questionnaire was built is kept, so the update fired
			// during building was not lost.
			Assert.Equal(DateTime.Now.Date, date.Value.Value);
			// The missing answer was created as the preparer's own answer type.
			Assert.IsType<OwnAnswer>(date.RawAnswer);
		}

		[Fact]
		public void RangeRadio_LabelsEveryValue()
		{
			// Content "0-2" is a range, and the three lines of Text2, split on CRLF, label the
			// values 0, 1 and 2 in order.
			var question = new Question { Id = 1, Area = "A", QType = QuestionType.Integer, Content = "0-2", Raster = 3, Text2 = "keine\r\nwenig\r\nviel" };

			var radio = new QuestionnaireRadioButton(question, new Answer(), AnswerSource.Extension1, () => { }, null);

			Assert.Equal(new[] { ("0", "keine"), ("1", "wenig"), ("2", "viel") }, radio.Items.Select(item => (item.AnswerValue, item.Title)));
		}

		[Fact]
		public void DateTimeInput_LoadsWhatItSaved_InACultureWithAnotherCalendar()
		{
			var culture = CultureInfo.CurrentCulture;
			// The Thai culture uses the Thai Buddhist calendar by default, so formatting and
			// parsing with the current culture would not give back the same year.
			CultureInfo.CurrentCulture = new CultureInfo("th-TH");
			try
			{
				var blueprint = new QuestionnaireDateInput.DateTimeBlueprint { RawQuestion = new Question { Id = 1, Area = "A" }, RawAnswer = new Answer(), UpdateAction = () => { } };
				var date = (QuestionnaireDateInput) blueprint.Build(null);
				date.Value.Value = new DateTime(2024, 3, 5, 14, 30, 0);
				// Writes the value into the raw answer, so a second build of the same blueprint
				// reads it back.
				date.PrepareRawAnswer();

				Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), ((QuestionnaireDateInput) blueprint.Build(null)).Value.Value);
				var prefilled = new Answer();
				// AutfillDate writes today into the answer, and a new date input that reads from
				// Wert then shows it.
				Blueprints.AutfillDate(blueprint.RawQuestion, prefilled, null);
				Assert.Equal(DateTime.Now.Date, new QuestionnaireDateInput(blueprint.RawQuestion, prefilled, AnswerSource.Wert, () => { }, null).Value.Value);
			}
			finally
			{
				// Restores the culture so later tests on the same thread are unaffected.
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void RoomGroup_CopiesLoadTheirOwnAnswerSlot()
		{
			// The count question reads 2 from Wert, so the group holds two copies of each
			// question.
			var count = new QuestionnaireIntInput.Blueprint { RawQuestion = new Question { Id = 1, Area = "A" }, RawAnswer = new Answer { Wert = "2" }, Source = AnswerSource.Wert, UpdateAction = () => { } };
			var group = new QuestionnaireRoomVariableGroup.Blueprint(count.RawQuestion, count);
			group.QuestionBlueprints.Add(new QuestionnaireIntInput.Blueprint { RawQuestion = new Question { Id = 2, Area = "A" }, RawAnswer = new Answer { Wert = "3", Extension1 = "4" }, UpdateAction = () => { } });
			group.QuestionBlueprints.Add(new QuestionnaireDateInput.Blueprint { RawQuestion = new Question { Id = 3, Area = "A" }, RawAnswer = new Answer { Wert = "05.3.2024", Extension1 = "06.3.2024" }, UpdateAction = () => { } });

			// Iterate flattens the group into its items.
			var copies = group.Build(null).Iterate().ToList();

			// The first int input is the count question itself, hence Skip(1). The first copy
			// reads Wert and the second reads Extension1, for int and date inputs alike.
			Assert.Equal(new[] { "3", "4" }, copies.OfType<QuestionnaireIntInput>().Skip(1).Select(copy => copy.Value.Value));
			Assert.Equal(new DateTime?[] { new DateTime(2024, 3, 5), new DateTime(2024, 3, 6) }, copies.OfType<QuestionnaireDateInput>().Select(copy => copy.Value.Value));
		}
	}
}
