// Stands in for Android.Provider (Mono.Android): system settings (airplane mode off) and MediaStore.
namespace Android.Provider
{
    public class Settings : Java.Lang.Object
    {
        public class NameValueTable : Java.Lang.Object
        {
            public static int GetInt(Android.Content.ContentResolver cr, string name, int def)
            {
                return def;
            }
        }

        public class System : NameValueTable
        {
        }
    }

    public sealed class MediaStore : Java.Lang.Object
    {
    }
}
