/*
 * Declares an Exception subclass whose constructors pass a message, and optionally a wrapped inner
 * exception, straight to Exception.
 */
using System;

namespace ELTENOR.Report
{
    public class BulkExcelExportException : Exception
    {
        public BulkExcelExportException(string message) : base(message) { }
        public BulkExcelExportException(string message, Exception innerException) : base(message, innerException) { }
    }
}
