/*
 * Shows a radio-button main question followed by the children whose Item ends in 1 up to the
 * chosen count. Unlike the room variant, the children are built once in the constructor and
 * reused, so their answers persist while they are hidden. Each immediate change of the main value
 * clears the nested visible group and refills it from that fixed list. A separate value-decider
 * question, when set to "0", resets the main value to "0" and pushes fixed answers into every
 * child.
 */
using System.Collections.Generic;
using System.Linq;
using Prinonor.Common;
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.FieldProperties;
using MvvmCross.Plugin.FieldBinding;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Validators;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
	public class QuestionnaireVariableGroup : QuestionnaireGroup, ITallevioQuestion
	{
		public bool IsEditable => true;
		public Question RawQuestion { get; }
		public AnswerSource Source { get; set; }

		private readonly List<IQuestionnaireEntryBlueprint> _questionnaireEntryBlueprints;
		/// <summary>
		/// All built children, kept across updates; the visible group only ever holds a subset of
		/// them.
		/// </summary>
		private readonly List<ITallevioQuestion> _children;
		private QuestionnaireGroup _visibleChildren;
		private QuestionnaireRadioButton _mainQuestion;
		private QuestionnaireRadioButton _valueDecider;

		public QuestionnaireVariableGroup(IQuestionnaireEntry parent, Question rawQuestion, List<IQuestionnaireEntryBlueprint> questionnaireEntryBlueprints) : base(parent)
		{
			RawQuestion = rawQuestion;
			_questionnaireEntryBlueprints = questionnaireEntryBlueprints;
			_visibleChildren = new QuestionnaireGroup(this);
			_children = new List<ITallevioQuestion>();
			// Children are built once, here. Blueprints must therefore be added before Build, and
			// later additions never appear. Each one must build an ITallevioQuestion, since the
			// filters read its RawQuestion.
			_children.AddRange(_questionnaireEntryBlueprints.Select(blueprint => blueprint.Build(this) as ITallevioQuestion));
		}

		/// <summary>
		/// Must run once right after construction, as Blueprint.Build does, since UpdateView reads
		/// _mainQuestion. The initial fill uses whatever value the main question has at that
		/// moment.
		/// </summary>
		private void SetMainQuestion(QuestionnaireRadioButton mainQuestion)
		{
			_mainQuestion = mainQuestion;
			mainQuestion.Value.ImmediateChanged += OnFieldsChanged;
			using (DeferEvents())
			using (_visibleChildren.DeferEvents())
			{
				UpdateView();
				Add(mainQuestion);
				Add(_visibleChildren);
			}
		}

		/// <summary>
		/// Subscribes to the decider's immediate changes; each call adds one more subscription.
		/// </summary>
		public void SetValueDecider(QuestionnaireRadioButton question)
		{
			_valueDecider = question;
			_valueDecider.Value.ImmediateChanged += OnValueDeciderChanged;
		}

		/// <summary>
		/// The handler acts only when the sender is a ValidatedNC&lt;string&gt; holding exactly
		/// "0". With the main value at "0", UpdateView shows no children.
		/// </summary>
		private void OnValueDeciderChanged(object sender, System.EventArgs e)
		{
			var validatedNc = sender as ValidatedNC<string>;
			if (validatedNc == null) 
				return;
			if (!"0".Equals(validatedNc.Value))
				return;
				
			_mainQuestion.Value.Value = "0";
			// Children whose Item starts with "O2a" get "9", and all others get "8". What that
			// does depends on each child's SetAnswerValue; groups, for instance, ignore it.
			foreach (var question in _children.Where(q => q.RawQuestion.Item.StartsWith("O2a")))
					question.SetAnswerValue("9");

			foreach (var question in _children.Where(q => !q.RawQuestion.Item.StartsWith("O2a")))
					question.SetAnswerValue("8");
		}

		private void OnFieldsChanged(object sender, System.EventArgs e) => DeferredViewUpdate();

		private void DeferredViewUpdate()
		{
			using (_visibleChildren.DeferEvents())
				UpdateView();
		}

		/// <summary>
		/// Non-numeric text counts as 0 and hides everything. For a value of "2", the children
		/// ending in "1" come first, then those ending in "2", so order follows the suffix rather
		/// than the build order.
		/// </summary>
		private void UpdateView()
		{
			_visibleChildren.Clear();
			var nummerOfEntries = 0;
			if (int.TryParse(_mainQuestion.Value.Value, out var count))
				nummerOfEntries = count;

			if (nummerOfEntries == 0)
				return;

			var newQuestions = new List<ITallevioQuestion>();
			for (var i = 1; i <= nummerOfEntries; i++)
			{
				var questions = _children.Where(question => question.RawQuestion.Item.EndsWith(i.ToString()));
				newQuestions.AddRange(questions);
			}
			_visibleChildren.AddRange(newQuestions);
		}

		public void SetAnswerValue(string value)
		{
			
		}

		public class Blueprint : IQuestionnaireEntryBlueprint
		{
			private readonly Question _rawQuestion;
			public QuestionnaireRadioButton.Blueprint MainQuestion { get; }
			public List<Preparer.QuestionMatcher.IQuestionMatcher> SubQuestions { get; } = new List<Preparer.QuestionMatcher.IQuestionMatcher>();
			public List<IQuestionnaireEntryBlueprint> QuestionBlueprints { get; } = new List<IQuestionnaireEntryBlueprint>();

			public Blueprint(Question rawQuestion, QuestionnaireRadioButton.Blueprint mainQuestion,  params Preparer.QuestionMatcher.IQuestionMatcher[] subQuestionMatcher)
			{
				_rawQuestion = rawQuestion;
				MainQuestion = mainQuestion;
				SubQuestions.AddRange(subQuestionMatcher);
			}

			internal void AddQuestionBlueprints(IEnumerable<IQuestionnaireEntryBlueprint> questions) => QuestionBlueprints.AddRange(questions);

			/// <summary>
			/// The children are built in the constructor, before the main question exists.
			/// MainQuestion must build a QuestionnaireRadioButton, or the cast gives null and
			/// SetMainQuestion fails.
			/// </summary>
			public IQuestionnaireEntry Build(IQuestionnaireEntry parent)
			{
				var entry = new QuestionnaireVariableGroup(parent, _rawQuestion, QuestionBlueprints);
				entry.SetMainQuestion(MainQuestion.Build(entry) as QuestionnaireRadioButton);
				return entry;
			}
		}
	}
}
