using System;
using Jalmetec.Contracts.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalmetec.Contracts.JsonConverters {
  /// <summary>
  /// Reads and writes a schedule window as {"start": "hh:mm", "end": "hh:mm"}, each time as
  /// TimeOfDayConverter takes it; a missing or null time is midnight.
  /// </summary>
  public class WindowSettingsConverter : JsonConverter {
    private static readonly TimeOfDayConverter TimeConverter = new TimeOfDayConverter();

    public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer ) {
      if( !( value is ScheduleSettings.WindowSettings window ) ) {
        writer.WriteNull();
        return;
      }

      writer.WriteStartObject();
      writer.WritePropertyName( "start" );
      TimeConverter.WriteJson( writer, window.Start, serializer );
      writer.WritePropertyName( "end" );
      TimeConverter.WriteJson( writer, window.End, serializer );
      writer.WriteEndObject();
    }

    public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {
      if( reader.TokenType == JsonToken.Null )
        return null;

      var window = JObject.Load( reader );
      return new ScheduleSettings.WindowSettings {
        Start = ReadTime( window["start"], serializer ),
        End = ReadTime( window["end"], serializer )
      };
    }

    private static TimeSpan ReadTime( JToken token, JsonSerializer serializer ) {
      if( token == null || token.Type == JTokenType.Null )
        return TimeSpan.Zero;

      using( var reader = token.CreateReader() ) {
        reader.Read();
        return (TimeSpan)TimeConverter.ReadJson( reader, typeof( TimeSpan ), null, serializer );
      }
    }

    public override bool CanConvert( Type objectType ) => objectType == typeof( ScheduleSettings.WindowSettings );
  }
}
