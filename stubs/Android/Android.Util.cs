// Stands in for Android.Util (Mono.Android): Log writes to the debug trace.
namespace Android.Util
{
    public sealed class Log : Java.Lang.Object
    {
        public static int Verbose(string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine(msg, tag);
            return 0;
        }
    }
}
