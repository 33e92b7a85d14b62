/*
 * Builds and checks framed packets: STX, an address byte carrying the plate index, the command
 * byte, a data length, up to 255 data bytes, a checksum and ETX. The checksum covers the command,
 * length and data bytes and is the bitwise inverse of their byte sum. CreateCommandPacket and
 * ValidatePacket must sum the same range for packets to verify. The overloads all feed the array
 * form, with plate index 0 when none is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prirarel.ForceDevice.Sdk
{
    public static class DevicePacket
    {
        public const byte STX = 0x02;
        public const byte ETX = 0x03;
        public const int MIN_PACKET_LENGTH = 6;
        /// <summary>
        /// 261 is the six framing bytes plus the 255 data bytes a one-byte length allows.
        /// </summary>
        public const int MAX_PACKET_LENGTH = 261;

        public static byte[] CreateCommandPacket(DeviceCommand command, int plateIndex, params byte[] data)
        {
            int numDataBytes = (data?.Length ?? 0);
            // The length is sent in a single byte, so more than 255 data bytes cannot be framed;
            // null data counts as zero bytes.
            if (numDataBytes > Byte.MaxValue)
            {
                throw new ArgumentOutOfRangeException(nameof(data), "data is too long");
            }
            byte[] packet = new byte[MIN_PACKET_LENGTH + numDataBytes];
            // start of text
            packet[0] = 0x02;
            // The low two bits are always binary 10, which ValidatePacket checks, and the plate
            // index sits above them, e.g. plate 3 gives 0x0E.
            packet[1] = (byte)(0x02 | (plateIndex << 2));
            // data type
            packet[2] = (byte)command;
            // data length
            packet[3] = (byte)numDataBytes;
            // data
            data?.CopyTo(packet, 4);
            // checksum
            packet[4 + numDataBytes] = CalculateChecksum(packet, 2, 2 + numDataBytes);
            // end of text
            packet[5 + numDataBytes] = 0x03;
            return packet;
        }

        public static byte[] CreateCommandPacket(DeviceCommand command, params byte[] data)
        {
            return CreateCommandPacket(command, 0, data);
        }

        public static byte[] CreateCommandPacket(DeviceCommand command, int plateIndex, IEnumerable<byte> data)
        {
            return CreateCommandPacket(command, plateIndex, data?.ToArray());
        }

        public static byte[] CreateCommandPacket(DeviceCommand command, IEnumerable<byte> data)
        {
            return CreateCommandPacket(command, 0, data);
        }

        /// <summary>
        /// The sum wraps modulo 256 before inversion, e.g. command 0x10 with length 0 sums to 0x10
        /// and gives checksum 0xEF.
        /// </summary>
        public static byte CalculateChecksum(byte[] data, int start, int count)
        {
            byte sum = 0;
            for (int i = start; i < start + count; ++i)
            {
                sum += data[i];
            }
            return (byte)~sum;  // bitwise inverse
        }

        public static void ValidatePacket(byte[] packet)
        {
            if (packet.Length < MIN_PACKET_LENGTH)
            {
                throw new DevicePacketException("Packet must be at least 6 bytes long");
            }
            if ((packet[0] != 0x02) || ((packet[1] & 0x03) != 0x02))
            {
                throw new DevicePacketException("Packet start data not found");
            }
            // The declared length alone fixes where the checksum and ETX sit; bytes beyond 6 +
            // length are ignored.
            int dataLength = packet[3];
            if (packet.Length < MIN_PACKET_LENGTH + dataLength)
            {
                throw new DevicePacketException("Invalid data length within packet");
            }
            if (packet[4 + dataLength + 1] != 0x03)
            {
                throw new DevicePacketException("Packet end data not found");
            }
            // The same range as in CreateCommandPacket: from the command byte through the last
            // data byte.
            if (DevicePacket.CalculateChecksum(packet, 2, 2 + dataLength) != packet[4 + dataLength])
            {
                throw new DevicePacketException("Packet checksum failure");
            }
        }
    }
}
