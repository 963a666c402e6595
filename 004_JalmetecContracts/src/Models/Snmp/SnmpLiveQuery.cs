/*
 * One live SNMP read of a single OID from the device at Uri, with its own timeout, version and
 * credentials: a community for v1/v2 or a v3 security block.
 */
using System;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.Snmp {
  [DataContract]
  public class SnmpLiveQuery {
    /// <summary>
    /// SnmpLiveReply carries the same request id, so a reply can be paired with its query.
    /// </summary>
    [DataMember( Name = "request_id" )]
    public ulong RequestId { get; set; } // Every request is tagged with a unique number
    [DataMember( Name = "oid" )]
    public string Oid { get; set; }
    [DataMember( Name = "uri" )]
    public Uri Uri { get; set; }
    [DataMember( Name = "timeout" )]
    public int Timeout { get; set; }
    [DataMember( Name = "version" )]
    public SnmpVersion Version { get; set; }
    [DataMember( Name = "community" )]
    public string Community { get; set; } // SNMPv1/v2 community string
    [DataMember( Name = "snmpv3_settings" )]
    public SnmpV3Security SnmpV3Security { get; set; }
  }
}
