/*
 * Base for activities that supply LayoutResource: OnCreate inflates that layout and, when it
 * contains a toolBar view, installs that view as the action bar with the up button enabled.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace BraviRia.Activities
{
    public abstract class BaseActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        protected abstract int LayoutResource { get; }

        /// <summary>
        /// Stays null when the layout has no toolBar view, because the action bar setup below is
        /// then skipped.
        /// </summary>
        public new AndroidX.AppCompat.Widget.Toolbar Toolbar { get; set; }

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(LayoutResource);

            Toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolBar);
            if(Toolbar != null)
            {
                SetSupportActionBar(Toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeButtonEnabled(true);
            }
        }

        protected int ActionBarIcon
        {
            set
            {
                Toolbar.SetNavigationIcon(value);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
        }
    }
}
