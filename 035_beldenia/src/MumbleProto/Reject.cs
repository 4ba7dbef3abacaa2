/*
 * Carries a rejection type and an optional reason text. Both fields follow the presence pattern,
 * where a null backing field means the tag is not written.
 */
using ProtoBuf;

namespace MumbleProto
{
  [ProtoContract()]
  public class Reject : IExtensible
  {
    private IExtension __pbn__extensionData;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    private Reject.RejectType? __pbn__Type;
    [ProtoMember(1, Name = @"type")]
    [System.ComponentModel.DefaultValue(Reject.RejectType.None)]
    public Reject.RejectType Type
    {
      // An absent type reads as None, value 0, the same as an explicitly set None;
      // ShouldSerializeType separates the two.
      get { return __pbn__Type ?? Reject.RejectType.None; }
      set { __pbn__Type = value; }
    }
    public bool ShouldSerializeType() => __pbn__Type != null;
    public void ResetType() => __pbn__Type = null;

    private string __pbn__Reason;
    [System.ComponentModel.DefaultValue("")]
    [ProtoMember(2, Name = @"reason")]
    public string Reason
    {
      get { return __pbn__Reason ?? ""; }
      set { __pbn__Reason = value; }
    }
    public bool ShouldSerializeReason() => __pbn__Reason != null;
    public void ResetReason() => __pbn__Reason = null;

    [ProtoContract()]
    public enum RejectType
    {
      /// <summary>
      /// Members are written as these integers, so renumbering one changes what is sent and how
      /// existing messages are read.
      /// </summary>
      None = 0,
      WrongVersion = 1,
      InvalidUsername = 2,
      WrongUserPW = 3,
      WrongServerPW = 4,
      UsernameInUse = 5,
      ServerFull = 6,
      NoCertificate = 7,
      AuthenticatorFail = 8,
    }
  }
}
