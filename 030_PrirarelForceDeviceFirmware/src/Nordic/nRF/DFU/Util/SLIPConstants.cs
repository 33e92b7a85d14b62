/*
 * Byte values for SLIP framing: the frame end marker, the escape byte and the escaped substitutes.
 */
namespace Nordic.nRF.DFU.Util
{
    public static class SLIPConstants
    {
        public const byte END = 0xC0;		
        public const byte ESC = 0xDB;		
        public const byte ESC_END =     0xDC;		
        public const byte ESC_ESC = 0xDD;		
    }
}
