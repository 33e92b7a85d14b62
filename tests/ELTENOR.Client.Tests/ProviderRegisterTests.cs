/*
 * These tests check ClientProviderRegister. Registering a type that lacks the provider interface
 * returns false and leaves the location type unregistered. CreateClient fails with a
 * ClientException whose message tells an unregistered location type apart from a web-service
 * location given no credentials.
 */
using System;
using System.Threading.Tasks;
using ELTENOR.Client;
using LorreTra.ClientModel;
using Xunit;

namespace ELTENOR.Client.Tests
{
    // ClientProviderRegister: the program registers its provider types by location type and
    // creates the provider for a location from it.
    public class ProviderRegisterTests
    {
        [Fact]
        public void TypeWithoutProviderInterface_IsNotRegistered()
        {
            // string does not implement the provider interface, so Register returns false instead
            // of throwing.
            Assert.False(ClientProviderRegister.Register(ClientLocationType.TestService, typeof(string)));
            // This holds only while no other code has registered a provider for TestService.
            Assert.False(ClientProviderRegister.IsRegistered(ClientLocationType.TestService));
        }

        [Fact]
        public async Task LocationWithoutRegisteredProvider_GetsNoClient()
        {
            // Dummy has no registered provider, so CreateClient throws before it looks at the two
            // null arguments.
            var ex = await Assert.ThrowsAsync<ClientException>(() =>
                ClientProviderRegister.CreateClient(new ClientLocation { Type = ClientLocationType.Dummy }, null, null));
            Assert.Equal("Location type not registered", ex.Message);
        }

        [Fact]
        public async Task LoginLocationWithoutCredentials_GetsNoClient()
        {
            // WebService is a registered location type, so the null credentials are what cause the
            // failure.
            var ex = await Assert.ThrowsAsync<ClientException>(() =>
                ClientProviderRegister.CreateClient(new ClientLocation { Type = ClientLocationType.WebService }, null, null));
            Assert.Equal("Invalid credentials", ex.Message);
        }
    }
}
