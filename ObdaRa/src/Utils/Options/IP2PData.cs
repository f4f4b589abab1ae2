/*
 * Base contract by which peer-to-peer settings copy state from another IP2PData instance.
 */
namespace ObdaRa.Utils.Options
{
 public interface IP2PData
 {
  void Clone(IP2PData data);

  void CloneFromJson(IP2PData data);
 }
}
