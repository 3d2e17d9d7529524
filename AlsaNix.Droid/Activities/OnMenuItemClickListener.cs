using System;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Prinonor.Common.MvvmCross.ViewModels;

namespace AlsaNix.Droid.Activities
{
    /// <summary>
    /// Adapts a delegate to the Java listener interface. The type parameter is only constrained and
    /// never used inside.
    /// </summary>
    internal class OnMenuItemClickListener<TViewModel> : Java.Lang.Object, Toolbar.IOnMenuItemClickListener
        where TViewModel : CommonViewModel
    {
        private readonly Func<IMenuItem, bool> _menuAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnMenuItemClickListener{TViewModel}" /> class.
        /// </summary>
        /// <param name="menuAction">Menu action to be executed when the click is detected.</param>
        public OnMenuItemClickListener(Func<IMenuItem, bool> menuAction)
        {
            this._menuAction = menuAction;
        }

        /// <inheritdoc />
        public bool OnMenuItemClick(IMenuItem item)
        {
            // Whatever the delegate returns tells the toolbar whether the click was consumed.
            return _menuAction(item);
        }
    }
}
