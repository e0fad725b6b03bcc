/*
 * Sends a whole string to the Bluetooth printer named in preferences in one go, with a fresh
 * connection for each call. Each print method first runs FindBt to pick the bonded device whose
 * name matches the first PreferenciasDTO row. It then drops any stream or socket left over, opens
 * an insecure RFCOMM socket, writes the ASCII bytes, flushes and closes. The result is false when
 * no device was found or when connecting or writing throws. A missing preference or an unmatched
 * name instead throws PrinterException out of FindBt, outside the try. Imprimir and Imprimir2
 * differ only in the pause after connecting.
 */
using Android.Bluetooth;
using DorraNex;
using DorraNex.Database;
using System;
using System.Linq;

namespace BraviRia.Helpers
{
    public class BluetoothPrintTask
    {
        /// <summary>
        /// Per-instance connection state. Each print call resets the stream and socket first and
        /// nulls them again after writing.
        /// </summary>
        System.IO.Stream _mmOutputStream;

        BluetoothAdapter _mBluetoothAdapter;
        BluetoothSocket _mmSocket;
        /// <summary>
        /// Assigned only by FindBt on a name match and never cleared, so a device found on an
        /// earlier call stays in place.
        /// </summary>
        BluetoothDevice _mmDevice;

        public bool Imprimir2(string cadena)
        {
            //Verifica bluetooth encendido
            FindBt();

            if (_mmOutputStream != null)
            {
                _mmOutputStream.Close();
                _mmOutputStream = null;
            }
            if (_mmSocket != null && _mmSocket.IsConnected)
            {
                _mmSocket.Close();
                _mmSocket = null;
            }

            //Device not found
            if (_mmDevice == null)
            {
                return false;
            }

            try
            {
                //Standard SerialPortService ID
                Java.Util.UUID uuid = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805f9b34fb");
                _mmSocket = _mmDevice.CreateInsecureRfcommSocketToServiceRecord(uuid);
                if (!_mmSocket.IsConnected)
                {
                    _mmSocket.Connect();
                    // Spins while the counter is positive or the socket is not yet connected, so
                    // it runs at least 3000 iterations.
                    for (int ciclo1 = 3000; !_mmSocket.IsConnected || ciclo1 > 0; ciclo1--)
                    {
                    }
                    // A 50 ms pause before taking the stream; Imprimir waits 1000 ms here.
                    System.Threading.Thread.Sleep(50);
                }
                _mmOutputStream = _mmSocket.OutputStream;

                var buffer = GetBytes(cadena);
                _mmOutputStream.Write(buffer, 0, buffer.Length);
                _mmOutputStream.Flush();
                _mmOutputStream.Close();
                _mmSocket.Close();
                _mmOutputStream = null;
                _mmSocket = null;

                return true;
            }
            catch (Exception ex)
            {
                // Any connect or write failure is reported only as false, with no message.
                return false;
            }
        }

        public bool Imprimir(string cadena)
        {
            //Verifica bluetooth encendido
            FindBt();

            if (_mmOutputStream != null)
            {
                _mmOutputStream.Close();
                _mmOutputStream = null;
            }
            if (_mmSocket != null && _mmSocket.IsConnected)
            {
                _mmSocket.Close();
                _mmSocket = null;
            }

            //Device not found
            if (_mmDevice == null)
            {
                return false;
            }

            try
            {
                //Standard SerialPortService ID
                Java.Util.UUID uuid = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805f9b34fb");
                _mmSocket = _mmDevice.CreateInsecureRfcommSocketToServiceRecord(uuid);
                if (!_mmSocket.IsConnected)
                {
                    _mmSocket.Connect();
                    for (int ciclo1 = 3000; !_mmSocket.IsConnected || ciclo1 > 0; ciclo1--)
                    {
                    }
                    // A one-second pause after connecting.
                    System.Threading.Thread.Sleep(1000);
                }
                _mmOutputStream = _mmSocket.OutputStream;

                var buffer = GetBytes(cadena);
                _mmOutputStream.Write(buffer, 0, buffer.Length);
                _mmOutputStream.Flush();
                _mmOutputStream.Close();
                _mmSocket.Close();
                _mmOutputStream = null;
                _mmSocket = null;

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// One byte a character, as the generic path sends; the text comes without accents.
        /// </summary>
        static byte[] GetBytes(string str)
        {
            // Any character outside ASCII becomes '?'.
            return System.Text.Encoding.ASCII.GetBytes(str);
        }

        public void FindBt()
        {
            // When the adapter is missing or disabled, nothing is assigned and nothing is thrown.
            // The print methods then return false unless a device was found on an earlier call.
            _mBluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            if (_mBluetoothAdapter != null)
            {
                if (_mBluetoothAdapter.IsEnabled)
                {
                    var pref = App.Db.Table<PreferenciasDTO>().FirstOrDefault();
                    if (pref == null || string.IsNullOrWhiteSpace(pref.PrinterName))
                    {
                        throw new PrinterException("No se ha definido la impresora en las preferencias de la aplicación.");
                    }

                    var pairedDevices = _mBluetoothAdapter.BondedDevices;
                    if (pairedDevices.Count > 0)
                    {
                        // Takes the first bonded device whose name exactly equals the preference.
                        // With no bonded devices at all, the name check is skipped without
                        // throwing.
                        var device = pairedDevices.Where(bluetoothDevice => bluetoothDevice.Name == pref.PrinterName);
                        foreach (var bluetoothDevice in device)
                        {
                            _mmDevice = bluetoothDevice;
                            break;
                        }

                        if (_mmDevice == null)
                        {
                            throw new PrinterException($"No se encontró una impresora con el nombre '{pref.PrinterName}'. Revisar en las preferencias.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes the stream if there is one, and the socket only while it is connected. The fields
        /// keep their references.
        /// </summary>
        private void CloseBt()
        {
            _mmOutputStream?.Close();

            if (_mmSocket != null && _mmSocket.IsConnected)
            {
                _mmSocket.Close();
            }
        }
    }
}
