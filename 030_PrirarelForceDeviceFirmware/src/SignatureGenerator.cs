using System;

using Org.BouncyCastle.Crypto.Parameters;


namespace Prirarel.ForceDevice.Firmware
{
   public class SignatureGenerator : Signer
   {
      /// <summary>
      /// The base constructor rejects a null key or an empty algorithm name.
      /// </summary>
      public SignatureGenerator(RsaKeyParameters key, String algorithm = "SHA256withRSA")
         : base(forSigning: true, key: key, algorithm: algorithm) { }

      /// <summary>
      /// Generates a signature of the data added to this signature generator/signer instance.
      /// </summary>
      /// <returns>The signature after reading all data added to this signature generator.</returns>
      /// <remarks>
      /// Caution this method is not thread-safe and can only be called once reset to run through a saved-generate loop.
      /// </remarks>
      public string GenerateSignature()
      {
         // BouncyCastle resets the signer after generating, so a following Add starts a new
         // message.
         var signature = _signer.GenerateSignature();
         return Convert.ToBase64String(signature);
      }

      /// <summary>
      /// Helper method to sign the specified entire block of data at once.
      /// </summary>
      /// <param name="data">Data to be signed.</param>
      /// <param name="key">RSA key used to sign the data.</param>
      /// <returns>The signature of the data signed.</returns>
      public static string Sign(byte[] data, RsaKeyParameters key)
      {
         // A new generator is made per call, so no signer state is shared between calls.
         var signer = new SignatureGenerator(key, "SHA256withRSA");
         signer.Add(data);

         return signer.GenerateSignature();
      }
   }
}
