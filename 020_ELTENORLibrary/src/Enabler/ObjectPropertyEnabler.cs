/*
 * An enabler that reads a named property of an object through reflection each time IsEnabled is
 * read.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Reflection;

namespace ELTENOR.Library.Enabler
{
    public class ObjectPropertyEnabler<T> : IEnabler
    {
        #region Private Properties (2) 

        private T Thing { get; }

        private PropertyInfo PropertyInfo { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public ObjectPropertyEnabler(T thing, string propertyName)
        {
            if (thing == null)
            {
                throw new ArgumentNullException(nameof(thing));
            }

            this.Thing = thing;

            // The property is looked up on the declared type T, not on the object's runtime type.
            // An unknown name fails here with ArgumentNullException.
            this.PropertyInfo = typeof(T).GetTypeInfo().GetProperty(propertyName) ?? throw new ArgumentNullException(nameof(propertyName));
        }

        #endregion Public Constructors

        #region Public Properties (1) 

        /// <summary>
        /// A value that is not a bool, including null, counts as disabled.
        /// </summary>
        public bool IsEnabled => (this.PropertyInfo.GetValue(this.Thing) is bool isEnabled) ? isEnabled : false;

        #endregion Public Properties
    }
}
