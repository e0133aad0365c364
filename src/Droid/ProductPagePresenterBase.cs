/*
 * Contract for page presenters: Attach receives the inflated page view, and Detach follows that
 * view's destruction.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Dalvinia.Droid
{
    public abstract class ProductPagePresenterBase
    {
        public abstract void Attach(View rootView);
        public abstract void Detach();
    }
}
