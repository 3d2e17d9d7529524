/*
 * A yes/no question whose state lives in Checkbox and is stored as "1" or "0" in the answer slot
 * chosen by Source. The constructor reads the slot and PrepareRawAnswer writes it back.
 */
using System;
using Prinonor.Common;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.Fields;
using MvvmCross.Plugin.FieldBinding;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Validators;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
	public class QuestionnaireSingleCheckbox : MutableQuestion<bool>
	{
		/// <summary>
		/// An answer whose transfer code is Locked makes the checkbox read-only.
		/// </summary>
		public bool IsEditable => RawAnswer.Codtr != TransferCode.Questionnaire.Locked;
		public readonly INC<bool> Checkbox = new NC<bool>();

		public QuestionnaireSingleCheckbox(Question rawQuestion, Answer rawAnswer, AnswerSource source, Action updateAction, IQuestionnaireEntry parent) : base(rawQuestion, rawAnswer, updateAction, parent, false)
		{
			Source = source.NotNull();
			// Only the exact text "1" checks the box; null, "0" or any other text leaves it
			// unchecked.
			Checkbox.Value = "1".Equals(Source.Get(rawAnswer));
			
			this.RegisterUpdateAction(Checkbox);

			if (RawQuestion.Obligatory)
				Value.AddValidator(new MandatoryFieldValidator<bool>("questionnaire_general_FieldMustNotBeEmpty"));
		}

		public string Hint => RawQuestion.CompleteAnswerDescription();
		public string Title => RawQuestion.CompleteTitle();



		/// <summary>
		/// The value goes into the answer from base.PrepareRawAnswer, so an unchecked box writes
		/// "0" rather than clearing the slot.
		/// </summary>
		public override Answer PrepareRawAnswer()
		{
			var result = base.PrepareRawAnswer();
			var value = Checkbox.Value ? "1" : "0";
			Source.Set(result, value);
			return result;
		}

		/// <summary>
		/// Passes its settings straight through; unless set, Source is the base default Extension1.
		/// </summary>
		internal class Blueprint : TallevioQuestionBlueprint
		{
			public override IQuestionnaireEntry Build(IQuestionnaireEntry parent) => new QuestionnaireSingleCheckbox(RawQuestion, RawAnswer, Source, UpdateAction, parent);
		}
	}
}
