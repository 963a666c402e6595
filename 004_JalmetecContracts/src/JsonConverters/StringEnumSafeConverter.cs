using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Serilog;

namespace Jalmetec.Contracts.JsonConverters {
  /// <summary>
  /// A choice needs to be made between backwards compatibility and blocking
  /// deserialization errors on unknown enum literals.
  /// Suppose we send
  ///
  ///   "alert_state": "noknown"
  ///
  /// With the standard library, the deserializer will error out if it does not
  /// recognize 'alert_state'. This affects the front-end and any system which
  /// does the deserialization.
  ///
  /// With this converter, we have provide a default value in case of errors.
  ///
  /// There may be less damage and better chances of success in failing on the
  /// device, than crashing the front-end.
  /// This is less of an issue for "include" enums where we give the
  /// "firstOrDefault()" behavior for arrays.
  /// 
  /// With or Without the converter, our front-end is broken and so is any system
  /// which decodes the message. Whether it crashes or just does not plot, we can't say.
  /// It is questionable if the front-end has to be robust to unknown enums.
  /// </summary>
  public class StringEnumSafeConverter : StringEnumConverter {
    public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer ) {
      try {
        base.WriteJson( writer, value, serializer );
      } catch( Exception x ) {
        Log.Warning( x, "Exception while trying to serialize enum" );
        writer.WriteNull();
      }
    }

    public override object ReadJson( JsonReader reader, Type objectType, object existingValue,
                                     JsonSerializer serializer ) {
      try {
        return base.ReadJson( reader, objectType, existingValue, serializer );
      } catch( Exception x ) {
        Log.Warning( x, "Exception while trying to deserialize enum" );
        return Enum.ToObject( Nullable.GetUnderlyingType( objectType ) ?? objectType, 0 );
      }
    }
  }
}
