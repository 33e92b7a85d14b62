/*
 * Holds the point series for one block of a live chart: left, right and combined values plus
 * optional auxiliary A and B series, all kept index-aligned. Transfer moves samples out of a live
 * buffer into these series, averaging groups when several samples map to one point and stopping at
 * a split. PurgePoints drops points older than a cutoff. The series start suspended and Transfer
 * suspends them again, so callers call ResumeUpdate to let the chart redraw; after Clear or a
 * purge that empties the block, IsPurged is set and ResumeUpdate does nothing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;

namespace ELTENOR.WPFChartLibrary
{
    // Class to hold chart graph and its points
    internal class JumpGraphPoints : GraphElementHolder
    {
        public ObservableDataSource<Point> LeftData { get; } = new ObservableDataSource<Point>();
        public ObservableDataSource<Point> RightData { get; } = new ObservableDataSource<Point>();
        public ObservableDataSource<Point> CombinedData { get; } = new ObservableDataSource<Point>();

        SplitIndexContext SplitContext { get; } = new SplitIndexContext();

        public JumpGraphPoints(double period, ChartPlotter graph, bool hasAuxA, bool hasAuxB)
            : base(graph)
        {
            if (graph == null)
            {
                throw new ArgumentNullException(nameof(graph));
            }
            if (hasAuxA)
            {
                AuxAData = new ObservableDataSource<Point>();
            }
            if (hasAuxB)
            {
                AuxBData = new ObservableDataSource<Point>();
            }
            Period = period;
            // Series start suspended, so points added before the first ResumeUpdate do not trigger
            // redraws.
            SuspendUpdate();
        }

        public double Period { get; }
        public ObservableDataSource<Point> AuxAData { get; }
        public ObservableDataSource<Point> AuxBData { get; }
        public double LastTime { get; private set; } = 0;
        public bool IsSuspended { get; private set; } = false;
        public bool IsPurged { get; private set; } = false;

        // Adds graph to the chart
        public void AddSensorGraph(IPointDataSource dataSource, Brush strokeBrush, string label)
        {
            // AddLineGraph already puts the graph on the plotter, so it is only tracked here,
            // which lets RemoveGraphElements take it off later.
            var graph = Graph.AddLineGraph(dataSource, 1.5, label);
            graph.Stroke = strokeBrush;
            // In real-time charts autofilter should always be disabled
            graph.FilteringEnabled = false;
            // Since chart can contain huge number of points it's better to diable approximate contents
            // bounds comparison - it may lead to visual artifacts, but it will increase performance
            // (which is always better when realtime )
            Viewport2D.SetUsesApproximateContentBoundsComparison(graph, false);
            AddGraphElement(graph, false);
        }

        void SuspendUpdate()
        {
            // Repeated calls return early, so each source is suspended once until the next resume.
            if (IsSuspended)
            {
                return;
            }
            LeftData.SuspendUpdate();
            RightData.SuspendUpdate();
            CombinedData.SuspendUpdate();
            AuxAData?.SuspendUpdate();
            AuxBData?.SuspendUpdate();
            IsSuspended = true;
        }

        public void ResumeUpdate()
        {
            // Once IsPurged is set the series stay suspended, since nothing in this class clears
            // that flag.
            if (!IsSuspended || IsPurged)
            {
                return;
            }
            LeftData.ResumeUpdate();
            RightData.ResumeUpdate();
            CombinedData.ResumeUpdate();
            AuxAData?.ResumeUpdate();
            AuxBData?.ResumeUpdate();
            IsSuspended = false;
        }

        public void Clear()
        {
            SuspendUpdate();
            RemoveGraphElements();
            LeftData.Collection.Clear();
            RightData.Collection.Clear();
            CombinedData.Collection.Clear();
            AuxAData?.Collection.Clear();
            AuxBData?.Collection.Clear();
            IsPurged = true;
        }

        public ILiveSamplePoint Transfer(List<ISampleAction> actionBuffer, SampleList<ILiveSamplePoint> dataBuffer,
            int samplesPerPoint, out bool split)
        {
            int count = 0;
            ILiveSamplePoint point = null;

            if (samplesPerPoint < 1)
            {
                samplesPerPoint = 1;
            }

            bool compress = samplesPerPoint > 1;
            int offset = samplesPerPoint - 1;
            split = false;

            double lastDataTime = Count > 0 ? LastTime : -1d;
            // Drops leading actions until one is an IsFirst, non-IsStart action later than the
            // last plotted time. That action's time becomes firstResetTime, or -1 if no action is
            // left.
            while (actionBuffer.Count > 0 && (!actionBuffer[0].IsFirst ||
                actionBuffer[0].IsStart || actionBuffer[0].Time <= lastDataTime))
            {
                actionBuffer.RemoveAt(0);
            }
            double firstResetTime = actionBuffer.FirstItem()?.Time ?? -1d;
            // n counts the start positions where a whole group still fits: 10 samples with
            // samplesPerPoint 3 give n 8, so groups start at 0, 3 and 6, and sample 9 waits for
            // the next call.
            int n = dataBuffer.Count - samplesPerPoint + 1;

            for (int i = 0; i < n; i += samplesPerPoint)
            {
                int j = compress ? i + offset : i;
                // A non-null result shortens the group to end at that index. The first pending
                // action is consumed once the sample after the new end is at or after that
                // action's time.
                int? splitIndex = dataBuffer.SplitIndex(SplitContext, i, j, lastDataTime, firstResetTime);
                if (splitIndex != null)
                {
                    split = true;
                    j = splitIndex.Value;

                    if (firstResetTime >= 0 && actionBuffer.Count > 0)
                    {
                        double t = dataBuffer.IndexedItem(j + 1)?.Time ?? -1d;
                        if (firstResetTime <= t)
                        {
                            actionBuffer.RemoveAt(0);
                        }
                    }
                    // If the split falls before this group starts, nothing from the group is
                    // plotted and only earlier groups count as consumed.
                    if (j < i)
                    {
                        break;
                    }
                }

                if (i == 0)
                {
                    SuspendUpdate();
                }

                if (!compress || i == j)
                {
                    point = dataBuffer[i];
                }
                else
                {
                    point = dataBuffer.AverageLiveSamplePoint(i, j);
                }

                // count grows contiguously from index 0, which lets one RemoveRange drop every
                // used sample: with samplesPerPoint 3 and a split at 4 in the group starting at 3,
                // count is 3 + 2 = 5.
                count += split ? j + 1 - i : samplesPerPoint;

                // Each point is placed at its group's first sample time, while LastTime records
                // the group's last sample time.
                double t1 = dataBuffer[i].Time;
                RightData.Collection.Add(new Point(t1, point.ZRight));
                LeftData.Collection.Add(new Point(t1, point.ZLeft));
                CombinedData.Collection.Add(new Point(t1, point.Z));
                AuxAData?.Collection.Add(new Point(t1, point.ZAuxA));
                AuxBData?.Collection.Add(new Point(t1, point.ZAuxB));
                LastTime = dataBuffer[j].Time;

                if (split)
                {
                    break;
                }

                lastDataTime = LastTime;
            }
            if (count > 0)
            {
                dataBuffer.RemoveRange(0, count);
            }
            return point;
        }

        public bool PurgePoints(double oldestTime)
        {
            // Nothing is removed for a non-positive cutoff, an empty block, or a block whose first
            // point is not older than the cutoff; the current IsPurged is returned.
            if (oldestTime <= 0 || Count < 1 || oldestTime <= FirstTime)
            {
                return IsPurged;
            }
            SuspendUpdate();
            // Removes index 0 from every series together, which keeps them aligned because
            // Transfer always adds to all of them at once.
            while (Count > 0 && FirstTime < oldestTime)
            {
                RightData.Collection.RemoveAt(0);
                LeftData.Collection.RemoveAt(0);
                CombinedData.Collection.RemoveAt(0);
                AuxAData?.Collection.RemoveAt(0);
                AuxBData?.Collection.RemoveAt(0);
            }
            // An emptied block takes its graphs off the plotter and reports itself purged.
            if (Count == 0)
            {
                IsPurged = true;
                RemoveGraphElements();
            }
            return IsPurged;
        }

        public int Count { get { return CombinedData.Collection.Count; } }
        public double FirstTime { get { return CombinedData.Collection.FirstItem().X; } }
    }

    // Extensions
    static class JumpGraphPointsExtensions
    {
        public static void ResumeUpdate(this IList<JumpGraphPoints> blocks)
        {
            foreach (var graph in blocks)
            {
                graph.ResumeUpdate();
            }
        }

        public static void ClearPoints(this IList<JumpGraphPoints> blocks)
        {
            foreach (var graph in blocks)
            {
                graph.Clear();
            }
            blocks.Clear();
        }

        public static void PurgePoints(this IList<JumpGraphPoints> blocks, double oldestTime)
        {
            if (oldestTime <= 0)
            {
                return;
            }
            bool purged = false;
            foreach (var graph in blocks)
            {
                if (graph.PurgePoints(oldestTime))
                {
                    purged = true;
                }
            }
            if (!purged)
            {
                return;
            }
            // Purged blocks are collected first because removing items from blocks while
            // enumerating it would fail.
            var purgedBlocks = blocks.Where(block => block.IsPurged).ToList();
            foreach (var graph in purgedBlocks)
            {
                blocks.Remove(graph);
                graph.Clear();
            }
        }

        public static bool HasPoints(this IList<JumpGraphPoints> blocks)
        {
            return blocks.Any(block => block.Count > 0);
        }

        public static double FirstTime(this IList<JumpGraphPoints> blocks)
        {
            return blocks.Min(block => block.FirstTime);
        }

        public static double LastTime(this IList<JumpGraphPoints> blocks)
        {
            return blocks.Max(block => block.LastTime);
        }
    }
}
