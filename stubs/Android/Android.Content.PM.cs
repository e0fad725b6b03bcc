// Stand-in for Android.Content.PM (Mono.Android): package info read from AndroidManifest.xml, and the enums the app names.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum LaunchMode { SingleTask = 2 }

    public enum ScreenOrientation { Portrait = 1 }

    public enum Permission { Granted = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instancia = new PackageManager();
        static readonly XNamespace _android = "http://schemas.android.com/apk/res/android";
        PackageInfo _info;

        internal string Paquete => Info.PackageName;

        PackageInfo Info
        {
            get
            {
                if (_info == null)
                {
                    string archivo = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
                    var raiz = File.Exists(archivo) ? XDocument.Load(archivo).Root : new XElement("manifest");
                    _info = new PackageInfo {
                        PackageName = (string)raiz.Attribute("package") ?? "app",
                        VersionName = (string)raiz.Attribute(_android + "versionName") ?? "1.0"
                    };
                }
                return _info;
            }
        }

        /// <summary>
        /// Both arguments are ignored: an unknown package gives this app's info here, where Android
        /// throws NameNotFoundException.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) => Info;
    }
}
