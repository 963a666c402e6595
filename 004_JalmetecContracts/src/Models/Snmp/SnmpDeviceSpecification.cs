/*
 * Holds the connection details for an SNMP device: address, protocol version, timeout, the v1/v2
 * community, and the v3 user name, protocols, keys and context name.
 */
using System;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts.Models.Snmp{
  [DataContract]
  public class SnmpDeviceSpecification {
    [DataMember( Name = "uri" )]
    public Uri Uri { get; set; }
    [DataMember( Name = "version" )]
    public SnmpVersion Version { get; set; }
    [DataMember( Name = "community" )]
    public string Community { get; set; } // SNMPv1/v2 community string
    [DataMember( Name = "snmp_timeout" )]
    public int Timeout { get; set; }
    [DataMember( Name = "username" )]
    public string UserName { get; set; } // SNMPv3 username
    [DataMember( Name = "auth_protocol" )]
    public string AuthProtocol { get; set; } // SNMPv3 auth protocol
    /// <summary>
    /// Both key fields carry the Encrypted attribute, and their JSON keys differ from the property
    /// names: "auth_password" for AuthKey and "encryption_password" for PrivKey.
    /// </summary>
    [DataMember( Name = "auth_password" )]
    [Encrypted]
    public string AuthKey { get; set; }
    [DataMember( Name = "encryption" )]
    public string PrivProtocol { get; set; } // SNMPv3 privacy/encryption protocol
    [DataMember( Name = "encryption_password" )]
    [Encrypted]
    public string PrivKey { get; set; }
    [DataMember( Name = "context_name" )]
    public string ContextName { get; set; } // SNMPv3 context name
  }
}
