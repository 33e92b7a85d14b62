/*
 * Writes recorded force samples to a CSV export and reads back an export's first row to recognise
 * it. Export builds one CsvDataWriterConfig from the first sample. It then calls WriteStart (title
 * and version row, metadata rows, blank line), WriteHeaderRow (column names) and WriteData (one
 * row per sample) in that order on a single CsvFileWriter. Header and data must be driven by the
 * same config so that every value lands under its name. The RecordingFile overload writes a new
 * start block and then lets RecordingDataReader copy the source body. CheckExportFileHeader
 * classifies a first line by its title cell and version cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ELTENOR.Library;
using ELTENOR.Model;
using System.Globalization;
using ELTENOR.Sample;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Column labels are public so code that reads exports can match the same strings. The "_V1"
    /// names belong to the Z-only format ("1.0") and the "_V2" names to the full format ("2.0").
    /// </summary>
    public static class CsvDataWriter
    {
        /// <summary>
        /// TITLE ends with TITLE_DETECT, so CheckExportFileHeader accepts this title and any other
        /// first cell with the same suffix.
        /// </summary>
        private const string TITLE = "LorreTra Raw Data Export";
        /// <summary>
        /// Version strings go in the second cell of the title row. VERSION_Z_ONLY is also compared
        /// against a source file's version when copying a recording.
        /// </summary>
        private const string VERSION_Z_ONLY = "1.0";
        private const string VERSION_FULL = "2.0";
        private const string TITLE_DETECT = "Raw Data Export";
        public const string WEIGHT = "Weight";
        public const string FREQUENCY = "Frequency";
        /// <summary>
        /// The tare row label depends on the format: "Tare" for Z-only exports and "Z Tare" when X,
        /// Y or COP rows may follow.
        /// </summary>
        public const string TARE_V1 = "Tare";
        public const string TARE_V2 = "Z Tare";
        public const string X_TARE = "X Tare";
        public const string Y_TARE = "Y Tare";
        public const string COPX_TARE = "COPX Tare";
        public const string COPY_TARE = "COPY Tare";
        public const string DATA_SOURCE = "Data Source";
        public const string RECORDING_INFO = "Recording Info";
        public const string RECORDING_DATE = "Recording Date";
        public const string ANALYSIS_DATE = "Analysis Date";
        public const string TIME = "Time";
        /// <summary>
        /// Z-only exports label the vertical columns plain "Left"/"Right". Full exports prefix them
        /// with "Z " to tell them apart from the X and Y columns.
        /// </summary>
        public const string Z_LEFT_V1 = "Left";
        public const string Z_RIGHT_V1 = "Right";
        public const string Z_LEFT_V2 = "Z Left";
        public const string Z_RIGHT_V2 = "Z Right";
        public const string X_LEFT = "X Left";
        public const string X_RIGHT = "X Right";
        public const string Y_LEFT = "Y Left";
        public const string Y_RIGHT = "Y Right";
        public const string COPX_LEFT = "COPX Left";
        public const string COPX_RIGHT = "COPX Right";
        public const string COPY_LEFT = "COPY Left";
        public const string COPY_RIGHT = "COPY Right";
        public const string CMPTS_FZ1_LEFT = "Fz1 Left";
        public const string CMPTS_FZ2_LEFT = "Fz2 Left";
        public const string CMPTS_FZ3_LEFT = "Fz3 Left";
        public const string CMPTS_FZ4_LEFT = "Fz4 Left";
        public const string CMPTS_FX12_LEFT = "Fx12 Left";
        public const string CMPTS_FX34_LEFT = "Fx34 Left";
        public const string CMPTS_FY14_LEFT = "Fy14 Left";
        public const string CMPTS_FY23_LEFT = "Fy23 Left";
        public const string CMPTS_FZ1_RIGHT = "Fz1 Right";
        public const string CMPTS_FZ2_RIGHT = "Fz2 Right";
        public const string CMPTS_FZ3_RIGHT = "Fz3 Right";
        public const string CMPTS_FZ4_RIGHT = "Fz4 Right";
        public const string CMPTS_FX12_RIGHT = "Fx12 Right";
        public const string CMPTS_FX34_RIGHT = "Fx34 Right";
        public const string CMPTS_FY14_RIGHT = "Fy14 Right";
        public const string CMPTS_FY23_RIGHT = "Fy23 Right";
        public const string Z_AUXA = "Z AuxA";
        public const string X_AUXA = "X AuxA";
        public const string Y_AUXA = "Y AuxA";
        public const string COPX_AUXA = "COPX AuxA";
        public const string COPY_AUXA = "COPY AuxA";
        public const string Z_AUXB = "Z AuxB";
        public const string X_AUXB = "X AuxB";
        public const string Y_AUXB = "Y AuxB";
        public const string COPX_AUXB = "COPX AuxB";
        public const string COPY_AUXB = "COPY AuxB";
        public const string ACCEL = "Acceleration";
        public const string VELOCITY = "Velocity";
        public const string POWER = "Power";
        public const string IMPULSE = "Impulse";
        /// <summary>
        /// The displacement graph is written under the label "Height".
        /// </summary>
        public const string DISPLACEMENT = "Height";
        /// <summary>
        /// Decimal places passed to ToCsvString for the performance graph columns. Sample columns
        /// use 6.
        /// </summary>
        public const int NDP_GRAPH = 5;
        public const string ATHLETE_ID = "AthleteId";
        /// <summary>
        /// Public suffixes built from the V1 labels, e.g. LEFT is " Left". Nothing in this class
        /// uses them.
        /// </summary>
        public const string LEFT = " " + Z_LEFT_V1;
        public const string RIGHT = " " + Z_RIGHT_V1;

        // returns -1 if not a raw data export
        // returns 0 if is raw data export but old format
        // returns 1 or 2 for file format
        public static double CheckExportFileHeader(string header)
        {
            // The header line is split into cells by CsvRow. For example, "LorreTra Raw Data
            // Export,2.0" returns 2, the title alone returns 0, and "Other,2" returns -1. Any
            // number in the version cell is returned as-is, not only 1 or 2.
            var row = new CsvRow(header);
            // An empty line has no title cell, so it cannot be an export.
            if (row.Count < 1) return -1;
            if (!row[0].EndsWith(TITLE_DETECT)) return -1;
            // A matching title with no version cell is treated as the older unversioned format.
            if (row.Count < 2) return 0;
            double version;
            // Commas are turned into dots and the text is parsed with the invariant culture, so
            // "2,0" and "2.0" both give 2 on any machine locale.
            bool isNumeric = double.TryParse(row[1].Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out version);
            if (!isNumeric) return 0;
            return version;
        }

        /// <summary>
        /// Writes the title/version row, then one label-value row per metadata item that is
        /// present, then a blank row. A null metaData writes only the title row and the blank row.
        /// z_only selects both the version string and the tare label, so it must agree with the
        /// header row written next.
        /// </summary>
        public static void WriteStart(CsvFileWriter writer, RecordingMetadata metaData, bool z_only)
        {
            var version = z_only ? VERSION_Z_ONLY : VERSION_FULL;
            writer.WriteRow(new CsvRow(TITLE, version));
            if (metaData != null)
            {
                // BodyMass is nullable. A null mass fails the lifted comparison, as does zero or a
                // negative mass, so those write no Weight row.
                if (metaData.BodyMass > 0)
                    writer.WriteRow(new CsvRow(WEIGHT, metaData.BodyMass.Value.ToCsvString()));
                if (metaData.SamplingFrequency > 0)
                    writer.WriteRow(new CsvRow(FREQUENCY, metaData.SamplingFrequency.ToString()));
                if (metaData.DateOfRecording.HasValue)
                    writer.WriteRow(new CsvRow(RECORDING_DATE, metaData.DateOfRecording.Value.ToString("s")));
                if (!string.IsNullOrEmpty(metaData.RecordingInfo))
                    writer.WriteRow(new CsvRow(RECORDING_INFO, metaData.RecordingInfo));
                if (!string.IsNullOrEmpty(metaData.DataSource))
                    writer.WriteRow(new CsvRow(DATA_SOURCE, metaData.DataSource));
                if (metaData.DateOfAnalysis.HasValue)
                    writer.WriteRow(new CsvRow(ANALYSIS_DATE, metaData.DateOfAnalysis.Value.ToString("s")));
                // An empty Guid is treated as no athlete, so no AthleteId row is written.
                if (metaData.AthleteId.HasValue && metaData.AthleteId != Guid.Empty)
                    writer.WriteRow(new CsvRow(ATHLETE_ID, metaData.AthleteId.ToString()));
                // Tare values come from CurrentZero, which must have a non-null ForceLeft because
                // its fields are read directly. Right and auxiliary plates are optional.
                if (metaData.CurrentZero != null)
                {
                    // One row holds the Z tare for left, right, aux A and aux B. Through the
                    // null-conditional operator, a missing plate contributes a null value for its
                    // cell, so the column positions stay fixed.
                    writer.WriteRow(new CsvRow(z_only ? TARE_V1 : TARE_V2, metaData.CurrentZero.ForceLeft.Fz.ToCsvString(), metaData.CurrentZero.ForceRight?.Fz.ToCsvString(), metaData.CurrentZero.ForceAuxA?.Fz.ToCsvString(), metaData.CurrentZero.ForceAuxB?.Fz.ToCsvString()));
                    // The X, Y and COP tare rows are written only when the left plate's value is a
                    // number. They carry only left and right values.
                    if (!double.IsNaN(metaData.CurrentZero.ForceLeft.Fx))
                        writer.WriteRow(new CsvRow(X_TARE, metaData.CurrentZero.ForceLeft.Fx.ToCsvString(), metaData.CurrentZero.ForceRight?.Fx.ToCsvString()));
                    if (!double.IsNaN(metaData.CurrentZero.ForceLeft.Fy))
                        writer.WriteRow(new CsvRow(Y_TARE, metaData.CurrentZero.ForceLeft.Fy.ToCsvString(), metaData.CurrentZero.ForceRight?.Fy.ToCsvString()));
                    if (!double.IsNaN(metaData.CurrentZero.ForceLeft.COPx))
                        writer.WriteRow(new CsvRow(COPX_TARE, metaData.CurrentZero.ForceLeft.COPx.ToCsvString(), metaData.CurrentZero.ForceRight?.COPx.ToCsvString()));
                    if (!double.IsNaN(metaData.CurrentZero.ForceLeft.COPy))
                        writer.WriteRow(new CsvRow(COPY_TARE, metaData.CurrentZero.ForceLeft.COPy.ToCsvString(), metaData.CurrentZero.ForceRight?.COPy.ToCsvString()));
                }
            }

            // The blank row separates the metadata block from the column header row.
            writer.WriteRow("");
        }

        /// <summary>
        /// Builds the column name row. Its order must match WriteData exactly: Time, then left
        /// Z/X/Y/COP, right Z/X/Y/COP, then the optional components, aux, custom and graph groups,
        /// each led by an empty separator cell. For example, X enabled without Y or COP gives:
        /// Time, Z Left, X Left, Z Right, X Right.
        /// </summary>
        public static void WriteHeaderRow(CsvFileWriter writer, CsvDataWriterConfig config)
        {
            // local variables must not change during run
            var isOnlyZ = config.IsOnlyZ;

            var isX = config.IsX;
            var isY = config.IsY;
            var isCOP = config.IsCOP;
            var isComponents = config.IsComponents;

            var isAux = config.IsAux;
            var isAuxA = config.IsAuxA;
            var isAuxAX = config.IsAuxAX;
            var isAuxAY = config.IsAuxAY;
            var isAuxACOP = config.IsAuxACOP;
            var isAuxB = config.IsAuxB;
            var isAuxBX = config.IsAuxBX;
            var isAuxBY = config.IsAuxBY;
            var isAuxBCOP = config.IsAuxBCOP;

            var isCustom = config.IsCustom;

            var isPerfGraphs = config.IsPerfGraphs;

            var row = new CsvRow(TIME);
            // Z-only data uses the V1 labels, in line with the "1.0" version written by
            // WriteStart.
            row.Add(isOnlyZ ? Z_LEFT_V1 : Z_LEFT_V2);
            if (isX) row.Add(X_LEFT);
            if (isY) row.Add(Y_LEFT);
            if (isCOP) row.AddRange(new[] { COPX_LEFT, COPY_LEFT });
            row.Add(isOnlyZ ? Z_RIGHT_V1 : Z_RIGHT_V2);
            if (isX) row.Add(X_RIGHT);
            if (isY) row.Add(Y_RIGHT);
            if (isCOP) row.AddRange(new[] { COPX_RIGHT, COPY_RIGHT });

            // The component group lists four Fz channels per side, plus two Fx and two Fy pairs
            // when X or Y is enabled. WriteData pads this group to config.ComponentsCount blanks
            // when a sample lacks components.
            if (isComponents)
            {
                row.Add("");
                row.Add(CMPTS_FZ1_LEFT);
                row.Add(CMPTS_FZ2_LEFT);
                row.Add(CMPTS_FZ3_LEFT);
                row.Add(CMPTS_FZ4_LEFT);
                if (isX) row.AddRange(new[] { CMPTS_FX12_LEFT, CMPTS_FX34_LEFT });
                if (isY) row.AddRange(new[] { CMPTS_FY14_LEFT, CMPTS_FY23_LEFT });
                row.Add(CMPTS_FZ1_RIGHT);
                row.Add(CMPTS_FZ2_RIGHT);
                row.Add(CMPTS_FZ3_RIGHT);
                row.Add(CMPTS_FZ4_RIGHT);
                if (isX) row.AddRange(new[] { CMPTS_FX12_RIGHT, CMPTS_FX34_RIGHT });
                if (isY) row.AddRange(new[] { CMPTS_FY14_RIGHT, CMPTS_FY23_RIGHT });
            }

            if (isAux)
            {
                row.Add("");
                // Aux A and aux B sub-blocks share a single leading separator. Each writes Z, then
                // its own optional X, Y and COP columns.
                if (isAuxA)
                {
                    row.Add(Z_AUXA);
                    if (isAuxAX) row.Add(X_AUXA);
                    if (isAuxAY) row.Add(Y_AUXA);
                    if (isAuxACOP) row.AddRange(new[] { COPX_AUXA, COPY_AUXA });
                }
                if (isAuxB)
                {
                    row.Add(Z_AUXB);
                    if (isAuxBX) row.Add(X_AUXB);
                    if (isAuxBY) row.Add(Y_AUXB);
                    if (isAuxBCOP) row.AddRange(new[] { COPX_AUXB, COPY_AUXB });
                }
            }

            // Custom names come straight from the config. WriteData writes each sample's left then
            // right values in the same left/right order, so the name and value counts need to
            // match.
            if (isCustom)
            {
                row.Add("");
                row.AddRange(config.CustomLeftNames);
                row.AddRange(config.CustomRightNames);
            }

            // The graph labels follow the order WriteData writes the values: acceleration,
            // velocity, displacement ("Height"), power, impulse.
            if (isPerfGraphs)
            {
                row.Add("");
                row.Add(ACCEL);
                row.Add(VELOCITY);
                row.Add(DISPLACEMENT);
                row.Add(POWER);
                row.Add(IMPULSE);
            }

            writer.WriteRow(row);
        }

        /// <summary>
        /// Writes one CSV row per sample in the column order of WriteHeaderRow. When
        /// config.IsPerfGraphs is set, perfGraphs must be non-null, because it is dereferenced
        /// without a check. Every sample is expected to have non-null ForceLeft and ForceRight.
        /// </summary>
        public static void WriteData(CsvFileWriter writer, CsvDataWriterConfig config, IEnumerable<SamplePoint> points, PerformanceGraphs perfGraphs = null)
        {
            // local variables must not change during run
            var isOnlyZ = config.IsOnlyZ;

            var isX = config.IsX;
            var isY = config.IsY;
            var isCOP = config.IsCOP;

            var isComponents = config.IsComponents;
            // The blank counts for missing components, aux plates or custom values keep later
            // columns aligned with their names.
            var componentsCount = config.ComponentsCount;

            var isAux = config.IsAux;
            var isAuxA = config.IsAuxA;
            var isAuxAX = config.IsAuxAX;
            var isAuxAY = config.IsAuxAY;
            var isAuxACOP = config.IsAuxACOP;
            var auxACount = config.AuxACount;
            var isAuxB = config.IsAuxB;
            var isAuxBX = config.IsAuxBX;
            var isAuxBY = config.IsAuxBY;
            var isAuxBCOP = config.IsAuxBCOP;
            var auxBCount = config.AuxBCount;

            var isCustom = config.IsCustom;
            var customCount = config.CustomCount;

            var isPerfGraphs = config.IsPerfGraphs;
            // Starts at -1 and is incremented before use, so the first written row reads graph
            // item 0.
            var graphIndex = -1;

            foreach (var p in points)
            {
                // A sample with no time is dropped entirely. Because this happens before
                // graphIndex is incremented, it does not use up a graph index. For example, times
                // 0, NaN, 0.002 read graph items 0 and 1.
                if (double.IsNaN(p.Time)) continue;

                var row = new CsvRow();
                // Sample values are written with 6 decimal places.
                row.Add(p.Time.ToCsvString(6));

                row.Add(p.ForceLeft.Fz.ToCsvString(6));
                if (isX) row.Add(p.ForceLeft.Fx.ToCsvString(6));
                if (isY) row.Add(p.ForceLeft.Fy.ToCsvString(6));
                if (isCOP)
                {
                    row.Add(p.ForceLeft.COPx.ToCsvString(6));
                    row.Add(p.ForceLeft.COPy.ToCsvString(6));
                }

                row.Add(p.ForceRight.Fz.ToCsvString(6));
                if (isX) row.Add(p.ForceRight.Fx.ToCsvString(6));
                if (isY) row.Add(p.ForceRight.Fy.ToCsvString(6));
                if (isCOP)
                {
                    row.Add(p.ForceRight.COPx.ToCsvString(6));
                    row.Add(p.ForceRight.COPy.ToCsvString(6));
                }

                if (isComponents)
                {
                    row.Add("");
                    var cl = p.ComponentsLeft;
                    var cr = p.ComponentsRight;
                    // Components are written only if both sides are present. If either side is
                    // null, the whole group becomes componentsCount blanks.
                    if (cl != null && cr != null)
                    {
                        row.Add(cl.Fz1.ToCsvString(6));
                        row.Add(cl.Fz2.ToCsvString(6));
                        row.Add(cl.Fz3.ToCsvString(6));
                        row.Add(cl.Fz4.ToCsvString(6));
                        if (isX)
                        {
                            row.Add(cl.Fx12.ToCsvString(6));
                            row.Add(cl.Fx34.ToCsvString(6));
                        }
                        if (isY)
                        {
                            row.Add(cl.Fy14.ToCsvString(6));
                            row.Add(cl.Fy23.ToCsvString(6));
                        }
                        row.Add(cr.Fz1.ToCsvString(6));
                        row.Add(cr.Fz2.ToCsvString(6));
                        row.Add(cr.Fz3.ToCsvString(6));
                        row.Add(cr.Fz4.ToCsvString(6));
                        if (isX)
                        {
                            row.Add(cr.Fx12.ToCsvString(6));
                            row.Add(cr.Fx34.ToCsvString(6));
                        }
                        if (isY)
                        {
                            row.Add(cr.Fy14.ToCsvString(6));
                            row.Add(cr.Fy23.ToCsvString(6));
                        }
                    }
                    else
                    {
                        row.AddBlanks(componentsCount);
                    }
                }

                if (isAux)
                {
                    row.Add("");
                    if (isAuxA)
                    {
                        var auxA = p.ForceAuxA;
                        // A sample without an aux A plate gets auxACount blanks in place of its
                        // Z/X/Y/COP values.
                        if (auxA != null)
                        {
                            row.Add(auxA.Fz.ToCsvString(6));
                            if (isAuxAX) row.Add(auxA.Fx.ToCsvString(6));
                            if (isAuxAY) row.Add(auxA.Fy.ToCsvString(6));
                            if (isAuxACOP)
                            {
                                row.Add(auxA.COPx.ToCsvString(6));
                                row.Add(auxA.COPy.ToCsvString(6));
                            }
                        }
                        else
                        {
                            row.AddBlanks(auxACount);
                        }
                    }
                    if (isAuxB)
                    {
                        var auxB = p.ForceAuxB;
                        // Aux B follows the same rule, padding with auxBCount blanks.
                        if (auxB != null)
                        {
                            row.Add(auxB.Fz.ToCsvString(6));
                            if (isAuxBX) row.Add(auxB.Fx.ToCsvString(6));
                            if (isAuxBY) row.Add(auxB.Fy.ToCsvString(6));
                            if (isAuxBCOP)
                            {
                                row.Add(auxB.COPx.ToCsvString(6));
                                row.Add(auxB.COPy.ToCsvString(6));
                            }
                        }
                        else
                        {
                            row.AddBlanks(auxBCount);
                        }
                    }
                }

                if (isCustom)
                {
                    row.Add("");
                    // Custom values use the default ToCsvString precision. Their number per sample
                    // is not checked against customCount, which is used only for the blank case.
                    if(p.HasCustomComponents)
                    {
                        row.AddRange(p.CustomLeft.Values.Select(v => v.ToCsvString()));
                        row.AddRange(p.CustomRight.Values.Select(v => v.ToCsvString()));
                    }
                    else
                    {
                        row.AddBlanks(customCount);
                    }
                }

                if (isPerfGraphs)
                {
                    // Each written row advances the shared index, so graph item i lines up with
                    // the i-th written sample.
                    graphIndex += 1;
                    row.Add("");
                    // The null-conditional chain leaves a null value in the cell when a graph is
                    // absent or IndexedItem returns null. The column still exists.
                    row.Add(perfGraphs.AccelerationGraph?.IndexedItem(graphIndex)?.Z.ToCsvString(NDP_GRAPH));
                    row.Add(perfGraphs.VelocityGraph?.IndexedItem(graphIndex)?.Z.ToCsvString(NDP_GRAPH));
                    row.Add(perfGraphs.DisplacementGraph?.IndexedItem(graphIndex)?.Z.ToCsvString(NDP_GRAPH));
                    row.Add(perfGraphs.PowerGraph?.IndexedItem(graphIndex)?.Z.ToCsvString(NDP_GRAPH));
                    row.Add(perfGraphs.ImpulseGraph?.IndexedItem(graphIndex)?.Z.ToCsvString(NDP_GRAPH));
                }

                writer.WriteRow(row);
            }
        }


        /// <summary>
        /// FileMode.Create overwrites any existing file. The file stream is disposed once the
        /// stream overload returns the written length.
        /// </summary>
        public static long Export(string fileName, IEnumerable<SamplePoint> points, RecordingMetadata metaData = null, bool compressed = false, PerformanceGraphs perfGraphs = null)
        {
            using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                return Export(stream, points, metaData, compressed, perfGraphs);
            }
        }

        /// <summary>
        ///   Export raw data to the stream from data points.
        /// </summary>
        /// <param name="stream">Export to stream</param>
        /// <param name="points">The point source.</param>
        /// <param name="metaData">The metadata.</param>
        /// <param name="compressed">True, if compressed.</param>
        /// <param name="perfGraphs">Performance graphs.</param>
        /// <returns>Length of stream.</returns>
        /// <exception cref="ArgumentNullException">Points are null or stream is null.</exception>
        public static long Export(Stream stream, IEnumerable<SamplePoint> points, RecordingMetadata metaData = null, bool compressed = false, PerformanceGraphs perfGraphs = null)
        {
            // The column layout is decided from the first sample alone, and the sequence is
            // enumerated again by WriteData. An empty sequence makes First throw
            // InvalidOperationException. Graph columns are enabled only when perfGraphs exists and
            // reports IsCalculated.
            var config = new CsvDataWriterConfig(points.First(), perfGraphs?.IsCalculated == true);
            // The three writes must run in this order on the same writer: start block, header row,
            // then data.
            using (var csvWriter = new CsvFileWriter(stream, compressed))
            {
                WriteStart(csvWriter, metaData, config.IsOnlyZ);
                WriteHeaderRow(csvWriter, config);
                WriteData(csvWriter, config, points, perfGraphs);
            }
            // The length is read after the CSV writer has been disposed and the stream flushed, so
            // it counts the stream's full content, including anything present before the export.
            stream.Flush();
            return stream.Length;
        }

        /// <summary>
        ///   Export raw data to the file from recording file.
        /// </summary>
        /// <param name="fileName">Export as file name.</param>
        /// <param name="source">Source of raw data.</param>
        /// <param name="metaData">New metadata or null.</param>
        /// <param name="compressed">True, if compressed.</param>
        /// <returns>Length of stream.</returns>
        /// <exception cref="ArgumentNullException">Source is null or stream is null.</exception>
        public static long Export(string fileName, RecordingFile source, RecordingMetadata metaData = null, bool compressed = false)
        {
            // Same file handling as the points overload: an existing file is replaced and the
            // stream is disposed after the export.
            using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                return Export(stream, source, metaData, compressed);
            }
        }

        /// <summary>
        ///   Export raw data to the stream from recording file.
        /// </summary>
        /// <param name="stream">Export to stream</param>
        /// <param name="source">Source of raw data.</param>
        /// <param name="metaData">New metadata.</param>
        /// <param name="compressed">True, if compressed.</param>
        /// <returns>Length of stream.</returns>
        /// <exception cref="ArgumentNullException">Source is null or stream is null.</exception>
        public static long Export(Stream stream, RecordingFile source, RecordingMetadata metaData = null, bool compressed = false)
        {
            // Reads an existing recording, replaces or keeps its metadata, and writes a new start
            // block followed by the source's copied body. No config is built and
            // WriteHeaderRow/WriteData are not called, so the column rows come from
            // reader.CopyBody.
            using (var dataFile = source?.OpenRead())
            {
                using (var reader = new RecordingDataReader())
                {
                    // A source whose header cannot be read stops the export before anything is
                    // written.
                    if (!reader.ReadHeader(dataFile)) throw new ExportException("Cannot read source header");
                    
                    // Metadata passed by the caller takes precedence. Otherwise the metadata read
                    // from the source header is kept.
                    metaData = metaData ?? reader.Metadata;
                    // The source's version string decides the tare label and version cell of the
                    // new start block, so they stay consistent with the copied column names.
                    var z_only = reader.Version == VERSION_Z_ONLY;
                    
                    // copy data to new encoded file
                    using (var writer = new CsvFileWriter(stream, compressed))
                    {
                        WriteStart(writer, metaData, z_only);
                        reader.CopyBody(writer);
                    }
                    stream.Flush();
                    return stream.Length;
                }
            }
        }
    }
}
