/*
 * Corrects bit-flip glitches in streamed force samples, channel by channel. Each value is scaled
 * to an integer; a jump above a fixed threshold records which bits changed, and those bits are
 * XOR-ed back out until they flip back or the signal returns near zero. OnSamplesReceived builds
 * one ChannelContext per channel from the first sample it ever sees, then passes every later value
 * through that channel's Get. It writes the result back into the sample and attaches a marker
 * whenever a glitch starts, shrinks or ends. Contexts and the counter persist across batches, so
 * batches must arrive in stream order.
 */
using System;
using System.Diagnostics;
using Prirarel.ForceDevice.Core;

namespace Prirarel.ForceDevice.Sdk.Filters
{
    public class GlitchFilter : BaseDeviceSampleFilter
    {
        private class ChannelContext
        {
            public int Channel { get; }
            public int Last { get; set; }
            public int Glitch { get; set; }

            public ChannelContext(int channel, double value)
            {
                Channel = channel;
                Last = (int)(value * PreMult);
                Trace.WriteLine($"GlitchFilter (Channel {Channel}) - Initial - first {Last}");
                Serilog.Log.Debug("GlitchFilter (Channel {Channel}) - Initial - first {Last}", Channel, Last);
            }

            private SampleMarker CreateMarker(int sampleIndex, SampleMarkerRegion region, int counter, string glitchType, int diff, int from, int glitch, int last, int current)
            {
                Trace.WriteLine($"GlitchFilter (Channel {Channel}, Count {counter}) - {glitchType} - diff {FormatBinary(diff)} from {FormatBinary(from)} to {FormatBinary(glitch)} - transition {last} => {current}");
                Serilog.Log.Warning("GlitchFilter (Channel {Channel}, Count {Counter}) - {GlitchType} - diff {Diff} from {From} to {Glitch} - transition {Last} => {Current}", Channel, counter, glitchType, FormatBinary(diff), FormatBinary(from), FormatBinary(glitch), last, current);
                return new SampleMarker
                {
                    From = MarkerFrom,
                    SampleIndex = sampleIndex,
                    ChannelIndex = Channel,
                    Region = region,
                    Message = $"{glitchType} - diff {FormatBinary(diff)} from {FormatBinary(from)} to {FormatBinary(glitch)} - transition {last} => {current}"
                };
            }

            /// <summary>
            /// Example from a clean state: last 100, current 356 (value 89.0) give diff 256 and a
            /// jump of 256 &gt; 127, so Glitch becomes 256 and the adjusted output is (356 ^ 256) *
            /// 0.25 = 25.0. Later samples at 356 have diff 0 and keep giving 25.0. When the raw
            /// value drops back to 100, diff 256 matches the mask, Glitch clears to 0 and a Cleared
            /// end marker is returned.
            /// </summary>
            public double Get(double value, int counter, int sampleIndex, out SampleMarker marker, bool isAdjust)
            {
                var current = (int)(value * PreMult);
                var last = Last;
                // Last keeps the raw scaled value rather than the corrected one, so diff always
                // compares consecutive raw samples.
                Last = current;

                var diff = current ^ last;
                var glitch = Glitch;

                // Only a jump from a clean state starts a glitch; while one is active, further
                // large jumps fall through to the bit-matching branches.
                if (glitch == 0 && Math.Abs(current - last) > GlitchDiff)
                {
                    glitch = Glitch = diff;
                    marker = CreateMarker(sampleIndex, SampleMarkerRegion.Start, counter, "Detected", diff, 0, glitch, last, current);
                }
                else if (glitch != 0 && Math.Abs(current) <= GlitchDiff)
                {
                    // This test comes before bit matching, so a raw value within ±127 drops the
                    // whole mask even if its bits never flipped back, and this sample goes out
                    // uncorrected.
                    var from = glitch;
                    glitch = Glitch = 0;
                    marker = CreateMarker(sampleIndex, SampleMarkerRegion.End, counter, "Zeroed", diff, from, glitch, last, current);
                }
                else if ((diff & glitch) != 0)
                {
                    var from = glitch;
                    // Only the mask bits that flipped in this sample are removed; for example mask
                    // 0b1100 with diff 0b0100 leaves 0b1000, giving a Removed single marker.
                    glitch = Glitch = glitch & ~diff;

                    if (glitch == 0)
                    {
                        marker = CreateMarker(sampleIndex, SampleMarkerRegion.End, counter, "Cleared", diff, from, glitch, last, current);
                    }
                    else
                    {
                        marker = CreateMarker(sampleIndex, SampleMarkerRegion.Single, counter, "Removed", diff, from, glitch, last, current);
                    }
                }
                else
                {
                    marker = null;
                }

                // With adjust off, markers are still produced but the original double is returned
                // at full precision; with adjust on, output is quantised to steps of 0.25.
                return isAdjust ? ((current ^ glitch) * PostMult) : value;
            }

            public static string FormatBinary(int value)
            {
                return Convert.ToString(value, 2).PadLeft(32, '0');
            }
        }

        private const double PreMult = 4.0;
        private const double PostMult = 0.25;

        private const int GlitchDiffBits = 7;
        /// <summary>
        /// 127: jumps of 128 scaled units (32.0 in input units) or more count as glitches, and raw
        /// values within ±127 count as near zero.
        /// </summary>
        private const int GlitchDiff = (1 << GlitchDiffBits) - 1;

        private const string MarkerFrom = "Glitch";

        private readonly bool _isAdjust;

        private ChannelContext[] _contexts;
        private int _counter;

        public GlitchFilter(IDeviceSampleFilter source, bool isAdjust)
            : base(source)
        {
            _isAdjust = isAdjust;
        }

        protected override void OnDispose()
        {
            _contexts = null;

            base.OnDispose();
        }

        protected override void OnSamplesReceived(DeviceSamplesReceivedEventArgs e)
        {
            // A null or empty batch is dropped here and not forwarded to subscribers.
            var sampleCount = e?.Samples?.Count ?? 0;

            if (sampleCount == 0)
            {
                return;
            }

            var contexts = _contexts;

            int start;
            int numChannels;

            // The first non-empty batch fixes the channel count and uses sample 0 only as each
            // channel's baseline, so that sample is forwarded unchanged and processing starts at
            // index 1.
            if (contexts == null)
            {
                var force = e.Samples[0].Force;
                numChannels = force.Length;
                contexts = _contexts = new ChannelContext[numChannels];

                for (var channel = 0; channel < numChannels; channel++)
                {
                    contexts[channel] = new ChannelContext(channel, force[channel]);
                }

                _counter = 1;
                start = 1;
            }
            else
            {
                numChannels = contexts.Length;
                start = 0;
            }

            var counter = _counter;
            var isAdjust = _isAdjust;

            for (var index = start; index < sampleCount; index++)
            {
                var sample = e.Samples[index];
                var force = sample.Force;

                // Expects every later sample to carry at least as many force values as the first
                // one.
                for (var channel = 0; channel < numChannels; channel++)
                {
                    var context = contexts[channel];

                    force[channel] = context.Get(force[channel], counter, index, out var marker, isAdjust);

                    if (marker != null)
                    {
                        // The sample is replaced in the list, and later channels of the same
                        // sample apply their markers to this replacement.
                        sample = sample.ToDeviceSampleMarker(marker);
                        e.Samples[index] = sample;
                    }
                }

                counter++;
            }

            _counter = counter;

            base.OnSamplesReceived(e);
        }
    }
}
