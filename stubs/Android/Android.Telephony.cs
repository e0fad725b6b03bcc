// Stands in for Android.Telephony (Mono.Android): a phone without SIM data.
namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public static TelephonyManager FromContext(Android.Content.Context context)
        {
            return new TelephonyManager();
        }

        /// <summary>
        /// Android checks the phone-state permission and may throw; this never does.
        /// </summary>
        public string DeviceId => "000000000000000";

        public string SimSerialNumber => null;

        public NetworkType NetworkType => NetworkType.Unknown;
    }

    public enum NetworkType
    {
        Unknown = 0,
        Gprs = 1,
        Edge = 2,
        Umts = 3,
        Cdma = 4,
        Evdo0 = 5,
        EvdoA = 6,
        OneXrtt = 7,
        Hsdpa = 8,
        Hsupa = 9,
        Hspa = 10,
        Iden = 11,
        EvdoB = 12,
        Lte = 13,
        Ehrpd = 14,
        Hspap = 15
    }
}
