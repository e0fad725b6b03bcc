/*
 * Implements the DorraNex printer interface on top of the static Bluetooth helper. Zebra printers
 * receive text in batches through BluetoothPrintTask, and other printers receive text line by line
 * over a port opened and closed around the job.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraviRia.Helpers
{
    public class Printer : DorraNex.Utils.IPrinter
    {
        /// <summary>
        /// Static, so the printer type read on the first IsZebraPrinter call is reused for the rest
        /// of the process, even if the setting changes.
        /// </summary>
        static bool? _isZebra;

        public void OpenPort()
        {
            Bluetooth.OpenBT();
        }
        public void ClosePort()
        {
            Bluetooth.CloseBT();
        }
        public void PrintLine(string line)
        {
            Bluetooth.SendLine(line);
        }
        public void PrintLine(string line, bool centrar)
        {
            Bluetooth.SendLine(line, centrar);
        }
        public void PrintLines(List<string> lines)
        {
            // A missing printer name is rejected before the printer type is read.
            if (string.IsNullOrWhiteSpace(DorraNex.BL.SettingsBL.GetPrinterName()))
            {
                throw new DorraNex.BusinessException("No se ha configurado ninguna impresora en las preferencias. \r\nFavor Verificar.");
            }
            else if (!IsZebraPrinter())
            {
                ImprimirGenerica(lines);
                return;
            }
            else
            {
                // Zebra output goes in blocks of 10 lines, each joined with CRLF and stripped of
                // accents. For example, 25 lines become batches of 10, 10 and 5, each followed by
                // a one-second pause.
                int cuenta = 10;
                int iteracion = 0;
                var lineasActuales = lines.Skip(iteracion).Take(cuenta);
                while (lineasActuales.Count() > 0)
                {
                    string textoCompleto = string.Join("\r\n", lineasActuales) + "\r\n";
                    textoCompleto = Bluetooth.RemoveAccentedChars(textoCompleto);
                    BluetoothPrintTask impresion = new BluetoothPrintTask();
                    impresion.Imprimir(textoCompleto);
                    System.Threading.Thread.Sleep(1000);
                    iteracion += cuenta;
                    lineasActuales = lines.Skip(iteracion).Take(cuenta);
                }
            }
        }

        void ImprimirGenerica(List<string> lines)
        {
            // The port is opened here and always closed in finally, so a failing line still
            // releases the Bluetooth connection before the exception is rethrown.
            Bluetooth.OpenBT();
            try
            {
                foreach (var item in lines)
                {
                    Bluetooth.SendLineaGenerica(item);
                }
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                throw;
            }
            finally
            {
                Bluetooth.CloseBT();
            }
        }

        public void PrintZebra(string s)
        {
            Bluetooth.SendData(s);
        }

        public bool IsZebraPrinter()
        {
            if (_isZebra == null)
            {
                var printerType = DorraNex.BL.SettingsBL.GetPrinterType();
                // An empty printer type throws and leaves _isZebra null, so the next call reads
                // the setting again.
                if (string.IsNullOrWhiteSpace(printerType))
                {
                    throw new DorraNex.BusinessException("Por favor configure la impresora en la opción 'Preferencias'.");
                }
                _isZebra = printerType == "Zebra";
            }
            return _isZebra.Value;
        }
    }
}
