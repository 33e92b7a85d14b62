/*
 * Builds a firmware package signed with a freshly generated RSA key and saves it as a
 * password-protected zip. It then checks that FirmwareUpdater loads the package for a device
 * created from StandInForceDevice and reports it ready to update. Next it changes one byte of the
 * firmware entry inside the zip and expects FirmwarePackageReader to refuse the package with a
 * signature error. One key pair serves every step: the private key signs, the public key goes to
 * the updater as PEM text, and the same public key goes to the verifier as key parameters.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ForceDeviceStandIn;
using Ionic.Zip;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Prirarel.ForceDevice.Firmware;
using Xunit;

namespace Prirarel.ForceDevice.Sdk.Tests
{
    public class FirmwarePackageTests
    {
        private const string Password = "package password";

        [Fact]
        public async Task SignedPackage_LoadsForTheDevice_AndIsRefusedOnceTampered()
        {
            var keys = new RsaKeyPairGenerator();
            // The public exponent 0x10001 is 65537, the modulus is 1024 bits, and 25 is the
            // certainty used when testing candidate primes.
            keys.Init(new RsaKeyGenerationParameters(new Org.BouncyCastle.Math.BigInteger("10001", 16), new SecureRandom(), 1024, 25));
            var keyPair = keys.GenerateKeyPair();
            var publicKeyPem = new StringWriter();
            // The updater takes the public key as PEM text, so it is written out here, while the
            // tamper check further down uses the key object directly.
            new PemWriter(publicKeyPem).WriteObject(keyPair.Public);

            var manifest = new PackageManifest { DeviceType = DeviceType.LorreTra, FirmwareVersion = VersionNumber.Parse("FW3R1"), FirmwareDate = new DateTime(2024, 3, 15) };
            // The entry name is the one replaced in the zip when tampering, and the minimum and
            // maximum hardware versions are both HW1R0.
            manifest.FirmwareFiles.Add(new FileManifest { FirmwareFile = "fdv2-HW1R0.bin", HardwareVersionMin = VersionNumber.Parse("HW1R0"), HardwareVersionMax = VersionNumber.Parse("HW1R0") });
            var image = new byte[3000];
            // Seeding Random with 1 gives the same image bytes on every run.
            new Random(1).NextBytes(image);
            // The unique temporary folder holds the saved package and is deleted with its contents
            // in the finally block.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var packageFile = await FirmwarePackageWriter.SavePackageFileAsync(new FirmwarePackage(manifest, new[] { image }), folder, Password,
                    new SignatureGenerator((RsaKeyParameters)keyPair.Private));

                var device = await new ForceDeviceService().CreateDeviceAsync(new StandInForceDevice());
                var updater = new FirmwareUpdater(device, new DeviceRestartService(new ForceDeviceService()));
                FirmwarePackage loaded = null;
                // The onLoaded callback is how the loaded package reaches the test, so that its
                // image and version can be compared with what was written.
                await updater.LoadFirmwarePackageAsync(packageFile, Password, publicKeyPem.ToString(), onLoaded: p => loaded = p);

                Assert.Equal(UpdateFirmwareState.ReadyToUpdate, updater.State);
                Assert.Equal(image, loaded.FirmwareImages[0]);
                Assert.Equal(manifest.FirmwareVersion, loaded.Manifest.FirmwareVersion);

                // Reopening with the same password and WinZip AES-256 keeps the replaced entry
                // readable, so the later failure comes from the signature rather than from
                // decryption.
                using (var zip = new ZipFile(packageFile) { Password = Password, Encryption = EncryptionAlgorithm.WinZipAes256 })
                {
                    // This flips the lowest bit of the first byte; the array is changed only after
                    // the loaded copy has been compared.
                    image[0] ^= 1;
                    zip.UpdateEntry("fdv2-HW1R0.bin", image);
                    zip.Save();
                }
                var refused = await Assert.ThrowsAsync<FirmwarePackageException>(() =>
                    FirmwarePackageReader.LoadPackageFileAsync(packageFile, Password, new SignatureVerifier((RsaKeyParameters)keyPair.Public)));
                // The message must name the signature, which tells this refusal apart from other
                // load failures.
                Assert.Contains("signature", refused.Message);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
