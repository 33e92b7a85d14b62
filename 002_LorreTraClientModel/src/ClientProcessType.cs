namespace LorreTra.ClientModel
{
	/// <summary>
	/// Explicit numbers keep stored or compared values stable when members are added.
	/// </summary>
	public enum ClientProcessType
	{
		None = 0,

		User = 1,

		Load = 2,

		Update = 3,

		PermissionUpdate = 4,

		Insert = 5,

		Download = 6,

		Upload = 7,

		Share = 8,

		Direct = 9,

		/// <summary>
		/// Synchronisation is bidirectional (upload and download) but is probably not an even split
		/// </summary>
		Synchronise = 10,

		Import = 11,

		DataMerge = 12,

		SaveData = 13,

		RemoveData = 14,

		PermissionFilter = 15,
	}
}
