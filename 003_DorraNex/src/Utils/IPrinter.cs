/*
 * Printer contract with port open and close, plain or centered lines, batched lines, and a raw
 * Zebra string path that IsZebraPrinter helps callers choose.
 */
using System;
using System.Collections.Generic;


namespace DorraNex.Utils
{
    public interface IPrinter
    {
        bool IsZebraPrinter();
        void OpenPort();
        void PrintLine(String line);
        void PrintLine(String line, Boolean centrar);
        void PrintLines(List<String> lines);
        void PrintZebra(String s);
        void ClosePort();
    }
}
