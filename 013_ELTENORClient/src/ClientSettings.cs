using System.Collections.ObjectModel;
using LorreTra.ClientModel;
using ELTENOR.Library;

namespace ELTENOR.Client
{
    /// <summary>
    /// Top level class to get ClientSetting data.
    /// </summary>
    public class ClientSettings : BindableBase, IDeepCopyable<ClientSettings>
    {
        /// <summary>
        /// ClientLocation as currently set.
        /// </summary>
        public ClientLocation Current { get; }

        private bool _IsOfflineMode;

        public bool IsOfflineMode
        {
            get => _IsOfflineMode;
            set => SetProperty(ref _IsOfflineMode, value);
        }

        /// <summary>
        /// ClientLocation history observable collection.
        /// </summary>
        public ObservableCollection<ClientLocation> History { get; } = new ObservableCollection<ClientLocation>();

        private bool _IsHistoryLoaded;

        public bool IsHistoryLoaded
        {
            get => _IsHistoryLoaded;
            set => SetProperty(ref _IsHistoryLoaded, value);
        }

        /// <summary>
        /// ClientSettings ctor.
        /// </summary>
        public ClientSettings()
        {
            Current = new ClientLocation();
        }

        /// <summary>
        /// Add the Current location to the stored history.
        /// </summary>
        /// <returns>True, if performed.</returns>
        public bool AddHistory()
        {
            // Only a real, online, non-dummy location is kept in history; offline, offline-login,
            // dummy and unset locations are refused.
            if (!Current.IsSet || Current.IsOffline || Current.IsOfflineLogin || Current.IsDummy)
                return false;
            // Any older copy of this location is removed first, so the list stays free of
            // duplicates and the reused location moves to the top.
            RemoveHistory(Current, false);
            // A copy is stored, so later changes to Current do not change history entries.
            History.Insert(0, Current.DeepCopySome(true, false, false));
            // History keeps at most the 10 newest locations; the oldest are dropped from the end.
            while (History.Count > 10)
            {
                History.RemoveAt(History.Count - 1);
            }
            return true;
        }

        /// <summary>
        /// Remove a values matching specified location from the History.
        /// </summary>
        /// <param name="location">The location to find and remove.</param>
        /// <param name="alsoCurrent">Set true to also remove the Current settings if equal to location.</param>
        public void RemoveHistory(ClientLocation location, bool alsoCurrent)
        {
            // Remove takes out one match per call, so this loop clears every equal entry.
            while (History.Contains(location))
            {
                History.Remove(location);
            }
            if (alsoCurrent && Current.Equals(location))
            {
                Current.Clear(Current.Type);
            }
        }

        public bool IsAutoLogout
        {
            get => _IsAutoLogout;
            set => SetProperty(ref _IsAutoLogout, value);
        }

        private bool _IsAutoLogout = true;

        /// <summary>
        /// IsAutoLogout is not copied, so a copy always starts with its default of true.
        /// </summary>
        public ClientSettings DeepCopy()
        {
            var copy = new ClientSettings();
            Current.DeepCopyTo(copy.Current, true, true, true);
            foreach (var item in History)
            {
                copy.History.Add(item.DeepCopy());
            }
            copy.IsOfflineMode = IsOfflineMode;
            copy.IsHistoryLoaded = IsHistoryLoaded;
            return copy;
        }
    }
}
