/*
 * Describes a user's state as a protobuf message of nineteen optional fields: numbers, flags,
 * strings and byte arrays. Every field stores null until it is assigned. Getters substitute 0,
 * false or "" for missing values but return byte arrays as stored, and each ShouldSerialize method
 * lets protobuf-net write only the assigned tags, so a sparsely filled instance encodes only what
 * was set. Reset methods make a field absent again, and tags this class does not know are kept
 * through the extension object.
 */
using ProtoBuf;
using System.ComponentModel;

namespace MumbleProto
{
  [ProtoContract()]
  public class UserState : IExtensible
  {
    private IExtension __pbn__extensionData;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    /// <summary>
    /// Session is optional here, unlike in UserRemove, so an instance built without it writes no
    /// tag 1 and reads back 0.
    /// </summary>
    private uint? __pbn__Session;
    [ProtoMember(1, Name = @"session")]
    public uint Session
    {
      get { return __pbn__Session ?? default(uint); }
      set { __pbn__Session = value; }
    }
    public bool ShouldSerializeSession() => __pbn__Session != null;
    public void ResetSession() => __pbn__Session = null;

    /// <summary>
    /// Actor uses the same nullable presence as Session; an unset actor reads as 0, so check
    /// ShouldSerializeActor before treating 0 as a real value.
    /// </summary>
    private uint? __pbn__Actor;
    [ProtoMember(2, Name = @"actor")]
    public uint Actor
    {
      get { return __pbn__Actor ?? default(uint); }
      set { __pbn__Actor = value; }
    }
    public bool ShouldSerializeActor() => __pbn__Actor != null;
    public void ResetActor() => __pbn__Actor = null;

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

    private uint? __pbn__UserId;
    [ProtoMember(4, Name = @"user_id")]
    public uint UserId
    {
      get { return __pbn__UserId ?? default(uint); }
      set { __pbn__UserId = value; }
    }
    public bool ShouldSerializeUserId() => __pbn__UserId != null;
    public void ResetUserId() => __pbn__UserId = null;

    /// <summary>
    /// Setting ChannelId to 0 marks it present, so the tag is written with value 0, whereas
    /// ResetChannelId removes it from the encoding.
    /// </summary>
    private uint? __pbn__ChannelId;
    [ProtoMember(5, Name = @"channel_id")]
    public uint ChannelId
    {
      get { return __pbn__ChannelId ?? default(uint); }
      set { __pbn__ChannelId = value; }
    }
    public bool ShouldSerializeChannelId() => __pbn__ChannelId != null;
    public void ResetChannelId() => __pbn__ChannelId = null;

    /// <summary>
    /// The flags from here through SelfDeaf are nullable bools with three states (unset, true and
    /// false), and the getter folds unset into false.
    /// </summary>
    private bool? __pbn__Mute;
    [ProtoMember(6, Name = @"mute")]
    public bool Mute
    {
      get { return __pbn__Mute ?? default(bool); }
      set { __pbn__Mute = value; }
    }
    public bool ShouldSerializeMute() => __pbn__Mute != null;
    public void ResetMute() => __pbn__Mute = null;

    private bool? __pbn__Deaf;
    [ProtoMember(7, Name = @"deaf")]
    public bool Deaf
    {
      get { return __pbn__Deaf ?? default(bool); }
      set { __pbn__Deaf = value; }
    }
    public bool ShouldSerializeDeaf() => __pbn__Deaf != null;
    public void ResetDeaf() => __pbn__Deaf = null;

    private bool? __pbn__Suppress;
    [ProtoMember(8, Name = @"suppress")]
    public bool Suppress
    {
      get { return __pbn__Suppress ?? default(bool); }
      set { __pbn__Suppress = value; }
    }
    public bool ShouldSerializeSuppress() => __pbn__Suppress != null;
    public void ResetSuppress() => __pbn__Suppress = null;

    private bool? __pbn__SelfMute;
    [ProtoMember(9, Name = @"self_mute")]
    public bool SelfMute
    {
      get { return __pbn__SelfMute ?? default(bool); }
      set { __pbn__SelfMute = value; }
    }
    public bool ShouldSerializeSelfMute() => __pbn__SelfMute != null;
    public void ResetSelfMute() => __pbn__SelfMute = null;

    private bool? __pbn__SelfDeaf;
    [ProtoMember(10, Name = @"self_deaf")]
    public bool SelfDeaf
    {
      get { return __pbn__SelfDeaf ?? default(bool); }
      set { __pbn__SelfDeaf = value; }
    }
    public bool ShouldSerializeSelfDeaf() => __pbn__SelfDeaf != null;
    public void ResetSelfDeaf() => __pbn__SelfDeaf = null;

    /// <summary>
    /// Byte array fields store the reference as given and return it unchanged, so later changes to
    /// the caller's array show through this property; null is the absent state.
    /// </summary>
    private byte[] __pbn__Texture;
    [ProtoMember(11, Name = @"texture")]
    public byte[] Texture
    {
      get { return __pbn__Texture; }
      set { __pbn__Texture = value; }
    }
    public bool ShouldSerializeTexture() => __pbn__Texture != null;
    public void ResetTexture() => __pbn__Texture = null;

    private byte[] __pbn__PluginContext;
    [ProtoMember(12, Name = @"plugin_context")]
    public byte[] PluginContext
    {
      get { return __pbn__PluginContext; }
      set { __pbn__PluginContext = value; }
    }
    public bool ShouldSerializePluginContext() => __pbn__PluginContext != null;
    public void ResetPluginContext() => __pbn__PluginContext = null;

    /// <summary>
    /// String getters return "" when unset, but assigning "" still marks the field present and
    /// writes an empty string for the tag.
    /// </summary>
    private string __pbn__PluginIdentity;
    [DefaultValue("")]
    [ProtoMember(13, Name = @"plugin_identity")]
    public string PluginIdentity
    {
      get { return __pbn__PluginIdentity ?? ""; }
      set { __pbn__PluginIdentity = value; }
    }
    /// <summary>
    /// Like the other string fields, ShouldSerializePluginIdentity tests the backing field rather
    /// than the getter, because the getter never returns null.
    /// </summary>
    public bool ShouldSerializePluginIdentity() => __pbn__PluginIdentity != null;
    public void ResetPluginIdentity() => __pbn__PluginIdentity = null;

    private string __pbn__Comment;
    [DefaultValue("")]
    [ProtoMember(14, Name = @"comment")]
    public string Comment
    {
      get { return __pbn__Comment ?? ""; }
      set { __pbn__Comment = value; }
    }
    public bool ShouldSerializeComment() => __pbn__Comment != null;
    public void ResetComment() => __pbn__Comment = null;

    /// <summary>
    /// Hash is a string, while CommentHash and TextureHash below are byte arrays, so values cannot
    /// be moved between them without conversion.
    /// </summary>
    private string __pbn__Hash;
    [DefaultValue("")]
    [ProtoMember(15, Name = @"hash")]
    public string Hash
    {
      get { return __pbn__Hash ?? ""; }
      set { __pbn__Hash = value; }
    }
    public bool ShouldSerializeHash() => __pbn__Hash != null;
    public void ResetHash() => __pbn__Hash = null;

    /// <summary>
    /// The CommentHash getter returns null when the field is absent, so readers must check for null
    /// before using its length.
    /// </summary>
    private byte[] __pbn__CommentHash;
    [ProtoMember(16, Name = @"comment_hash")]
    public byte[] CommentHash
    {
      get { return __pbn__CommentHash; }
      set { __pbn__CommentHash = value; }
    }
    public bool ShouldSerializeCommentHash() => __pbn__CommentHash != null;
    public void ResetCommentHash() => __pbn__CommentHash = null;

    private byte[] __pbn__TextureHash;
    [ProtoMember(17, Name = @"texture_hash")]
    public byte[] TextureHash
    {
      get { return __pbn__TextureHash; }
      set { __pbn__TextureHash = value; }
    }
    public bool ShouldSerializeTextureHash() => __pbn__TextureHash != null;
    public void ResetTextureHash() => __pbn__TextureHash = null;

    /// <summary>
    /// PrioritySpeaker and Recording follow the same three-state pattern as the earlier flags, so
    /// absent and false are distinguished only through their ShouldSerialize methods.
    /// </summary>
    private bool? __pbn__PrioritySpeaker;
    [ProtoMember(18, Name = @"priority_speaker")]
    public bool PrioritySpeaker
    {
      get { return __pbn__PrioritySpeaker ?? default(bool); }
      set { __pbn__PrioritySpeaker = value; }
    }
    public bool ShouldSerializePrioritySpeaker() => __pbn__PrioritySpeaker != null;
    public void ResetPrioritySpeaker() => __pbn__PrioritySpeaker = null;

    private bool? __pbn__Recording;
    [ProtoMember(19, Name = @"recording")]
    public bool Recording
    {
      get { return __pbn__Recording ?? default(bool); }
      set { __pbn__Recording = value; }
    }
    public bool ShouldSerializeRecording() => __pbn__Recording != null;
    /// <summary>
    /// Reset leaves the field unset rather than false, so the next serialization leaves tag 19 out
    /// entirely.
    /// </summary>
    public void ResetRecording() => __pbn__Recording = null;
  }
}
