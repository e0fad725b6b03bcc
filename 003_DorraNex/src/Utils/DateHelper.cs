using System;
using System.Globalization;

namespace DorraNex.Utils
{
    /// <summary>
    /// Dates as integers: int yyyyMMdd, long yyyyMMddHHmmss.
    /// </summary>
    public static class DateHelper
    {
        public static int ToInt(this DateTime fecha)
        {
            return fecha.Year * 10000 + fecha.Month * 100 + fecha.Day;
        }

        public static long ToLong(this DateTime fecha)
        {
            return fecha.ToInt() * 1000000L + fecha.Hour * 10000 + fecha.Minute * 100 + fecha.Second;
        }

        public static DateTime ToDate(this int fecha)
        {
            return ToDate((long)fecha);
        }

        /// <summary>
        /// Takes both widths, since some documents store yyyyMMdd in a long field.
        /// </summary>
        public static DateTime ToDate(this long fecha)
        {
            if (fecha > 99999999)
                return ToDate(fecha / 1000000).Add(new TimeSpan((int)(fecha / 10000 % 100), (int)(fecha / 100 % 100), (int)(fecha % 100)));
            return new DateTime((int)(fecha / 10000), (int)(fecha / 100 % 100), (int)(fecha % 100));
        }

        /// <summary>
        /// Reads a date typed as dd/MM/yyyy.
        /// </summary>
        public static DateTime ParseDate(string fecha)
        {
            DateTime res;
            if (!DateTime.TryParseExact(fecha, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out res))
                throw new FormatException("Fecha inválida. Use el formato dd/mm/aaaa.");
            return res;
        }
    }
}
