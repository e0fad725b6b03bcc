// Stand-in for Android.OS (Mono.Android): Bundle, IBinder and the storage directory (the phone's HOME).
using System;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> _valores = new System.Collections.Generic.Dictionary<string, object>();

        public Bundle() { }

        public void PutString(string key, string value) => _valores[key] = value;
        public void PutInt(string key, int value) => _valores[key] = value;
        public void PutBoolean(string key, bool value) => _valores[key] = value;
        /// <summary>
        /// A key holding another type throws here; Android returns the default instead.
        /// </summary>
        public string GetString(string key) => _valores.TryGetValue(key, out var v) ? (string)v : null;
        public int GetInt(string key) => _valores.TryGetValue(key, out var v) ? (int)v : 0;
        public bool GetBoolean(string key) => _valores.TryGetValue(key, out var v) && (bool)v;
    }

    public interface IBinder { }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory =>
            new Java.IO.File(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
    }
}
