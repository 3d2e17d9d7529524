using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlsaNix.Core.Extensions;
using AlsaNix.Core.Models.Database.User.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire;
using AlsaNix.Core.Models.ViewItems.Questionnaire.Items;
using AlsaNix.Core.Preparer.QuestionMatcher;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Questionnaire.Blueprint;
using Prinonor.Questionnaire.Instance;

namespace AlsaNix.Core.Preparer
{
    /// <summary>
    ///     Transforms raw Questionnaires to the View representation.
    /// </summary>
    /// <typeparam name="AnswerType">The type of answers the Preparer instance will use.</typeparam>
    public abstract class QuestionnaireBasePreparer<AnswerType> : IQuestionnairePreparer
        where AnswerType : Answer, new()
    {
        /// <summary>
        ///     Constructor of QuestionnairePreparer Instance.
        /// </summary>
        /// <param name="questionPreparer">Component used to translate each step of the preparation.</param>
        protected QuestionnaireBasePreparer(
            IQuestionPreparer questionPreparer)
        {
            _questionPreparer = questionPreparer.NotNull();
        }

        /// <summary>
        ///     Applies the preparation process to the given parameter and returns the prepared questionnaire.
        /// </summary>
        /// <param name="toPrepare">Questionnaire to prepare.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Prepared questionnaire.</returns>
        public virtual Task<TallevioQuestionnaire> Prepare(QuestionnairePrepareParameter toPrepare, CancellationToken ct = new CancellationToken())
        {
            // Captured by the update wrapper below and assigned only after the tree is built, so
            // an update fired during preparation still sees null here.
            TallevioQuestionnaire questionnaire = null;

            var rawAction = toPrepare.UpdateAction;

            // Wraps the caller's action so every field update first lets updateable questions
            // recompute against the finished questionnaire, then runs the original refresh.
            // Blueprints pick this wrapper up through parameter.UpdateAction in ConvertQuestion.
            toPrepare.UpdateAction = () =>
            {
                UpdateListeners(questionnaire);

                rawAction.Invoke();
            };

            // Groups are keyed by Area in first-seen order, so each distinct area becomes one page
            // in the order it first appears.
            var rawblocks = toPrepare.RawQuestionnaire.Questions.GroupBy(item => item.Area).ToList();
            
            // Runs before any answer is looked up or created, so changes to the blocks or the
            // parameter here affect every later step.
            FirstChancePrePrepareHook(rawblocks, toPrepare);

            // Areas whose questions all produced no blueprints are dropped instead of showing
            // empty pages.
            var blocks = rawblocks.Select(block => ConvertBlock(block, toPrepare)).Where(it => it != null).ToList();
            var allBlocks = new QuestionnairePage.Blueprint();
            allBlocks.AddRange(blocks);

            //Create actual nice framework.
            questionnaire = new TallevioQuestionnaire(allBlocks.Build(null) as QuestionnairePage);

            // Runs after the tree exists, the only hook that can search the built fields.
            LastChance(questionnaire);

            return Task.FromResult(questionnaire);
        }

        /// <summary>
        /// Only walks one level of groups below the root; items nested deeper are not notified.
        /// </summary>
        void UpdateListeners(TallevioQuestionnaire questionnaire)
        {
            var root = questionnaire?.Root;
            if (root == null)
                return;

            foreach (var item in root)
            {
                if (!(item is QuestionnaireGroup block))
                    continue;

                // Null from TallevioQuestionnaire makes root skip everything, so calling this
                // before construction finishes is harmless.
                foreach (var it in block)
                {
                    if (it is IUpdateableQuestion u)
                        u.NotifyChange(questionnaire);
                }
            }
        }

        QuestionnairePage.Blueprint ConvertBlock(IGrouping<string, Question> rawBlock, QuestionnairePrepareParameter parameter)
        {
            //Create all the question items
            var questions = rawBlock.SelectMany(question => ConvertQuestion(question, parameter)).ToList();

            if (questions.Count == 0)
                return null;

            // Header text comes from the first question of the area; First() is safe because a
            // non-empty question list implies a non-empty grouping.
            var blockHeader = new BlockHeader(rawBlock.First().AreaDesc, rawBlock.First().Text1);

            return new QuestionnairePage.Blueprint(questions) { Header = blockHeader };
        }

        void AddSequentialNumbers(IQuestionnaire questionnaire)
        {
            if (!(questionnaire.Root is QuestionnaireGroup root))
                return;

            foreach (var block in root.OfType<QuestionnaireGroup>())
                AddSequentialNumbersInBlock(block);
        }

        /// <summary>
        /// Inserting a header shifts the current question to i + 1, and the loop then sees it again
        /// with currentNumber already equal to its Nr, so each run of equal numbers gets exactly
        /// one header. Example: Nr 3, 3, 4 becomes H3, 3, 3, H4, 4. Each item must be an
        /// ITallevioQuestion, since a failed cast dereferences null.
        /// </summary>
        static void AddSequentialNumbersInBlock(QuestionnaireGroup block)
        {
            var currentNumber = -1;

            for (var i = 0; i < block.Count; i++)
            {
                var question = block[i] as ITallevioQuestion;
                var questionNr = question.RawQuestion?.Nr ?? -1;
                var questionSub = question.RawQuestion?.Subnr ?? -1;

                if (questionNr == -1 || questionNr == currentNumber)
                    continue;

                block.Insert(i, new SequentialHeader(questionNr, block));
                currentNumber = questionNr;
            }
        }

        Answer CreateRawAnswer()
        {
            return new AnswerType {Id = Answer.GeneralAppID};
        }

        Answer GetRawAnswer(Question rawBasisFrage, QuestionnairePrepareParameter parameter)
        {
            // A saved answer for the question id is reused; otherwise a new one is created.
            var rawAnswer = parameter.Answers.AnswerForQuestion(rawBasisFrage.Id) ?? CreateRawAnswer();
            // Exact type match, not assignability: a subclass of AnswerType is rejected too.
            if (rawAnswer.GetType() != typeof(AnswerType))
                throw new InvalidOperationException(
                    "Tried to create an answer of incorrect type! Excepted Type " +
                    typeof(AnswerType).Name + ", got " + rawAnswer.GetType().Name);

            // Subclasses run before the ids below are set, so they cannot override Frage_Id,
            // Version or Patientennummer.
            PrepareRawAnswer(rawBasisFrage, rawAnswer, parameter);

            rawAnswer.Frage_Id = rawBasisFrage.Id;
            rawAnswer.Version = rawBasisFrage.Version;
            rawAnswer.Patientennummer = parameter.Patient.PatientId;

            // Registers newly created answers so they are saved with the rest; an existing entry
            // for the id is kept and not replaced.
            if (!parameter.Answers.AllAnswers.ContainsKey(rawAnswer.Frage_Id)
            )
            {
                parameter.Answers.AllAnswers.Add(rawAnswer.Frage_Id, rawAnswer);
            }

            return rawAnswer;
        }

        /// <summary>
        ///     Prepares each created Answer.
        /// </summary>
        /// <param name="rawBasisFrage">Question to which the answer belongs.</param>
        /// <param name="rawAnswer">Answer to prepare.</param>
        /// <param name="parameter">Parameter from <see cref="IQuestionnairePreparer.Prepare"></see> method.</param>
        protected virtual void PrepareRawAnswer(Question rawBasisFrage, Answer rawAnswer,
            QuestionnairePrepareParameter parameter)
        {
        }

        IEnumerable<IQuestionnaireEntryBlueprint> ConvertQuestion(Question rawBasisFrage, QuestionnairePrepareParameter parameter, bool isQuestionGroup = false)
        {

            // Read before any group filling so sub-questions receive the same wrapped update
            // action as their group.
            var rootAction = parameter.UpdateAction;

            // The answer is fetched, and registered, even for questions skipped below as group
            // members.
            var rawAnswer = GetRawAnswer(rawBasisFrage, parameter);


            var blue = CreateQuestionBlueprints(rawBasisFrage, rawAnswer, parameter, isQuestionGroup);

            foreach (var item in blue)
            {
                // Group filling recursively converts sub-questions, which can in turn contain
                // groups.
                FillBlueprintGroup(item, parameter);
                FillBlueprintUpdateAction(item, rootAction);
                FillBlueprintValues(item, rawBasisFrage, rawAnswer);
                PrepareBlueprint(item, rawBasisFrage, rawAnswer);
            }

            return blue;
        }

        IEnumerable<IQuestionnaireEntryBlueprint> CreateQuestionBlueprints(Question rawBasisFrage,
    Answer rawAnswer, QuestionnairePrepareParameter parameter, bool isQuestionGroup)
        {
            // Questions flagged as group members are emitted only when reached from a group fill
            // (isQuestionGroup true), so they do not also appear at page level.
            if (!isQuestionGroup && IsQuestionInGroup(rawBasisFrage))
                return Enumerable.Empty<IQuestionnaireEntryBlueprint>();

            return _questionPreparer.Prepare(rawBasisFrage, rawAnswer, parameter) ??
                   Enumerable.Empty<IQuestionnaireEntryBlueprint>();
        }

        /// <summary>
        ///     Overide to control if a question should be flaged to be seen as part of a group.
        /// </summary>
        /// <param name="rawBasisFrage">Raw question.</param>
        /// <returns>True if the question is part of a group.</returns>
        protected virtual bool IsQuestionInGroup(Question rawBasisFrage)
        {
            return false;
        }

        void FillBlueprintGroup(IQuestionnaireEntryBlueprint item, QuestionnairePrepareParameter parameter)
        {
            if (item is QuestionnaireVariableGroup.Blueprint variableGroup)
                FillVariableGroup(variableGroup, parameter);

            if (item is QuestionnaireRoomVariableGroup.Blueprint roomGroup)
                FillRoomGroup(roomGroup, parameter);

            if (item is QuestionnaireDiagnosticGroup.Blueprint diagnosticGroup)
                FillDiagnosticGroup(diagnosticGroup, parameter);
        }

        void FillVariableGroup(QuestionnaireVariableGroup.Blueprint group, QuestionnairePrepareParameter parameter)
        {
            foreach (var subquestionMatcher in group.SubQuestions)
            {

                // One sub-question matcher may match several raw questions; all of them are
                // converted and added.
                var subquestions = parameter.RawQuestionnaire.Questions.Where(i => subquestionMatcher.Matches(i));

                if (!subquestions.Any())
                {
                    Logger.Warning($"Group looked for question {subquestionMatcher} that were not found in questionnaire! ");
                    continue;
                }

                // Lazy SelectMany: conversion and answer registration happen only when
                // AddQuestionBlueprints enumerates it.
                var transformedSub = subquestions.SelectMany(q => ConvertQuestion(q, parameter, true));

                group.AddQuestionBlueprints(transformedSub);
            }
        }

        void FillRoomGroup(QuestionnaireRoomVariableGroup.Blueprint group, QuestionnairePrepareParameter parameter)
        {
            foreach (var subquestionMatcher in group.SubQuestions)
            {

                var subquestions = parameter.RawQuestionnaire.Questions.Where(i => subquestionMatcher.Matches(i));

                if (!subquestions.Any())
                {
                    Logger.Warning($"Group looked for question {subquestionMatcher} that were not found in questionnaire! ");
                    continue;
                }

                var transformedSub = subquestions.SelectMany(q => ConvertQuestion(q, parameter, true));

                group.AddQuestionBlueprints(transformedSub);
            }
        }

        void FillDiagnosticGroup(QuestionnaireDiagnosticGroup.Blueprint group, QuestionnairePrepareParameter parameter)
        {
            foreach (var subquestionMatcher in group.SubQuestions)
            {

                var subquestions = parameter.RawQuestionnaire.Questions.Where(i => subquestionMatcher.Matches(i));

                if (!subquestions.Any())
                {
                    Logger.Warning($"Group looked for question {subquestionMatcher} that were not found in questionnaire! ");
                    continue;
                }

                var transformedSub = subquestions.SelectMany(q => ConvertQuestion(q, parameter, true));

                group.AddQuestionBlueprints(transformedSub);
            }
        }

        void FillBlueprintValues(IQuestionnaireEntryBlueprint item, Question rawBasisFrage, Answer rawAnswer)
        {
            if (!(item is TallevioQuestionBlueprint blue))
                return;

            blue.RawAnswer = rawAnswer;
            blue.RawQuestion = rawBasisFrage;
        }

        void FillBlueprintUpdateAction(IQuestionnaireEntryBlueprint item, Action updateAction)
        {
            if (item is TallevioQuestionBlueprint blue)
                blue.UpdateAction = updateAction;

            // Recurses so nested blueprints inside a group also get the action.
            if (item is QuestionnaireGroupBlueprint groupBlueprint)
                foreach (var sub in groupBlueprint)
                    FillBlueprintUpdateAction(sub, updateAction);

            // The main question of a variable, room or diagnostic group is not reached by the
            // recursion above and is set here explicitly.
            if (item is QuestionnaireVariableGroup.Blueprint variableBlueprint)
                variableBlueprint.MainQuestion.UpdateAction = updateAction;

            if (item is QuestionnaireRoomVariableGroup.Blueprint roomBlueprint)
                roomBlueprint.MainQuestion.UpdateAction = updateAction;

            if (item is QuestionnaireDiagnosticGroup.Blueprint diagnosticBlueprint)
                diagnosticBlueprint.MainQuestion.UpdateAction = updateAction;
        }

        /// <summary>
        ///     Derivable function to change certain properties of each blueprint instance.
        /// </summary>
        /// <param name="item">Blueprint item.</param>
        /// <param name="rawBasisFrage">Question of blueprint.</param>
        /// <param name="rawAnswer">Answer of blueprint.</param>
        protected virtual void PrepareBlueprint(IQuestionnaireEntryBlueprint item, Question rawBasisFrage,
            Answer rawAnswer)
        {
        }


        /// <summary>
        ///     First of possible two possibilities to modify answers before each answer is created. If added changes here, reorder
        ///     answers in th second function <see cref="LastChance"></see>.
        /// </summary>
        /// <param name="rawblocks">Blocks.</param>
        /// <param name="toPrepare">Questionnaire.</param>
        public virtual void FirstChancePrePrepareHook(List<IGrouping<string, Question>> rawblocks, QuestionnairePrepareParameter toPrepare)
        {
        }


        /// <summary>
        ///     Reorder Answers after they are prepared in their blocks.
        /// </summary>
        /// <param name="questionnaire">Questionnaire.</param>
        public virtual void LastChance(TallevioQuestionnaire questionnaire)
        {
        }

        /// <summary>
        ///     Connects Dates for start and end time.
        /// </summary>
        /// <param name="questionnaire">Questionnaire.</param>
        /// <param name="aMatcher">First Question Matcher.</param>
        /// <param name="bMatcher">Second Question Matcher.</param>
        /// <param name="validator">Validation function.</param>
        protected static void ConnectDates(TallevioQuestionnaire questionnaire, IQuestionMatcher aMatcher,
            IQuestionMatcher bMatcher, QuestionnaireDateInput.DateValidator validator)
        {
            var aUhrzeit = questionnaire.FindField<QuestionnaireDateInput>(aMatcher);
            var bUhrzeit = questionnaire.FindField<QuestionnaireDateInput>(bMatcher);
            // Missing either field only logs and leaves both unconnected.
            if (aUhrzeit == null || bUhrzeit == null)
            {
                Logger.Warning("Not connected!");
                return;
            }

            aUhrzeit.ConnectOtherDateField(bUhrzeit, validator);
        }

        /// <summary>
        ///     Extension to add Source Extensions to blueprints.
        /// </summary>
        /// <param name="blueprint">Blueprint of an Item.</param>
        /// <param name="rawBasisFrage">Raw Question about the Blueprint.</param>
        /// <param name="exceptions">Ids of each Raw Question.</param>
        public void UseExtension1(TallevioQuestionBlueprint blueprint, Question rawBasisFrage, HashSet<long> exceptions)
        {
            // Only blueprints whose raw question id is in the set are marked; others keep their
            // current Source.
            if (exceptions.Contains(rawBasisFrage.Id))
                blueprint.Source = AnswerSource.Extension1;
        }
        
        readonly IQuestionPreparer _questionPreparer;
    }
}
