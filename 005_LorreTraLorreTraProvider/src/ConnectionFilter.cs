#region Using Directives

using System.Runtime.CompilerServices;
using Prirarel.ForceDevice.Firmware;
using Prirarel.ForceDevice.Sdk;
using ELTENOR.Library;
using ELTENOR.Platform;
using ELTENOR.Sample;

#endregion Using Directives

namespace LorreTra.LorreTraProvider
{
	//
	// Commonly-used connection-filter options (settable in configuration)
	//
	/// <summary>
	/// Enumeration of commonly-used connection options for the LorreTra Platform.
	/// </summary>
	public enum ConnectionFilter
	{
		/// <summary>
		/// Prefer LorreTra over USB..(if both Bluetooth and USB are connected)
		/// </summary>
		PreferUSB,

		/// <summary>
		/// Prefer LorreTra over Bluetooth..(if both Bluetooth and USB are connected)
		/// </summary>
		PreferBLE,

		/// <summary>
		/// Use LorreTra USB connection only.
		/// </summary>
		OnlyUSB,

		/// <summary>
		/// Use LorreTra Bluetooth connection only
		/// </summary>
		OnlyBLE
	}
}
