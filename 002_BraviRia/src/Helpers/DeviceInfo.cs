/*
 * Android implementation of IDeviceInfo, bound in the app container. It reads the telephony device
 * ID and forwards connectivity checks to Conectividad.
 */
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Telephony;
using DorraNex;

namespace BraviRia.Helpers
{
    public class DeviceInfo : IDeviceInfo
    {
        public DeviceInfo()
        {       
        }

        public string GetDeviceID()
        {
            var telephonyManager = (TelephonyManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.TelephonyService);

            return telephonyManager.DeviceId;
        }

        /// <summary>
        /// Fixed to false, so DeviceName always returns "Android Device".
        /// </summary>
        public bool IsRunningOnEmulator => false;

        public string DeviceName => IsRunningOnEmulator ? "Android Emulator" : "Android Device";

        public bool IsInternetOn()
        {
            return Conectividad.EstaConectado(Android.App.Application.Context);
        }

        public bool HostEsAlcanzable(string host)
        {
            return Conectividad.HostEsAlcanzable(host);
        }
    }
}
