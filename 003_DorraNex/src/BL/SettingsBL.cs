/*
 * Keeps a single Settings row in the app database: Inicializar creates it only when none exists,
 * GuardarSettings replaces whatever rows are stored with the given one, and GetSettings reads the
 * first row back. Printer name and type are read from the first PreferenciasDTO row, with blank
 * values returned as null.
 */
using System.Linq;
using DorraNex.Database;

namespace DorraNex.BL
{
    public class SettingsBL
    {
        
        public static void Inicializar()
        {
            Inicializar(null, null);
        }

        public static void Inicializar(string codEmpresa, string urlSrv)
        {
            
            // Returns early when any Settings row exists, so repeated calls never overwrite stored
            // values, even with new arguments.
            if (GetSettings() != null)
                return;

            var set = new Settings();
            set.UltFechaSync = null;
            if (codEmpresa != null)
                set.Empresa = codEmpresa;
            if(urlSrv != null)
                set.UrlServer = urlSrv;

            GuardarSettings(set);

        }

        public static void GuardarSettings(Settings set)
        {
            // Deleting first leaves exactly one Settings row, which is the first row GetSettings
            // returns.
            App.Db.DeleteAll<Settings>();
            App.Db.Insert(set);
        }

        public static Settings GetSettings()
        {
            var al = App.Db.Table<Settings>().ToList();
            if (al.Count > 0)
            {
                return al[0];                
            }
            return null;
        }
        public static string GetPrinterName()
        {
            var pre = App.Db.Table<PreferenciasDTO>().FirstOrDefault();
            if (null == pre || string.IsNullOrWhiteSpace(pre.PrinterName))
            {
                return null;
            }
            return pre.PrinterName;
        }
        public static string GetPrinterType()
        {
            var pre = App.Db.Table<PreferenciasDTO>().FirstOrDefault();
            if (null == pre || string.IsNullOrWhiteSpace(pre.TipoImpresora))
            {
                return null;
            }
            return pre.TipoImpresora;
        }
    }
}
