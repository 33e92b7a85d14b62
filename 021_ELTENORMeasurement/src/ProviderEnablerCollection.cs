/*
 * Keeps one ProviderEnabler per string id, creating it on first request. Changed is raised when an
 * enabler is created and whenever any of its properties change. Copy, GetList and SetList move the
 * stored enabled flags between collections or lists, and IsSame compares those flags.
 */
using ELTENOR.Library;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ELTENOR.Measurement
{
    #region Event Class

    /// <summary>
    /// Carries the enabler that was created or changed. It can be null if a PropertyChanged sender
    /// is not a ProviderEnabler.
    /// </summary>
    public class ProviderEnablerCollectionChangedEventArgs : EventArgs
    {
        public ProviderEnabler Enabler { get; }

        public ProviderEnablerCollectionChangedEventArgs(ProviderEnabler enabler)
        {
            Enabler = enabler;
        }
    }

    #endregion

    public class ProviderEnablerCollection
    {
        #region Implementation

        /// <summary>
        /// setActivatedIfExists decides whether an existing enabler's activation is overwritten.
        /// New enablers always take the given activation.
        /// </summary>
        public ProviderEnabler GetCreateEnabler(string id, bool activated, bool setActivatedIfExists)
        {
            var enabler = _PlatformEnablers.FindValue(id);

            if(enabler != null)
            {
                if(setActivatedIfExists)
                    enabler.IsProviderActivated = activated;
                return enabler;
            }

            enabler = new ProviderEnabler(activated);
            _PlatformEnablers[id] = enabler;

            // Subscribing here is what lets property changes on any created enabler raise the
            // collection's Changed event.
            enabler.PropertyChanged += Enabler_PropertyChanged;

            OnChanged(new ProviderEnablerCollectionChangedEventArgs(enabler));

            return enabler;
        }

        public Tuple<string, ProviderEnabler> GetCreateEnabler(Type type, bool activated)
        {
            // The type's full name is the id, and activation is always updated on existing
            // entries.
            string id = type.FullName;
            return Tuple.Create(id, GetCreateEnabler(id, activated, true));
        }

        private void Enabler_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnChanged(new ProviderEnablerCollectionChangedEventArgs(sender as ProviderEnabler));
        }

        public event EventHandler<ProviderEnablerCollectionChangedEventArgs> Changed;

        protected virtual void OnChanged(ProviderEnablerCollectionChangedEventArgs e)
        {
            Changed?.Invoke(this, e);
        }

        #endregion

        #region Public Methods

        public void Copy(ProviderEnablerCollection source, bool setActivatedIfExists)
        {
            if (source == null || ReferenceEquals(this, source))
                return;

            foreach (var keyValue in source._PlatformEnablers)
            {
                // The source's stored flag is used rather than IsProviderEnabled, because the
                // latter reads false whenever the provider is not activated.
                GetCreateEnabler(keyValue.Key, keyValue.Value.IsProviderActivated, setActivatedIfExists)
                    .IsProviderEnabled = keyValue.Value.IsProviderPersistEnabled;
            }
        }

        public bool IsSame(ProviderEnablerCollection other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Equal counts plus a matching key for each entry of other means the key sets are the
            // same. Activation is not compared, only the stored enabled flags.
            if (_PlatformEnablers.Count != other._PlatformEnablers.Count)
                return false;

            foreach (var keyValue in other._PlatformEnablers)
            {
                var enabler = _PlatformEnablers.FindValue(keyValue.Key);
                if (enabler == null || keyValue.Value.IsProviderPersistEnabled != enabler.IsProviderPersistEnabled)
                    return false;
            }

            return true;
        }

        #endregion

        #region Special Methods

        public List<Tuple<string, bool>> GetList()
        {
            var lst = new List<Tuple<string, bool>>();

            foreach (var kvp in _PlatformEnablers)
                lst.Add(new Tuple<string, bool>(kvp.Key, kvp.Value.IsProviderPersistEnabled));

            return lst;
        }

        public void SetList(List<Tuple<string, bool>> list)
        {
            if (list == null)
                return;

            foreach (var pair in list)
                GetCreateEnabler(pair.Item1, false, false).IsProviderEnabled = pair.Item2;
        }

        public void EnableOneOrAll(string id)
        {
            ProviderEnabler enabler = _PlatformEnablers.FindValue(id);
            foreach (var obj in _PlatformEnablers.Values)
            {
                // An id that is not found enables every enabler. A found id enables only its own
                // enabler and disables all the others.
                obj.IsProviderEnabled = enabler == null || enabler == obj;
            }
        }

        #endregion

        #region Private Members

        private Dictionary<string, ProviderEnabler> _PlatformEnablers = new Dictionary<string, ProviderEnabler>();

        #endregion
    }
}
