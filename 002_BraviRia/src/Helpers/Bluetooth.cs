/*
 * Drives one shared Bluetooth printer connection held in static fields. OpenBT reads the printer
 * name from the first PreferenciasDTO row, picks the bonded device with that exact name, opens an
 * RFCOMM socket and keeps its output stream. The send methods then write to that stream, and
 * CloseBT closes it. Callers must call OpenBT before any send and CloseBT before opening again,
 * since a second OpenBT throws. SendLine routes text by device name to Zend (CRLF, ASCII) or Send
 * (LF, UTF-8), and both strip accents first; SendData writes raw ASCII.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.IO;
using DorraNex;
using DorraNex.Database;

namespace BraviRia.Helpers
{
    public class Bluetooth
    {
        static BluetoothAdapter mBluetoothAdapter;
        static BluetoothSocket mmSocket;
        static BluetoothDevice mmDevice;
        static System.IO.Stream mmOutputStream;
        /// <summary>
        /// Set to true only after OpenBT connects, and back to false only when CloseBT closes both
        /// the stream and the socket.
        /// </summary>
        static bool isOpened = false;

        /// <summary>
        /// Returns every bonded device, not only printers, and an empty list when none are paired.
        /// </summary>
        public static List<BluetoothDevice> GetPrinters()
        {
            List<BluetoothDevice> printers = new List<BluetoothDevice>();

            try
            {
                mBluetoothAdapter = BluetoothAdapter.DefaultAdapter;
                if (mBluetoothAdapter == null)
                {
                    throw new PrinterException("No fue posible conectarse con el puerto Bluetooth.");
                }
                var pairedDevices = mBluetoothAdapter.BondedDevices;
                if (pairedDevices.Count > 0)
                {
                    foreach (BluetoothDevice device in pairedDevices)
                    {
                        printers.Add(device);
                    }
                }
            }
            catch (Exception e)
            {
                // The PrinterException thrown for a missing adapter is caught here too, so callers
                // only ever receive this message.
                throw new PrinterException("No se ha encontrado ningún dispositivo o el puerto Bluetooth no está habilitado. \r\nPor favor Verifique.");
            }

            return printers;
        }

        /// <summary>
        /// Writes ASCII bytes with no accent removal and no line ending, then blocks the thread for
        /// one second.
        /// </summary>
        internal static void SendData(string data)
        {
            byte[] buffer = Encoding.ASCII.GetBytes(data);
            mmOutputStream.Write(buffer, 0, buffer.Length);
            Java.Lang.Thread.Sleep(1000);
        }

        public static void OpenBT()
        {
            if (isOpened)
            {
                throw new PrinterException("Ya existe una conexión abierta con el puerto Bluetooth.");
            }

            try
            {
                // Only the first preferences row is read.
                var pref = App.Db.Table<PreferenciasDTO>().FirstOrDefault();
                if (pref == null || string.IsNullOrWhiteSpace(pref.PrinterName))
                {
                    throw new PrinterException("No se ha definido la impresora en las preferencias de la aplicación.");
                }

                // Busca impresora por nombre
                var impresora = GetPrinters().FirstOrDefault(x => x.Name == pref.PrinterName);
                
                if (impresora == null)
                {
                    throw new PrinterException($"No se encontró una impresora con el nombre '{pref.PrinterName}'. Revisar en las preferencias.");
                }
                mmDevice = impresora;

                // Standard SerialPortService ID
                Java.Util.UUID uuid = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805f9b34fb");
                mmSocket = mmDevice.CreateRfcommSocketToServiceRecord(uuid);
                mmSocket.Connect();
                // Waits one second after Connect before taking the output stream.
                Java.Lang.Thread.Sleep(1000);
                mmOutputStream = mmSocket.OutputStream;
                isOpened = true;
            }
            catch (Exception e)
            {
                // This also catches the preference and lookup PrinterExceptions, so every failure
                // surfaces with this one message and isOpened stays false.
                throw new PrinterException("No fue posible establecer conexión con el puerto Bluetooth.");
            }
        }

        public static bool IsZebraPrinter()
        {
            // The match ignores case. mmDevice is null until OpenBT has found a device.
            return mmDevice.Name.ToUpper().Contains("ZEBRA");
        }
        /// <summary>
        /// Maps only the listed accented vowels, ñ and ü to plain letters; other non-ASCII
        /// characters pass through unchanged.
        /// </summary>
        public static string RemoveAccentedChars(string data)
        {
            return data
            .Replace('á', 'a')
            .Replace('é', 'e')
            .Replace('í', 'i')
            .Replace('ó', 'o')
            .Replace('ú', 'u')
            .Replace('Á', 'A')
            .Replace('É', 'E')
            .Replace('Í', 'I')
            .Replace('Ó', 'O')
            .Replace('Ú', 'U')
            .Replace('ñ', 'n')
            .Replace('Ñ', 'N')
            .Replace('ü', 'u');
        }
        public static void Zend(String data)
        {
            // Lines end in CRLF, and any character outside ASCII becomes '?' when encoded. Each
            // line is followed by a 10 ms pause.
            data = RemoveAccentedChars(data);
            data += "\r\n";

            mmOutputStream.Write(Encoding.ASCII.GetBytes(data), 0, Encoding.ASCII.GetByteCount(data));

            System.Threading.Thread.Sleep(10);
        }

        /// <summary>
        /// Appends LF and encodes as UTF-8, so any character RemoveAccentedChars leaves untouched
        /// goes out as a multi-byte sequence.
        /// </summary>
        private static void Send(String data)
        {
            data += "\n";

            byte[] mBuffer = System.Text.Encoding.UTF8.GetBytes(RemoveAccentedChars(data));

            mmOutputStream.Write(mBuffer, 0, mBuffer.Length);

            System.Threading.Thread.Sleep(10);

        }
        public static void SendLineaGenerica(String data)
        {
            Send(data);
        }
        public static void SendLine(String data)
        {
            SendLine(data, false);
        }
        public static void SendLine(String data, Boolean centrar)
        {
            var impresion = data;
            // Puts the text's middle at column 24. Example: "HOLA" (4 chars) pads to width 26,
            // which adds 22 spaces. Text of 47 or more characters is left as is, because the width
            // is not greater than its length.
            if (centrar) impresion = impresion.PadLeft(24 + impresion.Length / 2, ' ');

            // Unlike IsZebraPrinter, this check is case-sensitive. Matching devices get CRLF and
            // ASCII through Zend; all others get LF and UTF-8 through Send.
            if (mmDevice.Name.Contains("Zebra") || mmDevice.Name.Contains("Selridor"))
            {
                Zend(impresion);
            }
            else
            {
                Send(impresion);
            }
        }

        /// <summary>
        /// Returns quietly when nothing is open. A failing Close propagates and leaves isOpened
        /// true.
        /// </summary>
        public static void CloseBT()
        {
            if (!isOpened)
                return;

            try
            {
                mmOutputStream.Close();
                mmSocket.Close();
                isOpened = false;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
