/*
 * Builds a 256-entry remainder table once in the constructor, then each checksum call folds in one
 * byte per table lookup, starting either from the stored initial value or from a running CRC the
 * caller passes, so data can be fed in consecutive chunks.
 */
namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// CRC-16/CCITT, polynomial 0x1021, most significant bit first, table driven.
    /// </summary>
    public class CRC16CCITT
    {
        public enum InitialCrcValue : ushort
        {
            Zeros = 0x0000
        }

        private const ushort POLY = 0x1021;
        private readonly ushort[] table = new ushort[256];
        private readonly ushort initialValue;

        public CRC16CCITT(InitialCrcValue initialValue)
        {
            this.initialValue = (ushort)initialValue;
            for (int i = 0; i < table.Length; ++i)
            {
                ushort value = 0;
                // The byte sits in the upper 8 bits so its top bit lines up with the CRC's bit 15.
                ushort temp = (ushort)(i << 8);
                for (int j = 0; j < 8; ++j)
                {
                    value = (ushort)((((value ^ temp) & 0x8000) != 0) ? ((value << 1) ^ POLY) : (value << 1));
                    temp <<= 1;
                }
                table[i] = value;
            }
        }

        public ushort ComputeChecksum(byte[] bytes) => ComputeChecksum(initialValue, bytes);

        /// <summary>
        /// Continues a running CRC over more bytes.
        /// </summary>
        public ushort ComputeChecksum(ushort crc, byte[] bytes)
        {
            foreach (var b in bytes)
                crc = (ushort)((crc << 8) ^ table[((crc >> 8) ^ b) & 0xFF]);
            return crc;
        }
    }
}
