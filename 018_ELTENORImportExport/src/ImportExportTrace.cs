/*
 * Exposes one shared trace source, obtained by name, for import-export diagnostics.
 */
using static System.Diagnostics.Debug;

using ELTENOR.Library;

using ELTENOR.Model;


namespace ELTENOR.ImportExport
{
    public static class ImportExportTrace
    {
        public static TraceSource Source { get; } = TraceSource.GetCreate("ELTENOR.ImportExport");
    }
}
