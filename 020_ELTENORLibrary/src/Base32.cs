/*
 * Converts bytes or a Guid to text in a 32-character alphabet, five bits per character, and
 * converts such text back to bytes. Encoding tracks a bit offset within the current byte and can
 * group the output into hyphenated blocks of five. Decoding packs five bits per character into
 * bytes and skips separator characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ELTENOR.Library
{
    public class Base32
    {
        private static string ValidChars = "ABCDEFGHIJKMNPQRSTUVWXYZ23456789";
        private static string SeparatorChars = " -_\r\n";

        public static string ToBase32String(byte[] data, bool hyphenate = true)
        {
            var i = 0;
            // j is the bit offset in data[i] where the next five-bit group starts, from 0 to 7.
            var j = 0;
            var v = 0;
            var sb = new StringBuilder((data.Length + 7) * 8 / 5);

            while(i < data.Length)
            {
                var b = data[i] >= 0 ? data[i] : data[i] + 256;

                // Offsets 4 to 7 leave fewer than five bits, so the group joins the low bits of
                // data[i] with the top bits of the next byte, using zero past the end. For
                // example, j = 5 takes the 3 low bits, j becomes 2, and the next byte's top 2 bits
                // follow.
                if(j > 3)
                {
                    int next;

                    if(i + 1 < data.Length)
                    {
                        next = data[i + 1] >= 0 ? data[i + 1] : data[i + 1] + 256;
                    }
                    else
                    {
                        next = 0;
                    }

                    v = (b & 0xFF >> j);
                    j = (j + 5) % 8;
                    v <<= j;
                    v |= next >> (8 - j);

                    i++;
                }
                else
                {
                    v = (b >> (8 - (j + 5))) & 0x1F;
                    j = (j + 5) % 8;
                    // A group that ends exactly at the end of the byte, as one starting at j = 3
                    // does, moves on to the next byte.
                    if(j == 0)
                    {
                        i++;
                    }
                }
                sb.Append(ValidChars[v]);
            }
            if(!hyphenate)
            {
                return sb.ToString();
            }
            return Hyphenate(sb.ToString());
        }

        public static string ToBase32String(Guid data, bool hyphenate = true)
        {
            return ToBase32String(data.ToByteArray(), hyphenate);
        }

        public static string NewGuidString()
        {
            return ToBase32String(Guid.NewGuid(), false);
        }

        public static byte[] FromBase32String(string datastr)
        {
            string cleandata = datastr.ToUpper();
            var bytes = new List<byte>();
            byte nextbyte = 0;
            int bits = 0;

            for(int i = 0; i < cleandata.Length; i++)
            {
                if(IsSeparator(cleandata[i])) { continue; }

                var b = DecodeChar(cleandata[i]);

                // IndexOf's -1 becomes 255 when cast to byte, so any character outside the
                // alphabet throws here; lowercase input was uppercased first.
                if(b > 0x1F)
                {
                    throw new ArgumentException("Invalid Base32 character");
                }

                // With 0 bits pending, the value shifts left 3 to fill the top of the byte; with 5
                // pending, it shifts right 2 so only its top 3 bits fit.
                nextbyte |= ByteShift(b, 3 - bits);

                bits += 5;

                if(bits >= 8)
                {
                    bytes.Add(nextbyte);
                    bits -= 8;
                    // The low bits of b that did not fit start the next byte; for example, with
                    // bits = 2, b's low 2 bits move to the top. Any final partial byte under eight
                    // bits is never added.
                    nextbyte = (byte) (b << 8 - bits);
                }
            }

            return bytes.ToArray();
        }

        public static string Hyphenate(string str)
        {
            var hstr = "";
            for(var i = 0; i < str.Length; i++)
            {
                // For example, "ABCDEFGHIJK" becomes "ABCDE-FGHIJ-K".
                if(i > 0 && i % 5 == 0)
                {
                    hstr += "-";
                }
                hstr += str[i];
            }
            return hstr;
        }

        public static string Dehyphenate(string str)
        {
            var cstr = "";
            for(var i = 0; i < str.Length; i++)
            {
                // Removes every separator character, not only hyphens.
                if(!SeparatorChars.Contains(str[i]))
                {
                    cstr += str[i];
                }
            }
            return cstr;
        }

        private static byte ByteShift(byte value, int shift) => (byte) (shift > 0 ? value << shift : value >> -shift);

        private static byte DecodeChar(char c) => (byte) ValidChars.IndexOf(c);

        private static bool IsSeparator(char c) => SeparatorChars.IndexOf(c) != -1;
    }
}
