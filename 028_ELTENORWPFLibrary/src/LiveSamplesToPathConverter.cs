/*
 * Turns a region of live samples into a PathGeometry polyline scaled to a given pixel size.
 * _Convert checks the four bound values and picks which channel of each sample to plot. It then
 * works out how many samples each drawn point stands for, so the point count fits both the pixel
 * width and a display cap. Finally it walks the samples at that stride, optionally averaging
 * several per point, and maps time and value to pixels; any exception is traced and gives null.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ELTENOR.WPFLibrary
{
    public class LiveSamplesToPathConverter : System.Windows.Data.IMultiValueConverter
    {
        #region Converted value

        public enum ExtractValue
        {
            None, Both, Left, Right, AuxA, AuxB
        }

        public ExtractValue Extract { get; set; }

        private static double ExtractBoth(ILiveSamplePoint point) { return point.Z; }
        private static double ExtractLeft(ILiveSamplePoint point) { return point.ZLeft; }
        private static double ExtractRight(ILiveSamplePoint point) { return point.ZRight; }
        private static double ExtractAuxA(ILiveSamplePoint point) { return point.ZAuxA; }
        private static double ExtractAuxB(ILiveSamplePoint point) { return point.ZAuxB; }

        /// <summary>
        /// Maps each channel choice to one of the static accessors above; None yields null, which
        /// makes the conversion return null.
        /// </summary>
        private static Func<ILiveSamplePoint, double> ExtractFunc(ExtractValue extract)
        {
            switch (extract)
            {
                case ExtractValue.Both: return ExtractBoth;
                case ExtractValue.Left: return ExtractLeft;
                case ExtractValue.Right: return ExtractRight;
                case ExtractValue.AuxA: return ExtractAuxA;
                case ExtractValue.AuxB: return ExtractAuxB;
                default: return null;
            }
        }
        #endregion

        /// <summary>
        /// MaxDisplayFrequency is compared with region.Frequency to set the sample stride (0 or
        /// less means every sample); MaxDisplayCount caps drawn points, with 0 or less, or more
        /// than 2000, meaning 2000; SubSamplingOrder is clamped to 0..8 and averages 2^order
        /// samples per point.
        /// </summary>
        public int MaxDisplayFrequency { get; set; }
        public int MaxDisplayCount { get; set; }
        public int SubSamplingOrder { get; set; }

        /// <summary>
        /// Any exception from the parse falls back to None, which later makes the conversion return
        /// null.
        /// </summary>
        private ExtractValue ParseParam(string param)
        {
            try
            {
                return EnumUtils.ParseEnum<ExtractValue>(param, false);
            }
            catch (Exception)
            {
                return ExtractValue.None;
            }
        }

        private Point BuildPoint(double time, double value, double xoffset, double xscale, double yoffset, double yscale)
        {
            return new Point((time - xoffset) * xscale, (value - yoffset) * yscale);
        }

        /// <summary>
        /// Truncates startTime toward zero to a whole number of pointPeriod steps; for example
        /// 10.37 with a period of 0.25 gives 41 steps, so 10.25.
        /// </summary>
        private double GranulatedStartTime(double startTime, double pointPeriod)
        {
            return ((int)(startTime / pointPeriod)) * pointPeriod;
        }

        /// <summary>
        /// Starting from an aligned time means successive conversions pick samples on one common
        /// time grid rather than one tied to each region's StartTime.
        /// </summary>
        private int GranulatedStartIndex(LiveSampleDataRegion region, int samplesPerPoint)
        {
            double periodPerPoint = region.Period * samplesPerPoint;
            double granulatedStartTime = GranulatedStartTime(region.StartTime, periodPerPoint);

            return region.BinarySearchForTimeIndex(granulatedStartTime);
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            using (var t = TimerStats.Monitor("LiveSamplesToPathConverter-Convert"))
            {
                return _Convert(values, targetType, parameter, culture);
            }
        }

        /// <summary>
        /// IsInvertY puts the region's upper value at y = 0, to suit screen coordinates that grow
        /// downward; IsStroked is passed to every LineSegment.
        /// </summary>
        public bool IsInvertY { get; set; } = true;
        public bool IsStroked { get; set; } = true;

        private object _Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Protect
            try
            {
                Func<ILiveSamplePoint, double> extractFn;
                LiveSampleDataRegion region;
                double xpix, ypix;
                int samplesPerPoint, granularLimit, startIndex, endIndex, subSamplingOrder;
                Point start;
                PathSegmentCollection segments;

                using (var _ = TimerStats.Monitor("LiveSamplesToPathConverter-Convert-Check"))
                {
                    // Validate values - Check, and valid region
                    if (values == null || values.Length < 4)
                    {
                        return null;
                    }

                    // Expected bindings are the region in values[0], pixel width and height as
                    // doubles in values[1] and values[2], and an enable flag in values[3];
                    // anything but a boxed true turns drawing off.
                    var isEnabled = (values[3] is bool) ? (bool)values[3] : false;
                    if (isEnabled == false)
                    {
                        return null;
                    }

                    region = values[0] as LiveSampleDataRegion;
                    if (region == null || region.IsValid == false)
                    {
                        return null;
                    }

                    // A string parameter is parsed, an ExtractValue parameter is used as is, and
                    // otherwise the Extract property applies.
                    var extract = (parameter is string) ? ParseParam(parameter as string) : (parameter is ExtractValue) ? ((ExtractValue)parameter) : Extract;

                    extractFn = ExtractFunc(extract);
                    if (extractFn == null)
                    {
                        return null;
                    }

                    // These are unboxed straight to double, so a size bound as another type throws
                    // and the catch below returns null.
                    xpix = (double)values[1];
                    ypix = (double)values[2];

                    // Check for valid size
                    if (xpix < 2 || ypix < 2)
                    {
                        return null;
                    }
                }

                using (var _ = TimerStats.Monitor("LiveSamplesToPathConverter-Convert-SamplesPerPoint"))
                {
                    // Get profile size
                    int profileCount = (int)xpix;
                    if (profileCount < 2)
                    {
                        return null;
                    }

                    // Determine our period - based on maximum frequency fGoal = fInit / dec -> dec = fInit / fGoal -> samplesPerPoint = fInit / fGoal               
                    samplesPerPoint = (MaxDisplayFrequency > 0) ? Math.Max(region.Frequency / MaxDisplayFrequency, 1) : 1;

                    // samplesPerPoint starts as region.Frequency / MaxDisplayFrequency, at least
                    // 1, and granularValues counts points of that stride in the timebase range;
                    // for example 1000 and 300 give 3 samples per point, and a 10-unit range at
                    // period 0.001 gives 3333 points.
                    double periodPerPoint = region.Period * samplesPerPoint;
                    int granularValues = (int)(region.Timebase.TimeRange / periodPerPoint);

                    // Check our max value limit > 0
                    granularLimit = MaxDisplayCount;
                    if (granularLimit <= 0 || granularLimit > 2000)
                    {
                        granularLimit = 2000;
                    }

                    // Halve the value count until it fits the profile size and the display limit
                    while (profileCount < granularValues || granularValues > granularLimit)
                    {
                        // Continuing the example with an 800-pixel width and the 2000 cap: 3333
                        // halves to 1666, 833 and then 416, so samplesPerPoint doubles three times
                        // to 24.
                        granularValues >>= 1;
                        samplesPerPoint <<= 1;
                    }

                    // Align start time to periodPerPoint multiple - allows moving along points without skipping correctly
                    startIndex = GranulatedStartIndex(region, samplesPerPoint);
                    // Samples are drawn from the aligned start up to, but not including, the index
                    // found for the timebase's end time.
                    endIndex = region.BinarySearchForTimeIndex(region.Timebase.TimeMax);

                    // Get subsampling limit
                    subSamplingOrder = SubSamplingOrder;
                    if (subSamplingOrder < 0) subSamplingOrder = 0;
                    if (subSamplingOrder > 8) subSamplingOrder = 8;

                    // Compute our max subsampling for performance
                    while (subSamplingOrder > 0 && (1 << subSamplingOrder) > samplesPerPoint)
                    {
                        // The average may not take more samples than one point covers: with
                        // samplesPerPoint 24 and order 8, this stops at order 4, which averages 16
                        // samples.
                        subSamplingOrder--;
                    }
                }

                using (var _ = TimerStats.Monitor("LiveSamplesToPathConverter-Convert-Calc"))
                {
                    var points = region.Points;

                    // Calculate our pixel converter
                    var xoffset = region.Timebase.TimeMin;
                    var xscale = xpix / region.Timebase.TimeRange;

                    bool invY = IsInvertY;
                    var yoffset = (invY == true) ? region.ValueRange.Upper : region.ValueRange.Lower;
                    // With inversion y = (value - Upper) * (-ypix / Range), so Upper lands at 0
                    // and Lower at ypix; without it, Lower lands at 0.
                    var yscale = (invY == true) ? (0.0 - ypix) / region.ValueRange.Range : ypix / region.ValueRange.Range;

                    int index = startIndex;
                    // The sample at startIndex becomes the figure's start point and is never
                    // averaged; an index outside the samples throws and is caught below.
                    ILiveSamplePoint sample = points[index];
                    double time = sample.Time;

                    // Make our output shape with our value 
                    start = BuildPoint(time, extractFn.Invoke(sample), xoffset, xscale, yoffset, yscale);
                    segments = new PathSegmentCollection(granularLimit + 1);

                    double prevTime = time;

                    bool isStroked = IsStroked;

                    // Check if we are subsampling
                    if (subSamplingOrder > 0)
                    {
                        int averageCount = 1 << subSamplingOrder;
                        int[] averageOffsets = new int[averageCount];

                        for (int i = 0; i < averageCount; i++)
                        {
                            // Offsets spread 2^order positions back over one point's span, ending
                            // at 0; for samplesPerPoint 8 and order 2 they are -6, -4, -2 and 0.
                            // Each is greater than -samplesPerPoint, so an average never reaches
                            // back to the previously drawn sample.
                            averageOffsets[averageCount - 1 - i] = (samplesPerPoint * (0 - i)) >> subSamplingOrder;
                        }

                        // Add points to our shape - first add time for point plus offset to get subsampling steps, then skip period
                        index += samplesPerPoint;
                        while (index < endIndex)
                        {
                            time = points[index].Time;

                            // Check for duplicate, prevent sending duplicates - use greater than due to fucked up floating point calculations
                            if (time <= prevTime)
                            {
                                // Skip duplicates
                                index += samplesPerPoint;
                                // Samples whose time does not move past the last drawn one are
                                // skipped, which keeps x strictly increasing along the path.
                                continue;
                            }

                            // The drawn value is the mean over index plus each offset, placed at
                            // the time of the sample at index.
                            var value = averageOffsets.Average((offset) => extractFn.Invoke(points[index + offset]));

                            var end = BuildPoint(time, value, xoffset, xscale, yoffset, yscale);

                            segments.Add(new LineSegment(end, isStroked));

                            prevTime = time;
                            index += samplesPerPoint;
                        }
                    }
                    else
                    {
                        // Add points to our shape
                        index += samplesPerPoint;
                        while (index < endIndex)
                        {
                            sample = points[index];
                            time = sample.Time;

                            // Check for duplicate, prevent sending duplicates - use greater than due to fucked up floating point calculations
                            if (time <= prevTime)
                            {
                                // Skip duplicates
                                index += samplesPerPoint;
                                continue;
                            }

                            var end = BuildPoint(time, extractFn.Invoke(sample), xoffset, xscale, yoffset, yscale);

                            segments.Add(new LineSegment(end, isStroked));

                            prevTime = time;
                            index += samplesPerPoint;
                        }
                    }
                }
                using (var _ = TimerStats.Monitor("LiveSamplesToPathConverter-Convert-PathGeometry"))
                {
                    // Make our figure and geometry
                    var figure = new PathFigure() { StartPoint = start, Segments = segments, IsClosed = false, IsFilled = false };
                    return new PathGeometry() { Figures = { figure } };
                }
            }
            catch (Exception e)
            {
                // Emit error
                Trace.TraceError($"Error in LiveSamplesToPathConverter.Convert:\r\n{e.FullMessage()}");
                // The exception's full message is written to the trace and the binding gets null,
                // so no line is drawn.
                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
