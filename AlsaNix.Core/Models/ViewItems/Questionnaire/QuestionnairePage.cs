/*
 * Questionnaire group that carries a BlockHeader. Its nested Blueprint gathers child entry
 * blueprints and, when built, creates a page with whatever Header was set on it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.Instance;

namespace AlsaNix.Core.Models.ViewItems.Questionnaire
{
	public class QuestionnairePage : QuestionnaireGroup
	{
		public QuestionnairePage(BlockHeader header, 
			IQuestionnaireEntry parent)
			: base(parent)
		{
			Header = header;
		}

		public BlockHeader Header { get; }

		/// <summary>
		/// Throws NullReferenceException if the page was built without a Header, which is the
		/// Blueprint's default.
		/// </summary>
		public string HeaderString => Header.Key;
		public string SubHeaderString => Header.Title;
		
		public class Blueprint : QuestionnaireGroupBlueprint
		{
			[SuppressMessage("ReSharper", "InconsistentNaming")]
			public Blueprint(IEnumerable<IQuestionnaireEntryBlueprint> questions = null)
			: base((List<IQuestionnaireEntryBlueprint>) null)
			{
				// The base receives a null list and children are added afterwards, so passing null
				// leaves the blueprint empty.
				if (questions != null)
					AddRange(questions);
			}

			public BlockHeader Header { get; set; }

			/// <summary>
			/// Header is read only at build time, so it must be set on the blueprint before the
			/// group is built.
			/// </summary>
			protected override QuestionnaireGroup BuildGroup(IQuestionnaireEntry parent)
			{
				return new QuestionnairePage(Header, parent);
			}
		}
	}
}
