using System;
using System.IO;
using System.Threading.Tasks;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

using Ionic.Zip;
using System.Linq;
using System.Text;

namespace Prirarel.ForceDevice.Firmware
{
   /// <summary>
   /// Wraps one BouncyCastle ISigner. Each instance holds running hash state, so it must not be
   /// shared between threads or between files.
   /// </summary>
   public class Signer
   {
      protected ISigner _signer;
      protected String _algorithm;


      /// <summary>
      /// Reads RSA key file (encryption or signing key).
      /// </summary>
      /// <param name="keyFile">The location of the RSA key file to read.</param>
      /// <returns>The key read from the file specified.</returns>
      public static RsaKeyParameters ReadRsaKeyFile(String keyFile)
      {
         using (var txtReader = new StreamReader(keyFile))
         {
            // ReadObject returns a key pair for private PEM files, not RsaKeyParameters, so this
            // cast gives null for them and the method throws.
            var keyPair = new PemReader(txtReader).ReadObject() as RsaKeyParameters;
            if (keyPair == null)
            {
               throw new InvalidKeyException("Invalid RSA key file");
            }

            return keyPair;
         }
      }

      /// <summary>
      /// Reads RSA key signature key from the specified encrypted file using the password specified.
      /// </summary>
      /// <param name="keyFile">The location of the RSA key file to read.</param>
      /// <param name="password">Password to the RSA key file specified.</param>
      /// <returns>The key read from the file specified.</returns>
      public static RsaKeyParameters ReadRsaKeyFile(String keyFile, string password)
      {
         using (var zipFile = new ZipFile(keyFile))
         {
            zipFile.Password = password;

            // Only the first entry of the zip is read as the key.
            var zipEntry = zipFile.Entries.FirstOrDefault();
            if (zipEntry == null)
            {
               throw new InvalidKeyException("Invalid RSA key file or password");
            }

            using (var zipStream = zipEntry.OpenReader())
            using (var textReader = new StreamReader(zipStream, Encoding.UTF8))
            {
               var keyPair = new PemReader(textReader).ReadObject() as RsaKeyParameters;
               if (keyPair == null)
               {
                  throw new InvalidKeyException("Invalid RSA key file");
               }

               return keyPair;
            }
         }
      }

      /// <summary>
      /// Reads RSA key from the specified PEM formatted text.
      /// </summary>
      /// <param name="keyFile">The PEM formatted content of the RSA key to read.</param>
      /// <returns>The key read from the text specified.</returns>
      public static RsaKeyParameters ReadRsaKey(string keyFile)
      {
         using (var txtReader = new StringReader(keyFile))
         {
            var keyPair = new PemReader(txtReader).ReadObject() as RsaKeyParameters;
            if (keyPair == null)
            {
               throw new InvalidKeyException("Invalid RSA key file");
            }

            return keyPair;
         }
      }

      /// <summary>
      /// Reconstructs RSA key from the specified modulus and exponent.
      /// </summary>
      /// <param name="modulusHexString">RSA key modulus in a hex string format.</param>
      /// <param name="exponentHexString">RSA key exponent in a hex string format.</param>
      /// <param name="isPrivateKey">True if the key is a private key; false if a public key.</param>
      /// <returns>The reconstructed RSA key.</returns>
      public static RsaKeyParameters MakeRsaKey(string modulusHexString, string exponentHexString, bool isPrivateKey)
      {
         // Hex digits only, with no prefix. Example: "010001" gives 65537.
         var modulus = new BigInteger(modulusHexString, radix: 16);
         var exponent = new BigInteger(exponentHexString, radix: 16);
         return new RsaKeyParameters(isPrivateKey, modulus, exponent);
      }


      public Signer(bool forSigning, RsaKeyParameters key, string algorithm = "SHA256withRSA")
      {
         if (key == null) throw new ArgumentNullException("key");
         // The algorithm name is passed to SignerUtilities.GetSigner, which throws for names it
         // does not know.
         if (String.IsNullOrWhiteSpace(algorithm)) throw new ArgumentNullException("algorithm");

         _algorithm = algorithm;

         _signer = SignerUtilities.GetSigner(_algorithm);
         _signer.Init(forSigning, key);
      }

      public void Add(byte[] data)
      {
         _signer.BlockUpdate(data, 0, data.Length);
      }

      public void Add(byte data)
      {
         _signer.Update(data);
      }

      public async Task AddAsync(Stream stream)
      {
         // A 1 MiB buffer, reused for every read.
         var buffer = new byte[1024 * 1024];

         while (true)
         {
            var bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length);
            if (bytesRead <= 0)
               break;

            _signer.BlockUpdate(buffer, 0, bytesRead);
         }
      }
   }
}
