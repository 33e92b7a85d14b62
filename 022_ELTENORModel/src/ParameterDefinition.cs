/*
 * Pairs a ResultTerm with an optional default, minimum and maximum, and round-trips through
 * Json.NET under the short keys R, D, MIN and MAX. The properties have no setters, so values are
 * fixed by whichever constructor runs. DeepCopy, Equals and GetHashCode all work from the same
 * four values.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace ELTENOR.Model
{
    /// <summary>
    /// Provides information about a parameter that may be entered by a User for a given Jump Type
    /// </summary>
    public class ParameterDefinition
    {
        /// <summary>
        /// Required.Always makes deserialization fail when R is missing or null in the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "R", Required = Required.Always)]
        public ResultTerm ResultTerm { get; }
        
        [JsonIgnore]
        public Result Result { get { return ResultTerm?.Result ?? Result.NONE; } }

        /// <summary>
        /// DefaultValueHandling.Include writes the key even when the value is null.
        /// </summary>
        [JsonProperty(PropertyName = "D", DefaultValueHandling = DefaultValueHandling.Include, Required = Required.Default)]
        public double? DefaultValue { get; }
        
        [JsonProperty(PropertyName = "MIN", DefaultValueHandling = DefaultValueHandling.Include, Required = Required.Default)]
        public double? MinValue { get; }
        
        [JsonProperty(PropertyName = "MAX", DefaultValueHandling = DefaultValueHandling.Include, Required = Required.Default)]
        public double? MaxValue { get; }

        /// <summary>
        /// JsonConstructor lets Json.NET fill the getter-only properties through this constructor,
        /// matching each argument to its key.
        /// </summary>
        [JsonConstructor]
        public ParameterDefinition(
            [JsonProperty("R")] ResultTerm resultTerm, 
            [JsonProperty("D")] double? defaultValue = null, 
            [JsonProperty("MIN")] double? minValue = null,
            [JsonProperty("MAX")] double? maxValue = null)
        {
            // A null term throws ArgumentNullException, so no instance exists without a term.
            ResultTerm = resultTerm ?? throw new ArgumentNullException(nameof(resultTerm));
            DefaultValue = defaultValue;
            MinValue = minValue;
            MaxValue = maxValue;
        }

        // constructor for historical compatibility
        public ParameterDefinition(
            Result paramId,
            double? defaultValue = null,
            double? minValue = null,
            double? maxValue = null)
        {
            // Looks up the definition for paramId and fixes the limb to ResultLimb.Both;
            // JumpTypeQSB and JumpTypeSTSTS build their parameters through this overload.
            ResultTerm = new ResultTerm(Results.GetResultDefinition(paramId), ResultLimb.Both);
            DefaultValue = defaultValue;
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public ParameterDefinition DeepCopy()
        {
            // The term is copied through its own DeepCopy, and the nullable doubles are values
            // that copy as they are.
            return new ParameterDefinition(ResultTerm.DeepCopy(), DefaultValue, MinValue, MaxValue);
        }

        public override bool Equals(object obj)
        {
            // Null and non-ParameterDefinition arguments both fail the pattern match and return
            // false.
            if ((obj is ParameterDefinition other) == false)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Lifted nullable equality is true when both sides are null, so two definitions with
            // no bounds compare on the term and default alone.
            return ResultTerm.Equals(other.ResultTerm)
                && DefaultValue == other.DefaultValue
                && MinValue == other.MinValue
                && MaxValue == other.MaxValue;
        }

        public override int GetHashCode()
        {
            // The four hashes are combined with OR, and null values add nothing, so equal
            // instances always give the same code.
            var result = ResultTerm.GetHashCode();
            result |= (DefaultValue?.GetHashCode()) ?? 0;
            result |= (MinValue?.GetHashCode()) ?? 0;
            result |= (MaxValue?.GetHashCode()) ?? 0;
            return result;
        }
    }
}
