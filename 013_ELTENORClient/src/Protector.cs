using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    /// <summary>
    /// Checks this computer's activation: the activation stored under the computer's system id is
    /// read from the data protector and its code is checked with the CodeGenerator (the code must
    /// belong to this system id and must not have expired). Codes are issued by the vendor; none is
    /// made here.
    /// </summary>
    public class Protector
    {
        private IDataProtector DataProtector { get; }

        private string _systemId;
        private string _fingerPrint;

        public bool IsActivated { get; private set; }

        public int DaysToExpiry { get; private set; }

        public ushort Flags { get; private set; }

        public Protector(IDataProtector dataProtector)
        {
            DataProtector = dataProtector ?? throw new ArgumentNullException(nameof(dataProtector));
        }

        /// <summary>
        /// The computer's system id (the activation key), as hyphenated base 32.
        /// </summary>
        public Task<string> GetSystemIdCodeAsync(int version)
        {
            return TaskUtils.FromFunc(() => _systemId ??= _Hash(version, System.Environment.MachineName.ToUpperInvariant()));
        }

        /// <summary>
        /// A description of this computer and user, kept with the activation key.
        /// </summary>
        public Task<string> GetFingerPrintAsync(int version)
        {
            return TaskUtils.FromFunc(() => _fingerPrint ??= _Hash(version, System.Environment.MachineName + ";" + System.Environment.UserName + ";" + System.Environment.OSVersion));
        }

        /// <summary>
        /// Reads the stored activation (registering the key when there is none yet) and checks its code.
        /// </summary>
        public async Task<Activation> UpdateActivationStatusAsync()
        {
            var systemId = await GetSystemIdCodeAsync(2).ConfigureAwait(false);
            var activation = await DataProtector.GetActivationAsync(systemId).ConfigureAwait(false);
            if (activation == null)
            {
                activation = new Activation(systemId, await GetFingerPrintAsync(2).ConfigureAwait(false));
                await DataProtector.SetActivationAsync(activation).ConfigureAwait(false);
            }
            IsActivated = false;
            DaysToExpiry = 0;
            Flags = 0;
            if (!activation.Code.IsEmptyOrWhiteSpace())
            {
                try
                {
                    new CodeGenerator(systemId).DecryptActivationCode(activation.Code, out DateTime end, out ushort flags);
                    IsActivated = true;
                    DaysToExpiry = (int)Math.Floor((end - DateTime.UtcNow).TotalDays);
                    Flags = flags;
                }
                catch (Exception ex)
                {
                    ClientTrace.Source.TraceWarning("Activation code not accepted - " + ex.Message);
                }
            }
            return activation;
        }

        /// <summary>
        /// Stores a code with this computer's activation; UpdateActivationStatusAsync checks it.
        /// </summary>
        public async Task SetActivationCodeAsync(string code)
        {
            var systemId = await GetSystemIdCodeAsync(2).ConfigureAwait(false);
            var activation = await DataProtector.GetActivationAsync(systemId).ConfigureAwait(false)
                ?? new Activation(systemId, await GetFingerPrintAsync(2).ConfigureAwait(false));
            activation.SetCode(code);
            await DataProtector.SetActivationAsync(activation).ConfigureAwait(false);
        }

        private static string _Hash(int version, string text)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(version + ":" + text));
                var bytes = new byte[10];
                Array.Copy(hash, bytes, bytes.Length);
                return Base32.ToBase32String(bytes, true);
            }
        }
    }
}
