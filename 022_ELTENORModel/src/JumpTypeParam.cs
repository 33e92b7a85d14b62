using ELTENOR.Library;

namespace ELTENOR.Model
{
    /// <summary>
    /// A mapping between a <see cref="JumpType"/> and its jump parameter value, which is its standard weight used for
    /// delta jump comparisons.
    /// </summary>
    public class JumpTypeParam
    {
        /// <summary>
        /// Gets the jump type.
        /// </summary>
        public JumpType JumpType { get; }

        /// <summary>
        /// Gets the parameter value.
        /// </summary>
        public double? JumpParamValue { get; }

        /// <summary>
        /// Gets the jump limb.
        /// </summary>
        public ResultLimb Limb { get; }

        /// <summary>
        /// Gets the name of the jump parameter.
        /// </summary>
        public string JumpParamName => JumpType.JumpParamDefn?.ResultName(ResultLimb.Both) ?? string.Empty;

        /// <summary>
        /// Gets the parameter unit.
        /// </summary>
        public UnitType JumpParamUnit => JumpType.JumpParamDefn?.ResultUnit(ResultLimb.Both) ?? UnitType.NoUnit;

        /// <summary>
        /// Gets a value indicating whether this <see cref="JumpTypeParam"/> has a jump param value.
        /// </summary>
        public bool HasJumpParamValue => JumpParamValue.HasValue;

        /// <summary>
        /// Gets the name of the jump parameter value (includes units if <see cref="HasJumpParamValue"/> is set).
        /// </summary>
        public string JumpParamValueName => HasJumpParamValue
            ? $"{JumpParamValue.Value}{JumpParamUnit.UnitString()}"
            : string.Empty;

        /// <summary>
        /// Gets a value indicating whether this <see cref="JumpTypeParam"/> has a limb set.
        /// </summary>
        public bool HasLimb => Limb != ResultLimb.None;

        /// <summary>
        /// Gets the jump standard mass as an external parameter, or null if no standard mass has been configured.
        /// </summary>
        public ResultValue AsExtParam => HasJumpParamValue
            ? new ResultValue(JumpType.JumpParamDefn.Result, Limb, JumpParamValue.Value)
            : null;

        /// <summary>
        /// Gets the jump type name with jump param (if has non-default jump param value).
        /// </summary>
        /// <value>The jump type name with param.</value>
        public string JumpTypeNameWithParam
        {
            get
            {
                // The type name alone is returned when the value is absent, zero or negative, or
                // equals the type's default.
                var result = JumpType.TypeName;
                // Nullable comparisons: a null default never equals a set value, so any positive
                // value is then appended, e.g. "Name [20kg]".
                if (JumpType.HasJumpParam && HasJumpParamValue
                    && JumpParamValue > 0.0 && JumpParamValue != JumpType.JumpParamDefaultValue)
                    result += @" [" + JumpType.FormatJumpParam(JumpParamValue, withUnits: true) + @"]";
                return result;
            }
        }

        /// <summary>
        /// Gets jump type information for this <see cref="JumpTypeParam"/>.
        /// </summary>
        /// <value>The jump type information.</value>
        public string Info => JumpTypeNameWithParam + (HasLimb ? " (" + Limb.ToValueString() + ")" : "");

        /// <summary>
        /// Initializes a new instance of the <see cref="JumpTypeParam"/> class.
        /// </summary>
        /// <param name="jumpType">Type of the jump.</param>
        /// <param name="jumpParamValue">The jump parameter value.</param>
        /// <param name="limb">The limb.</param>
        private JumpTypeParam(JumpType jumpType, double? jumpParamValue, ResultLimb limb)
        {
            // Construction is private; FromValue returns null instead of throwing on a null type,
            // so this guard is reached only by other members.
            JumpType = jumpType ?? throw new System.ArgumentNullException(nameof(jumpType));
            // Null means no parameter value; HasJumpParamValue, JumpParamValueName and AsExtParam
            // all depend on this.
            JumpParamValue = jumpParamValue;
            Limb = limb;

        }

        /// <summary>
        /// Creates a new <see cref="JumpTypeParam"/> from jump type, jump param value, and limb.
        /// </summary>
        /// <param name="jumpType">Type of the jump.</param>
        /// <param name="jumpParamValue">The jump parameter value.</param>
        /// <param name="limb">The limb.</param>
        /// <returns>A new <see cref="JumpTypeParam"/> object.</returns>
        public static JumpTypeParam FromValue(JumpType jumpType, double? jumpParamValue, ResultLimb limb)
        {
            return jumpType == null ? null : new JumpTypeParam(jumpType, jumpParamValue, limb);
        }

        /// <summary>
        /// Deeps the copy.
        /// </summary>
        /// <param name="jumpTypeParam">The jump type parameter to copy.</param>
        /// <returns>A deep-copied <see cref="JumpTypeParam"/>.  Or null if source is null.</returns>
        public static JumpTypeParam DeepCopy(JumpTypeParam jumpTypeParam)
            => jumpTypeParam == null ? null : FromValue(jumpTypeParam.JumpType, jumpTypeParam.JumpParamValue, jumpTypeParam.Limb);

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="string" /> that represents this instance.</returns>
        public override string ToString()
        {
            return Info;
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>An <see cref="bool" /> true if the specified object is equal to this instance;
        /// otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // Null and non-JumpTypeParam objects are never equal.
            var that = obj as JumpTypeParam;

            if (that == null)
                return false;

            if (ReferenceEquals(that, this))
                return true;

            // JumpType is compared by reference unless that type overloads ==, so two
            // equal-looking type instances may differ. Nullable == treats two nulls as equal.
            return JumpType == that.JumpType
                    && JumpParamValue == that.JumpParamValue
                    && Limb == that.Limb;
         }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // Must stay consistent with Equals; a null JumpParamValue hashes to 0, and the
            // constructor guarantees JumpType is non-null.
            return JumpType.GetHashCode()
                ^ JumpParamValue.GetHashCode()
                ^ Limb.GetHashCode();
        }
    }
}
