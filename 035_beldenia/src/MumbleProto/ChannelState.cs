/*
 * Describes a channel as a protobuf message in which every scalar field is optional. Nullable
 * backing fields record which fields were assigned, and getters fall back to 0, false or "". Each
 * ShouldSerialize method lets protobuf-net write only the assigned fields, so a partly filled
 * instance encodes just the fields it holds. Tags this class does not know are kept through the
 * extension object.
 */
using ProtoBuf;
using System.ComponentModel;

namespace MumbleProto
{
  [ProtoContract()]
  public class ChannelState : IExtensible
  {
    private IExtension __pbn__extensionData;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    /// <summary>
    /// Null means tag 1 is absent. Assigning 0 still makes it present, so ChannelId = 0 is written,
    /// while an untouched instance writes nothing for tag 1.
    /// </summary>
    private uint? __pbn__ChannelId;
    [ProtoMember(1, Name = @"channel_id")]
    public uint ChannelId
    {
      get { return __pbn__ChannelId ?? default(uint); }
      set { __pbn__ChannelId = value; }
    }
    public bool ShouldSerializeChannelId() => __pbn__ChannelId != null;
    public void ResetChannelId() => __pbn__ChannelId = null;

    private uint? __pbn__Parent;
    [ProtoMember(2, Name = @"parent")]
    public uint Parent
    {
      get { return __pbn__Parent ?? default(uint); }
      set { __pbn__Parent = value; }
    }
    public bool ShouldSerializeParent() => __pbn__Parent != null;
    public void ResetParent() => __pbn__Parent = null;

    private string __pbn__Name;
    [DefaultValue("")]
    [ProtoMember(3, Name = @"name")]
    public string Name
    {
      get { return __pbn__Name ?? ""; }
      set { __pbn__Name = value; }
    }
    public bool ShouldSerializeName() => __pbn__Name != null;
    public void ResetName() => __pbn__Name = null;

    /// <summary>
    /// This repeated field is held as an array with no initializer, so it stays null until
    /// assigned, and it has no ShouldSerialize or Reset methods; LinksAdds and LinksRemoves below
    /// work the same way.
    /// </summary>
    [ProtoMember(4, Name = @"links")]
    public uint[] Links { get; set; }

    private string __pbn__Description;
    [DefaultValue("")]
    [ProtoMember(5, Name = @"description")]
    public string Description
    {
      get { return __pbn__Description ?? ""; }
      set { __pbn__Description = value; }
    }
    public bool ShouldSerializeDescription() => __pbn__Description != null;
    public void ResetDescription() => __pbn__Description = null;

    [ProtoMember(6, Name = @"links_add")]
    public uint[] LinksAdds { get; set; }

    [ProtoMember(7, Name = @"links_remove")]
    public uint[] LinksRemoves { get; set; }

    private bool? __pbn__Temporary;
    [DefaultValue(false)]
    [ProtoMember(8, Name = @"temporary")]
    public bool Temporary
    {
      get { return __pbn__Temporary ?? default; }
      set { __pbn__Temporary = value; }
    }
    public bool ShouldSerializeTemporary() => __pbn__Temporary != null;
    public void ResetTemporary() => __pbn__Temporary = null;

    /// <summary>
    /// Position is signed, unlike the uint id fields, so negative values can be stored and written.
    /// </summary>
    private int? __pbn__Position;
    [DefaultValue(0)]
    [ProtoMember(9, Name = @"position")]
    public int Position
    {
      get { return __pbn__Position ?? default; }
      set { __pbn__Position = value; }
    }
    public bool ShouldSerializePosition() => __pbn__Position != null;
    public void ResetPosition() => __pbn__Position = null;

    /// <summary>
    /// Unlike the string fields, this getter returns the stored array itself, and null when absent,
    /// so readers must handle null; an empty array counts as present.
    /// </summary>
    private byte[] __pbn__DescriptionHash;
    [ProtoMember(10, Name = @"description_hash")]
    public byte[] DescriptionHash
    {
      get { return __pbn__DescriptionHash; }
      set { __pbn__DescriptionHash = value; }
    }
    public bool ShouldSerializeDescriptionHash() => __pbn__DescriptionHash != null;
    public void ResetDescriptionHash() => __pbn__DescriptionHash = null;

    /// <summary>
    /// MaxUsers follows the same presence rule: reading 0 does not show whether the field was sent,
    /// so ShouldSerializeMaxUsers is the way to check.
    /// </summary>
    private uint? __pbn__MaxUsers;
    [ProtoMember(11, Name = @"max_users")]
    public uint MaxUsers
    {
      get { return __pbn__MaxUsers ?? default(uint); }
      set { __pbn__MaxUsers = value; }
    }
    public bool ShouldSerializeMaxUsers() => __pbn__MaxUsers != null;
    public void ResetMaxUsers() => __pbn__MaxUsers = null;
  }
}
