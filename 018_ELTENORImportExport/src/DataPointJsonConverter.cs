using ELTENOR.Model;
using Newtonsoft.Json;
using System;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Json converter especially for DataPoint class instances
    /// </summary>
    /// <remarks>
    /// See here: http://www.newtonsoft.com/json/help/html/T_Newtonsoft_Json_JsonConverter.htm
    /// </remarks>
    public class DataPointJsonConverter : JsonConverter
    {
        /// <summary>
        /// Gets or sets the data point output
        /// </summary>
        /// <value>The data point output.</value>
        public DataPointOutput Output { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPointJsonConverter"/> class.
        /// </summary>
        /// <param name="output">The output.</param>
        public DataPointJsonConverter(DataPointOutput output = DataPointOutput.LeftRightOnly)
        {
            Output = output;
        }

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DataPoint);
        }

        /// <summary>
        /// Does this converter support the ability to write
        /// </summary>
        public override bool CanWrite
        {
            get { return true; }
        }

        /// <summary>
        /// Does this converter support the ability to read
        /// </summary>
        public override bool CanRead
        {
            get { return true; }
        }

        /// <summary>
        /// Writes the JSON representation of the object.
        /// </summary>
        /// <param name="writer">The <see cref="T:Newtonsoft.Json.JsonWriter" /> to write to.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The calling serializer.</param>
        public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
        {
            // Null or foreign values write nothing.
            DataPoint? instance = value as DataPoint;
            if (instance == null)
                return;

            writer.WriteStartArray();
            // Default output is [time, left, right]; LeftRightBothOnly appends the combined Z as a
            // fourth value.
            writer.WriteValue(Math.Round(instance.Time, 6));
            writer.WriteValue(Math.Round(instance.ZLeft, 6));
            writer.WriteValue(Math.Round(instance.ZRight, 6));
            if (Output == DataPointOutput.LeftRightBothOnly)
            {
                writer.WriteValue(Math.Round(instance.Z, 6));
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
                // Only 3 or 4 values are accepted; a null array skips this check and yields a zero
                // point.
                if (values?.Length < 3 || values?.Length > 4)
                    throw new Exception("Invalid compact DataPoint JSON");

                // A 4-value array also restores Z; a 3-value array leaves Z to the three-argument
                // constructor.
                return (values?.Length != 3)
                    ? new DataPoint(values?[0] ?? 0.0, values?[1] ?? 0.0, values?[2] ?? 0.0, values?[3] ?? 0.0)
                    : new DataPoint(values?[0] ?? 0.0, values?[1] ?? 0.0, values?[2] ?? 0.0);
            }
            else if (reader.TokenType == JsonToken.Null)
                throw new Exception("Invalid compact DataPoint JSON");
            else
            {
                reader.Skip();
                return new DataPoint();
            }
        }
    }
}
