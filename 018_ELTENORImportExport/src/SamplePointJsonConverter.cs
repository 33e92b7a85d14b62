using ELTENOR.Sample;
using ELTENOR.Model;
using Newtonsoft.Json;
using System;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Json converter especially for SamplePoint class instances
    /// </summary>
    /// <remarks>
    /// See here: http://www.newtonsoft.com/json/help/html/T_Newtonsoft_Json_JsonConverter.htm
    /// </remarks>
    public class SamplePointJsonConverter : JsonConverter
    {
        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType) => objectType == typeof(SamplePoint);

        /// <summary>
        /// Does this converter support the ability to write
        /// </summary>
        public override bool CanWrite { get; } = true;

        /// <summary>
        /// Does this converter support the ability to read
        /// </summary>
        public override bool CanRead { get; } = true;

        /// <summary>
        /// Writes the JSON representation of the object.
        /// </summary>
        /// <param name="writer">The <see cref="T:Newtonsoft.Json.JsonWriter" /> to write to.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The calling serializer.</param>
        public override void WriteJson(JsonWriter writer, Object? value, JsonSerializer serializer)
        {
            // Non-SamplePoint values write nothing at all, not even a null.
            if (value is not SamplePoint instance)
                return;

            // Column count is set by the richest channel present: 10 with AuxB, 9 with AuxA, 8
            // with COP, 4 with Fy, 2 with Fx, else 0. Lower channels a sample lacks are still
            // written as NaN so later columns keep their positions.
            var sampleOutput = instance.HasAuxB ? 10
                : instance.HasAuxA ? 9 
                : instance.HasCOPValues ? 8
                : instance.HasYValues ? 4 
                : instance.HasXValues ? 2 : 0;

            // Array order is fixed: time, FzL, FzR, then FxL/FxR, FyL/FyR, COPxL/COPxR,
            // COPyL/COPyR, FzAuxA, FzAuxB. ReadJson depends on these positions.
            writer.WriteStartArray();
            // time
            writer.WriteValue(Math.Round(instance.Time, 6));
            // Fz
            writer.WriteValue(Math.Round(instance.ForceLeft.Fz, 6));
            writer.WriteValue(Math.Round(instance.ForceRight.Fz, 6));

            // Values are rounded to 6 decimals, so a round trip is not bit-exact.
            if (sampleOutput > 0)
            {
                if (sampleOutput >= 2)
                {
                    // Fx
                    writer.WriteValue(instance.HasXValues ? Math.Round(instance.ForceLeft.Fx, 6) : Double.NaN);
                    writer.WriteValue(instance.HasXValues ? Math.Round(instance.ForceRight.Fx, 6) : Double.NaN);
                }
                if (sampleOutput >= 4)
                {
                    // Fy
                    writer.WriteValue(instance.HasYValues ? Math.Round(instance.ForceLeft.Fy, 6) : Double.NaN);
                    writer.WriteValue(instance.HasYValues ? Math.Round(instance.ForceRight.Fy, 6) : Double.NaN);
                }
                if (sampleOutput >= 8)
                {
                    // COPx/COPy
                    writer.WriteValue(instance.HasCOPValues ? Math.Round(instance.ForceLeft.COPx, 6) : Double.NaN);
                    writer.WriteValue(instance.HasCOPValues ? Math.Round(instance.ForceRight.COPx, 6) : Double.NaN);
                    writer.WriteValue(instance.HasCOPValues ? Math.Round(instance.ForceLeft.COPy, 6) : Double.NaN);
                    writer.WriteValue(instance.HasCOPValues ? Math.Round(instance.ForceRight.COPy, 6) : Double.NaN);
                }
                if (sampleOutput >= 9)
                {
                    // Third force (FzAux)
                    writer.WriteValue(instance.HasAuxA ? Math.Round(instance.ForceAuxA.Fz, 6) : Double.NaN);
                }
                if (sampleOutput >= 10)
                {
                    // Fourth force (FzAux2)
                    writer.WriteValue(instance.HasAuxB ? Math.Round(instance.ForceAuxB.Fz, 6) : Double.NaN);
                }
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="T:Newtonsoft.Json.JsonReader" /> to read from.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value of object being read.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <returns>The object value.</returns>
        /// <exception cref="System.Exception"></exception>
        public override Object? ReadJson(JsonReader reader, Type objectType, Object? existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.StartArray)
            {
                var values = serializer.Deserialize<double[]>(reader);
                // A null array passes this check, since null < 3 is false, and falls back to zeros
                // below.
                if (values?.Length < 3)
                    throw new Exception("Invalid compact SamplePoint JSON");
                // Fx, Fy, COPx and COPy start as NaN and only columns present in the array
                // overwrite them.
                var samplePoint = new SamplePoint(values?[0] ?? 0.0, values?[1] ?? 0.0, values?[2] ?? 0.0,
                    Double.NaN, Double.NaN, Double.NaN, Double.NaN);
                // Each pair needs both columns; for example a 4-element array leaves Fx as NaN.
                if (values?.Length >= 5) { samplePoint.ForceLeft.Fx = values[3]; samplePoint.ForceRight.Fx = values[4]; }
                if (values?.Length >= 7) { samplePoint.ForceLeft.Fy = values[5]; samplePoint.ForceRight.Fy = values[6]; }
                if (values?.Length >= 9) { samplePoint.ForceLeft.COPx = values[7]; samplePoint.ForceRight.COPx = values[8]; }
                if (values?.Length >= 11) { samplePoint.ForceLeft.COPy = values[9]; samplePoint.ForceRight.COPy = values[10]; }
                // A full 8-column write gives 11 values, so AuxA begins at index 11 and AuxB at
                // 12.
                if (values?.Length >= 12) { samplePoint.ForceAuxA = new Force(values[11]); }
                if (values?.Length >= 13) { samplePoint.ForceAuxB = new Force(values[12]); }

                return samplePoint;
            }
            else if (reader.TokenType == JsonToken.Null)
                throw new Exception("Invalid compact SamplePoint JSON");
            else
                return new DataPoint();
        }
    }
}
