/*
 * Carries one required channel id; IsRequired makes protobuf-net write tag 1 even when the id is
 * 0.
 */
using ProtoBuf;

namespace MumbleProto
{
  [ProtoContract()]
  public class ChannelRemove : IExtensible
  {
    private IExtension __pbn__extensionData;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    [ProtoMember(1, IsRequired = true, Name = @"channel_id")]
    public uint ChannelId { get; set; }
  }
}
