/*
 * Answers network questions from Android system services: airplane mode, whether the active
 * network is connected, whether it is Wi-Fi or mobile, whether it counts as fast, and whether a
 * URL responds. Every connection check starts from ObtenerInformacionRed and treats a null active
 * network as not connected. ConectividadRapida adds the telephony network type and passes both
 * types to ConexionRapida for the speed decision.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Net;
using Android.Provider;
using Android.Telephony;

namespace BraviRia.Helpers
{
    public static class Conectividad
    {
        public static bool EnModoAvion(Context contexto)
        {
            // Nótese que hay que pasarle el 0 como valor por defecto del setting [airplane_mode_on]
            return (Settings.System.GetInt(contexto.ContentResolver, "airplane_mode_on", 0) != 0);
        }

        public static NetworkInfo ObtenerInformacionRed(Context contexto)
        {
            // ActiveNetworkInfo is null when no network is active, so callers must check for null.
            return (contexto.GetSystemService("connectivity") as ConnectivityManager).ActiveNetworkInfo;
        }

        public static bool EstaConectado(Context contexto)
        {
            NetworkInfo informacionRed = Conectividad.ObtenerInformacionRed(contexto);

            return informacionRed != null && informacionRed.IsConnected;
        }

        public static bool ConectadoWifi(Context contexto)
        {
            NetworkInfo informacionRed = Conectividad.ObtenerInformacionRed(contexto);

            return informacionRed != null && informacionRed.IsConnected &&
                informacionRed.Type == ConnectivityType.Wifi;
        }

        public static bool ConectadoRedMovil(Context contexto)
        {
            NetworkInfo informacionRed = Conectividad.ObtenerInformacionRed(contexto);

            return informacionRed != null && informacionRed.IsConnected &&
                informacionRed.Type == ConnectivityType.Mobile;
        }

        public static bool ConectividadRapida(Context contexto)
        {
            NetworkInfo informacionRed = Conectividad.ObtenerInformacionRed(contexto);
            TelephonyManager tm = TelephonyManager.FromContext(contexto);

            return informacionRed != null && informacionRed.IsConnected &&
                Conectividad.ConexionRapida(informacionRed.Type, tm.NetworkType);
        }

        /// <summary>
        /// Wi-Fi is always fast. On mobile, EVDO, the HSPA family, UMTS, eHRPD and LTE count as
        /// fast; 1xRTT, CDMA, EDGE, GPRS, iDEN and unknown do not. Examples: Mobile with Edge gives
        /// false, Mobile with Lte gives true, and any other connection type gives false.
        /// </summary>
        public static bool ConexionRapida(ConnectivityType type, NetworkType subType)
        {
            if (type == ConnectivityType.Wifi)
                return true;

            if (type == ConnectivityType.Mobile)
            {
                switch (subType)
                {
                    case NetworkType.OneXrtt:
                        return false;
                    case NetworkType.Cdma:
                        return false;
                    case NetworkType.Edge:
                        return false;
                    case NetworkType.Evdo0:
                        return true;
                    case NetworkType.EvdoA:
                        return true;
                    case NetworkType.Gprs:
                        return false;
                    case NetworkType.Hsdpa:
                        return true;
                    case NetworkType.Hspa:
                        return true;
                    case NetworkType.Hsupa:
                        return true;
                    case NetworkType.Umts:
                        return true;
                    case NetworkType.Ehrpd:
                        return true;
                    case NetworkType.EvdoB:
                        return true;
                    case NetworkType.Hspap:
                        return true;
                    case NetworkType.Iden:
                        return false;
                    case NetworkType.Lte:
                        return true;
                    case NetworkType.Unknown:
                        return false;
                    default:
                        return false;
                }
            }
            return false;
        }

        public static bool HostEsAlcanzable(string host)
        {
            // An empty or null host counts as unreachable without any network attempt.
            if (string.IsNullOrEmpty(host))
            {
                return false;
            }

            // Starts as true; only the caught failures below turn it false.
            bool esAlcanzable = true;

            // The check runs on a separate thread because Android rejects network access on the
            // main thread. Join then blocks the caller until that thread ends, so the method still
            // waits for the answer.
            var hilo = new System.Threading.Thread(() =>
            {
                try
                {
                    // host must be a full URL with a scheme. Without one, the constructor throws
                    // MalformedURLException, a Java IOException, and the result is false.
                    Java.Net.URL url = new Java.Net.URL(host);
                    var conexion = url.OpenConnection();

                    // Reading ContentLength makes the connection. A server that sends no length,
                    // such as a chunked reply, counts as unreachable.
                    if (conexion.ContentLength == -1)
                    {
                        esAlcanzable = false;
                    }
                }
                catch (Java.Net.UnknownHostException)
                {
                    esAlcanzable = false;
                }
                catch (Java.IO.IOException)
                {
                    esAlcanzable = false;
                }
                catch (System.IO.IOException)
                {
                    esAlcanzable = false;
                }
            });
            hilo.Start();
            hilo.Join();

            return esAlcanzable;
        }
    }
}
