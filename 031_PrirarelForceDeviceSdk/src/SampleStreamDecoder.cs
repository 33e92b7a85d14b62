/*
 * Turns each stream response into a DeviceSample using a layout fixed at construction: counter
 * width, channel count, packet sizes, force scale and sampling period. A response has its type and
 * exact length checked first. Then its sequence counter is read or inferred, and its data is
 * decoded as packed 13-bit, delta or full 16-bit values. The last raw values and last counter are
 * shared between calls, so responses must be handled in order. While paused, responses are still
 * decoded, which keeps that state current, but null is returned and sample time does not advance.
 */
using System;
using Prirarel.ForceDevice.Core;

namespace Prirarel.ForceDevice.Sdk
{
    class SampleStreamDecoder : ISampleStreamDecoder
    {
        /// <summary>
        /// Expected packet length to arrive. This version does not used configured channels
        /// and does not interleave different data stream packets. Therefore this length is constant.
        /// </summary>
        public int ExpectedStreamPacketLength => 0 /*not used*/;

        /// <summary>
        /// Set only through PauseDecode. It is checked after decoding, not before.
        /// </summary>
        public bool IsDecodePaused { get; private set; }

        // Stream decoder state
        bool isMeasureDelta;
        int measureByteCount;
        int measureDeltaByteCount;
        int measureChannelCount;
        int measureCounterBytes;
        bool isMeasureForceFrame;
        bool isMeasure13bit;
        bool isMeasureNordBord;
        double measureForceScale;
        uint lastSequenceCounter;
        ulong sampleCount;
        short[] lastRawSample;
        double samplingPeriod;

        public SampleStreamDecoder(MeasureMode measureMode, DeviceInfo deviceInfo, bool isStartMeasuringExt)
        {
            this.isMeasureForceFrame = deviceInfo.DeviceType == DeviceType.ForceFrame;
            // A ForceFrame started without the extended command sends four packed 13-bit values.
            this.isMeasure13bit = isMeasureForceFrame && !isStartMeasuringExt;
            this.isMeasureNordBord = deviceInfo.DeviceType == DeviceType.NordBord;
            this.measureCounterBytes = GetSequenceCounterLength(measureMode);
            // Averaging per plate gives one channel per plate. Otherwise there is one per plate
            // channel; for example, 2 plates with 4 channels gives 8.
            this.measureChannelCount = measureMode.SampleFormat.HasFlag(SampleFormat.SampleAveragePerPlate)
                ? deviceInfo.PlateCount
                : deviceInfo.PlateCount * deviceInfo.ChannelCount;
            // Delta decoding is never used in 13-bit mode, even if the format flag is set.
            this.isMeasureDelta = !isMeasure13bit && measureMode.SampleFormat.HasFlag(SampleFormat.SampleSizeDelta);
            // Full packet size is the counter plus either 7 bytes, which hold four 13-bit values,
            // or 2 bytes per channel. For example, a 16-bit counter with 8 channels gives 18.
            this.measureByteCount = measureCounterBytes + (this.isMeasure13bit
                ? 7
                : measureChannelCount * 2);
            // A delta packet has one byte per channel and no counter.
            this.measureDeltaByteCount = isMeasureDelta ? measureChannelCount : 0;
            this.measureForceScale = deviceInfo.DeviceType == DeviceType.NordBord
                ? 0.25
                : deviceInfo.DeviceType == DeviceType.ForceFrame
                    ? 0.25
                    : deviceInfo.DeviceType == DeviceType.LorreTra
                        ? 0.25
                        : deviceInfo.DeviceType == DeviceType.DynaMo
                            ? 0.5
                            : deviceInfo.DeviceType == DeviceType.DynaMoLite
                                ? 0.5
                                : deviceInfo.DeviceType == DeviceType.DynaMoHome
                                    ? 0.5
                                    : 1;
            // A rate of 0 or 0xFFFF and above gives a period of 0, so every sample time is 0. A
            // rate of 1000 gives 0.001.
            this.samplingPeriod = measureMode.SampleRate > 0 && measureMode.SampleRate < 0xFFFF ? 1.0 / measureMode.SampleRate : 0.0;
            this.sampleCount = 0;
            // Starts at the maximum so the first expected counter wraps to 0.
            this.lastSequenceCounter = uint.MaxValue;
            // Deltas that arrive before any full packet add to zeros.
            this.lastRawSample = new short[measureChannelCount];
        }

        public void PauseDecode(bool pause) => this.IsDecodePaused = pause;

        public DeviceSample DeviceResponseToSample(DeviceResponse response)
        {
            bool isDeltaSample;
            switch (response.DataType)
            {
                case DeviceCommand.Stream:
                case DeviceCommand.StreamWCounter:
                case DeviceCommand.StreamDataExt:
                    isDeltaSample = false;
                    break;
                case DeviceCommand.StreamDataExtDelta:
                    isDeltaSample = true;
                    break;
                default:
                    throw new DevicePacketException($"Unexpected stream packet data type, received 0x{(byte)response.DataType:x}");
            }
            // A delta packet is rejected when the mode did not ask for deltas.
            if (isDeltaSample && !isMeasureDelta)
                throw new DevicePacketException($"Unexpected stream packet data type, received delta, expected full");
            int expectedByteCount = isDeltaSample ? this.measureDeltaByteCount : this.measureByteCount;
            // Length must match exactly, so extra bytes are rejected as well as missing ones.
            if (response.DataLength != expectedByteCount)
                throw new DevicePacketException($"Invalid stream packet data length {response.DataLength}, expected {expectedByteCount}");

            var sample = new DeviceSample(measureChannelCount) { IsDeltaSample = isDeltaSample, RawData = response.Data };
            int offset = ReadSequenceCounter(response, sample, isDeltaSample);
            if (isMeasure13bit)
            {
                Decode13BitSampleDataPacket(response, offset, sample);
            }
            else if (isDeltaSample)
            {
                DecodeDeltaSampleDataPacket(response, offset, sample);
            }
            else
            {
                DecodeFullSampleDataPacket(response, offset, sample);
            }
            // Decoding runs before this return, so the delta baseline and counter stay current
            // while paused.
            if (IsDecodePaused)
                return null;

            // Example: at 1000 Hz, the third sample returned gets time 0.002.
            sample.Time = this.sampleCount * this.samplingPeriod;
            this.sampleCount++;

            return sample;
        }

        /// <summary>
        /// Modes without a counter give 0 bytes, and the packet data then starts at offset 0.
        /// </summary>
        int GetSequenceCounterLength(MeasureMode measureMode) => measureMode.SequenceCounter == SequenceCounter.EightBit ? 1
            : measureMode.SequenceCounter == SequenceCounter.SixteenBit ? 2
            : measureMode.SequenceCounter == SequenceCounter.ThirtyTwoBit ? 4 
            : 0;

        int ReadSequenceCounter(DeviceResponse response, DeviceSample sample, bool isDeltaSample)
        {
            if (measureCounterBytes != 0)
            {
                if (isDeltaSample)
                {
                    // Delta packets carry no counter, so the counter is inferred by incrementing
                    // the last one, wrapping at the counter width.
                    this.lastSequenceCounter = measureCounterBytes < 4
                        ? (this.lastSequenceCounter + 1) & ((1u << (8 * measureCounterBytes)) - 1)
                        : this.lastSequenceCounter + 1;
                    // Example: an 8-bit counter at 255 wraps to 0.
                    sample.Counter = this.lastSequenceCounter;
                    return 0;
                }

                switch (measureCounterBytes)
                {
                    case 1: sample.Counter = response.Data[0]; break;
                    case 2: sample.Counter = BitConverter.ToUInt16(response.Data, 0); break;
                    case 4: sample.Counter = BitConverter.ToUInt32(response.Data, 0); break;
                    default: throw new InvalidOperationException("Invalid measureCounterBytes value");
                }
                // A counter of 0 is accepted at any time, and NordBord and ForceFrame skip the gap
                // check.
                uint expectedCounter = lastSequenceCounter + 1;
                if (sample.Counter != 0 && sample.Counter != expectedCounter && !isMeasureNordBord && !isMeasureForceFrame)
                    throw new DevicePacketException($"Unacceptable packet loss, dropped {sample.Counter - lastSequenceCounter - 1} packets at sample {expectedCounter}");

                // The received value becomes the base for the next check and for inferred delta
                // counters.
                this.lastSequenceCounter = sample.Counter;
                return measureCounterBytes;
            }

            // ForceFrame with no counter bytes gets a counter made up locally, starting at 0.
            if (this.isMeasureForceFrame)
                sample.Counter = ++this.lastSequenceCounter;

            return 0;
        }

        void DecodeDeltaSampleDataPacket(DeviceResponse response, int offset, DeviceSample sample)
        {
            // Stops at whichever comes first, the end of the data or the channel count.
            for (int c = 0; offset < response.DataLength && c < measureChannelCount; c++)
            {
                int delta = this.lastRawSample[c] + ((sbyte)response.Data[offset++]);
                // The sum is range-checked in int before narrowing. For example, 32767 plus 1
                // throws.
                if (delta < short.MinValue || delta > short.MaxValue)
                    throw new OverflowException("Delta sample overflow detected");
                short value = (short)delta;
                this.lastRawSample[c] = value;
                sample.Force[c] = value * this.measureForceScale;
            }
        }

        void DecodeFullSampleDataPacket(DeviceResponse response, int offset, DeviceSample sample)
        {
            for (int c = 0; offset < response.DataLength && c < measureChannelCount; c++)
            {
                short value = BitConverter.ToInt16(response.Data, offset);
                offset += 2;
                // Stored so later delta packets add to this full reading.
                this.lastRawSample[c] = value;
                sample.Force[c] = value * this.measureForceScale;
            }
        }

        void Decode13BitSampleDataPacket(DeviceResponse response, int offset, DeviceSample sample)
        {
            // Sets bit 12 and above, which extends the sign of a 13-bit value whose bit 12 is set.
            int notInt13Mask = ~0x0FFF;
            // With a counter, the packed values begin after it.
            var packet = offset == 0 ? response.Data : response.Data.Slice(offset);
            // The four values lie one after another in the packed bits: 0–12, 13–25, 26–38 and
            // 39–51, each with its top bit as the sign. For example, bytes 0xFF then 0x1F give fz1
            // = −1.
            int fz1 = (((packet[1] & 0x10) == 0 ? 0 : notInt13Mask) | ((packet[1] & 0x0F) << 8) | packet[0]);
            int fz2 = (((packet[3] & 0x02) == 0 ? 0 : notInt13Mask) | ((packet[3] & 0x01) << 11) | (packet[2] << 3) | (packet[1] >> 5));
            int fz3 = (((packet[4] & 0x40) == 0 ? 0 : notInt13Mask) | ((packet[4] & 0x3F) << 6) | (packet[3] >> 2));
            int fz4 = (((packet[6] & 0x08) == 0 ? 0 : notInt13Mask) | ((packet[6] & 0x07) << 9) | (packet[5] << 1) | (packet[4] >> 7));
            // Always writes four forces.
            sample.Force[0] = fz1 * measureForceScale;
            sample.Force[1] = fz2 * measureForceScale;
            sample.Force[2] = fz3 * measureForceScale;
            sample.Force[3] = fz4 * measureForceScale;
        }
    }
}
