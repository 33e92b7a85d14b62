/*
 * Defines a flag set recording where an entity's data is stored and how its loading is going, with
 * extension predicates that test single flags or combinations of them. Values combine bitwise, so
 * one state can be available both locally and on the master while loaded and primary. GetStored
 * removes the transient lock and loading bits and keeps only the stored part of a state.
 */
using System;
using ELTENOR.Library;

namespace ELTENOR.Model
{
    #region EntityState Enum
    /// <summary>
    /// Basic is bit 0, PartFullSource bit 1 and AvailableLocal bit 2.
    /// </summary>
    [Flags]
    public enum DataState
    {
        NotPresent = 0,
        /// <summary>
        /// None is another name for NotPresent, and both are zero; HasFlag(None) is true for every
        /// value, so compare with == to test for "nothing".
        /// </summary>
        None = NotPresent,
        Basic = 1 << 0,
        /// <summary>
        /// Stored with the data update of a non-basic entity: set by a full sync, cleared when the
        /// sync removes it.
        /// </summary>
        PartFullSource = 1 << 1,
        AvailableLocal = 1 << 2,
        AvailableMaster = 1 << 3,
        /// <summary>
        /// Combines both availability bits; HasFlag(Available) would need both, so IsAvailable
        /// tests each bit on its own to mean "either one".
        /// </summary>
        Available = AvailableLocal | AvailableMaster,
        Locked = 1 << 4,
        Loading = 1 << 5,
        LoadingQueued = 1 << 6,
        Loaded = 1 << 7,
        LoadingFailed = 1 << 8,
        Offline = 1 << 9,
        Primary = 1 << 10,
        Generated = 1 << 11
    }

    public static class DataStateExtensions
    {
        public static bool IsBasic(this DataState self) => self.HasFlag(DataState.Basic);
        /// <summary>
        /// True when either location holds the data; for example AvailableMaster alone (8) passes
        /// here but fails IsAvailableBoth.
        /// </summary>
        public static bool IsAvailable(this DataState self) => self.HasFlag(DataState.AvailableLocal) || self.HasFlag(DataState.AvailableMaster);
        public static bool IsAvailableBoth(this DataState self) => self.HasFlag(DataState.AvailableLocal) && self.HasFlag(DataState.AvailableMaster);
        public static bool IsAvailableLocal(this DataState self) => self.HasFlag(DataState.AvailableLocal);
        public static bool IsAvailableMaster(this DataState self) => self.HasFlag(DataState.AvailableMaster);
        /// <summary>
        /// For example AvailableMaster|Loaded is true, while AvailableLocal|AvailableMaster is
        /// false.
        /// </summary>
        public static bool IsAvailableOnlyMaster(this DataState self) => self.IsAvailableMaster() && !self.IsAvailableLocal();

        public static bool IsLoading(this DataState self) => self.HasFlag(DataState.Loading);
        public static bool IsLoaded(this DataState self) => self.HasFlag(DataState.Loaded);
        public static bool IsLoadingFailed(this DataState self) => self.HasFlag(DataState.LoadingFailed);

        public static bool IsOffline(this DataState self) => self.HasFlag(DataState.Offline);

        public static bool IsPrimary(this DataState self) => self.HasFlag(DataState.Primary);

        /// <summary>
        /// Keeps only Basic, AvailableLocal and AvailableMaster; for example
        /// AvailableLocal|Locked|Loading (4|16|32 = 52) gives AvailableLocal (4).
        /// </summary>
        public static DataState GetStored(this DataState self) => self & (DataState.Basic | DataState.AvailableLocal | DataState.AvailableMaster);
    }
    #endregion
}
