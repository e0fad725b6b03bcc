using System;

namespace DorraNex.Utils
{
    /// <summary>
    /// Amount in Spanish words for printed receipts, e.g. 1250.5 gives "MIL DOSCIENTOS CINCUENTA CON 50/100".
    /// </summary>
    public static class Num2let
    {
        /// <summary>
        /// Spanish writes 1 to 29 as single words, so the table runs to 29. "UN" and "VEINTIUN" are
        /// the forms used before MIL, e.g. 21000 gives "VEINTIUN MIL".
        /// </summary>
        private static readonly string[] Unidades = { "", "UN", "DOS", "TRES", "CUATRO", "CINCO", "SEIS", "SIETE", "OCHO", "NUEVE",
            "DIEZ", "ONCE", "DOCE", "TRECE", "CATORCE", "QUINCE", "DIECISEIS", "DIECISIETE", "DIECIOCHO", "DIECINUEVE",
            "VEINTE", "VEINTIUN", "VEINTIDOS", "VEINTITRES", "VEINTICUATRO", "VEINTICINCO", "VEINTISEIS", "VEINTISIETE", "VEINTIOCHO", "VEINTINUEVE" };
        /// <summary>
        /// Tens 0 to 2 are empty because values under 30 never reach this table.
        /// </summary>
        private static readonly string[] Decenas = { "", "", "", "TREINTA", "CUARENTA", "CINCUENTA", "SESENTA", "SETENTA", "OCHENTA", "NOVENTA" };
        private static readonly string[] Centenas = { "", "CIENTO", "DOSCIENTOS", "TRESCIENTOS", "CUATROCIENTOS", "QUINIENTOS",
            "SEISCIENTOS", "SETECIENTOS", "OCHOCIENTOS", "NOVECIENTOS" };

        public static string ToCardinal(decimal monto)
        {
            // Math.Round defaults to banker's rounding: 0.125 gives 0.12 and 0.135 gives 0.14.
            monto = Math.Round(monto, 2);
            long entero = (long)Math.Truncate(monto);
            // After rounding to two places, the fraction times 100 is whole, e.g. 1250.5 gives 50.
            int centavos = (int)((monto - entero) * 100);
            return string.Format("{0} CON {1:00}/100", entero == 0 ? "CERO" : Letras(entero), centavos);
        }

        private static string Letras(long n)
        {
            // Exactly one million or one thousand takes "UN MILLON" or "MIL" alone. Larger
            // multiples recurse, e.g. 2500000 gives "DOS MILLONES QUINIENTOS MIL".
            if (n >= 1000000)
                return Grupo(n / 1000000 == 1 ? "UN MILLON" : Letras(n / 1000000) + " MILLONES", n % 1000000);
            if (n >= 1000)
                return Grupo(n / 1000 == 1 ? "MIL" : Letras(n / 1000) + " MIL", n % 1000);
            // Exactly 100 is "CIEN"; 101 to 199 use "CIENTO", e.g. 150 gives "CIENTO CINCUENTA".
            if (n == 100)
                return "CIEN";
            if (n > 100)
                return Grupo(Centenas[n / 100], n % 100);
            if (n < 30)
                return Unidades[n];
            // e.g. 45 gives "CUARENTA Y CINCO".
            return n % 10 == 0 ? Decenas[n / 10] : Decenas[n / 10] + " Y " + Unidades[n % 10];
        }

        /// <summary>
        /// The remainder is appended only when nonzero, so 3000 gives "TRES MIL" with nothing after
        /// it.
        /// </summary>
        private static string Grupo(string prefijo, long resto)
        {
            return resto == 0 ? prefijo : prefijo + " " + Letras(resto);
        }
    }
}
