/*
 * Holds the fields of an authentication message so that protobuf-net can read and write them by
 * tag number. Each optional scalar keeps a nullable backing field, so a field that was never set
 * can be told apart from one set to its default. The getters hide that difference by returning the
 * default, each ShouldSerialize method tells the serializer whether to write the tag, and each
 * Reset method returns a field to unset. Unknown tags go into the extension object, so they are
 * kept.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.ComponentModel;

namespace MumbleProto
{
  [ProtoContract()]
  public class Authenticate : IExtensible
  {
    private IExtension __pbn__extensionData;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    public Authenticate()
    {
      // Tokens is never reassigned after this, so callers add to this list rather than replacing
      // it, and it is not null after construction.
      this.Tokens = new List<string>();
    }

    private string __pbn__Username;
    [DefaultValue("")]
    [ProtoMember(1, Name = @"username")]
    public string Username
    {
      get { return __pbn__Username ?? ""; }
      set { __pbn__Username = value; }
    }
    public bool ShouldSerializeUsername() => __pbn__Username != null;
    public void ResetUsername() => __pbn__Username = null;

    private string __pbn__Password;
    [DefaultValue("")]
    [ProtoMember(2, Name = @"password")]
    public string Password
    {
      get { return __pbn__Password ?? ""; }
      set { __pbn__Password = value; }
    }
    public bool ShouldSerializePassword() => __pbn__Password != null;
    public void ResetPassword() => __pbn__Password = null;

    [ProtoMember(3, Name = @"tokens")]
    public List<string> Tokens { get; private set; }

    /// <summary>
    /// Unlike Tokens, this repeated field has no initializer, so it stays null until assigned.
    /// </summary>
    [ProtoMember(4, Name = @"celt_versions")]
    public int[] CeltVersions { get; set; }

    private bool? __pbn__Opus;
    [DefaultValue(false)]
    [ProtoMember(5, Name = @"opus")]
    public bool Opus
    {
      get { return __pbn__Opus ?? default; }
      set { __pbn__Opus = value; }
    }
    public bool ShouldSerializeOpus() => __pbn__Opus != null;
    public void ResetOpus() => __pbn__Opus = null;
  }
}
