using System;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Prirarel.ForceDevice.Firmware
{
   public class SignatureVerifier : Signer
   {
      public SignatureVerifier(RsaKeyParameters key, String algorithm = "SHA256withRSA")
         : base(forSigning: false, key: key, algorithm: algorithm) { }

      public bool VerifySignature(string signature)
      {
         // Throws FormatException if the text is not valid base64.
         var signatureBytes = Convert.FromBase64String(signature);
         // Returns false on a mismatch; it does not throw.
         return _signer.VerifySignature(signatureBytes);
      }

      /// <summary>
      /// Helper method to verify the signature of the specified entire block of data and signature at once.
      /// </summary>
      /// <param name="data">Data to be signed.</param>
      /// <param name="signature">Signature of the data (base64 encoded).</param>
      /// <param name="publicKey">RSA public key used to verify the data.</param>
      /// <returns>True if the signature of the data and signature match; false if not.</returns>
      public static bool Verify(byte[] data, string signature, RsaKeyParameters publicKey)
      {
         var verifier = new SignatureVerifier(key: publicKey, algorithm: "SHA256withRSA");
         verifier.Add(data);

         return verifier.VerifySignature(signature);
      }
   }
}
