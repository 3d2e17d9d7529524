/*
 * Base for questionnaire view models that receive a FormParameter through Prepare and keep it
 * across saved state by delegating to its bundle methods.
 */
using MvvmCross.ViewModels;
using AlsaNix.Core.ViewModels.Base;

namespace AlsaNix.Core.ViewModels.Questionnare
{
    public abstract class QuestionnaireParameterBaseViewModel : BaseViewModel, IMvxViewModel<FormParameter>
    {
        #region Public Properties

        public FormParameter Parameter { get; set; }

        #endregion Public Properties

        public void Prepare(FormParameter parameter)
        {
            Parameter = parameter;
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            Parameter.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            // The parameter is rebuilt from the bundle before the base class reloads its own
            // state.
            Parameter = FormParameter.ReloadFromBundle(state);

            base.ReloadFromBundle(state);
        }
    }
}
