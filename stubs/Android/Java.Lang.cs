// Stands in for Java.Lang (Mono.Android), all but Object: Exception, Thread, JavaSystem.
using System;

namespace Java.Lang
{
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception innerException) : base(message, innerException) { }
    }

    public class Thread : Object
    {
        public static void Sleep(long millis)
        {
            System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));
        }
    }

    public class JavaSystem : Object
    {
        public static Java.Util.Properties Properties
        {
            get {
                var propiedades = new Java.Util.Properties();
                // This is the .NET platform name, such as Unix, not Java's operating-system name.
                propiedades.SetProperty("os.name", Environment.OSVersion.Platform.ToString());
                propiedades.SetProperty("os.version", Environment.OSVersion.VersionString);
                propiedades.SetProperty("user.home", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
                propiedades.SetProperty("user.dir", Environment.CurrentDirectory);
                propiedades.SetProperty("java.io.tmpdir", System.IO.Path.GetTempPath());
                propiedades.SetProperty("file.separator", System.IO.Path.DirectorySeparatorChar.ToString());
                propiedades.SetProperty("line.separator", Environment.NewLine);
                return propiedades;
            }
        }
    }
}
