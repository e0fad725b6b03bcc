/*
 * Exception type carrying only a message, passed unchanged to Exception.
 */
using System;

namespace DorraNex
{
    public class PrinterException : Exception
    {
        public PrinterException(string message) : base(message)
        {
        }
    }
}
