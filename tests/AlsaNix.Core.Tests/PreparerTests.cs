using System.Collections.Generic;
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
		static Question Q(long id, string area, int? qType, string content = null)
			=> new Question { Id = id, Version = 1, FormId = 5, Area = area, AreaDesc = "Bereich " + area, QType = qType, Content = content, Raster = content?.Split(',').Length };

		/// <summary>
		/// Prepares the questions with the preparer the app registers for a form.
		/// </summary>
		internal static async Task<(TallevioQuestionnaire Questionnaire, RawQuestionnaireAnswers Answers)> Prepare(AppFixture app, List<Question> questions, params Answer[] stored)
		{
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

			var (questionnaire, answers) = await Prepare(app, questions, new Answer { Id = 50, Frage_Id = 3, Extension1 = "2" });

			var pages = questionnaire.Root.Cast<QuestionnairePage>().ToList();
			Assert.Equal(new[] { "Bereich A", "Bereich B" }, pages.Select(p => p.HeaderString));
			Assert.Equal(new[] { typeof(QuestionnaireTextInput), typeof(QuestionnaireTextInput), typeof(QuestionnaireRadioButton), typeof(QuestionnaireFormsTextCalculatedOutput) },
				pages[0].Select(i => i.GetType()));
			Assert.Equal(new[] { typeof(QuestionnaireFloatInput), typeof(QuestionnaireSingleCheckbox), typeof(QuestionnaireTextOutput) }, pages[1].Select(i => i.GetType()));
			Assert.Equal(new[] { false, true }, pages[0].OfType<QuestionnaireTextInput>().Select(t => t.IsMultiline));
			var radio = (QuestionnaireRadioButton) pages[0][2];
			Assert.Equal("2", radio.SelectedItem.Value.AnswerValue);
			radio.SelectedItem.Value = radio.Items[2];
			Assert.Equal("3", ((QuestionnaireFormsTextCalculatedOutput) pages[0][3]).Value.Value);
			Assert.Equal(8, answers.AllAnswers.Count);
			Assert.Equal(50, answers.AnswerForQuestion(3).Id);
		}
	}
}
