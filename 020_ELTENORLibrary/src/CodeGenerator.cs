/*
 * Decrypts and checks activation codes bound to one machine id. DecryptActivationCode calls
 * DecryptCode to turn the hyphenated base32 text into plain bytes and a version byte. It then
 * reads an end time, a four-byte hash and optional flags from those bytes, and throws if the hash
 * or expiry check fails. The hyphen-free machine id stored by the constructor feeds both the
 * decryption key and the hash, so a code only decodes for the id it was made for.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ELTENOR.Library
{
    public class CodeGenerator
    {
        private string _machineId;

        // I/O version 1: original design, with an unencrypted public section
        //     and an encrypted hash, supporting date/time expiry
        private const byte CODEVER_VERSION1 = 1;

        // I/O version 2: encrypted codes similar to v1, with an encrypted
        //     hash and simpler flags field
        private const byte CODEVER_VERSION2 = 2;

        public CodeGenerator(string machineId)
        {
            // Allow either format: with or without hyphens
            _machineId = machineId.Replace("-", "").Trim();
        }

        byte[] _CompressedHash(string id)
        {
            var idHash = IdHash(_machineId);
            // The four bytes taken from the MD5 of the stored machine id must equal bytes 8 to 11
            // of the decrypted data.
            var md5Hash = new byte[4]
                { idHash[13], idHash[2], idHash[11], idHash[7] };
            return md5Hash;
        }

        public void DecryptActivationCode(string mcode, out DateTime end, out ushort flags)
        {
            byte[] dedata;
            byte ver = DecryptCode(mcode, out dedata);
            if (ver != CODEVER_VERSION1 && ver != CODEVER_VERSION2)
                throw new Exception("Invalid activation code (code version)");

            if (dedata.Length <= 8)
                throw new Exception("Invalid activation code (data length)");

            try
            {
                // Data layout: bytes 0 to 7 hold a DateTime in binary form, bytes 8 to 11 the
                // compressed hash, and bytes 12 and 13 optional low and high flag bytes. Lengths 9
                // to 11 pass the length check but fail in Array.Copy, and the catch below reports
                // them as invalid.
                var endVal = BitConverter.ToInt64(dedata, 0);
                end = DateTime.FromBinary(endVal);
                var chash = new byte[4];
                Array.Copy(dedata, 8, chash, 0, 4);

                var md5Hash = _CompressedHash(_machineId);
                flags = 0;
                if (dedata.Length > 12)
                {
                    flags = dedata[12];
                }
                if (dedata.Length > 13)
                {
                    // Example: byte 12 = 0x05 and byte 13 = 0x01 give flags 0x0105.
                    flags = (UInt16)(flags | (UInt16)((UInt16)(dedata[13]) << 8));
                }
                if (!chash.SequenceEqual(md5Hash))
                    throw new Exception("Hash mismatch)");
            }
            catch(Exception e)
            {
                // Failures in the try block, the hash mismatch included, are rethrown with the
                // inner message appended. The expiry check sits after the block, so its message is
                // not wrapped.
                throw new Exception("Invalid activation code - " + e.Message);
            }
            // The end time is compared against the current UTC time.
            if (end < DateTime.UtcNow) // expired
                throw new Exception("Expired activation code");
        }

        protected byte DecryptCode(string data, out byte[] dedata)
        {
            if (String.IsNullOrEmpty(_machineId))
                throw new Exception("Machine ID must be a non-null value");

            // Remove hyphens from the base32 code
            var b32 = Base32.Dehyphenate(data);
            // Check size, need at least magic + version + checksum
            if (b32.Length < 4)
                throw new Exception("Invalid key code (length)");
            // Build a checksum string
            var checksum = b32.Substring(0, 2) + b32.Substring(b32.Length - 2, 2);
            // Get the encrypted bytes
            var barray = Base32.FromBase32String(b32.Substring(2, b32.Length - 4));

            // Decode using AES, create the RijndaelManaged object
            var rm = new RijndaelManaged();
            var key = GenerateKey();
            var vector = GenerateIV();
            // The key is the MD5 of the machine id and the IV is the MD5 of a fixed string, so
            // both are 16 bytes.
            ICryptoTransform decryptor = rm.CreateDecryptor(key, vector);
            var ms = new MemoryStream();
            var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write);
            cs.Write(barray, 0, barray.Length);
            try
            {
                // Padding is checked when the final block is flushed, so a wrong machine id or
                // corrupted text usually fails here.
                cs.FlushFinalBlock();
            }
            catch
            {
                throw new Exception("Invalid key code (decrypt)");
            }
            var darray = ms.ToArray();
            ms.Close();
            // Verify checksum
            if (Base32.ToBase32String(CalcChecksum(darray), true) != checksum)
                throw new Exception("Invalid key code (checksum)");
            // The last decrypted byte is the version; the bytes before it are returned as data.
            dedata = new byte[darray.Length - 1];
            Array.Copy(darray, dedata, darray.Length - 1);
            return darray[darray.Length - 1];
        }

        private byte[] GenerateKey()
        {
            return IdHash(_machineId);
        }
        private byte[] GenerateIV()
        {
            return IdHash("System.Linq.Enumerable+<ReverseIterator>d__a0`1[System.Char]");
        }

        private static byte[] IdHash(string id)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = Encoding.UTF8.GetBytes(id);
                return md5.ComputeHash(bytes);
            }
        }

        protected static byte[] CalcChecksum(byte[] data)
        {
            return CRC.CRC16(data);
        }
    }
}
