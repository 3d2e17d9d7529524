/*
 * Tests the parsing questionnaire fields and the validation plumbing around them. A parsing
 * question keeps its text in Value, the parsed number in ParsedValue, and the parse or validator
 * error in ParsedError; Validate gathers every failure. The helpers at the end supply binding
 * steps, a threshold validator, and a language binder that formats any argument as "at most".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Converters;
using MvvmCross.Localization;
using Prinonor.Questionnaire.MvvmCross.FieldProperties;
using Prinonor.Questionnaire.MvvmCross.Fields;
using Prinonor.Questionnaire.MvvmCross.Validation;
using Prinonor.Questionnaire.Validation;
using Xunit;

namespace Prinonor.MvvmCross.Tests
{
	public class QuestionnaireFieldTests
	{
		[Fact]
		public void IntParsingQuestion_ParsesText_ReportsBadText_TakesEmptyAsNoAnswer()
		{
			// The third argument is the initial text, which is parsed at once.
			var question = new IntParsingQuestion(null, "int_error", "42");
			Assert.Equal(42, question.ParsedValue.Value);
			Assert.Empty(question.Validate());

			// 4.5 is not an int, so the error carries the text as its param while ParsedValue
			// keeps the last good value, 42.
			question.Value.Value = "4.5";
			Assert.Equal("int_error", question.ParsedError.Value.Key);
			Assert.Equal("4.5", question.ParsedError.Value.Params[0]);
			Assert.Equal(42, question.ParsedValue.Value);
			Assert.Single(question.Validate());

			// Blank text means no answer: the value and the error are both cleared and nothing
			// fails.
			question.Value.Value = " ";
			Assert.Null(question.ParsedValue.Value);
			Assert.Null(question.ParsedError.Value);
			Assert.Empty(question.Validate());
		}

		[Fact]
		public void FloatParsingQuestion_ReportsBadInitialText_BeforeAnyEdit()
		{
			// Bad initial text already fails validation before any edit.
			var question = new FloatParsingQuestion(null, "float_error", "abc");
			Assert.Single(question.Validate());

			question.Value.Value = "2";
			Assert.Equal(2f, question.ParsedValue.Value);
			Assert.Empty(question.Validate());
		}

		[Fact]
		public void ParsedValueValidators_FirstFailureIsTheError_ValidateGivesAll()
		{
			var question = new IntParsingQuestion(null, "int_error");
			// 12 is above both 10 and 5, so ParsedError holds the error of the first validator
			// added and Validate lists both; 3 passes both.
			question.ParsedValue.AddValidator(new Above(10, "above_ten"));
			question.ParsedValue.AddValidator(new Above(5, "above_five"));

			question.Value.Value = "12";
			Assert.Equal("above_ten", question.ParsedError.Value.Key);
			Assert.Equal(2, question.Validate().Count());

			question.Value.Value = "3";
			Assert.Null(question.ParsedError.Value);
		}

		[Fact]
		public void ValidatedNC_RaisesChangedOnlyForANewValue_WithTheErrorAlreadySet()
		{
			var field = new ValidatedNC<int?>(1);
			field.AddValidator(new Above(5, "above_five"));
			var errorsSeen = new List<string>();
			field.Changed += (sender, e) => errorsSeen.Add(field.Error.Value?.Key);

			// Setting 9 twice raises Changed once, and at that point Error already holds
			// above_five; setting 2 raises it again with no error.
			field.Value = 9;
			field.Value = 9;
			field.Value = 2;

			Assert.Equal(new[] { "above_five", null }, errorsSeen);
		}

		[Fact]
		public void ValidationErrorCombiner_GivesTheFirstError_OrNullWhenThereIsNone()
		{
			var first = new ValidationError("first");
			var combiner = new ValidationErrorCombiner();

			// Null and non-error steps are skipped and the first ValidationError wins; with no
			// error, the combiner still succeeds and gives null.
			Assert.True(combiner.TryGetValue(Steps(null, "text", first, new ValidationError("second")), out var value));
			Assert.Same(first, value);
			Assert.True(combiner.TryGetValue(Steps(null, "text"), out value));
			Assert.Null(value);
		}

		[Fact]
		public void ValidationErrorToStringConverter_FormatsText_FallsBackToKey_EmptyForNoError()
		{
			// With a language binder, the key's text is formatted with the params; without one,
			// the key itself is used; no error gives null.
			IMvxValueConverter withTexts = new ValidationErrorToStringConverter(new Texts());
			IMvxValueConverter withoutTexts = new ValidationErrorToStringConverter();
			var error = new ValidationError("max_value", 10);

			Assert.Equal("at most 10", withTexts.Convert(error, typeof(string), null, CultureInfo.InvariantCulture));
			Assert.Equal("max_value", withoutTexts.Convert(error, typeof(string), null, CultureInfo.InvariantCulture));
			Assert.Null(withTexts.Convert(null, typeof(string), null, CultureInfo.InvariantCulture));
		}

		private static IEnumerable<IMvxSourceStep> Steps(params object[] values) => values.Select(v => new Step(v)).ToList();

		private class Step : IMvxSourceStep
		{
			private readonly object _value;

			public Step(object value) => _value = value;

			public object GetValue() => _value;
		}

		private class Above : IValueValidator<int?>
		{
			private readonly int _limit;
			private readonly string _key;

			public Above(int limit, string key)
			{
				_limit = limit;
				_key = key;
			}

			/// <summary>
			/// A null value compares false against the limit and is accepted.
			/// </summary>
			public ValidationError Validate(int? value) => value > _limit ? new ValidationError(_key) : null;
		}

		private class Texts : IMvxLanguageBinder
		{
			/// <summary>
			/// Returns null for every key called without arguments.
			/// </summary>
			public string GetText(string entryKey) => null;

			public string GetText(string entryKey, params object[] args) => $"at most {args[0]}";
		}
	}
}
