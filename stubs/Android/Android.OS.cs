// Stand-in for Android.OS (Mono.Android): Bundle, IBinder and the storage directory (the phone's HOME).
using System;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        public Bundle() { }
    }

    public interface IBinder { }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory =>
            new Java.IO.File(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
    }
}
