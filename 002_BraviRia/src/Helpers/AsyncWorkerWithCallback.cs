/*
 * Declares an empty helper class in BraviRia.Helpers with no members.
 */
using Android.Content;
using Android.OS;
using Android.Widget;

namespace BraviRia.Helpers
{
    public class AsyncWorkerWithCallback
    {
    }
}
