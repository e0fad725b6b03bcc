/*
 * A ProgressDialog with its title and message set at construction.
 */
using Android.App;
using Android.Content;

namespace BraviRia.Helpers
{
	public class WaitDialog : ProgressDialog
	{
		public WaitDialog(Context context, string title, string message) : base(context)
		{
			SetTitle(title);
			SetMessage(message);
		}
	}
}
