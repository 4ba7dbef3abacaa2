/*
 * Holds a session number, a bandwidth limit, welcome text and a 64-bit permissions value as
 * optional protobuf fields. Each has a nullable backing store and a getter that returns a default,
 * plus ShouldSerialize and Reset methods that protobuf-net and callers use to control which tags
 * are written.
 */
using ProtoBuf;
using System.ComponentModel;

namespace MumbleProto
{
  [ProtoContract()]
  public class ServerSync : IExtensible
  {
    private IExtension __pbn__extensionData;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    private uint? __pbn__Session;
    [ProtoMember(1, Name = @"session")]
    public uint Session
    {
      // Session 0 is returned both when the field is unset and when it was sent as 0;
      // ShouldSerializeSession distinguishes them.
      get { return __pbn__Session ?? default(uint); }
      set { __pbn__Session = value; }
    }
    public bool ShouldSerializeSession() => __pbn__Session != null;
    public void ResetSession() => __pbn__Session = null;

    private uint? __pbn__MaxBandwidth;
    [ProtoMember(2, Name = @"max_bandwidth")]
    public uint MaxBandwidth
    {
      get { return __pbn__MaxBandwidth ?? default(uint); }
      set { __pbn__MaxBandwidth = value; }
    }
    public bool ShouldSerializeMaxBandwidth() => __pbn__MaxBandwidth != null;
    public void ResetMaxBandwidth() => __pbn__MaxBandwidth = null;

    private string __pbn__WelcomeText;
    [DefaultValue("")]
    [ProtoMember(3, Name = @"welcome_text")]
    public string WelcomeText
    {
      // Reads return "" when the field is absent, so an empty welcome text and a missing one look
      // alike unless ShouldSerializeWelcomeText is checked.
      get { return __pbn__WelcomeText ?? ""; }
      set { __pbn__WelcomeText = value; }
    }
    public bool ShouldSerializeWelcomeText() => __pbn__WelcomeText != null;
    public void ResetWelcomeText() => __pbn__WelcomeText = null;

    /// <summary>
    /// Permissions is ulong rather than uint, so narrowing it to uint would drop the upper 32 bits.
    /// </summary>
    private ulong? __pbn__Permissions;
    [ProtoMember(4, Name = @"permissions")]
    public ulong Permissions
    {
      get { return __pbn__Permissions ?? default(ulong); }
      set { __pbn__Permissions = value; }
    }
    public bool ShouldSerializePermissions() => __pbn__Permissions != null;
    public void ResetPermissions() => __pbn__Permissions = null;
  }
}
