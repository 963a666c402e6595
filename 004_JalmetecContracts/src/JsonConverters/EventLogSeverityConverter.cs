using System;
using Jalmetec.Contracts.Models;
using Newtonsoft.Json;
using Serilog;

namespace Jalmetec.Contracts.JsonConverters {
  public class EventLogSeverityConverter : JsonConverter {
    public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer ) {
      var state = (EventLogSeverity)value;
      if( state == EventLogSeverity.Undefined ) {
        writer.WriteValue( "%");
        return;
      }
      writer.WriteValue( state.ToString() );
    }

    public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {
      string value = (string)reader.Value;
      if( string.IsNullOrEmpty( value ) )
        return EventLogSeverity.Undefined;

      if( value == "%")
        return EventLogSeverity.Undefined;

      if( Enum.TryParse<EventLogSeverity>( value, out EventLogSeverity state ) )
        return state;

      Log.Warning( "Unknown enum value in EventLogSeverity: {value}", value );
      return EventLogSeverity.Undefined;
    }

    public override bool CanConvert( Type objectType ) => objectType == typeof( string );
  }
}
