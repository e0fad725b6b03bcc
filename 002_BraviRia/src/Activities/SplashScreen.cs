/*
 * Launcher entry point in portrait with the splash theme; it only starts LoginActivity, and
 * NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace BraviRia.Activities
{
    [Activity(Label = "Selridor", Icon = "@drawable/ic_launcher", Theme = "@style/Theme.Splash",
		MainLauncher = true, 
		ScreenOrientation = ScreenOrientation.Portrait, 
		NoHistory = true)]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.StartActivity(typeof(LoginActivity));
        }
    }
}
