/*
 * Base for editable questions whose value binds through MvvmCross fields. It keeps the raw
 * question and answer, derives editability from the answer's transfer code, and runs a
 * caller-supplied action whenever a registered field raises Changed. PrepareRawAnswer is the hook
 * for handing the answer on for saving.
 */
using System;
using Prinonor.Common;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.Fields;
using AlsaNix.Core.Models.Database;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire
{
	public abstract class MutableQuestion<TValue> : BaseMvxQuestion<TValue>, ITallevioSaveableQuestion
	{
		protected MutableQuestion(Question rawQuestion, Answer rawAnswer, Action updateAction, IQuestionnaireEntry parent,
			TValue initialValue = default(TValue))
			: base(parent, initialValue)
		{
			RawQuestion = rawQuestion.NotNull();
			RawAnswer = rawAnswer.NotNull();
			UpdateAction = updateAction.NotNull();
		}

		/// <summary>
		/// Editing is allowed for every transfer code except Locked.
		/// </summary>
		public bool IsEditable => RawAnswer.Codtr != TransferCode.Questionnaire.Locked;
		public Question RawQuestion { get; }
		public Answer RawAnswer { get; }
		public Action UpdateAction { get; }
		public AnswerSource Source { get; set; }

		/// <summary>
		/// Returns the same Answer object it was built with; subclasses can override this to write
		/// their value into it first.
		/// </summary>
		public virtual Answer PrepareRawAnswer()
		{
			return RawAnswer;
		}

		/// <summary>
		/// Each call adds one more subscription and nothing here removes it, so registering the
		/// same field twice runs UpdateAction twice per change.
		/// </summary>
		public void RegisterUpdateAction<T>(global::MvvmCross.Plugin.FieldBinding.INC<T> field)
		{
			field.Changed += Field_Changed;
		}

		public virtual void SetAnswerValue(string value)
		{
		}

		/// <summary>
		/// Ignores sender and args: a change on any registered field triggers the same action.
		/// </summary>
		private void Field_Changed(object sender, EventArgs e)
		{
			UpdateAction();
		}
	}
}
