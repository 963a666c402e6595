/*
 * Reads JSON booleans leniently: it accepts true/false, yes/no, y/n and 1/0 in any letter case and
 * with surrounding whitespace. Writing uses the default serializer because CanWrite is false.
 */
using System;
using Newtonsoft.Json;

namespace ZenveVia.Common.Tools
{
    public class BooleanJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var stringValue = reader.Value.ToString().ToLower().Trim();

            switch (stringValue)
            {
                case "true":
                case "yes":
                case "1":
                case "y":
                    return true;

                case "false":
                case "no":
                case "0":
                case "n":
                    return false;
            }

            // Text that matches none of the cases is handed to a fresh default serializer, which
            // does its normal conversion to bool.
            return new JsonSerializer().Deserialize(reader, objectType);
        }

        public override bool CanWrite => false;
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            
        }
    }
}
