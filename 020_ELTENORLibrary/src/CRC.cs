namespace ELTENOR.Library
{
    public class CRC
    {
        /* CRC16 implementation acording to CCITT standards */
        const ushort POLY = (ushort) 0x8408;
        /*
        *                                      16   12   5
        * this is the CCITT CRC 16 polynomial X  + X  + X  + 1.
        * This works out to be 0x1021, but the way the algorithm works
        * lets us use 0x8408 (the reverse of the bit pattern).  The high
        * bit is always assumed to be set, thus we only use 16 bits to
        * represent the 17 bit value.
        */

        public static byte[] CRC16(byte[] datap)
        {
            // Empty input returns two zero bytes, not the CRC of an empty message.
            byte[] retval = { 0, 0 };
            if(datap.Length == 0)
            {
                return retval;
            }

            // Starts from 0xFFFF and inverts at the end; bits are processed least significant
            // first against the reflected polynomial.
            uint crc = 0xFFFF;
            uint b;

            int index = 0;
            for(int i = 0; i < datap.Length; ++i)
            {

                b = (0xFF & (uint) datap[index++]);
                for(var j = 0; j < 8; j++)
                {
                    if(((crc & 0x0001) ^ (b & 0x0001)) > 0)
                    {
                        crc = (crc >> 1) ^ POLY;
                    }
                    else
                    {
                        crc >>= 1;
                    }
                    b >>= 1;
                }
            }

            crc = ~crc;
            b = crc;

            // Puts the low CRC byte in retval[0] and the high byte in retval[1].
            crc = (crc << 8) | (b >> 8 & 0xFF);
            retval[0] = (byte) (crc & 0xFF);
            retval[1] = (byte) ((crc & 0xFF00) >> 8);

            return retval;
        }
        public static string CRC16(string datap)
        {
            // Each char is cast straight to a byte, so characters above 0xFF lose their high byte.
            byte[] bytes = new byte[datap.Length];

            for(int i = 0; i < datap.Length; i++)
            {
                bytes[i] = (byte) datap[i];
            }

            byte[] retval = CRC16(bytes);
            string rstr = "";
            for(int i = 0; i < retval.Length; i++)
            {
                // The result is two chars, each carrying one CRC byte, not hex text.
                rstr = rstr + (char) retval[i];
            }
            return rstr;
        }
    }
}
