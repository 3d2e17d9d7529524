/*
 * Lets a fragment take toolbar menu clicks; returning true stops further dispatch.
 */
using Android.Views;

namespace AlsaNix.Droid.Activities
{
    public interface IToolbarClickHandler
    {
        bool OnClick(IMenuItem item);
    }
}
