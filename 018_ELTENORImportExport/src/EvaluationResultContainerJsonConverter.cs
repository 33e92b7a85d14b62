/*
 * Writes evaluation result containers and single evaluation results as JSON, with the container's
 * output level choosing how much of it appears. The container converter only writes. Because its
 * CanRead is false, Json.NET never calls its ReadJson and reads containers with its default
 * handling. The single-result converter reads and writes the same five properties and leaves out
 * ResultRepeat when it has no value.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ELTENOR.Model;
using ELTENOR.Library;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// Describes output options for an evaluation container
    /// </summary>
    [Flags]
    public enum EvaluationResultContainerOutput
    {
        None = 0,
        ResultsOnly =1,
        CharPoints = 2,
        Full = 4,
    }

    public class EvaluationResultContainerJsonConverter : JsonConverter
    {
        /// <summary>
        /// Settable after construction; JsonData forwards its EvaluationResultOutput property here,
        /// so the level can change between serializations on one instance.
        /// </summary>
        public EvaluationResultContainerOutput Output { get; set; }

        public EvaluationResultContainerJsonConverter(EvaluationResultContainerOutput output = EvaluationResultContainerOutput.ResultsOnly)
        {
            Output = output;
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches the exact type only, unlike the IsAssignableFrom checks in other converters,
            // so a subclass of EvaluationResultContainer is not written by this converter.
            return objectType == typeof(EvaluationResultContainer);
        }

        public override bool CanWrite => true;

        public override bool CanRead => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var container = value as EvaluationResultContainer;
            // With Output set to None nothing is written at all, not even an empty object.
            if (container == null || Output == EvaluationResultContainerOutput.None)
                return;

            writer.WriteStartObject();
            writer.SerializeProperty("Results", container.Results, serializer);

            // Output is compared by equality, not by flag tests, so each level works alone.
            // CharPoints writes Results and CharacteristicPoints, and Full also adds Messages. A
            // combined value such as CharPoints | Full (6) matches neither check and writes
            // Results only.
            if (Output == EvaluationResultContainerOutput.CharPoints || 
                Output == EvaluationResultContainerOutput.Full)
            {
                writer.SerializeProperty("CharacteristicPoints", container.CharacteristicPoints, serializer);
            }

            if (Output == EvaluationResultContainerOutput.Full)
            {
                writer.SerializeProperty("Messages", container.Messages, serializer);
            }

            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    public class EvaluationResultJsonConverter : JsonConverter
    {
        public EvaluationResultJsonConverter()
        {
        }

        public override bool CanConvert(Type objectType)
        {
            // Exact-type match, as for the container converter.
            return objectType == typeof(EvaluationResult);
        }

        public override bool CanWrite => true;

        public override bool CanRead => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var result = value as EvaluationResult;
            if (result == null)
                return;

            writer.WriteStartObject();

            writer.WriteEnumProperty("Result", result.Result);
            writer.WriteEnumProperty("ResultLimb", result.ResultLimb);
            // A null ResultRepeat leaves the property out, and ReadJson reads it back as int? to
            // match.
            if (result.ResultRepeat.HasValue)
                writer.WriteProperty("ResultRepeat", result.ResultRepeat.Value);
            writer.WriteProperty("ResultValue", result.ResultValue);
            writer.WriteProperty("ResultTime", result.ResultTime);
            
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartObject)
                throw new Exception("Invalid EvaluationResult JSON");

            var jObject = JToken.ReadFrom(reader) as JObject;

            var result = jObject.ReadEnumProperty<Result>("Result");
            var resultLimb = jObject.ReadEnumProperty<ResultLimb>("ResultLimb");
            var resultRepeat = jObject.ReadProperty<int?>("ResultRepeat");
            var resultValue = jObject.ReadProperty<double>("ResultValue");
            var resultTime = jObject.ReadProperty<double>("ResultTime");

            // The constructor takes value and time before repeat, which is not the order the
            // properties appear in the JSON.
            return new EvaluationResult(result, resultLimb, resultValue, resultTime, resultRepeat);
        }
    }
}
