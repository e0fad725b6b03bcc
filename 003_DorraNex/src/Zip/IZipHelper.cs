/*
 * Compresses and restores text, both directions working string to string.
 */
using System;

namespace DorraNex.Zip
{
    public interface IZipHelper
    {
        String Zip(String value);
        String UnZip(String value);
    }
}
