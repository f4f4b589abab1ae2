/*
 * Declares the settings of a peer-to-peer agent: device, port, retry and firewall values, plus
 * feature switches. Each is marked [DataMember] and builds on the IP2PData copy methods.
 */
namespace ObdaRa.Utils.Options
{
 using System.Runtime.Serialization;

 public interface IAgentP2PData : IP2PData
 {
  [DataMember]
  string Make { get; set; }

  [DataMember]
  string Model { get; set; }

  [DataMember]
  string FireWallNum { get; set; }

  /// <summary>
  /// Held as a string like Port and FireWallNum, not as a number.
  /// </summary>
  [DataMember]
  string RetriesNum { get; set; }

  [DataMember]
  string Protocol { get; set; }

  [DataMember]
  string Port { get; set; }

  [DataMember]
  bool PortFrwrd { get; set; }

  [DataMember]
  bool Encryption { get; set; }

  [DataMember]
  bool EnableRescanDevLst { get; set; }

  [DataMember]
  bool EnableReuseConn { get; set; }

  [DataMember]
  bool EnableFireWall { get; set; }
 }
}
