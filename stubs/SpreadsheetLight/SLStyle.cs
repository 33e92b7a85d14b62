// Stand-in for SpreadsheetLight's SLStyle (SpreadsheetLight is not served): a small replacement
// written from this project's callers (023 BulkExcelExporter, SpreadsheetLightExtensions). It holds
// the font, fill, border, alignment and number format of a cell; SLDocument writes it to the
// workbook's style sheet.
using Color = System.Drawing.Color;
using DocumentFormat.OpenXml.Spreadsheet;

namespace SpreadsheetLight
{
    public class SLStyle
    {
        public SLAlignment Alignment { get; private set; } = new SLAlignment();

        public SLFont Font { get; private set; } = new SLFont();

        public SLBorder Border { get; private set; } = new SLBorder();

        /// <summary>Number format code, e.g. "0.00" or "dd/mm/yyyy hh:mm"; null for General.</summary>
        public string FormatCode { get; set; }

        internal PatternValues? FillPattern { get; private set; }
        internal Color FillForeground { get; private set; }
        internal Color FillBackground { get; private set; }

        public void SetWrapText(bool wrapText)
        {
            Alignment.WrapText = wrapText;
        }

        public void SetPatternFill(PatternValues patternType, Color foregroundColor, Color backgroundColor)
        {
            FillPattern = patternType;
            FillForeground = foregroundColor;
            FillBackground = backgroundColor;
        }

        public SLStyle Clone()
        {
            SLStyle clone = (SLStyle)MemberwiseClone();
            clone.Alignment = (SLAlignment)Alignment.Clone();
            clone.Font = (SLFont)Font.Clone();
            clone.Border = Border.Clone();
            return clone;
        }

        // Equal keys give one entry in the style sheet.
        internal string FontKey => $"{Font.Bold}|{Font.Italic}";
        internal string FillKey => FillPattern == null ? "" : $"{FillPattern}|{FillForeground.ToArgb()}|{FillBackground.ToArgb()}";
        internal string BorderKey => $"{Border.BottomBorder.Key}|{Border.RightBorder.Key}";
        internal string Key => $"{FontKey}#{FillKey}#{BorderKey}#{Alignment.Horizontal}|{Alignment.Vertical}|{Alignment.WrapText}#{FormatCode}";
    }

    public class SLAlignment
    {
        public HorizontalAlignmentValues? Horizontal { get; set; }
        public VerticalAlignmentValues? Vertical { get; set; }
        internal bool WrapText { get; set; }

        internal SLAlignment Clone() => (SLAlignment)MemberwiseClone();
    }

    /// <summary>
    /// Only bold and italic are kept in this stub, unlike SpreadsheetLight's SLFont, which also
    /// carries the font name, size, colour and underline.
    /// </summary>
    public class SLFont
    {
        public bool Bold { get; set; }
        public bool Italic { get; set; }

        internal SLFont Clone() => (SLFont)MemberwiseClone();
    }

    /// <summary>
    /// Only the bottom and right borders exist in this stub, unlike SpreadsheetLight's SLBorder,
    /// which also has left, top and diagonal borders.
    /// </summary>
    public class SLBorder
    {
        public SLBorderProperties BottomBorder { get; private set; } = new SLBorderProperties();
        public SLBorderProperties RightBorder { get; private set; } = new SLBorderProperties();

        internal SLBorder Clone()
        {
            return new SLBorder { BottomBorder = BottomBorder.Clone(), RightBorder = RightBorder.Clone() };
        }
    }

    public class SLBorderProperties
    {
        public Color Color { get; set; } = Color.Black;
        public BorderStyleValues? BorderStyle { get; set; }

        internal string Key => BorderStyle == null ? "" : $"{BorderStyle}|{Color.ToArgb()}";

        internal SLBorderProperties Clone() => (SLBorderProperties)MemberwiseClone();
    }
}
