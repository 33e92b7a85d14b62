/*
 * Turns a received packet into a response once ValidatePacket has passed its framing, length,
 * end-marker and checksum checks; a bad packet throws. PlateIndex is the address byte shifted
 * right by two, and Data is exactly the declared number of bytes after the four-byte header.
 */
using System.Linq;

namespace Prirarel.ForceDevice.Sdk
{
    public class DeviceResponse
    {
        public int PlateIndex { get; set; }
        public DeviceCommand DataType { get; set; }
        public byte[] Data { get; set; }

        public int DataLength => Data?.Length ?? 0;

        public static DeviceResponse FromReponsePacket(byte[] packet)
        {
            DevicePacket.ValidatePacket(packet);
            return new DeviceResponse()
            {
                PlateIndex = packet[1] >> 2,
                DataType = (DeviceCommand)packet[2],
                Data = packet.Skip(4).Take(packet[3]).ToArray()
            };
        }
    }
}
