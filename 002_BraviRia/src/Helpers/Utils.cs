/*
 * Builds fixed-width 48-column text reports (sales, overdue lots and collections) as line lists
 * and sends each list to DorraNex.App.Printer.PrintLines. Every report follows the same pattern.
 * The company name and title are centred, then header rows, then fixed-width data rows built by
 * padding and then truncating each field. A null text field throws NullReferenceException when
 * padded.
 */
using Android;
using DorraNex;
using DorraNex.BL;
using DorraNex.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraviRia.Helpers
{
    public class Utils
    {
        public static void ImprimirVentasRAW(string tipo, List<MobileDataModel.CVenta> lista)
        {
            var lineas = new List<string>();
            lineas.Add("");

            string titulo = "";
            // Only "D", "S" and "M" give a title. Any other code leaves the centred title line
            // blank.
            if (tipo == "D")
                titulo = "Ventas del Día";
            if (tipo == "S")
                titulo = "Ventas de la Semana";
            if (tipo == "M")
                titulo = "Ventas del Mes";

            var texto2 = DorraNex.Globals.Params["MOB_NOMBRE_EMPRESA"].Valor.ToString();
            // Padding to 24 plus half the length centres text in 48 columns. "Ventas del Mes" (14
            // characters) is padded to 31, giving 17 leading spaces.
            texto2 = texto2.PadLeft(24 + texto2.Length / 2, ' ');
            lineas.Add(texto2);

            var texto3 = titulo;
            texto3 = titulo.PadLeft(24 + texto3.Length / 2, ' ');
            lineas.Add(texto3);

            lineas.Add(string.Format("{0:N0} pedidos facturados.", lista.Count));
            lineas.Add("------------------------------------------------");

            lineas.Add(string.Format("Fecha de Impresión: {0:g}", DateTime.Now));
            lineas.Add(string.Format("Vendedor: {0}", AutenticacionBL.Usuario.Nombre));
            lineas.Add("");

            lineas.Add("------------------------------------------------");
            lineas.Add("Pedido  Fecha    Cliente                   Total");
            lineas.Add("------------------------------------------------");

            foreach (var pedido in lista)
            {
                var texto = "";
                // Columns are 8, 9, 20 and 11 characters, 48 in all. Padding then truncating keeps
                // each column exact even when a value is too long.
                texto += pedido.NumeroCentral.PadRight(8, ' ').Substring(0, 8);
                texto += pedido.Fecha.PadRight(9, ' ').Substring(0, 9);
                texto += pedido.NombreCliente.PadRight(20, ' ').Substring(0, 20);
                // N2 uses the current culture here, unlike the collections report, which formats
                // with InvariantCulture.
                texto += pedido.Total.ToString("N2").PadLeft(11, ' ').Substring(0, 11);
                lineas.Add(texto);
            }

            lineas.Add("------------------------------------------------");
            // The total is padded to 15 and the whole "Total:" string to 48, so the line ends at
            // the right margin.
            lineas.Add(("Total:" + lista.Sum(x => x.Total).ToString("N2").PadLeft(15, ' ')).PadLeft(48, ' '));
            lineas.Add("");
            lineas.Add("");
            lineas.Add("");

            DorraNex.App.Printer.PrintLines(lineas);
        }
        internal static void ImprimirVencidos(string cliente, string titulo, List<ConsultaVencidoVM> lista)
        {
            var lineas = new List<string>();
            lineas.Add("");

            var texto2 = DorraNex.Globals.Params["MOB_NOMBRE_EMPRESA"].Valor.ToString();
            texto2 = texto2.PadLeft(24 + texto2.Length / 2, ' ');
            lineas.Add(texto2);

            var texto3 = titulo;
            texto3 = titulo.PadLeft(24 + texto3.Length / 2, ' ');
            lineas.Add(texto3);

            lineas.Add("------------------------------------------------");


            var rcliente = cliente;
            string linea1 = rcliente;
            string linea2 = "";
            string linea3 = "";
            // A client name over 40 characters is split at the last space within the first 40,
            // or at 40 when there is none, giving up to three lines. Anything past the third line
            // stays on it.
            if (rcliente.Length > 40)
            {
                // Example: a 50-character name whose last space in the first 40 is at index 35
                // gives linea1 the first 35 characters and linea2 the last 15. The leading space
                // is removed by Trim when printed.
                var cuenta = rcliente.Substring(0, 40).LastIndexOf(' ');
                if (cuenta < 0) cuenta = 40;
                linea1 = rcliente.Substring(0, cuenta);
                linea2 = rcliente.Substring(cuenta, rcliente.Length - cuenta);
                rcliente = linea2;
                if (linea2.Length > 40)
                {
                    // linea2 starts with the space it was split at. If that is its only space
                    // within 40, linea2 becomes empty and is skipped, and the rest goes to linea3.
                    cuenta = rcliente.Substring(0, 40).LastIndexOf(' ');
                    if (cuenta < 0) cuenta = 40;
                    linea2 = rcliente.Substring(0, cuenta);
                    linea3 = rcliente.Substring(cuenta, rcliente.Length - cuenta);
                }
            }

            lineas.Add("Cliente : " + linea1.Trim());
            if (linea2.Length > 0)
            {
                // Ten spaces line continuation lines up under the text after "Cliente : ".
                lineas.Add("          " + linea2.Trim());
            }
            if (linea3.Length > 0)
            {
                lineas.Add("          " + linea3.Trim());
            }
            lineas.Add("Productos");
            lineas.Add("------------------------------------------------");

            foreach (var producto in lista)
            {
                lineas.Add(producto.Producto);
                lineas.Add("Lote          Vence    Pedido        DPV     DPD");
                lineas.Add("------------------------------------------------");
                foreach (var lote in producto.Lotes)
                {
                    var texto = "";
                    // Lot rows use widths 13, 8, 13, 5 and 5 with single spaces between them, 48
                    // in all. DPV is left-aligned and DPD right-aligned.
                    texto += lote.Lote.PadRight(13, ' ').Substring(0, 13) + " ";
                    texto += lote.Vence.PadRight(8, ' ').Substring(0, 8) + " ";
                    texto += lote.NumeroPedido.PadRight(13, ' ').Substring(0, 13) + " ";
                    texto += lote.Dpv.ToString("N0").PadRight(5, ' ').Substring(0, 5) + " ";
                    texto += lote.Dpd.ToString("N0").PadLeft(5, ' ').Substring(0, 5);
                    lineas.Add(texto);
                }
                lineas.Add("");
            }

            lineas.Add("------------------------------------------------");

            lineas.Add("* DPV: Días Para Vencerse");
            lineas.Add("* DPD: Días Para Devolver");
            lineas.Add("");

            lineas.Add("");
            lineas.Add("");
            DorraNex.App.Printer.PrintLines(lineas);
        }


        public static void ImprimirCobrosRAW(string titulo, List<MobileDataModel.CCobro> listaCobro, List<MobileDataModel.CFormaPago> listaPagos)
        {
            var lineas = new List<string>();
            var texto = "";
            lineas.Add("");

            var texto2 = DorraNex.Globals.Params["MOB_NOMBRE_EMPRESA"].Valor.ToString();
            texto2 = texto2.PadLeft(24 + texto2.Length / 2, ' ');
            lineas.Add(texto2);

            var texto3 = titulo;
            texto3 = titulo.PadLeft(24 + texto3.Length / 2, ' ');
            lineas.Add(texto3);
            lineas.Add("------------------------------------------------");

            lineas.Add(string.Format("Fecha de Impresión: {0:g}", DateTime.Now));
            lineas.Add(string.Format("Colector: {0}", AutenticacionBL.Usuario.Nombre));
            lineas.Add("");

            lineas.Add("------------------------------------------------");
            lineas.Add("Recibo  Fecha    Cliente                   Total");
            lineas.Add("------------------------------------------------");

            foreach (var cobro in listaCobro)
            {
                texto = "";
                texto += cobro.NumeroCentral.PadRight(8, ' ').Substring(0, 8);
                texto += cobro.Fecha.PadRight(9, ' ').Substring(0, 9);
                texto += cobro.NombreCliente.PadRight(20, ' ').Substring(0, 20);
                // InvariantCulture fixes the separators, so 1234.5 always prints as "1,234.50"
                // whatever the device language.
                texto += cobro.TotalRecibo.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(11, ' ').Substring(0, 11);
                lineas.Add(texto);
            }

            lineas.Add("------------------------------------------------");
            // The count text is cut to 30 columns and the summed total is padded to 18, so the
            // summary fills exactly 48.
            texto = string.Format(
                "{0:N0} recibos pagados.",
                listaCobro.Count)
                .PadRight(30, ' ').Substring(0, 30);
            texto += listaCobro.Sum(x => x.TotalRecibo).ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(18, ' ')
                .PadLeft(18, ' ');
            lineas.Add(texto);

            lineas.Add("");
            lineas.Add("------------------------------------------------");
            lineas.Add("Forma Pago     Moneda        Monto     Monto Nac");
            lineas.Add("------------------------------------------------");

            foreach (var cobro in listaPagos)
            {
                texto = "";
                // Payment rows use widths 14, 6, 12 and 13 with single spaces between them, 48 in
                // all.
                texto += cobro.DescFormaPago.PadRight(14, ' ').Substring(0, 14) + " ";
                texto += cobro.DescMoneda.PadRight(6, ' ').Substring(0, 6) + " ";
                texto += cobro.Monto.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(12, ' ').Substring(0, 12) + " ";
                texto += cobro.MontoNacional.ToString("N2", System.Globalization.CultureInfo.InvariantCulture).PadLeft(13, ' ').Substring(0, 13);
                lineas.Add(texto);
            }

            lineas.Add("------------------------------------------------");
            lineas.Add("");
            lineas.Add("");
            lineas.Add("");

            DorraNex.App.Printer.PrintLines(lineas);
        }



    }
}
