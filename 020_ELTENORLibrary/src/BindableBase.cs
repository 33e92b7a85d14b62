/*
 * Provides a base for objects that raise PropertyChanged when a setter stores a new value. Each
 * Set helper compares the current and incoming value by Object.Equals, by reference or by a
 * supplied comparer. Only on a difference does it write through the ref field and raise
 * PropertyChanged for the calling property, whose name defaults through CallerMemberName. Variants
 * then run a callback or notify a comma-separated list of dependent properties, or read those
 * dependents by reflection before and after the write and notify only the ones whose value moved.
 * All notifications pass through OnPropertyChanged into DoPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ELTENOR.Library
{
    /// <summary>
    /// Implements a basic property that provides notification event when the value is changed to a new value.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Object.Equals treats two nulls as equal and otherwise defers to the stored value's
        /// Equals. The result is true only when the field was written and the event raised, so the
        /// other helpers build on it.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
        {
            if (Object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Only a different object identity counts as a change, so an equal but distinct instance
        /// still notifies. For non-null value types each argument is boxed separately, so
        /// ReferenceEquals is false and every call writes and notifies.
        /// </summary>
        protected bool SetPropertyOnReferenceChange<T>(ref T storage, T value,
            [CallerMemberName] String propertyName = null)
        {
            if (ReferenceEquals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Two nulls count as equal and a single null as unequal, so the comparer is only ever
        /// given two non-null values. Hash codes are compared first, and Equals runs only when they
        /// match.
        /// </summary>
        private static bool EqualityComparerEqual<T>(IEqualityComparer<T> comparer, T storage, T value)
        {
            var storageIsNull = storage == null;
            var valueIsNull = value == null;

            if (storageIsNull && valueIsNull)
                return true;

            if (!storageIsNull
                && !valueIsNull
                && comparer.GetHashCode(storage) == comparer.GetHashCode(value)
                && comparer.Equals(storage, value))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The caller decides what counts as equal. For example, with
        /// StringComparer.OrdinalIgnoreCase, going from "abc" to "ABC" is no change and returns
        /// false.
        /// </summary>
        protected bool SetPropertyOnEqualityComparer<T>(ref T storage, T value,
            IEqualityComparer<T> comparer,
            [CallerMemberName] String propertyName = null)
        {
            if (EqualityComparerEqual(comparer, storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected bool SetPropertyWithCallback<T>(ref T storage, T value, Action action,
            [CallerMemberName] String propertyName = null)
        {
            // The callback runs only after the field holds the new value and PropertyChanged has
            // fired. An unchanged value skips it.
            if (SetProperty(ref storage, value, propertyName) == false)
            {
                return false;
            }

            action?.Invoke();
            return true;
        }

        protected bool SetPropertyWithOldValueCallback<T>(ref T storage, T value,
            Action<T> action,
            [CallerMemberName] String propertyName = null)
        {
            // The old value must be captured here, because SetProperty overwrites it through the
            // ref before the callback runs.
            T orgValue = storage;
            if (SetProperty(ref storage, value, propertyName) == false)
            {
                return false;
            }

            action?.Invoke(orgValue);
            return true;
        }

        protected bool SetPropertyWithDependants<T>(ref T storage, T value,
            string dependentProperties,
            [CallerMemberName] String propertyName = null)
        {
            // With dependentProperties "Total,Summary", a real change raises this property's event
            // and then Total and Summary in that order. No change raises nothing.
            if (SetProperty(ref storage, value, propertyName) == false)
            {
                return false;
            }

            OnPropertiesChanged(dependentProperties);
            return true;
        }

        protected bool SetPropertyWithDependantsOnReferenceChange<T>(ref T storage, T value,
            string dependentProperties,
            [CallerMemberName] String propertyName = null)
        {
            if (SetPropertyOnReferenceChange(ref storage, value, propertyName) == false)
            {
                return false;
            }

            OnPropertiesChanged(dependentProperties);
            return true;
        }

        protected bool SetPropertyWithDependantsOnEqualityComparer<T>(ref T storage, T value,
            IEqualityComparer<T> comparer,
            string dependentProperties,
            [CallerMemberName] String propertyName = null)
        {
            if (SetPropertyOnEqualityComparer(ref storage, value, comparer, propertyName) == false)
            {
                return false;
            }

            OnPropertiesChanged(dependentProperties);
            return true;
        }

        /// <summary>
        /// Reads every listed dependent by reflection, writes the field and notifies for it, then
        /// rereads the dependents. Only those whose value differs get an event. For example, with
        /// dependent "Area", changing Width from 2 to 4 at Height 3 moves Area from 6 to 12, so
        /// Area is notified.
        /// </summary>
        private void _SetPropertyWithTestedDependants<T>(ref T storage, T value,
            string dependentProperties,
            String propertyName)
        {
            // Each comma-separated segment is used verbatim as a property name. If a name does not
            // resolve to a public property, GetProperty returns null and GetValue throws before
            // the field is written.
            var properties = dependentProperties.Split(",");
            int propertyCount = properties.Length;
            object[] oldValue = new object[propertyCount];

            var type = GetType();
            for (int i = 0; i < propertyCount; i++)
            {
                // Old values are boxed into an object array, so the second pass can compare them
                // with Object.Equals whatever their types.
                oldValue[i] = type.GetProperty(properties[i]).GetValue(this);
            }

            storage = value;
            OnPropertyChanged(propertyName);

            for (int i = 0; i < propertyCount; i++)
            {
                string propertyToCheck = properties[i];
                object oldPropertyValue = oldValue[i];
                object newPropertyValue = type.GetProperty(propertyToCheck).GetValue(this);
                if (!Object.Equals(oldPropertyValue, newPropertyValue))
                {
                    OnPropertyChanged(propertyToCheck);
                }
            }
        }

        /// <summary>
        /// The equality guard sits in the caller, so the shared helper serves both the value and
        /// the reference comparison.
        /// </summary>
        protected bool SetPropertyWithTestedDependants<T>(ref T storage, T value,
            string dependentProperties,
            [CallerMemberName] String propertyName = null)
        {
            if (Object.Equals(storage, value))
            {
                return false;
            }

            _SetPropertyWithTestedDependants(ref storage, value, dependentProperties, propertyName);

            return true;
        }

        protected bool SetPropertyWithTestedDependantsOnReferenceChange<T>(ref T storage, T value,
            string dependentProperties,
            [CallerMemberName] String propertyName = null)
        {
            if (ReferenceEquals(storage, value))
            {
                return false;
            }

            _SetPropertyWithTestedDependants(ref storage, value, dependentProperties, propertyName);

            return true;
        }

        /// <summary>
        /// Names are raised in list order with no deduplication, so "A,A" raises A twice.
        /// </summary>
        protected void OnPropertiesChanged(string properties)
        {
            foreach (var propertyName in properties.Split(","))
            {
                OnPropertyChanged(propertyName);
            }
        }

        protected void DoPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The null-conditional call reads the event once and does nothing when there are no
            // subscribers.
            PropertyChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Every helper here notifies through this method, so an override sees every change event
        /// the class raises.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            DoPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The bounds are inclusive. With min 0 and max 10, a value of 10 is stored, while 11
        /// throws ArgumentOutOfRangeException named after the property and leaves the field
        /// unchanged. Because equality is checked first, reassigning the current value returns
        /// false even when it lies outside the range.
        /// </summary>
        protected bool SetPropertyWithRangeCheck<T>(ref T storage, T value, T minValue, T maxValue,
            [CallerMemberName] String propertyName = null) where T : IComparable
        {
            if (Object.Equals(storage, value))
            {
                return false;
            }

            if (value.CompareTo(minValue) < 0)
            {
                throw new ArgumentOutOfRangeException(propertyName);
            }

            if (value.CompareTo(maxValue) > 0)
            {
                throw new ArgumentOutOfRangeException(propertyName);
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
