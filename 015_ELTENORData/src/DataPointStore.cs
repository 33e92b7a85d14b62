/*
 * Converts a list of data points, each a time with a left and a right force, into a compact byte
 * array and back again. CompressPoints writes the sampling interval first and then one
 * semicolon-terminated record per point. A point's time is written only when it differs from the
 * time predicted from the previous record plus the interval. Compress then adds a version byte and
 * the text length and bzip2-compresses the UTF-8 text. DecompressPoints reverses this, rebuilding
 * omitted times from the interval. Both sides round with the same decimal-place constants so that
 * the encoder's prediction matches the decoder's running sum.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using Ionic.BZip2;

using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Data
{
    public static class DataPointStore
    {
        private static int RAWDATA_TIME_NPS = 6;            // Number of decimal places to round incoming data in seconds
        private static int RAWDATA_FORCE_NPS = 6;           // Number of decimal places to round incoming data in Newtons
        /// <summary>
        /// Compress writes this as the first byte of every result; Decompress reads past it without
        /// using its value.
        /// </summary>
        private static byte VERSION = 1;                    // version identifier for the format of the stored data

        private static TraceSource Trace
        {
            get { return DatabaseTrace.Source; }
        }

        #region Public methods

        /// <summary>
        /// The interval comes from the first two points alone, so the list needs at least two
        /// entries; any point whose rounded time differs from the prediction gets its time written
        /// out explicitly.
        /// </summary>
        public static byte[] CompressPoints(IList<DataPoint> dataPoints)
        {
            // A fixed "." separator keeps the text the same on every machine culture;
            // DecompressPoints parses with the same settings.
            NumberFormatInfo nf = new NumberFormatInfo();
            nf.NumberDecimalSeparator = ".";

            StringBuilder sb = new StringBuilder();

            double lastTime = -1;
            double dt = dataPoints[1].Time - dataPoints[0].Time;
            // The interval keeps one more decimal place than the times, so repeated additions
            // drift less; for points at 0.001, 0.002 and 0.003 the text starts
            // "0.001;0.001,zl,zr;zl,zr;zl,zr;".
            sb.Append(MathHelper.RoundTo(dt, RAWDATA_TIME_NPS + 1).ToString(nf) + ";"); // the first entry contains interval time

            for (int i = 0; i < dataPoints.Count; i++)
            {
                string line = "";

                // round data so that when it is decompressed we get the same results
                double time = Math.Round(dataPoints[i].Time, RAWDATA_TIME_NPS);
                // lastTime starts at -1, so the first point always carries its time; a later point
                // carries one only when the prediction misses.
                if (lastTime != time)
                {
                    line += time.ToString(nf) + ",";
                    lastTime = time;
                }

                // Predicts the next time from the rounded time plus the stored interval, rounded
                // the same way the decoder rounds its running sum.
                lastTime = MathHelper.RoundTo(time + MathHelper.RoundTo(dt, RAWDATA_TIME_NPS + 1), RAWDATA_TIME_NPS);

                // Forces are rounded to RAWDATA_FORCE_NPS places and written in the order left
                // then right, which is the order the decoder reads them back.
                line += MathHelper.RoundTo(dataPoints[i].ZLeft, RAWDATA_FORCE_NPS).ToString(nf) + ",";
                line += MathHelper.RoundTo(dataPoints[i].ZRight, RAWDATA_FORCE_NPS).ToString(nf);

                line += ";";
                sb.Append(line);
            }

            string dataString = sb.ToString();
            byte[] result = Compress(dataString);
            Trace.TraceVerbose($"DataPointStore.CompressPoints - Point count: {dataPoints.Count}; Data size: {dataString.Length} bytes; Compressed data size: {result.Length} bytes; Compressed to: {100.0 * result.Length / dataString.Length:F1}%");
            return result;
        }

        public static IList<DataPoint> DecompressPoints(byte[] data)
        {
            NumberFormatInfo nf = new NumberFormatInfo();
            nf.NumberDecimalSeparator = ".";

            List<DataPoint> result = new List<DataPoint>();

            string dataString = Decompress(data);
            // The text ends with ";", so the last element is empty; it splits into one field and
            // neither branch below uses it.
            string[] lines = dataString.Split(";");
            // Fewer than two elements means there is no point record after the interval.
            if (lines.Length < 2) return result;

            double dt = lines[0].ToDoubleAgnostic();
            double lastTime = -1;

            for (int i = 1; i < lines.Length; i++)
            {
                string[] points = lines[i].Split(",");

                // first item defines new time
                if (points.Length == 3) 
                {
                    lastTime = MathHelper.RoundTo(double.Parse(points[0], nf), RAWDATA_TIME_NPS);
                    double z1 = MathHelper.RoundTo(double.Parse(points[1], nf), RAWDATA_FORCE_NPS);
                    double z2 = MathHelper.RoundTo(double.Parse(points[2], nf), RAWDATA_FORCE_NPS);
                    result.Add(new DataPoint(lastTime, z1, z2));
                }
                else if (points.Length == 2)
                {
                    // A two-field record before any explicit time has no base to add the interval
                    // to and is dropped.
                    if (lastTime < 0) continue;
                    // Rounds the running sum exactly as CompressPoints rounds its prediction, so
                    // the rebuilt times match the times that were left out.
                    lastTime = MathHelper.RoundTo(lastTime + dt, RAWDATA_TIME_NPS);
                    double z1 = MathHelper.RoundTo(double.Parse(points[0], nf), RAWDATA_FORCE_NPS);
                    double z2 = MathHelper.RoundTo(double.Parse(points[1], nf), RAWDATA_FORCE_NPS);
                    result.Add(new DataPoint(lastTime, z1, z2));
                }
            }

            Trace.TraceVerbose($"DataPointStore.DecompressPoints - Compressed data size: {data.Length} bytes; Decompressed data size: {dataString.Length} bytes; Point count: {result.Count}");
            return result;
        }

        #endregion

        #region Support methods

        /// <summary>
        /// The output layout is one version byte, then the text's UTF-8 byte count as four bytes in
        /// BitConverter's machine byte order, then the bzip2 data.
        /// </summary>
        private static byte[] Compress(string text)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(text);
            var ms = new MemoryStream();
            ms.WriteByte(VERSION);
            ms.Write(BitConverter.GetBytes(buffer.Length), 0, 4);
            // Passing true leaves the memory stream open after the bzip2 stream is disposed, so
            // the header and the flushed compressed bytes can still be read.
            using (var zip = new BZip2OutputStream(ms, true))
            {
                zip.Write(buffer, 0, buffer.Length);
            }
            // Rewinds the stream to copy everything from the version byte onward.
            ms.Position = 0;

            byte[] compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);

            return compressed;
        }

        private static string Decompress(byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            // Skips the version byte.
            ms.ReadByte();
            byte[] outBytes = new byte[4];
            ms.Read(outBytes, 0, 4);
            // The stored length sets the size of the output buffer, so the loop below knows when
            // to stop.
            int outLength = BitConverter.ToInt32(outBytes, 0);
            byte[] outData = new byte[outLength];
            using (var zip = new BZip2InputStream(ms))
            {
                int offset = 0;
                while (offset < outLength)
                {
                    int read = zip.Read(outData, offset, outLength - offset);
                    // If the compressed stream ends early, the rest of outData stays zero and
                    // decodes as NUL characters.
                    if (read == 0) break;
                    offset += read;
                }
                return Encoding.UTF8.GetString(outData);
            }
        }

        #endregion
    }
}
