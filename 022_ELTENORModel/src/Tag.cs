using System;
using System.Globalization;

namespace ELTENOR.Model
{
    /// <summary>
    /// The version tag of a stored entity: a local update counter or a server ETag. Two tags are
    /// equal when their text is equal.
    /// </summary>
    public sealed class Tag : IEquatable<Tag>
    {
        public string String { get; }

        private Tag(string value)
        {
            String = value;
        }

        /// <summary>
        /// An empty or missing text gives no tag.
        /// </summary>
        public static Tag FromString(string value) => string.IsNullOrWhiteSpace(value) ? null : new Tag(value);

        public static Tag FromInt(int value) => new Tag(value.ToString(CultureInfo.InvariantCulture));

        public bool Equals(Tag other) => other is not null && String == other.String;
        public override bool Equals(object obj) => Equals(obj as Tag);
        public override int GetHashCode() => String.GetHashCode();

        public static bool operator ==(Tag left, Tag right) => left is null ? right is null : left.Equals(right);
        public static bool operator !=(Tag left, Tag right) => !(left == right);

        public override string ToString() => String;
    }
}
