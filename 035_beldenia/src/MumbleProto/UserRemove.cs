/*
 * Names a session to remove, which is required and so always written, plus optional actor, reason
 * and ban fields that use the nullable presence pattern.
 */
using ProtoBuf;
using System.ComponentModel;

namespace MumbleProto
{
  [ProtoContract()]
  public class UserRemove : IExtensible
  {
    private IExtension __pbn__extensionData;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    /// <summary>
    /// With no nullable backing field and IsRequired set, session 0 is still written as tag 1.
    /// </summary>
    [ProtoMember(1, IsRequired = true, Name = @"session")]
    public uint Session { get; set; }

    private uint? __pbn__Actor;
    [ProtoMember(2, Name = @"actor")]
    public uint Actor
    {
      get { return __pbn__Actor ?? default(uint); }
      set { __pbn__Actor = value; }
    }
    public bool ShouldSerializeActor() => __pbn__Actor != null;
    public void ResetActor() => __pbn__Actor = null;

    private string __pbn__Reason;
    [DefaultValue("")]
    [ProtoMember(3, Name = @"reason")]
    public string Reason
    {
      // An unset reason reads as "", so an empty reason and a missing one can only be told apart
      // through ShouldSerializeReason.
      get { return __pbn__Reason ?? ""; }
      set { __pbn__Reason = value; }
    }
    public bool ShouldSerializeReason() => __pbn__Reason != null;
    public void ResetReason() => __pbn__Reason = null;

    private bool? __pbn__Ban;
    [ProtoMember(4, Name = @"ban")]
    public bool Ban
    {
      // An unset Ban reads as false, the same as an explicit false, so ShouldSerializeBan is how
      // the two are told apart.
      get { return __pbn__Ban ?? default(bool); }
      set { __pbn__Ban = value; }
    }
    public bool ShouldSerializeBan() => __pbn__Ban != null;
    public void ResetBan() => __pbn__Ban = null;
  }
}
