/*
 * Pairs a sequence of T with a string in both directions, each direction taking a compression
 * flag.
 */
using System;
using System.Collections.Generic;

namespace DorraNex.Sof
{
    public interface ISof
    {
        String Encode<T>(IEnumerable<T> lista, Boolean compress);
        List<T> Decode<T>(String data, Boolean isCompressed);

    }
}
