/*
 * Converts a scan schedule to and from a flat JSON object with snake_case keys, writing every
 * number and flag as a string. ReadJson loads the whole object into a token tree, then walks its
 * properties in order, parsing enum names case-insensitively; unknown keys are skipped. Both
 * directions catch every exception and log it through Serilog: reading then returns null, and
 * writing stops where it failed.
 */
using System;
using Jalmetec.Contracts.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalmetec.Contracts.JsonConverters {
  public class EmsisoftScanScheduleConverter : JsonConverter {
    /// <summary>
    /// Accepts every type; only WriteJson checks the type, and it writes nothing for a value that
    /// is neither null nor a schedule.
    /// </summary>
    public override bool CanConvert( Type objectType ) => true;

    public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {
      try {
        // Any other token, such as null or an array, throws here and ends up as a logged error and
        // a null result.
        if( reader.TokenType != JsonToken.StartObject )
          throw new JsonSerializationException( $"Can't parse {reader.TokenType}" );

        // Reads a copy, so a failure below leaves the caller's reader past the whole object.
        reader = JObject.Load( reader ).CreateReader();
        // This first Read lands on the copy's StartObject, so the loop's Read moves to the first
        // property name.
        reader.Read();

        EmsisoftScanSchedule scan = new EmsisoftScanSchedule();

        while( reader.Read() ) {
          if( reader.TokenType != JsonToken.PropertyName )
            break;

          object propName = reader.Value;

          if( !reader.Read() )
            throw new JsonSerializationException( $"Can't read a value for {propName}" );

          switch ( propName as string ) {
            case "id":
              // A JSON null id leaves Value null, so ToString throws and the whole schedule is
              // returned as null.
              scan.Id = reader.Value.ToString();
              break;
            case "freq":
              // The parse ignores case, so the lower-case names WriteJson emits read back; an
              // unknown name throws.
              scan.Frequency = ( EmsisoftScanSchedule.ScanFrequency )
                System.Enum.Parse( typeof( EmsisoftScanSchedule.ScanFrequency ), reader.Value?.ToString(), true );
              break;
            case "scan_type":
              scan.Type = ( EmsisoftScanSchedule.ScanType )
                System.Enum.Parse( typeof( EmsisoftScanSchedule.ScanType ), reader.Value?.ToString(), true );
              break;
            case "week_day":
              // The value is turned into text first, so both "3" as written and a numeric token 3
              // parse.
              scan.WeekDay = int.Parse( reader.Value?.ToString() );
              break;
            case "day_hour":
              scan.DayHour = int.Parse( reader.Value?.ToString() );
              break;
            case "quarantine":
              scan.Quarantine = ConvertToBoolean( reader.Value );
              break;
            case "silent":
              scan.Silent = ConvertToBoolean( reader.Value );
              break;
          }
        }

        return scan;
      } catch( Exception x ) {
        Serilog.Log.Error( x, "Error while deserializing {emsisoftSchedule}.", nameof( EmsisoftScanSchedule ) );
        return null;
      }
    }

    /// <summary>
    /// Integer text or numbers go through Convert.ToBoolean(int), so 0 gives false and any other
    /// integer gives true; anything else goes to Convert.ToBoolean directly, so true/false tokens
    /// and "true"/"false" text also work.
    /// </summary>
    private static bool ConvertToBoolean( object fromValue ) => 
      Convert.ToBoolean( int.TryParse( fromValue?.ToString(), out int intValue ) ? intValue : fromValue );

    public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer ) {
      try {

        if( value == null ) {
          writer.WriteNull();
          return;
        }

        if( value is EmsisoftScanSchedule scan ) {
          writer.WriteStartObject();
          writer.WritePropertyName( "id" );
          writer.WriteValue( scan.Id );
          writer.WritePropertyName( "freq" );
          writer.WriteValue( scan.Frequency.ToString().ToLower() );
          writer.WritePropertyName( "scan_type" );
          writer.WriteValue( scan.Type.ToString().ToLower() );
          writer.WritePropertyName( "week_day" );
          writer.WriteValue( scan.WeekDay.ToString() );
          writer.WritePropertyName( "day_hour" );
          writer.WriteValue( scan.DayHour.ToString() );
          writer.WritePropertyName( "quarantine" );
          // Convert.ToInt32 maps true to 1 and false to 0, written as "1" or "0", which
          // ConvertToBoolean reads back.
          writer.WriteValue( Convert.ToInt32( scan.Quarantine ).ToString() );
          writer.WritePropertyName( "silent" );
          writer.WriteValue( Convert.ToInt32( scan.Silent ).ToString() );
          writer.WriteEndObject();
        }
      } catch( Exception x ) {
        Serilog.Log.Error( x, "Error while serializing {emsisoftSchedule}.", nameof( EmsisoftScanSchedule ) );
      }
    }
  }
}
