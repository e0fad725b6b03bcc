/*
 * Gzip-compresses and decompresses strings, carrying the binary data inside a string at one byte
 * per character. Each char is cast to a byte, so only codes up to 255 survive unchanged. The
 * compressed bytes come back as chars 0–255 rather than as Base64. UnZip reverses Zip only for
 * strings produced this way.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Compression;
using DorraNex.Zip;
using System.IO;

namespace BraviRia.Zip
{
    public class ZipHelper : IZipHelper
    {
        public string Zip(string value)
        {
            // Example: 'A' (65) becomes byte 65. A char above 255 keeps only its low byte.
            byte[] buffer = new byte[value.Length];
            int i = 0;
            foreach (char c in value.ToCharArray())
                buffer[i++] = (byte)c;

            using (var ms = new MemoryStream())
            {
                // The GZipStream must be disposed before ToArray so that the gzip trailer is
                // written to ms.
                using (var gzip = new GZipStream(ms, CompressionMode.Compress))
                {
                    gzip.Write(buffer, 0, buffer.Length);
                }
                buffer = ms.ToArray();
            }
            // The result has one char per compressed byte, so its length equals the compressed
            // size.
            var sb = new StringBuilder(buffer.Length);
            foreach (byte b in buffer)
                sb.Append((char)b);

            return sb.ToString();
        }

        public string UnZip(string value)
        {
            //Transform string into byte[]  
            byte[] buffer = new byte[value.Length];
            int i = 0;
            foreach (char c in value.ToCharArray())
                buffer[i++] = (byte)c;
            //Unzip  
            using (var ms = new MemoryStream(buffer))
            {
                using (var gzip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    using (var resultStream = new MemoryStream())
                    {
                        gzip.CopyTo(resultStream);
                        byte[] unziped = resultStream.ToArray();
                        var sb = new StringBuilder(unziped.Length);
                        foreach (byte b in unziped)
                            sb.Append((char)b);
                        return sb.ToString();
                    }
                }
            }
        }
    }
}
