using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using TraceSource = ELTENOR.Library.TraceSource;

namespace ELTENOR.Client;

/* ELTENOR Client Provider Register
 *
 * This is a static class that allows client locations to be registered and
 * client providers for those locations to be created.
 *
 * It is used to register client providers that transfer model data to and from
 * the com-hub, cloud hub, file-system and web locations.
 *
 * Note that providers need to be registered before clients can be created for their locations.
 *
 */
public static class ClientProviderRegister
{
	// ============================================================================================================================
	// DATA AND PROPERTIES

	static TraceSource Trace => ClientTrace.Source;

	/*
	 * as data provider clients register a client provider type to be used for a given location type
	 *
	 * once registered a client can be created for a location whose type has been registered;
	 * creating a client for a location type that has not been registered fails
	 *
	 */

	/// <summary>
	/// This method registers client locations with provider clients that should service the location types
	/// </summary>
	/// <param name="locationType">single location type to register or multiple for a given provider type</param>
	/// <param name="type">provider client type that has IClientProvider interface</param>
	/// <returns>return true if successful</returns>
	public static bool Register(ClientLocationType locationType, Type type)
	{
		// confirm provider supports IClientProvider interface
		if (type.GetInterface(typeof(IClientProvider).FullName) == null)
			return false;

		// Checking and adding happen under one lock, so two threads cannot both register the same
		// location type.
		using (_locker.Lock())
		{
			// can only register a single provider for a given location type
			if (_register.ContainsKey(locationType))
				return false;

			_register.Add(locationType, type);
			return true;
		}
	}

	/// <summary>
	/// This method registers all data client location types like files and back-ends with a given provider
	/// </summary>
	public static void RegisterDataClient(Type type)
	{
		// Return values are ignored; location types that already have a provider keep it, and the
		// rest go to this type.
		Register(ClientLocationType.DatabaseService, type);
		Register(ClientLocationType.OfflineLogin, type);
		Register(ClientLocationType.UserDatabaseFile, type);
		Register(ClientLocationType.LoadDatabaseFile, type);
		Register(ClientLocationType.PreClientDatabase, type);
		Register(ClientLocationType.Offline, type);
		Register(ClientLocationType.MelvoZoDatabase, type);
	}

	/// <summary>
	/// This method registers all web client location types with a given provider
	/// </summary>
	public static void RegisterWebClient(Type type)
	{
		Register(ClientLocationType.WebService, type);
		Register(ClientLocationType.CustomerWebService, type);
		Register(ClientLocationType.StagingWebService, type);
		Register(ClientLocationType.DevelopmentWebService, type);
	}

	/// <summary>
	/// Calls to this method are compiled out of non DEBUG builds, so release builds never register
	/// Dummy or Test.
	/// </summary>
	[Conditional("DEBUG")]
	/// <summary>
	/// This registers the dummy client provider to the location Dummy and the test client provider to the location Test
	/// </summary>
	public static void RegisterTestClients(Type dummy, Type test)
	{
		Register(ClientLocationType.Dummy, dummy);

		// test client is used to test client provider coverage
		Register(ClientLocationType.TestService, test);
	}

	/// <summary>
	/// This method checks location is registered before a client can be created with it
	/// </summary>
	/// <returns>true if registered false if not</returns>
	public static bool IsRegistered(ClientLocationType locationType) => (GetRegisteredType(locationType) != null);

	/// <summary>
	/// This method looks up the provider client type and checks whether it is registered
	/// </summary>
	/// <returns>type or null if not registered</returns>
	static Type GetRegisteredType(ClientLocationType locationType)
	{
		using (_locker.Lock())
		{
			// The interface is checked again on lookup, so a registered entry without
			// IClientProvider reads as unregistered.
			return _register.TryGetValue(locationType, out Type ret) &&
				ret != null && ret.GetInterface(typeof(IClientProvider).FullName) != null
				? ret : null;
		}
	}

	/// <summary>
	/// A client is created for a given location, where the local types exist because of
	/// registration of installed provider clients
	/// 
	/// the provider is set up with a copy of the location, the client configuration and the settings
	/// </summary>
	/// <returns>a valid client if successful, otherwise the method throws an exception</returns>
	public static async Task<IClientProvider> CreateClient(ClientLocation location, IClientConfig config, ISettings settings)
	{
		// Every failure is traced and then rethrown unchanged; this method never returns null.
		try
		{
			if (location == null)
				throw new ClientException("Null location");

			// confirm the location is valid, e.g.
			// hostname or filename or secure authentication information
			if (location.IsCredentialsSet == false)
				throw new ClientException("Invalid credentials");

			if (location.IsSet == false)
				throw new ClientException("Invalid location");

			// look up provider client type
			var type = GetRegisteredType(location.Type);
			if (type == null)
				throw new ClientException("Location type not registered");

			// Uses the public parameterless constructor; a provider type without one cannot be
			// created here.
			object o = type.Assembly.CreateInstance(type.FullName, false, BindingFlags.Instance | BindingFlags.Public, null, null, null, null);
			if (o == null)
				throw new ClientException("Null provider returned");

			if (o is not IClientProvider provider)
				throw new ClientException("Unknown provider type returned");

			// The provider gets a deep copy of the location, so later changes to the caller's
			// location do not reach it.
			await provider.SetupAsync(location.DeepCopy(), config, settings, ClientTrace.ProviderSource).ConfigureAwait(false);
			return provider;
		}
		catch (Exception e)
		{
			Trace.TraceError($"Failed to create provider instance - {e.Message}");
			throw;
		}
	}

	// ============================================================================================================================
	// DATA

	static Locker _locker = new(nameof(ClientProviderRegister));
	/// <summary>
	/// Holds at most one provider type per location type; always accessed under _locker.
	/// </summary>
	static Dictionary<ClientLocationType, Type> _register = [];
}
