/*
 * A text question that loads its start value from the answer slot chosen by Source.
 * PrepareRawAnswer writes the current text back into that same RawAnswer object. The Blueprint
 * works out the effective length limit and attaches validators, and it overrides the title and
 * hint only when both are given.
 */
using System;
using Prinonor.Common;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.Fields;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Validators;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
	public class QuestionnaireTextInput : MutableQuestion<string>
	{
		/// <summary>
		/// The constructor sets this to true, but Blueprint always overwrites it with its own
		/// IsMandatory, which defaults to false.
		/// </summary>
		public bool IsMandatory;

		/// <summary>
		/// Editable is false on a fresh instance; Blueprint sets it from its own Editable, which
		/// defaults to true.
		/// </summary>
		public bool IsEditable => RawAnswer.Codtr != TransferCode.Questionnaire.Locked && Editable;

		public QuestionnaireTextInput(Question rawQuestion, Answer rawAnswer, AnswerSource answerSource, Action updateAction, IQuestionnaireEntry parent, bool isMultiline = false, int maxLength = 0) : base(rawQuestion, rawAnswer, updateAction, parent)
		{
			IsMandatory = true;
			Source = answerSource.NotNull();
			IsMultiline = isMultiline;
			MaxLength = maxLength;
			Value.Value = Source.Get(rawAnswer);
			this.RegisterUpdateAction(Value);

			Title = RawQuestion.CompleteTitle();
			Hint = RawQuestion.CompleteAnswerDescription();
		}

		/// <summary>
		/// The answer passed to the constructor is mutated and returned, not copied.
		/// </summary>
		public override Answer PrepareRawAnswer()
		{
			Source.Set(RawAnswer, Value.Value);
			return RawAnswer;
		}


		public bool IsMultiline { get; }
		public string Title { get; set; }
		public string Hint { get; set; }
		public int MaxLength { get; }
		/// <summary>
		/// A MaxLength of 0 means no limit.
		/// </summary>
		public bool HasMaxLength => MaxLength > 0;
		public bool Editable { get; set; }

		public class Blueprint : TallevioQuestionBlueprint<string>
		{
			private readonly bool _isMultiline;
			public int MaxLength { get; set; }
			public string Title { get; set; }
			public string Hint { get; set; }
			public bool IsMandatory { get; set; }

			public bool Editable { get; set; } = true;

			public Blueprint(bool isMultiline = false, int maxLength = 0)
			{
				_isMultiline = isMultiline;
				MaxLength = maxLength;
			}

			/// <summary>
			/// A multiline input with MaxLength 0 is given a 255 limit and a MaxLengthValidator. A
			/// single-line input with 0 has no limit and no validator. An explicit value such as
			/// 100 is kept either way.
			/// </summary>
			internal override BaseMvxQuestion<string> BuildInternal(IQuestionnaireEntry parent)
			{
				var realMaxLength = MaxLength;
				if (realMaxLength == 0 && _isMultiline)
					realMaxLength = 255;

				var entry = new QuestionnaireTextInput(RawQuestion, RawAnswer, Source, UpdateAction, parent, _isMultiline, realMaxLength);

				if (realMaxLength > 0)
					entry.Value.AddValidator(new MaxLengthValidator(realMaxLength, "questionnaire_validation_maxlength"));
				// If only one of Title and Hint is set, both keep the values computed from the raw
				// question.
				if (Title != null && Hint != null)
				{
					entry.Title = Title;
					entry.Hint = Hint;
				}
				entry.Editable = Editable;
				entry.IsMandatory = IsMandatory;
				// The mandatory check is added only when both this blueprint and the raw question
				// require it.
				if (IsMandatory && RawQuestion.Obligatory)
					entry.Value.AddValidator(new MandatoryFieldValidator<string>("questionnaire_general_FieldMustNotBeEmpty"));
				return entry;
			}
		}
	}
}
