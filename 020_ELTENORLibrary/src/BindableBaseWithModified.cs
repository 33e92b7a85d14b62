/*
 * Provides a property-change base that also tracks whether the object was edited since its flag
 * was last cleared. Ordinary setters store the value, notify, then set IsModified. Chained setters
 * also register a ChainedProperty entry, keyed by property name, that the stored object's
 * PropertyChanged is wired to. This object handles that entry's ChainedPropertyChanged event to
 * mark itself modified. ClearModified resets the flag here and in chained children built on this
 * same base.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ELTENOR.Library
{
    /// <summary>
    /// Implements an IsModified property that indicates when the type has changed.
    /// </summary>
    public abstract class BindableBaseWithModified : INotifyPropertyChanged
    {
        private bool _isModified;
        /// <summary>
        /// Stays null until the first non-null chained assignment creates it.
        /// </summary>
        protected Dictionary<string, ChainedProperty> ChainedProperties { get; private set; }

        public virtual bool IsModified
        {
            get { return _isModified; }
            protected set
            {
                // SetProperty would set IsModified back to true right after storing false, so this
                // setter uses the variant that leaves the flag alone.
                SetPropertyNotModified(ref _isModified, value, nameof(IsModified));
            }
        }

        // ClearModified clears the modified flag, also on chained properties that track modification.
        public virtual void ClearModified()
        {
            IsModified = false;
            // After clearing its own flag, each chained child of this base type clears itself, and
            // that repeats down through its own chain.
            if (ChainedProperties != null)
            {
                foreach (var chainProp in ChainedProperties.Values)
                {
                    if (chainProp.PropertyValue is BindableBaseWithModified bindable)
                    {
                        bindable.ClearModified();
                    }
                }
            }
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
        {
            if (Object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            // The property's own event fires before the IsModified event. That second event fires
            // only when the flag was previously false.
            IsModified = true;
            return true;
        }

        protected bool SetChainedProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
            where T : INotifyPropertyChanged
        {
            if (Object.Equals(storage, value))
            {
                return false;
            }

            // The old object is unhooked before the field is overwritten, so it stops feeding
            // changes into this instance. Only a non-null new value is hooked.
            _RemoveChainedProperty(ref storage, propertyName);

            storage = value;

            if (storage != null)
            {
                _AddChainedProperty(ref storage, propertyName);
            }

            OnPropertyChanged(propertyName);
            IsModified = true;
            return true;
        }

        protected virtual void OnChainedPropertyChanged(object sender, ChainedPropertyChangedEventArgs e)
        {
            // Set a top level model as modified
            if (e.PropertyValue is BindableBaseWithModified value)
            {
                // A child of this base marks the parent only when the child reports itself
                // modified. A child being cleared to false therefore does not re-mark the parent.
                // Payloads of any other type mark it on every event.
                if (value.IsModified)
                {
                    IsModified = true;
                }
            }
            else
            {
                IsModified = true;
            }
        }

        /// <summary>
        /// Notifies without touching IsModified. The IsModified setter relies on this.
        /// </summary>
        protected bool SetPropertyNotModified<T>(ref T storage, T value,
            [CallerMemberName] String propertyName = null)
        {
            if (Object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected bool SetPropertyWithDependants<T>(ref T storage, T value,
            string dependentProperties,
            [CallerMemberName] String propertyName = null)
        {
            bool setProperty = SetProperty(ref storage, value, propertyName);
            if (setProperty)
            {
                // Dependents are notified only when this value actually changed, and only after
                // IsModified has been set.
                var properties = dependentProperties.Split(",");
                foreach (var dependProperty in properties)
                {
                    OnPropertyChanged(dependProperty);
                }
            }

            return setProperty;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Wires the child's PropertyChanged to the entry, and the entry's ChainedPropertyChanged
        /// to this object. Dictionary.Add throws ArgumentException if the name is already
        /// registered.
        /// </summary>
        private void _AddChainedProperty<T>(ref T storage, string propertyName) where T : INotifyPropertyChanged
        {
            if (ChainedProperties == null)
            {
                ChainedProperties = new Dictionary<string, ChainedProperty>();
            }

            ChainedProperty chain = new ChainedProperty(storage, propertyName);
            chain.ChainedPropertyChanged += OnChainedPropertyChanged;
            storage.PropertyChanged += chain.OnPropertyChanged;
            ChainedProperties.Add(propertyName, chain);
        }

        private void _RemoveChainedProperty<T>(ref T storage, string propertyName) where T : INotifyPropertyChanged
        {
            ChainedProperty chainedPropertyValue;
            // The storage passed is the outgoing value. Nothing happens when it is null or has no
            // entry. Otherwise both handlers are detached and the entry is removed.
            if (storage != null && ChainedProperties != null &&
                ChainedProperties.TryGetValue(propertyName, out chainedPropertyValue))
            {
                storage.PropertyChanged -= chainedPropertyValue.OnPropertyChanged;
                chainedPropertyValue.ChainedPropertyChanged -= OnChainedPropertyChanged;
                ChainedProperties.Remove(propertyName);
            }
        }
    }
}
