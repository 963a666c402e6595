/*
 * Writes a TimeSpan as an "hh:mm" string and reads such strings back as a time of day under 24
 * hours. Blank strings and JSON nulls read as null, but ReadJson throws when the target is a
 * non-nullable TimeSpan; any other token or string shape is logged and throws. Writing never
 * throws: unexpected values and exceptions are logged and written as null.
 */
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Serilog;

namespace Jalmetec.Contracts.JsonConverters {
  /// <summary>
  /// Translates a PSA-server formatted time into a positive TimeSpan.
  /// </summary>
  public class TimeOfDayConverter : JsonConverter {
    public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer ) {
      try {
        switch( value ) {
          case TimeSpan timeSpan:
            // The "hh" format takes only the hours component, so days are dropped: 1 day 2 hours 5
            // minutes writes "02:05".
            writer.WriteValue( timeSpan.ToString( @"hh\:mm" ) );
            break;

          case null:
            writer.WriteNull();
            break;

          default:
            Log.Error( "Object is neither null nor TimeSpan (type: {type}, value: {@value})", value.GetType(), value );
            // Jumps to the null case after logging, so the output still gets a value for the
            // property.
            goto case null;
        }
      } catch( Exception x ) {
        Log.Error( x, nameof( TimeOfDayConverter ) + " " + nameof( WriteJson ) + "() exception." );
        writer.WriteNull();
      }
    }

    public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {
      TimeSpan? result = Parse( reader );
      if( result == null && objectType == typeof( TimeSpan ) )
        throw new JsonSerializationException( "Incorrect time-of-the-day syntax: target property doesn't allow nulls." );
      return result;
    }

    private TimeSpan? Parse( JsonReader reader )
    {
      switch( reader.TokenType ) {

        case JsonToken.String:
          string timeString = reader.Value as string;
          if( timeString.IsNullOrWhiteSpace() )
            return null;

          var match = TimeRegex.Match( timeString );
          if( match.Success ) {
            // A part that ToInt32 yields null for counts as 0.
            int hours = match.Groups[1].Value.ToInt32() ?? 0;
            int minutes = match.Groups[2].Value.ToInt32() ?? 0;
            // Wraps at 1440 minutes per day: "25:90" gives 25*60+90 = 1590, and 1590 % 1440 = 150
            // minutes, i.e. 02:30.
            int totalMinutes = ( hours * 60 + minutes ) % 1440;
            return TimeSpan.FromMinutes( totalMinutes );
          }

          Log.Error( nameof( TimeOfDayConverter ) + ": '{str}' format is not supported", timeString );
          break;

        case JsonToken.Null:
          return null;

        default:
          Log.Error( nameof( TimeOfDayConverter ) + ": '{token}' is not supported", reader.TokenType );
          break;
      }

      throw new JsonSerializationException( "Incorrect time-of-the-day syntax." );
    }

    public override bool CanConvert( Type objectType ) =>
      objectType == typeof( TimeSpan ) || objectType == typeof( TimeSpan? );

    /// <summary>
    /// Each side of the colon allows zero to two digits, so ":5" and "7:" also match, while
    /// "123:00" does not.
    /// </summary>
    private static readonly Regex TimeRegex = new Regex("^(\\d{0,2}):(\\d{0,2})$", RegexOptions.Compiled );
  }
}
