/*
 * Shows a main integer question followed by up to five repeated copies of a set of child
 * questions, one copy per counted entry. Blueprint.Build creates the group and builds the main
 * question, then SetMainQuestion subscribes to it and fills the group for the first time. Each
 * later immediate change of the main value clears the nested visible group and builds fresh copies
 * from the shared child blueprints. Each copy reads and writes its own answer slot: Wert for the
 * first copy, then Extension1 to Extension4.
 */
using System.Collections.Generic;
using System.Linq;
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.Instance;
using Prinonor.Questionnaire.MvvmCross.FieldProperties;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire.Items
{
	public class QuestionnaireRoomVariableGroup : QuestionnaireGroup, ITallevioQuestion
	{
		public bool IsEditable => true;
		public Question RawQuestion { get; }
		public AnswerSource Source { get; set; }

		private readonly List<IQuestionnaireEntryBlueprint> _questionnaireEntryBlueprints;
		/// <summary>
		/// Nested group that holds only the built copies. It is added after the main question, so
		/// the copies appear below it.
		/// </summary>
		private QuestionnaireGroup _visibleChildren;
		private QuestionnaireIntInput _mainQuestion;
		private QuestionnaireIntInput _valueDecider;

		public QuestionnaireRoomVariableGroup(IQuestionnaireEntry parent, Question rawQuestion, List<IQuestionnaireEntryBlueprint> questionnaireEntryBlueprints) : base(parent)
		{
			RawQuestion = rawQuestion;
			_questionnaireEntryBlueprints = questionnaireEntryBlueprints;
			_visibleChildren = new QuestionnaireGroup(this);
		}

		/// <summary>
		/// Must run once right after construction, as Blueprint.Build does; until then
		/// _mainQuestion is null and UpdateView would throw. Deferring events on both groups
		/// batches the first fill and both adds into one notification.
		/// </summary>
		private void SetMainQuestion(QuestionnaireIntInput mainQuestion)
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

		public void SetValueDecider(QuestionnaireIntInput question)
		{
			_valueDecider = question;
			_valueDecider.Value.ImmediateChanged += OnValueDeciderChanged;
		}

		private void OnValueDeciderChanged(object sender, System.EventArgs e)
		{
			var validatedNc = sender as ValidatedNC<string>;
			if (validatedNc == null)
				return;
		}

		private void OnFieldsChanged(object sender, System.EventArgs e) => DeferredViewUpdate();

		/// <summary>
		/// Deferring events on the visible group batches the clear and the re-adds into a single
		/// change.
		/// </summary>
		private void DeferredViewUpdate()
		{
			using (_visibleChildren.DeferEvents())
				UpdateView();
		}

		/// <summary>
		/// Text that does not parse, such as empty text, counts as 0 and leaves the group empty,
		/// and so does a negative number. For example, "3" builds copies bound to Wert, Extension1
		/// and Extension2, while "7" is capped to 5 copies. Each rebuild makes new entries, so the
		/// previous copies are discarded.
		/// </summary>
		private void UpdateView()
		{
			_visibleChildren.Clear();
			var nummerOfEntries = 0;
			if (int.TryParse(_mainQuestion.Value.Value, out var count))
				nummerOfEntries = count;

			if (nummerOfEntries == 0)
				return;

			for (var i = 0; i < System.Math.Min(nummerOfEntries, 5); i++)
			{
				// The source is set on the blueprints before they build, so each copy loads its
				// value from its own slot. Each blueprint must build an ITallevioQuestion.
				foreach (var blueprint in _questionnaireEntryBlueprints.OfType<TallevioQuestionBlueprint>())
					SetAnswerSource(blueprint, i);
				var currentQuestions = _questionnaireEntryBlueprints.Select(blueprint => blueprint.Build(this) as ITallevioQuestion).ToList();
				
				_visibleChildren.AddRange(currentQuestions);
			}
		}

		/// <summary>
		/// This sets Source on the shared blueprint itself, so after a rebuild it holds the last
		/// copy's slot. Values outside 0 to 4 leave Source unchanged, but UpdateView never passes
		/// them.
		/// </summary>
		private void SetAnswerSource(TallevioQuestionBlueprint blueprint, int i)
		{
			switch (i)
			{
				case 0:
					blueprint.Source = AnswerSource.Wert;
					break;
				case 1:
					blueprint.Source = AnswerSource.Extension1;
					break;
				case 2:
					blueprint.Source = AnswerSource.Extension2;
					break;
				case 3:
					blueprint.Source = AnswerSource.Extension3;
					break;
				case 4:
					blueprint.Source = AnswerSource.Extension4;
					break;
			}
		}

		public void SetAnswerValue(string value)
		{
			
		}

		/// <summary>
		/// QuestionBlueprints is handed to the group by reference, so blueprints added after Build
		/// still appear on that group's next rebuild.
		/// </summary>
		public class Blueprint : TallevioQuestionBlueprint
		{
			private readonly Question _rawQuestion;
			public QuestionnaireIntInput.Blueprint MainQuestion { get; }
			public List<Preparer.QuestionMatcher.IQuestionMatcher> SubQuestions { get; } = new List<Preparer.QuestionMatcher.IQuestionMatcher>();
			
			public List<IQuestionnaireEntryBlueprint> QuestionBlueprints { get; } = new List<IQuestionnaireEntryBlueprint>();

			public Blueprint(Question rawQuestion, QuestionnaireIntInput.Blueprint mainQuestion,  params Preparer.QuestionMatcher.IQuestionMatcher[] subQuestionMatcher)
			{
				_rawQuestion = rawQuestion;
				MainQuestion = mainQuestion;
				SubQuestions.AddRange(subQuestionMatcher);
			}

			internal void AddQuestionBlueprints(IEnumerable<IQuestionnaireEntryBlueprint> questions) => QuestionBlueprints.AddRange(questions);

			/// <summary>
			/// MainQuestion must build a QuestionnaireIntInput; any other type gives null from the
			/// cast, and SetMainQuestion then fails.
			/// </summary>
			public override IQuestionnaireEntry Build(IQuestionnaireEntry parent)
			{
				var entry = new QuestionnaireRoomVariableGroup(parent, _rawQuestion, QuestionBlueprints);
				entry.SetMainQuestion(MainQuestion.Build(entry) as QuestionnaireIntInput);
				return entry;
			}
		}
	}
}
