/*
 * A blueprint hierarchy for questionnaire entries. The base level carries the raw question, the
 * answer, the answer slot (Source) and an update action for subclasses to pass into the entries
 * they build. The generic level builds through BuildInternal and then adds the Validators to the
 * entry's Value. The two-type level calls that first, then adds the ParsedValidators to
 * ParsedValue, so plain validators are attached before parsed ones.
 */
using System;
using System.Collections.Generic;
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.Fields;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
	public abstract class TallevioQuestionBlueprint : IQuestionnaireEntryBlueprint
	{
		public abstract IQuestionnaireEntry Build(IQuestionnaireEntry parent);

		public Question RawQuestion { get; set; }
		public Answer RawAnswer { get; set; }
		/// <summary>
		/// Blueprints that are never given a Source read and write the Extension1 slot.
		/// </summary>
		public AnswerSource Source { get; set; } = AnswerSource.Extension1;
		public Action UpdateAction { get; set; }
	}

	public abstract class TallevioQuestionBlueprint<T> : TallevioQuestionBlueprint
	{
		internal abstract BaseMvxQuestion<T> BuildInternal(IQuestionnaireEntry parent);
		public List<IValueValidator<T>> Validators { get; set; }
		public List<IValueValidator<T>> WarningValidators { get; set; }

		public override IQuestionnaireEntry Build(IQuestionnaireEntry parent)
		{
			var question = BuildInternal(parent);

			// A null list is skipped, and an empty list adds nothing.
			if (Validators != null)
				FillValidators(question);

			return question;
		}

		private void FillValidators(BaseMvxQuestion<T> entry)
		{
			foreach (var validator in Validators)
				entry.Value.AddValidator(validator);
		}
	}

	public abstract class TallevioQuestionBlueprint<TView, TParsed> : TallevioQuestionBlueprint<TView>
	{
		public List<IValueValidator<TParsed>> ParsedValidators { get; set; }
		public List<IValueValidator<TParsed>> ParsedWarningValidators { get; set; }

		public override IQuestionnaireEntry Build(IQuestionnaireEntry parent)
		{
			var result = base.Build(parent);

			if (ParsedValidators != null)
			{
				// If the built entry is not a BaseParsingQuestion of these types, the parsed
				// validators are silently left off.
				if (result is BaseParsingQuestion<TView, TParsed> realResult)
					FillValidators(realResult);
			}
			return result;

		}

		private void FillValidators(BaseParsingQuestion<TView, TParsed> entry)
		{
			foreach (var validator in ParsedValidators)
				entry.ParsedValue.AddValidator(validator);
		}
	}
}
