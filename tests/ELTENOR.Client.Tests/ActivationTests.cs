/*
 * Checks Protector's activation state, using an in-memory store in place of the persisted one.
 * With no code set, an update leaves it unactivated with zero flags. It still stores an activation
 * keyed by the system id code for argument 2. A code not made for this machine, whether well
 * formed or not, is kept on the activation but leaves it unactivated.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ELTENOR.Client;
using ELTENOR.Model;
using Xunit;

namespace ELTENOR.Client.Tests
{
    // The activation check the client runs on connect (ClientService._outerConnectLicence over Protector).
    public class ActivationTests
    {
        private class MemoryProtector : IDataProtector
        {
            public Dictionary<string, Activation> Stored { get; } = new Dictionary<string, Activation>();
            /// <summary>
            /// An unknown key gives null, which is what a fresh store gives Protector on its first
            /// check.
            /// </summary>
            public Task<Activation> GetActivationAsync(string key) => Task.FromResult(Stored.TryGetValue(key, out var a) ? a : null);
            public Task SetActivationAsync(Activation act) { Stored[act.Key] = act; return Task.CompletedTask; }
        }

        [Fact]
        public async Task WithoutCode_NotActivated_AndKeyIsStoredForRequestingOne()
        {
            var store = new MemoryProtector();
            var protector = new Protector(store);

            var activation = await protector.UpdateActivationStatusAsync();

            Assert.False(protector.IsActivated);
            Assert.Equal(0, protector.Flags);
            Assert.Equal(await protector.GetSystemIdCodeAsync(2), activation.Key);
            Assert.True(store.Stored.ContainsKey(activation.Key));
        }

        [Theory]
        [InlineData("AAAA-BBBB-CCCC-DDDD")]
        [InlineData("not a code")]
        public async Task CodeNotMadeForThisComputer_IsRefused(string code)
        {
            var protector = new Protector(new MemoryProtector());

            await protector.SetActivationCodeAsync(code);
            var activation = await protector.UpdateActivationStatusAsync();

            Assert.Equal(code, activation.Code);
            Assert.False(protector.IsActivated);
            Assert.Equal(0, protector.Flags);
        }
    }
}
