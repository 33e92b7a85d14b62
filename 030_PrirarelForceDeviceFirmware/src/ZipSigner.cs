using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;

using Ionic.Zip;

using Org.BouncyCastle.Crypto.Parameters;


namespace Prirarel.ForceDevice.Firmware
{
   /// <summary>
   /// The signature covers the decrypted contents of every other entry, in archive order. It does
   /// not cover names, order or metadata, and an extra entry changes the hash.
   /// </summary>
   public class ZipSigner
   {
      public const String ZIP_ENTRY_SIGNATURE = "zip.signer.signature";


      /// <summary>
      /// Stamps the zip file with digital signature that can be used to verify its authenticity and was not tampered.
      /// </summary>
      /// <param name="zipFile">Zip file that should be signed.</param>
      /// <param name="signer">Signer with access to a RSA private key to stamp the file.</param>
      /// <returns>The signature that was added to the zip file.</returns>
      public static async Task<string> SetSignatureAsync(ZipFile zipFile, SignatureGenerator signer)
      {
         if (zipFile == null) throw new ArgumentNullException("zipFile");
         if (signer == null) throw new ArgumentNullException("signer");

         // add data of each firmware part (as a separate data stream in case this is a multi-part firmware zip)
         foreach (var entry in zipFile.Entries)
         {
            // The signature entry is left out of its own hash, so re-signing can replace it.
            if (entry.FileName != ZIP_ENTRY_SIGNATURE)
            {
               using (var reader = entry.OpenReader())
               {
                  // Entries are read in archive order; the verifier must read them in the same
                  // order to get the same hash.
                  await signer.AddAsync(reader);
               }
            }
         }

         // generate signature on saved data of the zip archive
         var signature = signer.GenerateSignature();

         // add (update) signature entry within the zip archive
         zipFile.UpdateEntry(ZIP_ENTRY_SIGNATURE, signature, Encoding.UTF8);

         return signature;
      }

      /// <summary>
      /// Stamps the zip file with digital signature that can be used to verify its authenticity and was not tampered.
      /// </summary>
      /// <param name="zipFile">Zip file that should be stamped.</param>
      /// <param name="privateKey">RSA private key to use to stamp the file.</param>
      /// <returns>The signature that was added to the zip file.</returns>
      public static Task<string> SetSignatureAsync(ZipFile zipFile, RsaKeyParameters privateKey)
      {
         var signer = new SignatureGenerator(privateKey, "SHA256withRSA");
         return SetSignatureAsync(zipFile, signer);
      }


      /// <summary>
      /// Verifies the specified zip file has a valid digital signature that can be used to verify its authenticity and was not tampered.
      /// </summary>
      /// <param name="zipFile">Zip file that should be verified.</param>
      /// <param name="verifier">Signature verifier with access to a corresponding RSA public key to validate the file.</param>
      /// <returns>True if the saigntuare of the zip file matches the expected signature; false if not.</returns>
      public static async Task<bool> VerifySignatureAsync(ZipFile zipFile, SignatureVerifier verifier)
      {
         if (zipFile == null) throw new ArgumentNullException("zipFile");
         if (verifier == null) throw new ArgumentNullException("verifier");

         // Throws InvalidOperationException, rather than returning false, when the signature is
         // missing or empty.
         var signature = await ExtractSignatureAsync(zipFile);

         // add data of each firmware part (as a separate data stream in case this is a multi-part firmware zip)
         foreach (var entry in zipFile.Entries)
         {
            if (entry.FileName != ZIP_ENTRY_SIGNATURE)
            {
               using (var reader = entry.OpenReader())
               {
                  await verifier.AddAsync(reader);
               }
            }
         }

         // A verifier is used up after one call; pass a new instance for each file.
         return verifier.VerifySignature(signature);
      }

      /// <summary>
      /// Verifies the specified zip file has a valid digital signature that can be used to verify its authenticity and was not tampered.
      /// </summary>
      /// <param name="zipFile">Zip file that should be verified.</param>
      /// <param name="publicKey">Corresponding RSA public key to validate the file.</param>
      /// <returns>True if the saigntuare of the zip file matches the expected signature; false if not.</returns>
      public static Task<bool> VerifySignatureAsync(ZipFile zipFile, RsaKeyParameters publicKey)
      {
         var verifier = new SignatureVerifier(key: publicKey, algorithm: "SHA256withRSA");
         return VerifySignatureAsync(zipFile, verifier);
      }


      private static async Task<String> ExtractSignatureAsync(ZipFile zipFile)
      {
         var signatureEntry = zipFile.Entries.Where(e => e.FileName == ZIP_ENTRY_SIGNATURE).FirstOrDefault();
         if (signatureEntry == null)
            throw new InvalidOperationException("No signature found");

         using (var reader = signatureEntry.OpenReader())
         using (var streamReader = new StreamReader(reader))
         {
            var signature = await streamReader.ReadToEndAsync();
            if (String.IsNullOrWhiteSpace(signature))
               throw new InvalidOperationException("Invalid signature");

            return signature;
         }
      }
   }
}
