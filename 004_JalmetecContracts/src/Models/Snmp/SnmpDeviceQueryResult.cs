/*
 * Latest status and OID values read from a device; UpdatedAt is written and read as an ISO 8601
 * date through IsoDateTimeConverter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Jalmetec.Contracts.Models.Snmp {
  [DataContract]
  public class SnmpDeviceQueryResult {
    [DataMember( Name = "updated_at" )]
    [JsonConverter( typeof( IsoDateTimeConverter ) )]
    public DateTime UpdatedAt { get; set; }
    [DataMember( Name = "status" )]
    public SnmpDeviceStatus Status { get; set; }
    [DataMember( Name = "oid_values" )]
    public IReadOnlyList<SnmpValue> Values { get; set; }
  }
}
