/*
 * Extension methods write a result into one cell of an SLDocument. A usable value is written;
 * otherwise the cell gets a shared light-grey solid fill.
 */
namespace ELTENOR.Report
{
    using System.Drawing;
    using Spreadsheet = DocumentFormat.OpenXml.Spreadsheet;
    using SpreadsheetLight;
    using ELTENOR.Model;
    using ELTENOR.Library;
    using DocumentFormat.OpenXml.Spreadsheet;

    public static class SpreadSheetLightExtensions
    {
        static SpreadSheetLightExtensions()
        {
            SpreadSheetLightExtensions.InvalidStyle = new SLStyle();
            // The static constructor builds the shared fill before either method first runs.
            SpreadSheetLightExtensions.InvalidStyle.SetPatternFill(PatternValues.Solid, System.Drawing.Color.FromArgb(242, 242, 242), System.Drawing.Color.FromArgb(242, 242, 242));
        }
        private static SLStyle InvalidStyle;
        public static void SetCellResultValue(this SLDocument doc, int rowIndex, int columnIndex, EvaluationResult result)
        {
            if (result != null && result.IsValid)
            {
                // Writes the rounded value, not the raw one.
                doc.SetCellValue(rowIndex, columnIndex, result.RoundedValue);
            }
            else
            {
                // Only the style is set, so any existing cell value stays.
                doc.SetCellStyle(rowIndex, columnIndex, InvalidStyle);
            }
        }

        public static void SetCellResultValue(this SLDocument doc, int rowIndex, int columnIndex, double? result)
        {
            if (result.HasValue)
            {
                doc.SetCellValue(rowIndex, columnIndex, result.Value);
            }
            else
            {
                doc.SetCellStyle(rowIndex, columnIndex, InvalidStyle);
            }
        }
    }
}
