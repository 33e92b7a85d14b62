/*
 * Three Json.NET converters map attribute types, attribute values and the attributes that pair
 * them to and from flat JSON objects. Each WriteJson emits a fixed set of named properties. Each
 * ReadJson loads the whole object into a JObject, picks those same properties out by name and
 * calls the model constructor. The attribute converter does not write or read its two parts
 * itself: it hands "Type" and "Value" back to the serializer. The other two converters must
 * therefore be registered with that same serializer for the nested objects to take this shape.
 */
using System;
using Newtonsoft.Json;
using ELTENOR.Model;
using ELTENOR.Library;
using Newtonsoft.Json.Linq;
using Attribute = ELTENOR.Model.Attribute;

namespace ELTENOR.ImportExport
{
    /// <summary>
    /// CanConvert uses IsAssignableFrom, so subclasses of AttributeType are accepted on write,
    /// while reading always builds a plain AttributeType.
    /// </summary>
    public class AttributeTypeJsonConverter : JsonConverter
    {
        public AttributeTypeJsonConverter()
        {
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(AttributeType).IsAssignableFrom(objectType);
        }

        public override bool CanWrite => true;

        public override bool CanRead => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A value of any other type produces no output from this method, not even a JSON null.
            if (!(value is AttributeType attributeType))
                return;

            writer.WriteStartObject();

            writer.WriteProperty("Id", attributeType.Id);
            writer.WriteProperty("Name", attributeType.Name);
            writer.WriteProperty("ShowInOverview", attributeType.ShowInOverview);
            writer.WriteProperty("Scope", attributeType.Scope);

            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Reading must start on the object's opening token; any other token raises a plain
            // Exception whose text is built from the model resources.
            if (reader.TokenType != JsonToken.StartObject)
                throw new Exception("Invalid " + ModelResources.EntityType.AttributeType.Lower + " JSON");

            // Loading the full object first consumes it from the reader and lets the properties be
            // looked up by name in any order.
            var jObject = JToken.ReadFrom(reader) as JObject;

            Guid id = jObject.ReadProperty<Guid>("Id");
            string name = jObject.ReadProperty<string>("Name");
            bool showInOverview = jObject.ReadProperty<bool>("ShowInOverview");
            // Scope goes through the enum helper with Athlete passed as its fallback value, unlike
            // the other properties, which are read with no fallback.
            AttributeScope scope = jObject.ReadEnumProperty<AttributeScope>("Scope", AttributeScope.Athlete, true);

            return new AttributeType(id, scope, name, showInOverview);
        }
    }

    /// <summary>
    /// TypeId links the value to its AttributeType by id only; the type object itself is neither
    /// written nor read here.
    /// </summary>
    public class AttributeValueJsonConverter : JsonConverter
    {
        public AttributeValueJsonConverter()
        {
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(AttributeValue).IsAssignableFrom(objectType);
        }

        public override bool CanWrite => true;

        public override bool CanRead => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (!(value is AttributeValue attributeValue))
                return;

            writer.WriteStartObject();

            writer.WriteProperty("Id", attributeValue.Id);
            writer.WriteProperty("TypeId", attributeValue.TypeId);
            writer.WriteProperty("Name", attributeValue.Name);

            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartObject)
                throw new Exception("Invalid " + ModelResources.EntityType.AttributeValue.Lower + " JSON");

            var jObject = JToken.ReadFrom(reader) as JObject;

            Guid id = jObject.ReadProperty<Guid>("Id");
            Guid typeId = jObject.ReadProperty<Guid>("TypeId");
            string name = jObject.ReadProperty<string>("Name");

            return new AttributeValue(id, typeId, name);
        }
    }

    public class AttributeJsonConverter : JsonConverter
    {
        public AttributeJsonConverter()
        {
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Attribute).IsAssignableFrom(objectType);
        }

        public override bool CanWrite => true;

        public override bool CanRead => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (!(value is Attribute attribute))
                return;

            writer.WriteStartObject();

            // Both parts are routed through the serializer, which picks the registered converter
            // whose CanConvert accepts each part's type.
            writer.SerializeProperty("Type", attribute.Type, serializer);
            writer.SerializeProperty("Value", attribute.Value, serializer);

            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The message names both entity types because the object carries one of each.
            if (reader.TokenType != JsonToken.StartObject)
                throw new Exception("Invalid " + ModelResources.EntityType.AttributeType.Lower + " and " +
                                    ModelResources.EntityType.AttributeValue.Lower + " JSON");

            var jObject = JToken.ReadFrom(reader) as JObject;

            // Reading mirrors WriteJson: each part is deserialized by the serializer before the
            // Attribute is constructed from the pair.
            var attributeType = jObject.DeserializeProperty<AttributeType>("Type", serializer);
            var attributeValue = jObject.DeserializeProperty<AttributeValue>("Value", serializer);

            return new Attribute(attributeType, attributeValue);
        }
    }
}
