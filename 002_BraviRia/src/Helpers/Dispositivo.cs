using Android.Content;
using Android.Telephony;
using Java.Util;
using System;
using System.Net.NetworkInformation;

namespace BraviRia.Helpers
{
    /// <summary>
    /// Static helpers that read identifiers from the device running the app. Each one needs a
    /// Context to reach the system services.
    /// </summary>
    public class Dispositivo
    {
        /*
         * Obtiene el imei del dispositiov en el que se está ejecutando el mvil
         */
        public static String ObtenerImei(Context contexto)
        {
            // The telephony service gives the IMEI. The Wi-Fi MAC address is used only when the
            // device id is empty.
            TelephonyManager telephonyManager = (TelephonyManager)contexto.GetSystemService(Context.TelephonyService);
            String deviceid = telephonyManager.DeviceId;
            deviceid = deviceid ?? "";

            String IMEI = "";
            if (deviceid.Length > 0)
            {
                IMEI = deviceid;
            }
            else
            {
                IMEI = ObtenerMacWifi(contexto).ToLower();
            }

            return IMEI;
        }

        /*
         * Obtiene la mac wifi del dispositivo que esta ejecutando el mvil
         */
        public static String ObtenerMacWifi(Context contexto)
        {
            // The value comes from the current Wi-Fi connection info, so it reflects whatever the
            // platform reports for that connection.
            Android.Net.Wifi.WifiManager wfm = (Android.Net.Wifi.WifiManager)contexto.GetSystemService(Context.WifiService);
            return wfm.ConnectionInfo.MacAddress;
        }

        /*
         * Obtiene el numero de serie de la Sim del dispositivo
         */
        public static String ObtenerSerieSim(Context contexto)
        {
            TelephonyManager telephonyManager = (TelephonyManager)contexto.GetSystemService(Context.TelephonyService);

            // When the platform returns no SIM serial, "N/A" is returned instead of null, so
            // callers always get a string.
            return telephonyManager.SimSerialNumber ?? "N/A";
        }

        /*
         * Obtiene la informacion del dispositivo y del sistema y lo manda como mensajes al debug
         */
        public static void ObtenerInformacionDispositivo()
        {
            // All Java system properties are built into one string and written as a single verbose
            // log entry under the "Melrora" tag.
            String sCadena = "";

            sCadena += "Propiedades del Sistema\n";
            sCadena += "-------------\n";
            Java.Util.Properties prop = Java.Lang.JavaSystem.Properties;
            IEnumeration propiedades = prop.PropertyNames();
            while (propiedades.HasMoreElements)
            {
                string strKey = (string)propiedades.NextElement();
                string strValue = prop.GetProperty(strKey);
                sCadena = sCadena + strKey + ": " + strValue + "\n";
            }
            Android.Util.Log.Verbose("Melrora", sCadena);
        }
    }
}
