/*
 * Writes an event log severity as its enum name, using "%" for Undefined. Reading turns null,
 * empty, "%" or unknown text into Undefined, and logs a warning only for unknown text.
 */
using System;
using Jalmetec.Contracts.Models;
using Newtonsoft.Json;
using Serilog;

namespace Jalmetec.Contracts.JsonConverters {
  public class EventLogSeverityConverter : JsonConverter {
    public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer ) {
      var severity = (EventLogSeverity)value;
      if( severity == EventLogSeverity.Undefined ) {
        writer.WriteValue( "%");
        return;
      }
      writer.WriteValue( severity.ToString() );
    }

    public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {
      string value = (string)reader.Value;
      if( string.IsNullOrEmpty( value ) )
        return EventLogSeverity.Undefined;

      if( value == "%")
        return EventLogSeverity.Undefined;

      // TryParse is called without ignoreCase, so names must match the enum's casing exactly.
      if( Enum.TryParse<EventLogSeverity>( value, out EventLogSeverity severity ) )
        return severity;

      Log.Warning( "Unknown enum value in EventLogSeverity: {value}", value );
      return EventLogSeverity.Undefined;
    }

    public override bool CanConvert( Type objectType ) => objectType == typeof( string );
  }
}
