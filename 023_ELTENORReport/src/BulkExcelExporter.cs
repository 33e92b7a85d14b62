/*
 * Writes a set of jump tests to a single-sheet Excel workbook using SpreadsheetLight. ExportAsync
 * filters the tests and sets per-export flags in fields. It then has ExportData compute the layout
 * figures, such as trial and repeat counts, and writes a metadata block, a header block and one
 * record per test. Every data cell is addressed by a logical (record y, field x) pair that _Row
 * and _Column map to a sheet position, so the same writing code produces either orientation. In
 * vertical orientation records run down columns instead of across rows. The helpers depend on
 * fields that ExportAsync sets first, so they only work within an export.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Report.Properties;

namespace ELTENOR.Report
{
    public class BulkExcelExporter
    {
        /// <summary>
        /// Builds the shared cell styles once per instance; every other style here is cloned from
        /// _defCellStyle, so all cells are left and top aligned unless overridden. The date format
        /// is the current culture's short date pattern with " hh:mm" appended, and falls back to a
        /// fixed pattern when the culture gives none.
        /// </summary>
        public BulkExcelExporter(IDataShim db)
        {
            _db = db;
            _defCellStyle = new SpreadsheetLight.SLStyle();
            _defCellStyle.Alignment.Horizontal = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Left;
            _defCellStyle.Alignment.Vertical = DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues.Top;
            _multilineResultCellStyle = _defCellStyle.Clone();
            _multilineResultCellStyle.SetWrapText(true);

            string dtFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            _dateFormat = !string.IsNullOrEmpty(dtFormat) ? dtFormat : "dd/mm/yyyy";
            _dateFormat += " hh:mm";
            _dateResultCellStyle = _defCellStyle.Clone();
            _dateResultCellStyle.FormatCode = _dateFormat;
            _asymResultCellStyle = _defCellStyle.Clone();
            // _NumberFormat(1) yields "0.0", i.e. one decimal place.
            _asymResultCellStyle.FormatCode = _NumberFormat(1);  // asymmetry is always a percentage
        }

        /// <summary>
        /// Runs in two progress stages: building the export data, then generating the sheet. The
        /// file is saved only at the end, so a failure or cancellation leaves no partial file from
        /// this call.
        /// </summary>
        public async Task ExportAsync(string fileName, IEnumerable<Jump> jumps, BulkExportOptions options, 
                                      string profileName = "", IProgress progress = null, CancellationToken cancelToken = new CancellationToken())
        {
            if (string.IsNullOrWhiteSpace(fileName)) { throw new ArgumentException("No filename specified for export", "fileName"); }
            if (jumps == null) { throw new ArgumentNullException("No tests specified for export", "jumps"); }
            _exportOptions = options ?? throw new ArgumentNullException("options");

            // filter list to required jump type
            IEnumerable<Jump> jumpsToExport = jumps;
            if (options.ExportJumpType != null)
            {
                // Matches on TypeId only; with no jump type selected every supplied test is
                // exported.
                jumpsToExport = jumpsToExport.Where(j => j.JumpTypeId == options.ExportJumpType.TypeId);
            }
            // Materialised so the count check, the ExtId scan and the later index-based error
            // message all see the same filtered sequence.
            List<Jump> exportJumps = jumpsToExport.ToList();
            if (exportJumps.Count == 0) { throw new System.InvalidOperationException(Properties.Resources.ERROR_NO_MATCHING_TESTS); }

            // Two stages: stage one is consumed by BuildExportDataAsync, stage two by the sheet
            // generation below.
            MultiStageProgress subProgress = progress != null ? new MultiStageProgress(2, progress) : null;

            // tune internal flags to minimise work
            _orientHoriz = options.ExportOrientation == ExportOrientation.Horizontal;
            _includeId = options.ExportInclude.HasFlag(ExportInclude.AthleteId);
            // The external-ID column is dropped, even when requested, unless at least one exported
            // athlete has a non-empty ExtId, which avoids an all-blank column.
            _includeExtId = options.ExportInclude.HasFlag(ExportInclude.AthleteExtId) 
                         && exportJumps.FirstOrDefault(j => j.Athlete?.LockedFunction(a => !string.IsNullOrEmpty(a?.ExtId)) ?? false) != null;
            _includeDoB = options.ExportInclude.HasFlag(ExportInclude.AthleteDateOfBirth);
            _includeGender = options.ExportInclude.HasFlag(ExportInclude.AthleteGender);
            _includeAthleteNotes = options.ExportInclude.HasFlag(ExportInclude.AthleteNotes);
            _includeTestNotes = options.ExportInclude.HasFlag(ExportInclude.TestNotes);
            _includeTestParams = options.ExportInclude.HasFlag(ExportInclude.TestParameters);

            // prerun the export data to find out the essential stuff, e.g. max trials
            ExportData expData = new ExportData(_exportOptions);
            await expData.BuildExportDataAsync(exportJumps, _db, subProgress, cancelToken);
            // Cancellation is checked only here; once sheet generation starts it runs to
            // completion.
            if (cancelToken.IsCancellationRequested) { return; }
            // Must be set before any trial labels are formatted, because _formatTrialNumber reads
            // it to decide whether repeat numbers are shown.
            _multiRepTrials = expData.MultiRepTrials;

            subProgress?.AdvanceStage();
            subProgress?.UpdateProgress(0.0, "Generating report file...");

            _excelDoc = new SpreadsheetLight.SLDocument();
            _excelDoc.RenameWorksheet(SpreadsheetLight.SLDocument.DefaultFirstSheetName, Properties.Resources.EXPORT_BULK_WORKSHEET_NAME);

            // export meta data
            int y = 1;
            _setHeadingCells(Resources.EXPORT_BULK_TITLE, y++);
            _setHeadingCells(Resources.EXPORT_DATE, DateTime.Now, y++);
            if ((!string.IsNullOrWhiteSpace(profileName)))
            {
                _setHeadingCells(Resources.EXPORT_PROFILE, profileName, y++);
            }
            if (options.ExportJumpType != null)
            {
                _setHeadingCells(Resources.EXPORT_JUMP_TYPE, options.ExportJumpType.TypeName, y++);
            }
            _setHeadingCells(Resources.EXPORT_TRIALS, options.ExportTrial.ToValueString(""), y++);
            _setHeadingCells(Resources.EXPORT_KEY_RESULT, options.UsesKeyTrial ? options.ExportKeyResult.ResultName : Resources.EXPORT_NA, y++);
            y++;

            // export data
            _dataStartRow = y;
            int x = 1;
            // In flat mode each trial gets its own record, so a result needs one cell; otherwise
            // each result spans as many cells as the widest test needs, e.g. 3 trials plus mean,
            // SD and CoV gives 6.
            int maxOutPerResult = _exportOptions.ExportTrial == ExportTrial.AllTrialsFlat ? 1 : expData.MaxOutputsPerResult;

            _setHeaderCell(Resources.EXPORT_COL_ATHLETE, y, x++);
            if (_includeId) { _setHeaderCell(Resources.EXPORT_COL_ID, y, x++); }
            if (_includeExtId) { _setHeaderCell(Resources.EXPORT_COL_EXTID, y, x++); }
            if (_includeDoB) { _setHeaderCell(Resources.EXPORT_COL_DOB, y, x++); }
            if (_includeGender) { _setHeaderCell(Resources.EXPORT_COL_GENDER, y, x++); }
            if (_includeAthleteNotes) { _setHeaderCell(Resources.EXPORT_COL_ATHLETE_NOTES, y, x++); }
            _setHeaderCell(Resources.EXPORT_COL_TEST_TYPE, y, x++);
            _setHeaderCell(Resources.EXPORT_COL_TEST_DATE, y, x++);
            if (_includeTestNotes) {_setHeaderCell(Resources.EXPORT_COL_TEST_NOTES, y, x++);}
            if (_includeTestParams) {_setHeaderCell(Resources.EXPORT_COL_TEST_PARAMS, y, x++);}
            _setHeaderCell(Resources.EXPORT_COL_BODY_WEIGHT, y, x++);
            if (_exportOptions.ExportTrial == ExportTrial.AllTrialsFlat)
            {
                _setHeaderCell(Resources.EXPORT_TRIAL, y, x++);
            }
            if (options.UsesKeyTrial)
            {
                _setHeaderCell(Resources.EXPORT_COL_KEY_TRIAL, y, x++);
            }
            int resHeadStart = x;
            foreach (ResultTerm resultTerm in options.ExportResults)
            {
                // Each result's header spans maxOutPerResult logical columns; x jumps past the
                // whole span.
                _setHeaderCell(resultTerm.ResultNameWithUnit, y, x, maxOutPerResult);
                x += maxOutPerResult;
            }
            y++;
            // One past the last header field; used below as the field extent for borders and
            // auto-fit.
            int subHeaders = x;
            // Null for single-output trial modes, in which case no sub-header row is added and
            // data starts directly under the main headers.
            List<string> resSubHeaders = _resultSubHeaders(expData);
            if (resSubHeaders != null)
            {
                x = resHeadStart;
                foreach (ResultTerm temp in options.ExportResults)
                {
                    foreach (string subHeader in resSubHeaders)
                    {
                        _setHeaderCell(subHeader, y, x++);
                    }
                }
                y++;
            }

            // add internal cell borders to header block
            SpreadsheetLight.SLStyle borderCellStyle = _defCellStyle.Clone();
            if (_orientHoriz)
            {   // bottom border
                borderCellStyle.Border.BottomBorder.Color = Color.Black;
                borderCellStyle.Border.BottomBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Medium;
            }
            else
            {   // right border
                borderCellStyle.Border.RightBorder.Color = Color.Black;
                borderCellStyle.Border.RightBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Medium;
            }
            // Borders go on the last header line (y - 1), fields 1 to subHeaders - 1. Horizontally
            // that is a sheet row and gets a bottom border; vertically it is a sheet column and
            // gets a right border, so the border always separates headers from data.
            int r1 = _Row(y - 1, 1);
            int c1 = _Column(y - 1, 1);
            int r2 = _Row(y - 1, subHeaders - 1);
            int c2 = _Column(y - 1, subHeaders - 1);
            _excelDoc.SetCellStyle(r1, c1, r2, c2, borderCellStyle);

            // export test data
            for (int i = 0; i < expData.ExportJumps.Count; i++)
            {
                try
                {
                    // x is reset to 1 inside each writer, so its value between iterations only
                    // matters after the loop.
                    if (_exportOptions.ExportTrial == ExportTrial.AllTrialsFlat)
                    {
                        _setJumpResultsFlat(expData, i, ref y, ref x);
                    }
                    else
                    {
                        _setJumpResults(expData, i, ref y, ref x);
                    }
                    // Reports the fraction done before this test, so the value stays below 1.0
                    // until the final update.
                    subProgress?.UpdateProgress(i / (double)exportJumps.Count, "Generating report file...");
                }
                catch (Exception ex)
                {
                    // Wraps any failure with the name of the test at the same index in the
                    // filtered list, so the user can tell which test broke the export.
                    throw new BulkExcelExportException("Failure exporting test " + exportJumps[i].FullName + " - " + ex.Message);
                }
            }
            // y is now one past the last record, so the mapped extents cover all data in either
            // orientation.
            _excelDoc.AutoFitColumn(0, _Column(y, subHeaders - 1));
            _excelDoc.AutoFitRow(0, _Row(y, subHeaders - 1));
            // Vertical multi-cell headers are not merged in _setHeaderCell; here each result
            // header at the header line is merged down across its maxOutPerResult sheet rows.
            if ((!_orientHoriz) && maxOutPerResult > 1)
            {
                x = resHeadStart;
                foreach (ResultTerm resultTerm in options.ExportResults)
                {
                    _mergeHeaderCell(_dataStartRow, x, maxOutPerResult);
                    x += maxOutPerResult;
                }
            }

            _excelDoc.SaveAs(fileName);
            subProgress?.UpdateProgress(1.0, "");
        }
        
        #region --- private functions ---
        /// <summary>
        /// One record per test: metadata from field 1, result cells at offsets after it, then y
        /// moves to the next record.
        /// </summary>
        private void _setJumpResults(ExportData data, int jumpIdx, ref int y, ref int x)
        {
            _setJumpMetaData(data.ExportJumps[jumpIdx], y, ref x);
            _setResultCells(data, jumpIdx, y, ref x);
            y++;
        }

        /// <summary>
        /// Adds metadata and a trial label once per row. Results for a row are written separately,
        /// at offsets from the first row of the test. For TrialRepeats [2, 1] three rows are
        /// produced: trial 1 repeat 1, trial 1 repeat 2, and trial 2.
        /// </summary>
        private void _setJumpResultsFlat(ExportData data, int jumpIdx, ref int y, ref int x)
        {
            // writes out all result values for a given jump. Each trial gets a separate data output row.
            ExportJump exJump = data.ExportJumps[jumpIdx];
            int rowY = y;
            // Reset to 1 by _setJumpMetaData on every call; after the trial label it ends at the
            // first result field, the same for every row.
            int metaX = 1;  // we need to add metadata for each trial row
            for (int tIdx = 0; tIdx < exJump.TrialRepeats.Count; tIdx++)
            {
                for (int rep = 0; rep < exJump.TrialRepeats[tIdx]; rep++)
                {
                    // write each trial metadata in (but not the trial type, we do that as a trial number column)
                    _setJumpMetaData(data.ExportJumps[jumpIdx], rowY, ref metaX);
                    // The repeat index is 0-based here; _formatTrialNumber adds 1. Trials[tIdx]
                    // supplies the limb, so trial and repeat lists are taken to be index-aligned.
                    _setResultCell(_formatTrialNumber(exJump.Jump.Trials[tIdx].Limb, tIdx+1, rep), rowY++, metaX++);
                }
            }

            int lastX = metaX;  // start after meta data column
            foreach (ExportResult res in exJump.Results)
            {
                if (res.TrialIdx >= 0)  // ignore aggregate results
                {
                    (int resRepTrials, int resX) = exJump.GetResultCellOffsetFlat(res);
                    int resXIdx = metaX + resX;
                    _setResultCell(res.Result, y + resRepTrials, resXIdx);
                    if (resXIdx > lastX) { lastX = resXIdx; }
                }
            }
            // rowY is one past the last trial row; with no trials nothing is written and y is
            // unchanged.
            y = rowY;
            x = lastX;
        }

        /// <summary>
        /// Always restarts at field 1 and leaves x on the first field after the metadata, so
        /// callers can place results relative to it. The optional columns appear in the same order
        /// as the header cells written in ExportAsync; the two must stay in step.
        /// </summary>
        private void _setJumpMetaData(ExportJump exportJump, int y, ref int x)
        {
            Jump jump = exportJump.Jump;
            x = 1;
            _setResultCell(jump.Athlete.Name, y, x++);
            if (_includeId) { _setResultCell(jump.Athlete?.LockedFunction(a => a?.SourceId.ToString()), y, x++); }
            if (_includeExtId) { _setResultCell(jump.Athlete?.LockedFunction(a => a?.ExtId), y, x++); }
            if (_includeDoB) { _setResultCell(jump.Athlete?.LockedFunction(a => a?.DateOfBirth?.ToShortDateString()), y, x++); }
            if (_includeGender) { _setResultCell(jump.Athlete?.LockedFunction(a => a?.Gender.ToString()), y, x++); }
            if (_includeAthleteNotes) { _setResultCell(jump.Athlete?.LockedFunction(a => a?.Notes), y, x++, true); }
            // At this point x is the test-type field, so the hidden notes comment is attached to
            // that cell.
            if (!_includeTestNotes) { _setCellComment(jump.Notes, y, x); }    // if the test notes are not in the output add them as a comment against the result columns
            _setResultCell(jump.JumpTypeName, y, x++);
            _setResultCell(jump.Metadata.DateOfRecording, y, x++);
            if (_includeTestNotes) { _setResultCell(jump.Notes, y, x++, true); }
            if (_includeTestParams) { _setResultCell(jump.FormatParams(true, false, ", ", true), y, x++, true); }
            // A negative weight is written as the localised "auto" body-weight text instead of a
            // number.
            if (jump.Weight >= 0)
            {
                _setResultCell(jump.Weight, y, x++);
            }
            else
            {
                _setResultCell(Model.Properties.Resources.BODY_WEIGHT_AUTO, y, x++);
            }
            if (_exportOptions.UsesKeyTrial)
            {
                // The key-trial field is always reserved when key trials are in use, but left
                // blank when no key trial number is positive, so later fields stay aligned with
                // their headers.
                if (exportJump.KeyTrialNo > 0)
                {
                    _setResultCell(exportJump.KeyTrialNo, y, x);
                }
                x++;
            }
        }

        /// <summary>
        /// Uses raw sheet coordinates, unaffected by orientation; the title is merged across
        /// columns A to G.
        /// </summary>
        private void _setHeadingCells(string heading, int y)
        {   // heading in A column, merged out to G
            _excelDoc.SetCellValue(y, 1, heading);
            SpreadsheetLight.SLStyle style = _defCellStyle.Clone();
            style.Alignment.Horizontal = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Left;
            style.Font.Bold = true;
            style.Font.Italic = true;
            _excelDoc.SetCellStyle(y, 1, style);
            _excelDoc.MergeWorksheetCells(y, 1, y, 7);
        }

        /// <summary>
        /// Heading in column A, value merged over columns B to G; like the other overloads it
        /// bypasses the orientation transform.
        /// </summary>
        private void _setHeadingCells(string heading, string value, int y)
        {   // heading in A column, value merged from B out to G
            _excelDoc.SetCellValue(y, 1, heading);
            SpreadsheetLight.SLStyle headStyle = _defCellStyle.Clone();
            headStyle.Font.Bold = true;
            headStyle.Font.Italic = true;
            _excelDoc.SetCellStyle(y, 1, headStyle);

            _excelDoc.SetCellValue(y, 2, value);
            SpreadsheetLight.SLStyle valStyle = _defCellStyle.Clone();
            valStyle.Alignment.Horizontal = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Left;
            _excelDoc.SetCellStyle(y, 2, valStyle);
            _excelDoc.MergeWorksheetCells(y, 2, y, 7);
        }

        /// <summary>
        /// Same layout as the string overload, but the value keeps its DateTime type and is shown
        /// with the constructor's date-time format.
        /// </summary>
        private void _setHeadingCells(string heading, DateTime value, int y)
        {
            _excelDoc.SetCellValue(y, 1, heading);
            SpreadsheetLight.SLStyle headStyle = _defCellStyle.Clone();
            headStyle.Font.Bold = true;
            headStyle.Font.Italic = true;
            _excelDoc.SetCellStyle(y, 1, headStyle);

            _excelDoc.SetCellValue(y, 2, value);
            SpreadsheetLight.SLStyle valStyle = _defCellStyle.Clone();
            valStyle.FormatCode = _dateFormat;
            valStyle.Alignment.Horizontal = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Left;
            _excelDoc.SetCellStyle(y, 2, valStyle);
            _excelDoc.MergeWorksheetCells(y, 2, y, 7);
        }

        /// <summary>
        /// Writes a bold italic header at mapped coordinates. Horizontally a multi-cell header is
        /// merged across its span here and centred. Vertically it is only left aligned, because the
        /// downward merge is done in ExportAsync after the data.
        /// </summary>
        private void _setHeaderCell(string header, int y, int x, int ncells = 1)
        {
            int r = _Row(y, x);
            int c = _Column(y, x);
            _excelDoc.SetCellValue(r, c, header);
            SpreadsheetLight.SLStyle style = _defCellStyle.Clone();
            style.Font.Bold = true;
            style.Font.Italic = true;
            if (ncells > 1)
            {
                if (_orientHoriz)
                {
                    style.Alignment.Horizontal = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Center;
                    _excelDoc.MergeWorksheetCells(r, c, r, c + ncells - 1);
                }
                else
                {
                    style.Alignment.Horizontal = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Left;
                }
            }
            _excelDoc.SetCellStyle(r, c, style);
        }

        /// <summary>
        /// Merges ncells logical fields starting at (y, x), across in horizontal orientation and
        /// downward in vertical.
        /// </summary>
        private void _mergeHeaderCell(int y, int x, int ncells)
        {
            int r = _Row(y, x);
            int c = _Column(y, x);
            if (_orientHoriz)
            {
                _excelDoc.MergeWorksheetCells(r, c, r, c + ncells - 1);
            }
            else
            {
                _excelDoc.MergeWorksheetCells(r, c, r + ncells - 1, c);
            }
        }

        /// <summary>
        /// Multiline text uses the wrapping style so notes and parameter lists stay readable after
        /// row auto-fit.
        /// </summary>
        private void _setResultCell(string result, int y, int x, bool multiline = false)
        {
            _excelDoc.SetCellValue(_Row(y, x), _Column(y, x), result);
            _excelDoc.SetCellStyle(_Row(y, x), _Column(y, x), multiline ? _multilineResultCellStyle : _defCellStyle);
        }

        private void _setResultCell(int result, int y, int x)
        {
            _excelDoc.SetCellValue(_Row(y, x), _Column(y, x), result);
            _excelDoc.SetCellStyle(_Row(y, x), _Column(y, x), _defCellStyle);
        }

        /// <summary>
        /// NaN is treated as no value: the cell is left empty and unstyled.
        /// </summary>
        private void _setResultCell(double result, int y, int x)
        {
            if (!double.IsNaN(result))
            {
                _excelDoc.SetCellValue(_Row(y, x), _Column(y, x), result);
                _excelDoc.SetCellStyle(_Row(y, x), _Column(y, x), _defCellStyle);
            }
        }

        private void _setResultCell(DateTime result, int y, int x)
        {
            _excelDoc.SetCellValue(_Row(y, x), _Column(y, x), result);
            _excelDoc.SetCellStyle(_Row(y, x), _Column(y, x), _dateResultCellStyle);
        }

        /// <summary>
        /// Null or invalid results leave the cell empty. Asymmetry gets the fixed one-decimal
        /// style. Other values use the definition's decimal places when it gives a non-negative
        /// count; when the definition is null or gives a negative count, the lifted comparison is
        /// false and no style is applied.
        /// </summary>
        private void _setResultCell(EvaluationResult result, int y, int x)
        {
            if (result?.IsValid ?? false)
            {
                int r = _Row(y, x);
                int c = _Column(y, x);
                _excelDoc.SetCellValue(r, c, result.RoundedValue);
                if (result.ResultLimb == ResultLimb.Asymmetry)
                {
                    _excelDoc.SetCellStyle(r, c, _asymResultCellStyle); // asymmetry is always a percentage
                }
                else if (result.ResultDefinition?.ResultFormatDPs(ResultLimb.None) >= 0)
                {
                    SpreadsheetLight.SLStyle style = _defCellStyle.Clone();
                    // The style is cloned per cell because the format depends on each result's
                    // definition, e.g. 2 places gives "0.00".
                    style.FormatCode = _NumberFormat((int)result.ResultDefinition.ResultFormatDPs(ResultLimb.None));
                    _excelDoc.SetCellStyle(r, c, style);
                }
            }
        }

        /// <summary>
        /// Each result goes at x plus its offset within the test's layout, so missing results leave
        /// gaps rather than shifting later ones. x ends on the largest field written, or stays
        /// unchanged when the test has no results.
        /// </summary>
        private void _setResultCells(ExportData data, int jumpIdx, int y, ref int x)
        {
            ExportJump exJump = data.ExportJumps[jumpIdx];
            int lastX = x;
            foreach (ExportResult res in exJump.Results)
            {
                int resX = x + exJump.GetResultCellOffset(res);
                _setResultCell(res.Result, y, resX);
                if (resX > lastX) { lastX = resX; }
            }
            x = lastX;
        }

        private void _setCellComment(string comment, int y, int x)
        {
            // Blank or whitespace-only text adds no comment.
            if (!string.IsNullOrWhiteSpace(comment))
            {
                SpreadsheetLight.SLComment slComment = _excelDoc.CreateComment();
                slComment.Author = Report.Properties.Resources.EXPORT_COMMENT_AUTHOR;
                slComment.SetText(comment);
                // Hidden so the note shows only on hover and does not cover neighbouring cells.
                slComment.Visible = false;
                _excelDoc.InsertComment(_Row(y, x), _Column(y, x), slComment);
            }
        }

        private void _autoFitColumns(int numColumns)
        {
            _excelDoc.AutoFitColumn(0, numColumns);
        }

        /// <summary>
        /// Builds an Excel number format: zero or fewer places gives "0", and 3 gives "0.000".
        /// </summary>
        private static string _NumberFormat(int nDPs)
        {
            if (nDPs <= 0) { return "0"; }
            return "0." + new string('0', nDPs);
        }

        /// <summary>
        /// Returns the labels repeated under every result header, or null for single-output modes
        /// where each result needs no sub-header.
        /// </summary>
        private List<string> _resultSubHeaders(ExportData data)
        {
            // work out whether we are doing left/right or not and build the field list accordingly
            switch (_exportOptions.ExportTrial)
            {
                case ExportTrial.MaxOfKeyResult:
                case ExportTrial.MinOfKeyResult:
                case ExportTrial.MaxResult:
                case ExportTrial.MinResult:
                case ExportTrial.AllTrialsFlat:
                    return null;    // for key and optimum trials there is no sub-header
                case ExportTrial.AllTrials:
                    List<string> rtn = new List<string>();
                    // Single-limb tests get all left-side labels followed by all right-side
                    // labels; other tests get one unlabelled-limb set.
                    if (data.IsSingleLimbJump)
                    {
                        _appendAllTrialSubHeaders(ResultLimb.Left, data, rtn);
                        _appendAllTrialSubHeaders(ResultLimb.Right, data, rtn);
                    }
                    else
                    {
                        _appendAllTrialSubHeaders(ResultLimb.None, data, rtn);
                    }
                    return rtn;
                default:
                    throw new BulkExcelExportException("Unknown export trial value " + _exportOptions.ExportTrial.ToString());
            }
        }

        /// <summary>
        /// Left and none use the general trial counts, and right uses the right-side counts. With
        /// MaxTrialCount 2, repeats [2, 1] and aggregate data, six labels are added: three trial
        /// labels, then mean, SD and CoV.
        /// </summary>
        private void _appendAllTrialSubHeaders(ResultLimb limb, ExportData data, List<string> rtn)
        {
            if (limb != ResultLimb.Right)
            {
                if (data.MaxTrialCount > 0)
                {
                    for (int i = 0; i < data.MaxTrialCount; i++)
                    {
                        for (int j = 0; j < data.MaxRepeatsPerTrial[i]; j++)
                        {
                            rtn.Add(_formatTrialNumber(limb, i + 1, j));
                        }
                    }
                    if (data.HasAggregateData)
                    {   // aggregate data for all trials
                        rtn.Add(_formatColHeader(limb, Resources.EXPORT_MEAN));
                        rtn.Add(_formatColHeader(limb, Resources.EXPORT_STD_DEV));
                        rtn.Add(_formatColHeader(limb, Resources.EXPORT_COV));
                    }
                }
            }
            else
            {
                if (data.MaxRightTrialCount > 0)
                {
                    for (int i = 0; i < data.MaxRightTrialCount; i++)
                    {
                        for (int j = 0; j < data.MaxRepeatsPerRightTrial[i]; j++)
                        {
                            rtn.Add(_formatTrialNumber(limb, i + 1, j));
                        }
                    }
                    if (data.HasRightAggregateData)
                    {   // aggregate data for all trials
                        rtn.Add(_formatColHeader(limb, Resources.EXPORT_MEAN));
                        rtn.Add(_formatColHeader(limb, Resources.EXPORT_STD_DEV));
                        rtn.Add(_formatColHeader(limb, Resources.EXPORT_COV));
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the label in the left or right pattern; any other limb returns it unchanged.
        /// </summary>
        private string _formatColHeader(ResultLimb limb, string colHeader)
        {
            switch (limb)
            {
                case ResultLimb.Left: return string.Format(Resources.EXPORT_COL_LEFT, colHeader);
                case ResultLimb.Right: return string.Format(Resources.EXPORT_COL_RIGHT, colHeader);
                default: return colHeader;
            }
        }
        /// <summary>
        /// Left and right labels never show a repeat number. For other limbs the repeat form is
        /// used only when the export has multi-repeat trials and a repeat index is given, shown
        /// 1-based, so repeat index 0 of trial 2 reads as repeat 1.
        /// </summary>
        private string _formatTrialNumber(ResultLimb limb, int trialNo, int? resultRepeat = null)
        {
            switch (limb)
            {
                case ResultLimb.Left: return string.Format(Resources.EXPORT_TRIAL_NO_LEFT, trialNo);
                case ResultLimb.Right: return string.Format(Resources.EXPORT_TRIAL_NO_RIGHT, trialNo);
                default: 
                    if (_multiRepTrials && resultRepeat != null)
                    {
                        return string.Format(Resources.EXPORT_TRIAL_REPEAT_NO, trialNo, resultRepeat + 1);
                    }
                    return string.Format(Resources.EXPORT_TRIAL_NO, trialNo);
            }
        }

        /// <summary>
        /// calculates row offset for the target results cell
        /// </summary>
        /// <param name="y"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        private int _Row(int y, int x)
        {
            // Vertical orientation transposes around _dataStartRow: with _dataStartRow 8, logical
            // (y 9, x 4) becomes sheet row 11.
            return _orientHoriz ? y : x + _dataStartRow - 1;
        }

        /// <summary>
        /// calculates column offset for the target results cell
        /// </summary>
        /// <param name="y"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        private int _Column(int y, int x)
        {
            // Counterpart of _Row: with _dataStartRow 8, logical (y 9, x 4) becomes sheet column 2
            // vertically, so the header line maps to column 1 and each record to its own column.
            return _orientHoriz ? x : y - _dataStartRow + 1;
        }
        #endregion

        #region --- fields ---
        IDataShim _db;
        SpreadsheetLight.SLDocument _excelDoc;
        /// <summary>
        /// Starts at 1 so the transform is the identity until ExportAsync sets the real data start
        /// row.
        /// </summary>
        int _dataStartRow = 1;
        bool _orientHoriz;
        string _dateFormat;
        SpreadsheetLight.SLStyle _defCellStyle;
        SpreadsheetLight.SLStyle _multilineResultCellStyle;
        SpreadsheetLight.SLStyle _dateResultCellStyle;
        SpreadsheetLight.SLStyle _asymResultCellStyle;
        BulkExportOptions _exportOptions;
        bool _includeId;
        bool _includeExtId;
        bool _includeDoB;
        bool _includeGender;
        bool _includeAthleteNotes;
        bool _includeTestNotes;
        bool _includeTestParams;
        /// <summary>
        /// Set from ExportData in ExportAsync; read when trial labels are formatted.
        /// </summary>
        bool _multiRepTrials;
        #endregion
    }
}
