/*
 * Adds to IOptions one peer-to-peer settings member, typed as IP2PData so any implementation fits.
 */
namespace ObdaRa.Utils.Options
{
 using RallaLix.Model.utils.Options;
 using System.Runtime.Serialization;

 public interface IRemoteOptions : IOptions
 {
  [DataMember(Name = "P2POptions")]
  IP2PData P2POptions { get; set; }
 }
}
