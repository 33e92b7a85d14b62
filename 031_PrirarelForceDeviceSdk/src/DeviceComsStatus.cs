/*
 * Turns a 21-byte device communications status block into a DeviceComsStatus object. The
 * multi-byte fields are read with BitConverter, so they use the host's byte order. The byte at
 * offset 19 holds two physical-layer values in its two halves. ToString reports only the sequence
 * number and the buffer figures.
 */
using System;

namespace Prirarel.ForceDevice.Sdk
{
    public static class DeviceComsStatusExtensions
    {
        public static DeviceComsStatus ToDeviceComsStatus(this byte[] data, int index = 0)
        {
            // Guards against short input: the block must fit after index, so with index 4 the
            // array needs at least 25 bytes, and otherwise ArgumentException is thrown.
            if (data.Length < index + DeviceComsStatus.NUM_DATA_BYTES)
            {
                throw new ArgumentException("Device coms status mode data is incomplete");
            }

            var devComsStatus = new DeviceComsStatus();
            // Offsets 0, 4, 8 and 12 hold four 4-byte unsigned fields, and offsets 16 to 20 hold
            // single bytes.
            devComsStatus.CurrentSequenceNumber = BitConverter.ToUInt32(data, index);
            devComsStatus.BufferSize = BitConverter.ToUInt32(data, index + 4);
            devComsStatus.BufferLevel = BitConverter.ToUInt32(data, index + 8);
            devComsStatus.ConnectionInterval = BitConverter.ToUInt32(data, index + 12);
            devComsStatus.MaximumPacketLength = data[index + 16];
            devComsStatus.MaximumATTMTU = data[index + 17];
            devComsStatus.AttributeDataLength = data[index + 18];
            // The low nibble is the transmit layer and the high nibble the receive layer, so a
            // byte of 0x21 gives transmit 1 and receive 2.
            devComsStatus.TransmitPhysicalLayer = (BluetoothPHY)(((byte)data[index + 19]) & 0x0f);
            devComsStatus.ReceivePhysicalLayer = (BluetoothPHY)((((byte)data[index + 19]) & 0xf0) >> 4);
            // Reinterprets the raw byte as signed, so 0xC4 becomes -60.
            devComsStatus.RSSI = (sbyte)data[index + 20];
            return devComsStatus;
        }
    }

    public class DeviceComsStatus
    {
        public const int NUM_DATA_BYTES = 21;

        public uint CurrentSequenceNumber { get; set; }

        public uint BufferSize { get; set; }

        public uint BufferLevel { get; set; }

        public uint ConnectionInterval { get; set; }

        public uint MaximumPacketLength { get; set; }

        public byte MaximumATTMTU { get; set; }

        public byte AttributeDataLength { get; set; }

        public BluetoothPHY TransmitPhysicalLayer { get; set; }

        public BluetoothPHY ReceivePhysicalLayer { get; set; }

        public sbyte RSSI { get; set; }

        public override string ToString()
        {
            return string.Format("SQN: {0}, BuffSiz: {1}, BuffLvl: {2}", CurrentSequenceNumber, BufferSize, BufferLevel);
        }
    }
}
