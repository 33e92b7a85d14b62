/*
 * Maps an entity source type to the data state it yields and sorts source types into three groups:
 * local or offline, master or primary, and read-only.
 */
namespace ELTENOR.Model {
	public static class EntitySourceTypeExtensions {
		/// <summary>
		/// Primary and Import both count as plainly available. Any value not listed, including
		/// None, yields DataState.None.
		/// </summary>
		public static DataState ToAvailableDataState(this EntitySourceType sourceType) {
			switch (sourceType) {
				case EntitySourceType.Primary:
				case EntitySourceType.Import:
					return DataState.Available;
				case EntitySourceType.Local:
				case EntitySourceType.Offline:
					return DataState.AvailableLocal;
				case EntitySourceType.Master: 
					return DataState.AvailableMaster;
				default:
					return DataState.None;
			}
		}

		public static bool IsLocalOrOffline(this EntitySourceType sourceType) {
			return sourceType == EntitySourceType.Local || sourceType == EntitySourceType.Offline;
		}

		public static bool IsMasterOrPrimary(this EntitySourceType sourceType) {
			return sourceType == EntitySourceType.Primary || sourceType == EntitySourceType.Master;
		}

		/// <summary>
		/// Import and None are the read-only sources. Local, Offline, Master and Primary are not.
		/// </summary>
		public static bool IsReadOnly(this EntitySourceType sourceType) {
			return sourceType == EntitySourceType.Import || sourceType == EntitySourceType.None;
		}
	}
}
