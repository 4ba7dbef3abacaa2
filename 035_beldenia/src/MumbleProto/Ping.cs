/*
 * Bundles a 64-bit timestamp with packet counters and float averages and variances in a protobuf
 * message where every field is optional. Each field pairs a nullable backing store with a getter
 * that returns 0 when unset, a ShouldSerialize method that protobuf-net checks before writing the
 * tag, and a Reset method that makes the field absent again. For example, a Ping with only
 * Timestamp = 5 assigned writes tag 1 alone, and reading Good from it afterwards yields 0.
 */
using ProtoBuf;

namespace MumbleProto
{
  [ProtoContract()]
  public class Ping : IExtensible
  {
    private IExtension __pbn__extensionData;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

    /// <summary>
    /// Timestamp is 64-bit, unlike the uint counters that follow. An absent value and 0 read the
    /// same through the getter, so ShouldSerializeTimestamp is what tells them apart.
    /// </summary>
    private ulong? __pbn__Timestamp;
    [ProtoMember(1, Name = @"timestamp")]
    public ulong Timestamp
    {
      get { return __pbn__Timestamp ?? default(ulong); }
      set { __pbn__Timestamp = value; }
    }
    public bool ShouldSerializeTimestamp() => __pbn__Timestamp != null;
    public void ResetTimestamp() => __pbn__Timestamp = null;

    /// <summary>
    /// The counters from here through tag 7 are uint, so a caller filling them from signed or
    /// 64-bit values has to keep each within 0 to 4294967295.
    /// </summary>
    private uint? __pbn__Good;
    [ProtoMember(2, Name = @"good")]
    public uint Good
    {
      get { return __pbn__Good ?? default(uint); }
      set { __pbn__Good = value; }
    }
    public bool ShouldSerializeGood() => __pbn__Good != null;
    public void ResetGood() => __pbn__Good = null;

    private uint? __pbn__Late;
    [ProtoMember(3, Name = @"late")]
    public uint Late
    {
      get { return __pbn__Late ?? default(uint); }
      set { __pbn__Late = value; }
    }
    public bool ShouldSerializeLate() => __pbn__Late != null;
    public void ResetLate() => __pbn__Late = null;

    private uint? __pbn__Lost;
    [ProtoMember(4, Name = @"lost")]
    public uint Lost
    {
      get { return __pbn__Lost ?? default(uint); }
      set { __pbn__Lost = value; }
    }
    public bool ShouldSerializeLost() => __pbn__Lost != null;
    public void ResetLost() => __pbn__Lost = null;

    private uint? __pbn__Resync;
    [ProtoMember(5, Name = @"resync")]
    public uint Resync
    {
      get { return __pbn__Resync ?? default(uint); }
      set { __pbn__Resync = value; }
    }
    public bool ShouldSerializeResync() => __pbn__Resync != null;
    public void ResetResync() => __pbn__Resync = null;

    private uint? __pbn__UdpPackets;
    [ProtoMember(6, Name = @"udp_packets")]
    public uint UdpPackets
    {
      get { return __pbn__UdpPackets ?? default(uint); }
      set { __pbn__UdpPackets = value; }
    }
    public bool ShouldSerializeUdpPackets() => __pbn__UdpPackets != null;
    /// <summary>
    /// Resetting a counter makes it absent rather than zero, so the next encoding of this instance
    /// leaves tag 6 out.
    /// </summary>
    public void ResetUdpPackets() => __pbn__UdpPackets = null;

    private uint? __pbn__TcpPackets;
    [ProtoMember(7, Name = @"tcp_packets")]
    public uint TcpPackets
    {
      get { return __pbn__TcpPackets ?? default(uint); }
      set { __pbn__TcpPackets = value; }
    }
    public bool ShouldSerializeTcpPackets() => __pbn__TcpPackets != null;
    public void ResetTcpPackets() => __pbn__TcpPackets = null;

    /// <summary>
    /// The four float fields return 0 when unset, which looks the same as a measured 0; check
    /// ShouldSerializeUdpPingAvg and the matching methods when the difference matters.
    /// </summary>
    private float? __pbn__UdpPingAvg;
    [ProtoMember(8, Name = @"udp_ping_avg")]
    public float UdpPingAvg
    {
      get { return __pbn__UdpPingAvg ?? default(float); }
      set { __pbn__UdpPingAvg = value; }
    }
    public bool ShouldSerializeUdpPingAvg() => __pbn__UdpPingAvg != null;
    public void ResetUdpPingAvg() => __pbn__UdpPingAvg = null;

    private float? __pbn__UdpPingVar;
    [ProtoMember(9, Name = @"udp_ping_var")]
    public float UdpPingVar
    {
      get { return __pbn__UdpPingVar ?? default(float); }
      set { __pbn__UdpPingVar = value; }
    }
    public bool ShouldSerializeUdpPingVar() => __pbn__UdpPingVar != null;
    public void ResetUdpPingVar() => __pbn__UdpPingVar = null;

    private float? __pbn__TcpPingAvg;
    [ProtoMember(10, Name = @"tcp_ping_avg")]
    public float TcpPingAvg
    {
      get { return __pbn__TcpPingAvg ?? default(float); }
      set { __pbn__TcpPingAvg = value; }
    }
    public bool ShouldSerializeTcpPingAvg() => __pbn__TcpPingAvg != null;
    public void ResetTcpPingAvg() => __pbn__TcpPingAvg = null;

    private float? __pbn__TcpPingVar;
    [ProtoMember(11, Name = @"tcp_ping_var")]
    public float TcpPingVar
    {
      get { return __pbn__TcpPingVar ?? default(float); }
      set { __pbn__TcpPingVar = value; }
    }
    public bool ShouldSerializeTcpPingVar() => __pbn__TcpPingVar != null;
    /// <summary>
    /// Clearing a field after it has been set keeps it out of the next serialization of this
    /// instance.
    /// </summary>
    public void ResetTcpPingVar() => __pbn__TcpPingVar = null;
  }
}
