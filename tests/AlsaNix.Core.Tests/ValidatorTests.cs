/*
 * Exercises the questionnaire validators directly and through the field items built on them. A
 * validator returns null for an accepted value, or a ValidationError whose Key and Params the
 * tests read. The Key helper turns a null error into a null key, so one assert covers both
 * outcomes. The later tests build fields from Question rows, set answer text, and read the first
 * error that the field's Validate yields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Validators;
using MvvmCross.Plugin.FieldBinding;
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.Validation;
using Xunit;

namespace AlsaNix.Core.Tests
{
	public class ValidatorTests
	{
		static string Key(ValidationError error) => error?.Key;

		[Fact]
		public void BetweenValidators_AcceptTheBoundsAndReportOutsideOrMissingValues()
		{
			// Bounds are inclusive: 1 and 5 pass, while 0 and 6 fail with key k and carry the
			// bounds as params; with allowNull false, null gives the no-value key instead of k.
			var between = new BetweenValidator(1, 5, allowNull: false, key: "k");

			Assert.Null(between.Validate(1));
			Assert.Null(between.Validate(5));
			Assert.Equal(new object[] { 1, 5 }, between.Validate(6).Params);
			Assert.Equal("k", Key(between.Validate(0)));
			Assert.Equal("questionnaire_validation_novalue", Key(between.Validate(null)));
			Assert.Null(new BetweenValidator(1, 5, allowNull: true).Validate(null));
			// Without an explicit key the float version reports the default between key; 1.5 at
			// the upper bound passes.
			Assert.Equal("questionnaire_validation_between", Key(new BetweenValidatorFloat(0.5f, 1.5f, true).Validate(1.6f)));
			Assert.Null(new BetweenValidatorFloat(0.5f, 1.5f, true).Validate(1.5f));
		}

		[Fact]
		public void AgeValidator_WarnsBelowTheAgeAndOnAMissingDate()
		{
			// Today is injected as 10 March 2024, so a birth on 10 March 2006 is exactly 18 and
			// passes, and one a day later is a day short.
			var validator = new AgeValidator(18, allowNull: false, () => new DateTime(2024, 3, 10), "too_young");

			Assert.Null(validator.Validate(new DateTime(2006, 3, 10)));
			Assert.Equal("too_young", Key(validator.Validate(new DateTime(2006, 3, 11))));
			Assert.Equal("questionnaire_validation_novalue", Key(validator.Validate(null)));
		}

		[Fact]
		public void MaxLengthAndConditionalValidators()
		{
			var maxLength = new MaxLengthValidator(3, "long");
			var enabled = false;
			// The condition is read on each Validate call, so flipping enabled changes the result
			// without rebuilding the validator.
			var conditional = new ConditionalValidator<string>(maxLength, () => enabled);

			Assert.Null(maxLength.Validate("abc"));
			Assert.Null(maxLength.Validate(null));
			Assert.Equal("long", Key(maxLength.Validate("abcd")));
			Assert.Null(conditional.Validate("abcd"));
			enabled = true;
			Assert.Equal("long", Key(conditional.Validate("abcd")));
		}

		[Fact]
		public void Warning_IsTheFirstErrorOfItsValidators()
		{
			var field = new NC<int?>(7);
			// The first validator accepts 7 and the second rejects it as above 5, so the first
			// error found, and the one Value holds, is high.
			var warning = new ValidationNc<int?>(field, new List<IValueValidator<int?>> { new BetweenValidator(0, 9, true), new BetweenValidator(0, 5, true, "high") });

			warning.Validate();

			Assert.Equal("high", Key(warning.Value));
		}

		[Fact]
		public void RadioAndText_WantsAChoiceWhenMandatory_AndStoresOneSetFromOutside()
		{
			// The field is obligatory, so having no choice fails, and choosing 2 on its own still
			// fails; choosing 1 clears the error.
			var question = new Question { Id = 1, Area = "A", Content = "1,2,+text", Raster = 2, Text2 = "Nein\r\nJa, welche:", Obligatory = true };
			var field = new QuestionnaireRadioAndTextInput(question, new Answer(), AnswerSource.Wert, () => { }, null, 2);

			Assert.Equal("questionnaire_general_FieldMustNotBeEmpty", Key(field.Value.Validate().FirstOrDefault()));
			field.AnswerValue = "2";
			Assert.Equal("questionnaire_general_FieldMustNotBeEmpty", Key(field.Value.Validate().FirstOrDefault()));
			field.AnswerValue = "1";
			Assert.Empty(field.Value.Validate());
			// SetAnswerValue writes into the Answer's Wert, which is the AnswerSource passed to
			// the constructor.
			field.SetAnswerValue("2");
			Assert.Equal("2", field.RawAnswer.Wert);
		}

		[Fact]
		public async Task Items_CheckFloatFormatAndMandatoryAnswers()
		{
			using var app = new AppFixture();
			var questions = new List<Question>
			{
				new Question { Id = 1, Area = "A", QType = QuestionType.FloatingPoint, Content = "##.##", Obligatory = true },
				new Question { Id = 2, Area = "A", QType = QuestionType.Integer, Content = "1,2", Raster = 2, Obligatory = true },
			};
			// Both questions share area A, so they become items 0 and 1 of the first page.
			var (questionnaire, _) = await PreparerTests.Prepare(app, questions);
			var page = (QuestionnairePage) questionnaire.Root[0];
			var number = (QuestionnaireFloatInput) page[0];
			var radio = (QuestionnaireRadioButton) page[1];

			string Error(string value)
			{
				number.Value.Value = value;
				return Key(number.Value.Validate().FirstOrDefault());
			}

			// The ##.## mask allows two digits before the point, so 123 is too long; a letter
			// fails and is named in the params; an empty value fails because the question is
			// obligatory.
			Assert.Null(Error("12.5"));
			Assert.Equal("questionnaire_general_FloatFieldTooLongError", Error("123"));
			Assert.Equal("questionnaire_general_FloatFieldContainsInvalidCharError", Error("1a"));
			Assert.Equal(new object[] { "a" }, number.Value.Validate().First().Params);
			Assert.Equal("questionnaire_general_FieldMustNotBeEmpty", Error(""));
			Assert.Equal("questionnaire_general_FieldMustNotBeEmpty", Key(radio.Value.Validate().FirstOrDefault()));
			radio.Value.Value = "1";
			Assert.Empty(radio.Value.Validate());
		}
	}
}
