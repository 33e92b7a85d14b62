using System;

namespace ELTENOR.Library
{
    /// <summary>
    /// An immutable resource string whose case variants are computed on every read.
    /// </summary>
    public class StringResource
    {
        #region Public Properties

        /// <summary>
        /// String resource value
        /// </summary>
        public string Value { get; }
        /// <summary>
        /// Resource string as upper case
        /// </summary>
        public string Upper
        {
            // ToUpper and ToLower use the current culture.
            get => Value.ToUpper();
        }
        /// <summary>
        /// Resource string as lower case
        /// </summary>
        public string Lower
        {
            get => Value.ToLower();
        }
        /// <summary>
        /// Resource string with first letter capitalised
        /// </summary>
        public string Capital
        {
            get => Value.CapitaliseFirst();
        }

        #endregion

        #region Constructor Methods

        public StringResource(string value)
        {
            // Null becomes "" and the text is trimmed, so the derived properties never see null.
            Value = value?.Trim() ?? string.Empty;
        }

        public override string ToString()
        {
            return Value;
        }

        #endregion
    }
}
