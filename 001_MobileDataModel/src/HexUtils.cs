/*
 * Converts between byte arrays and upper-case hexadecimal strings through two extension methods,
 * using two characters per byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MobileDataModel {
    public static class HexUtils {

        public static string ByteArrayToHexString(this byte[] byteArray) {
            if(byteArray.Length == 0) {
                return "";
            }

            // The capacity is set to two characters per byte, so {0x0A, 0xFF} becomes "0AFF".
            StringBuilder hex = new StringBuilder(byteArray.Length * 2);

            foreach(byte b in byteArray) {
                hex.Append(b.ToString("X2"));
            }

            return hex.ToString();
        }

        public static byte[] HexStringToByteArray(this string hexString) {
            List<byte> byteArray = new List<byte>();

            // Integer division drops a trailing odd character, so "ABC" yields one byte, 0xAB.
            // Characters that are not hex make Convert.ToByte throw.
            for(int i = 0; i < hexString.Length / 2; i++) {
                byte byteHex = System.Convert.ToByte("0x" + hexString.Substring(i * 2, 2), 16);
                byteArray.Add(byteHex);
            }

            return byteArray.ToArray();
        }
    }
}
