using System;

namespace LorreTra.ClientModel
{
	/// <summary>
	/// Selects which parts of a location are shown.
	/// </summary>
	[Flags]
	public enum ClientLocationInfoFlag
	{
		None = 0,

		/// <summary>
		/// The location type
		/// </summary>
		Type = (1 << 0),

		/// <summary>
		/// The active user name
		/// </summary>
		User = (1 << 1),

		/// <summary>
		/// The team name
		/// </summary>
		Team = (1 << 2),

		Actual = (1 << 3),

		/// <summary>
		/// Info omits Type; Description omits Actual; All sets every bit.
		/// </summary>
		Info = (User | Team | Actual),

		Description = (Type | User | Team),

		Live = (Type | Actual),

		All = (Type | User | Team | Actual),
	}
}
