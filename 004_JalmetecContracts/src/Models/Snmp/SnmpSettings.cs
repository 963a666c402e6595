/*
 * Holds general SNMP settings: port, timeout, which protocol versions are enabled, a community
 * string and v3 security. SnmpV3Security holds the v3 user, protocols, keys and context; both keys
 * carry the Encrypted attribute and start as empty strings rather than null.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Jalmetec.Contracts.Models.Snmp {
  [DataContract]
  public class SnmpSettings {
    /// <summary>
    /// These members are named for Newtonsoft through JsonProperty, while only SnmpV3Security below
    /// carries a DataMember.
    /// </summary>
    [JsonProperty( "port" )]
    public int Port { get; set; }
    [JsonProperty( "timeout" )]
    public int Timeout { get; set; }
    [JsonProperty( "v1_enabled" )]
    public bool V1Enabled { get; set; }
    [JsonProperty( "v2_enabled" )]
    public bool V2Enabled { get; set; }
    [JsonProperty( "v3_enabled" )]
    public bool V3Enabled { get; set; }
    [JsonProperty( "community_string" )]
    public string CommunityString { get; set; }
    [DataMember(Name = "v3_security")]
    public SnmpV3Security SnmpV3Security { get; set; }
  }

  [DataContract]
  public sealed class SnmpV3Security {
    [DataMember( Name = "user_name" )]
    public string UserName { get; set; }
    [DataMember( Name = "auth_protocol" )]
    public string AuthProtocol { get; set; }
    [DataMember( Name = "priv_protocol" )]
    public string PrivProtocol { get; set; }
    [Encrypted]
    [DataMember( Name = "auth_key" )]
    public string AuthKey { get; set; } = string.Empty;
    [Encrypted]
    [DataMember( Name = "priv_key" )]
    public string PrivKey { get; set; } = string.Empty;
    [DataMember( Name = "context_name" )]
    public string ContextName { get; set; }
  }
}
