/*
 * Decodes a stream of raw data packets whose channel layout changes with a running sequence count,
 * as described by the configured channels. Each raw packet extends a running CRC and sets the
 * expected timestamp. A later stream-check packet must match both values, and then the CRC is
 * reset. Pausing and resuming take effect only at a sequence where every channel is due. While
 * paused, packets are still decoded and counted but no samples are returned. The time sequence
 * advances only for samples that are returned.
 */
using System;
using Prirarel.ForceDevice.Core;

namespace Prirarel.ForceDevice.Sdk
{
    class MultiChannelSampleStreamDecoder : ISampleStreamDecoder
    {
        private const ushort CRC16_INIT = 0xFFFF;

        /// <summary>
        /// Running CRC over the data of all raw packets since the last stream check.
        /// </summary>
        private ushort crc16 = CRC16_INIT;
        private readonly CRC16CCITT crc = new CRC16CCITT(CRC16CCITT.InitialCrcValue.Zeros);
        private readonly ConfiguredChannels configuredChannels;
        /// <summary>
        /// Counts every packet position, paused or not, and selects which channels the next packet
        /// holds.
        /// </summary>
        private ulong nextDecodeSequenceCount;
        /// <summary>
        /// Advances only when a sample is returned, so sample times leave out any paused stretch.
        /// </summary>
        private ulong nextTimeSequenceCount;
        private bool pauseDecode;
        private bool isDecodePaused;
        private uint lastPacketTimestamp;

        public bool IsDecodePaused => isDecodePaused;

        public MultiChannelSampleStreamDecoder(ConfiguredChannels configuredChannels)
        {
            this.configuredChannels = configuredChannels ?? throw new ArgumentNullException(nameof(configuredChannels));
        }

        public int CalculateDataStreamFlagsLength() => configuredChannels.CalculateDataStreamFlagsLength(nextDecodeSequenceCount);

        public int CalculateDataStreamPacketLength(byte[] flags) => configuredChannels.CalculateDataStreamPacketLength(flags, nextDecodeSequenceCount);

        public void PauseDecode(bool pause) => pauseDecode = pause;

        public DeviceSample DeviceResponseToSample(DeviceResponse response)
        {
            switch (response.DataType)
            {
                case DeviceCommand.DataStreamCheck:
                    var dataStreamCheck = response.Data.ToDataStreamCheck();
                    if (dataStreamCheck.LastPacketTimestamp != lastPacketTimestamp)
                        throw new DevicePacketException($"Compact packet sequence counter mismatch, expected {dataStreamCheck.LastPacketTimestamp}, actual {lastPacketTimestamp}");
                    if (dataStreamCheck.CRC16 != crc16)
                        throw new DevicePacketException($"Compact packet CRC mismatch at {dataStreamCheck.LastPacketTimestamp}");
                    // The CRC restarts after each check, so the next check covers only the packets
                    // that follow it.
                    crc16 = CRC16_INIT;
                    return null;

                case DeviceCommand.RawData: // This packet type emits a DeviceSample.
                    var sequenceCount = nextDecodeSequenceCount;
                    // Example: sequence 10 with a base interval of 4 gives an expected timestamp
                    // of 40.
                    lastPacketTimestamp = (uint)(sequenceCount * configuredChannels.BaseInterval);
                    // The CRC covers the data before decoding, so it also includes packets that
                    // are later dropped while paused.
                    crc16 = crc.ComputeChecksum(crc16, response.Data);
                    var sample = configuredChannels.DecodePacket(response, sequenceCount, nextTimeSequenceCount);
                    // The count advances before the pause logic so the stream stays in step even
                    // when this packet is dropped.
                    AdvanceNextDecodeSequenceCount();
                    if (pauseDecode && !isDecodePaused)
                    {
                        // The pause starts only once this packet holds every channel, so no
                        // partial set is returned before it.
                        isDecodePaused = configuredChannels.ExpectAllChannelsAtSequence(sequenceCount);
                    }
                    else if (!pauseDecode && isDecodePaused)
                    {
                        // While waiting to resume, packets are dropped until one holds every
                        // channel.
                        if (!configuredChannels.ExpectAllChannelsAtSequence(sequenceCount))
                            return null;

                        isDecodePaused = false;
                    }
                    if (isDecodePaused)
                        return null;

                    // Adds the full sequence step, including skipped positions. For example, going
                    // from 5 to 7 because 6 has no channels adds 2.
                    nextTimeSequenceCount += nextDecodeSequenceCount - sequenceCount;

                    return sample;
            }

            return null;
        }

        private void AdvanceNextDecodeSequenceCount()
        {
            // Skips sequence positions where no channel is due, meaning the flags length is zero.
            do
            {
                this.nextDecodeSequenceCount++;
            }
            while (CalculateDataStreamFlagsLength() == 0);
        }
    }
}
