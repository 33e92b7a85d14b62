// Stand-in for SpreadsheetLight's SLDocument (SpreadsheetLight is not served): a small replacement
// written from this project's callers (023 BulkExcelExporter, SpreadsheetLightExtensions). It keeps
// one worksheet in memory (values, styles, merged ranges, notes, fitted widths and heights) and
// SaveAs writes it as a real .xlsx workbook through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Color = System.Drawing.Color;

namespace SpreadsheetLight
{
    /// <summary>
    /// Keeps one worksheet in memory: cells in sorted row and column dictionaries, each holding a
    /// value and a cloned style, plus merged ranges, notes, and fitted column widths and row
    /// heights. SaveAs writes all of it as a single-sheet .xlsx through DocumentFormat.OpenXml.
    /// While the cells are built it gathers the shared strings, and StyleSheetBuilder gathers the
    /// styles, whose indexes the cells refer to. Unlike SpreadsheetLight, this stub cannot add or
    /// select further worksheets, so every call acts on the one sheet named by _sheetName.
    /// </summary>
    public class SLDocument
    {
        public const string DefaultFirstSheetName = "Sheet1";

        // Excel's default row height in points, one line of 11 pt text.
        const double LineHeight = 15;

        class SLCell
        {
            public object Value;
            public SLStyle Style;
        }

        readonly SortedDictionary<int, SortedDictionary<int, SLCell>> _rows = new SortedDictionary<int, SortedDictionary<int, SLCell>>();
        readonly List<(int r1, int c1, int r2, int c2)> _merges = new List<(int, int, int, int)>();
        readonly SortedDictionary<(int row, int col), SLComment> _comments = new SortedDictionary<(int, int), SLComment>();
        readonly SortedDictionary<int, double> _columnWidths = new SortedDictionary<int, double>();
        readonly SortedDictionary<int, double> _rowHeights = new SortedDictionary<int, double>();
        string _sheetName = DefaultFirstSheetName;

        public bool RenameWorksheet(string worksheetName, string newWorksheetName)
        {
            if (string.IsNullOrWhiteSpace(newWorksheetName) ||
                !string.Equals(worksheetName, _sheetName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            _sheetName = newWorksheetName;
            return true;
        }

        public bool SetCellValue(int rowIndex, int columnIndex, string data) => SetValue(rowIndex, columnIndex, data);

        public bool SetCellValue(int rowIndex, int columnIndex, int data) => SetValue(rowIndex, columnIndex, (double)data);

        public bool SetCellValue(int rowIndex, int columnIndex, double data) => SetValue(rowIndex, columnIndex, data);

        public bool SetCellValue(int rowIndex, int columnIndex, DateTime data) => SetValue(rowIndex, columnIndex, data);

        public bool SetCellStyle(int rowIndex, int columnIndex, SLStyle style)
        {
            return SetCellStyle(rowIndex, columnIndex, rowIndex, columnIndex, style);
        }

        public bool SetCellStyle(int startRowIndex, int startColumnIndex, int endRowIndex, int endColumnIndex, SLStyle style)
        {
            if (style == null || !IsValid(startRowIndex, startColumnIndex) || !IsValid(endRowIndex, endColumnIndex))
            {
                return false;
            }
            SLStyle copy = style.Clone();
            for (int r = Math.Min(startRowIndex, endRowIndex); r <= Math.Max(startRowIndex, endRowIndex); r++)
            {
                for (int c = Math.Min(startColumnIndex, endColumnIndex); c <= Math.Max(startColumnIndex, endColumnIndex); c++)
                {
                    GetCell(r, c).Style = copy;
                }
            }
            return true;
        }

        /// <summary>Merges the range into one cell; a range overlapping an earlier merge is refused.</summary>
        public bool MergeWorksheetCells(int startRowIndex, int startColumnIndex, int endRowIndex, int endColumnIndex)
        {
            var range = (r1: Math.Min(startRowIndex, endRowIndex), c1: Math.Min(startColumnIndex, endColumnIndex),
                         r2: Math.Max(startRowIndex, endRowIndex), c2: Math.Max(startColumnIndex, endColumnIndex));
            if (!IsValid(range.r1, range.c1) || !IsValid(range.r2, range.c2) || (range.r1 == range.r2 && range.c1 == range.c2) ||
                _merges.Any(m => m.r1 <= range.r2 && range.r1 <= m.r2 && m.c1 <= range.c2 && range.c1 <= m.c2))
            {
                return false;
            }
            _merges.Add(range);
            return true;
        }

        /// <summary>Widens the columns to their longest content; cells merged across columns are left out.</summary>
        public void AutoFitColumn(int startColumnIndex, int endColumnIndex)
        {
            int first = Math.Max(1, Math.Min(startColumnIndex, endColumnIndex));
            int last = Math.Max(startColumnIndex, endColumnIndex);
            foreach (var row in _rows)
            {
                foreach (var cell in row.Value.Where(c => c.Key >= first && c.Key <= last && c.Value.Value != null))
                {
                    if (_merges.Any(m => m.c1 != m.c2 && row.Key >= m.r1 && row.Key <= m.r2 && cell.Key >= m.c1 && cell.Key <= m.c2))
                    {
                        continue;
                    }
                    int chars = DisplayText(cell.Value).Split('\n').Max(line => line.Length);
                    // The width is guessed from the character count rather than measured with the
                    // cell's font as in SpreadsheetLight: a bold 9-character line gives 9 × 1.1 +
                    // 2 = 11.9. The next line keeps any wider width already fitted and caps the
                    // result at 255.
                    double width = chars * (cell.Value.Style?.Font.Bold == true ? 1.1 : 1.0) + 2;
                    _columnWidths[cell.Key] = Math.Min(255, Math.Max(width, _columnWidths.TryGetValue(cell.Key, out double w) ? w : 0));
                }
            }
        }

        /// <summary>Sets the rows' heights to their tallest content, one line height per text line.</summary>
        public void AutoFitRow(int startRowIndex, int endRowIndex)
        {
            int first = Math.Max(1, Math.Min(startRowIndex, endRowIndex));
            int last = Math.Max(startRowIndex, endRowIndex);
            foreach (var row in _rows.Where(r => r.Key >= first && r.Key <= last))
            {
                int lines = row.Value.Values.Where(c => c.Value != null).Select(c => DisplayText(c).Split('\n').Length).DefaultIfEmpty(1).Max();
                // Each text line counts as a fixed 15 pt whatever the font, where SpreadsheetLight
                // measures the text. Three lines give 45, and the result is capped at 409.
                _rowHeights[row.Key] = Math.Min(409, lines * LineHeight);
            }
        }

        public SLComment CreateComment()
        {
            return new SLComment();
        }

        public bool InsertComment(int rowIndex, int columnIndex, SLComment comment)
        {
            if (comment == null || !IsValid(rowIndex, columnIndex))
            {
                return false;
            }
            _comments[(rowIndex, columnIndex)] = comment;
            return true;
        }

        public void SaveAs(string fileName)
        {
            using (SpreadsheetDocument document = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = document.AddWorkbookPart();
                WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                var sharedStrings = new List<string>();
                var styles = new StyleSheetBuilder();

                var worksheet = new Worksheet();
                if (_columnWidths.Count > 0)
                {
                    worksheet.Append(new Columns(_columnWidths.Select(w => new Column
                    {
                        Min = (uint)w.Key, Max = (uint)w.Key, Width = w.Value, CustomWidth = true
                    })));
                }
                var sheetData = new SheetData();
                foreach (var row in _rows)
                {
                    var xmlRow = new Row { RowIndex = (uint)row.Key };
                    if (_rowHeights.TryGetValue(row.Key, out double height))
                    {
                        xmlRow.Height = height;
                        xmlRow.CustomHeight = true;
                    }
                    foreach (var cell in row.Value)
                    {
                        xmlRow.Append(BuildCell(row.Key, cell.Key, cell.Value, sharedStrings, styles));
                    }
                    sheetData.Append(xmlRow);
                }
                worksheet.Append(sheetData);
                if (_merges.Count > 0)
                {
                    worksheet.Append(new MergeCells(_merges.Select(m => new MergeCell { Reference = CellName(m.r1, m.c1) + ":" + CellName(m.r2, m.c2) })));
                }
                if (_comments.Count > 0)
                {
                    WriteComments(worksheetPart);
                    worksheet.Append(new LegacyDrawing { Id = worksheetPart.GetIdOfPart(worksheetPart.VmlDrawingParts.First()) });
                }
                worksheetPart.Worksheet = worksheet;

                workbookPart.AddNewPart<WorkbookStylesPart>().Stylesheet = styles.Build();
                workbookPart.AddNewPart<SharedStringTablePart>().SharedStringTable = new SharedStringTable(
                    sharedStrings.Select(s => new SharedStringItem(new Text(s) { Space = SpaceProcessingModeValues.Preserve })))
                {
                    Count = (uint)sharedStrings.Count, UniqueCount = (uint)sharedStrings.Count
                };
                workbookPart.Workbook = new Workbook(new Sheets(new Sheet
                {
                    Name = _sheetName, SheetId = 1, Id = workbookPart.GetIdOfPart(worksheetPart)
                }));
            }
        }

        bool SetValue(int rowIndex, int columnIndex, object value)
        {
            if (!IsValid(rowIndex, columnIndex))
            {
                return false;
            }
            GetCell(rowIndex, columnIndex).Value = value;
            return true;
        }

        static bool IsValid(int rowIndex, int columnIndex)
        {
            return rowIndex >= 1 && rowIndex <= 1048576 && columnIndex >= 1 && columnIndex <= 16384;
        }

        SLCell GetCell(int rowIndex, int columnIndex)
        {
            if (!_rows.TryGetValue(rowIndex, out var row))
            {
                _rows[rowIndex] = row = new SortedDictionary<int, SLCell>();
            }
            if (!row.TryGetValue(columnIndex, out var cell))
            {
                row[columnIndex] = cell = new SLCell();
            }
            return cell;
        }

        static string DisplayText(SLCell cell)
        {
            switch (cell.Value)
            {
                case string s:
                    return s;
                case DateTime d:
                    return cell.Style?.FormatCode ?? d.ToOADate().ToString(CultureInfo.InvariantCulture);
                case double v:
                    string format = cell.Style?.FormatCode;
                    return format != null && format.All(ch => ch == '0' || ch == '.') ? v.ToString(format, CultureInfo.InvariantCulture) : v.ToString(CultureInfo.InvariantCulture);
                default:
                    return "";
            }
        }

        Cell BuildCell(int rowIndex, int columnIndex, SLCell cell, List<string> sharedStrings, StyleSheetBuilder styles)
        {
            var xmlCell = new Cell { CellReference = CellName(rowIndex, columnIndex) };
            if (cell.Style != null)
            {
                xmlCell.StyleIndex = styles.IndexOf(cell.Style);
            }
            switch (cell.Value)
            {
                case string s:
                    int index = sharedStrings.IndexOf(s);
                    if (index < 0)
                    {
                        index = sharedStrings.Count;
                        sharedStrings.Add(s);
                    }
                    xmlCell.DataType = CellValues.SharedString;
                    xmlCell.CellValue = new CellValue(index.ToString(CultureInfo.InvariantCulture));
                    break;
                case double v:
                    xmlCell.CellValue = new CellValue(v.ToString("R", CultureInfo.InvariantCulture));
                    break;
                case DateTime d:
                    xmlCell.CellValue = new CellValue(d.ToOADate().ToString("R", CultureInfo.InvariantCulture));
                    break;
            }
            return xmlCell;
        }

        // The notes part and the legacy (VML) drawing that Excel needs to show them.
        void WriteComments(WorksheetPart worksheetPart)
        {
            var authors = _comments.Values.Select(c => c.Author ?? "").Distinct().ToList();
            var commentsPart = worksheetPart.AddNewPart<WorksheetCommentsPart>();
            commentsPart.Comments = new Comments(
                new Authors(authors.Select(a => new Author(a))),
                new CommentList(_comments.Select(c => new Comment(
                    new CommentText(new Run(new Text(c.Value.Text) { Space = SpaceProcessingModeValues.Preserve })))
                {
                    Reference = CellName(c.Key.row, c.Key.col),
                    AuthorId = (uint)authors.IndexOf(c.Value.Author ?? "")
                })));

            var vml = new StringBuilder();
            vml.Append("<xml xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\">");
            vml.Append("<o:shapelayout v:ext=\"edit\"><o:idmap v:ext=\"edit\" data=\"1\"/></o:shapelayout>");
            vml.Append("<v:shapetype id=\"_x0000_t202\" coordsize=\"21600,21600\" o:spt=\"202\" path=\"m,l,21600r21600,l21600,xe\">");
            vml.Append("<v:stroke joinstyle=\"miter\"/><v:path gradientshapeok=\"t\" o:connecttype=\"rect\"/></v:shapetype>");
            int shapeId = 1025;
            foreach (var comment in _comments)
            {
                int row = comment.Key.row - 1, col = comment.Key.col - 1;
                bool visible = comment.Value.Visible;
                vml.Append($"<v:shape id=\"_x0000_s{shapeId++}\" type=\"#_x0000_t202\" style=\"position:absolute;margin-left:59.25pt;margin-top:1.5pt;width:108pt;height:59.25pt;z-index:1;visibility:{(visible ? "visible" : "hidden")}\" fillcolor=\"#ffffe1\" o:insetmode=\"auto\">");
                vml.Append("<v:fill color2=\"#ffffe1\"/><v:shadow on=\"t\" color=\"black\" obscured=\"t\"/><v:path o:connecttype=\"none\"/>");
                vml.Append("<v:textbox style=\"mso-direction-alt:auto\"><div style=\"text-align:left\"></div></v:textbox>");
                vml.Append("<x:ClientData ObjectType=\"Note\"><x:MoveWithCells/><x:SizeWithCells/>");
                vml.Append($"<x:Anchor>{col + 1}, 15, {Math.Max(0, row - 1)}, 10, {col + 3}, 15, {row + 3}, 4</x:Anchor>");
                vml.Append($"<x:AutoFill>False</x:AutoFill><x:Row>{row}</x:Row><x:Column>{col}</x:Column>{(visible ? "<x:Visible/>" : "")}</x:ClientData></v:shape>");
            }
            vml.Append("</xml>");
            var vmlPart = worksheetPart.AddNewPart<VmlDrawingPart>();
            using (var stream = vmlPart.GetStream(FileMode.Create))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(vml.ToString());
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        static string CellName(int rowIndex, int columnIndex)
        {
            string column = "";
            for (int c = columnIndex; c > 0; c = (c - 1) / 26)
            {
                column = (char)('A' + (c - 1) % 26) + column;
            }
            return column + rowIndex.ToString(CultureInfo.InvariantCulture);
        }

        // Collects the distinct fonts, fills, borders, number formats and cell formats of the styles used.
        class StyleSheetBuilder
        {
            readonly List<string> _fonts = new List<string> { new SLStyle().FontKey };
            readonly List<string> _fills = new List<string> { "", "gray125" };
            readonly List<string> _borders = new List<string> { new SLStyle().BorderKey };
            readonly List<string> _formats = new List<string>();
            readonly List<string> _xfs = new List<string> { "" };
            readonly List<SLStyle> _styles = new List<SLStyle> { null };

            public uint IndexOf(SLStyle style)
            {
                int index = _xfs.IndexOf(style.Key);
                if (index < 0)
                {
                    index = _xfs.Count;
                    _xfs.Add(style.Key);
                    _styles.Add(style);
                    Add(_fonts, style.FontKey);
                    Add(_fills, style.FillKey);
                    Add(_borders, style.BorderKey);
                    if (style.FormatCode != null)
                    {
                        Add(_formats, style.FormatCode);
                    }
                }
                return (uint)index;
            }

            static void Add(List<string> list, string key)
            {
                if (!list.Contains(key))
                {
                    list.Add(key);
                }
            }

            static string Argb(Color color) => color.ToArgb().ToString("X8");

            public Stylesheet Build()
            {
                var stylesheet = new Stylesheet();
                var used = _styles.Skip(1).ToList();
                if (_formats.Count > 0)
                {
                    stylesheet.Append(new NumberingFormats(_formats.Select((f, i) => new NumberingFormat { NumberFormatId = (uint)(164 + i), FormatCode = f }))
                    {
                        Count = (uint)_formats.Count
                    });
                }
                stylesheet.Append(new Fonts(_fonts.Select(key =>
                {
                    SLFont font = used.FirstOrDefault(s => s.FontKey == key)?.Font ?? new SLFont();
                    var xmlFont = new Font();
                    if (font.Bold) { xmlFont.Append(new Bold()); }
                    if (font.Italic) { xmlFont.Append(new Italic()); }
                    // Every font is written as 11 pt Calibri, and only bold and italic are taken
                    // from the style, so no other font setting reaches the file, unlike
                    // SpreadsheetLight, which writes the style's own font.
                    xmlFont.Append(new FontSize { Val = 11 }, new FontName { Val = "Calibri" }, new FontFamilyNumbering { Val = 2 });
                    return xmlFont;
                })) { Count = (uint)_fonts.Count });
                stylesheet.Append(new Fills(_fills.Select((key, i) =>
                {
                    if (i < 2)
                    {
                        return new Fill(new PatternFill { PatternType = i == 0 ? PatternValues.None : PatternValues.Gray125 });
                    }
                    SLStyle style = used.First(s => s.FillKey == key);
                    return new Fill(new PatternFill(
                        new ForegroundColor { Rgb = Argb(style.FillForeground) },
                        new BackgroundColor { Rgb = Argb(style.FillBackground) }) { PatternType = style.FillPattern.Value });
                })) { Count = (uint)_fills.Count });
                stylesheet.Append(new Borders(_borders.Select(key =>
                {
                    SLBorder border = used.FirstOrDefault(s => s.BorderKey == key)?.Border ?? new SLBorder();
                    // Only the right and bottom sides can carry a style and colour here. Left, top
                    // and diagonal are always written empty, whereas SpreadsheetLight writes every
                    // side set on the style.
                    return new Border(
                        new LeftBorder(),
                        BorderSide(new RightBorder(), border.RightBorder),
                        new TopBorder(),
                        BorderSide(new BottomBorder(), border.BottomBorder),
                        new DiagonalBorder());
                })) { Count = (uint)_borders.Count });
                stylesheet.Append(new CellStyleFormats(new CellFormat { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0 }) { Count = 1 });
                stylesheet.Append(new CellFormats(_styles.Select(style =>
                {
                    if (style == null)
                    {
                        return new CellFormat { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0, FormatId = 0 };
                    }
                    var format = new CellFormat
                    {
                        NumberFormatId = style.FormatCode == null ? 0u : (uint)(164 + _formats.IndexOf(style.FormatCode)),
                        FontId = (uint)_fonts.IndexOf(style.FontKey),
                        FillId = (uint)_fills.IndexOf(style.FillKey),
                        BorderId = (uint)_borders.IndexOf(style.BorderKey),
                        FormatId = 0,
                        ApplyNumberFormat = style.FormatCode != null,
                        ApplyFont = true,
                        ApplyFill = style.FillPattern != null,
                        ApplyBorder = style.BorderKey != _borders[0]
                    };
                    SLAlignment alignment = style.Alignment;
                    if (alignment.Horizontal != null || alignment.Vertical != null || alignment.WrapText)
                    {
                        var xmlAlignment = new Alignment();
                        if (alignment.Horizontal != null) { xmlAlignment.Horizontal = alignment.Horizontal.Value; }
                        if (alignment.Vertical != null) { xmlAlignment.Vertical = alignment.Vertical.Value; }
                        if (alignment.WrapText) { xmlAlignment.WrapText = true; }
                        format.Append(xmlAlignment);
                        format.ApplyAlignment = true;
                    }
                    return format;
                })) { Count = (uint)_styles.Count });
                stylesheet.Append(new CellStyles(new CellStyle { Name = "Normal", FormatId = 0, BuiltinId = 0 }) { Count = 1 });
                return stylesheet;
            }

            static BorderPropertiesType BorderSide(BorderPropertiesType side, SLBorderProperties properties)
            {
                if (properties.BorderStyle != null)
                {
                    side.Style = properties.BorderStyle.Value;
                    side.Append(new DocumentFormat.OpenXml.Spreadsheet.Color { Rgb = Argb(properties.Color) });
                }
                return side;
            }
        }
    }
}
