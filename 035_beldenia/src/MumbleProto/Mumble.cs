/*
 * Defines message classes that the ProtoBuf library serializes, mapping each property to a
 * numbered protocol buffer field. Most scalar fields sit in a nullable backing field, so an unset
 * value can be told apart from an explicit zero, false or empty string. The getter falls back to a
 * default, ShouldSerializeX reports whether a value was set, and ResetX clears it. The serializer
 * finds ShouldSerializeX by name and writes the field only when it returns true. Repeated fields
 * are lists created in the constructor or arrays that stay null until assigned, and unrecognized
 * wire data is kept in a lazily created extension object.
 */
namespace MumbleProto {
    using ProtoBuf;
    using System;
    
    
    /// <summary>
    /// The number in each ProtoMemberAttribute, not the order of the properties, sets the wire
    /// layout, so renumbering a property stops peers using the old number from decoding it.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class VoiceTarget : ProtoBuf.IExtensible {
        /// <summary>
        /// Holds unknown or extension fields read from the wire, and stays null until the library
        /// asks for it with createIfMissing set to true.
        /// </summary>
        private ProtoBuf.IExtension __pbn__extensionData;
        /// <summary>
        /// Null means the id was never set or was reset, and only a non-null value is written.
        /// </summary>
        private uint? __pbn__Id;
        /// <summary>
        /// Passes the field by ref so the shared helper can create the extension object and store
        /// it back here; with createIfMissing false and nothing stored yet, the result is null.
        /// </summary>
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
            return ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
        }
        /// <summary>
        /// The list must be created here because its setter is private, which also keeps Targets
        /// from ever being null; deserialization adds decoded entries to this same instance.
        /// </summary>
        public VoiceTarget() {
            this.Targets = new global::System.Collections.Generic.List<Target>();
        }
        [ProtoBuf.ProtoMemberAttribute(1, Name=@"id")]
        public uint Id {
            // For example, after Id = 0 the backing field holds 0, ShouldSerializeId returns true
            // and field 1 is written as zero; after ResetId the getter still returns 0, but the
            // field is left out.
            get { return __pbn__Id.GetValueOrDefault(); }
            set { __pbn__Id = value; }
        }
        /// <summary>
        /// Found by the serializer through its ShouldSerialize-plus-property-name pattern; renaming
        /// it alone would make Id be written unconditionally.
        /// </summary>
        public bool ShouldSerializeId() {
            return __pbn__Id != null;
        }
        public void ResetId() {
            __pbn__Id = null;
        }
        /// <summary>
        /// Each element is written as its own field-2 entry holding one nested Target message, and
        /// an empty list writes nothing.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2, Name=@"targets")]
        public global::System.Collections.Generic.List<Target> Targets {
            get;
            private set;
        }
        /// <summary>
        /// Nested message type for the elements of Targets, using the same presence pattern for its
        /// optional fields.
        /// </summary>
        [ProtoBuf.ProtoContractAttribute()]
        public class Target : ProtoBuf.IExtensible {
            private ProtoBuf.IExtension __pbn__extensionData;
            private uint? __pbn__ChannelId;
            private string __pbn__Group;
            private bool? __pbn__Links;
            private bool? __pbn__Children;
            /// <summary>
            /// Each Target keeps its own extension store, separate from the enclosing VoiceTarget.
            /// </summary>
            ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
                return ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
            }
            public Target() {
            }
            /// <summary>
            /// A plain array with no presence tracking and no ShouldSerialize method; it is null on
            /// a new Target, so code reading it must handle null.
            /// </summary>
            [ProtoBuf.ProtoMemberAttribute(1, Name=@"session")]
            public uint[] Sessions {
                get;
                set;
            }
            [ProtoBuf.ProtoMemberAttribute(2, Name=@"channel_id")]
            public uint ChannelId {
                // Returns 0 both when never set and when explicitly set to 0; use
                // ShouldSerializeChannelId to tell the two apart.
                get { return __pbn__ChannelId.GetValueOrDefault(); }
                set { __pbn__ChannelId = value; }
            }
            public bool ShouldSerializeChannelId() {
                return __pbn__ChannelId != null;
            }
            public void ResetChannelId() {
                __pbn__ChannelId = null;
            }
            [ProtoBuf.ProtoMemberAttribute(3, Name=@"group")]
            [global::System.ComponentModel.DefaultValueAttribute("")]
            public string Group {
                // An unset Group reads as "", matching the declared default value, but the two
                // states differ on the wire: Group = "" sets the field and writes an empty string,
                // while Group = null has the same effect as ResetGroup and the field is skipped.
                get { return __pbn__Group ?? ""; }
                set { __pbn__Group = value; }
            }
            public bool ShouldSerializeGroup() {
                // Checks the backing field, not the getter, because the getter never returns null.
                return __pbn__Group != null;
            }
            public void ResetGroup() {
                __pbn__Group = null;
            }
            /// <summary>
            /// The declared default of false matches what the getter returns when the backing field
            /// is null.
            /// </summary>
            [global::System.ComponentModel.DefaultValueAttribute(false)]
            [ProtoBuf.ProtoMemberAttribute(4, Name=@"links")]
            public bool Links {
                get { return __pbn__Links.GetValueOrDefault(); }
                set { __pbn__Links = value; }
            }
            public bool ShouldSerializeLinks() {
                return __pbn__Links != null;
            }
            public void ResetLinks() {
                __pbn__Links = null;
            }
            [global::System.ComponentModel.DefaultValueAttribute(false)]
            [ProtoBuf.ProtoMemberAttribute(5, Name=@"children")]
            public bool Children {
                // Same presence rule as Links: assigning false still marks the field as set and it
                // is written.
                get { return __pbn__Children.GetValueOrDefault(); }
                set { __pbn__Children = value; }
            }
            public bool ShouldSerializeChildren() {
                return __pbn__Children != null;
            }
            public void ResetChildren() {
                __pbn__Children = null;
            }
        }
		
    }
    
    /// <summary>
    /// All three fields are optional; decoding a message that carries only channel_id leaves
    /// Permissions at 0 and Flush at false, with their ShouldSerialize methods returning false.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class PermissionQuery : ProtoBuf.IExtensible {
        private ProtoBuf.IExtension __pbn__extensionData;
        private uint? __pbn__ChannelId;
        private uint? __pbn__Permissions;
        private bool? __pbn__Flush;
        /// <summary>
        /// Same lazy extension-store pattern as the other message classes.
        /// </summary>
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
            return ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
        }
        public PermissionQuery() {
        }
        [ProtoBuf.ProtoMemberAttribute(1, Name=@"channel_id")]
        public uint ChannelId {
            get { return __pbn__ChannelId.GetValueOrDefault(); }
            set { __pbn__ChannelId = value; }
        }
        public bool ShouldSerializeChannelId() {
            return __pbn__ChannelId != null;
        }
        public void ResetChannelId() {
            __pbn__ChannelId = null;
        }
        [ProtoBuf.ProtoMemberAttribute(2, Name=@"permissions")]
        public uint Permissions {
            get { return __pbn__Permissions.GetValueOrDefault(); }
            set { __pbn__Permissions = value; }
        }
        public bool ShouldSerializePermissions() {
            return __pbn__Permissions != null;
        }
        public void ResetPermissions() {
            __pbn__Permissions = null;
        }
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        [ProtoBuf.ProtoMemberAttribute(3, Name=@"flush")]
        public bool Flush {
            // Reads false when absent; ShouldSerializeFlush separates an explicit false from no
            // value.
            get { return __pbn__Flush.GetValueOrDefault(); }
            set { __pbn__Flush = value; }
        }
        public bool ShouldSerializeFlush() {
            return __pbn__Flush != null;
        }
        public void ResetFlush() {
            __pbn__Flush = null;
        }
    }
    
    /// <summary>
    /// Mixes required fields, which have no presence tracking, with one optional field that does.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class CodecVersion : ProtoBuf.IExtensible {
        private ProtoBuf.IExtension __pbn__extensionData;
        private bool? __pbn__Opus;
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
            return ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
        }
        public CodecVersion() {
        }
        /// <summary>
        /// IsRequired makes the serializer always write this field, even when it holds 0, so a new
        /// instance sends 0, 0 and false for the three required fields unless they are assigned.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1, Name=@"alpha", IsRequired=true)]
        public int Alpha {
            get;
            set;
        }
        [ProtoBuf.ProtoMemberAttribute(2, Name=@"beta", IsRequired=true)]
        public int Beta {
            get;
            set;
        }
        /// <summary>
        /// An auto-property with no nullable backing, so an unset PreferAlpha and an explicit false
        /// look the same on this object.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3, Name=@"prefer_alpha", IsRequired=true)]
        public bool PreferAlpha {
            get;
            set;
        }
        /// <summary>
        /// The only optional field here; ResetOpus removes it from the output, which is not
        /// possible for the required fields above.
        /// </summary>
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        [ProtoBuf.ProtoMemberAttribute(4, Name=@"opus")]
        public bool Opus {
            get { return __pbn__Opus.GetValueOrDefault(); }
            set { __pbn__Opus = value; }
        }
        public bool ShouldSerializeOpus() {
            return __pbn__Opus != null;
        }
        public void ResetOpus() {
            __pbn__Opus = null;
        }
    }
    
    /// <summary>
    /// Carries a set of optional counters, timings and certificate data, plus two nested Stats
    /// messages; fields that were never set are left out when the message is written.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class UserStats : ProtoBuf.IExtensible {
        private ProtoBuf.IExtension __pbn__extensionData;
        private uint? __pbn__Session;
        private bool? __pbn__StatsOnly;
        private uint? __pbn__UdpPackets;
        private uint? __pbn__TcpPackets;
        private float? __pbn__UdpPingAvg;
        private float? __pbn__UdpPingVar;
        private float? __pbn__TcpPingAvg;
        private float? __pbn__TcpPingVar;
        /// <summary>
        /// For this byte array, null itself marks the field as unset, so no separate nullable
        /// wrapper is needed.
        /// </summary>
        private byte[] __pbn__Address;
        private uint? __pbn__Bandwidth;
        private uint? __pbn__Onlinesecs;
        private uint? __pbn__Idlesecs;
        private bool? __pbn__StrongCertificate;
        private bool? __pbn__Opus;
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
            return ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
        }
        /// <summary>
        /// Created here because the setter is private, so Certificates is never null and decoded
        /// entries are appended to it.
        /// </summary>
        public UserStats() {
            this.Certificates = new global::System.Collections.Generic.List<byte[]>();
        }
        [ProtoBuf.ProtoMemberAttribute(1, Name=@"session")]
        public uint Session {
            get { return __pbn__Session.GetValueOrDefault(); }
            set { __pbn__Session = value; }
        }
        public bool ShouldSerializeSession() {
            return __pbn__Session != null;
        }
        public void ResetSession() {
            __pbn__Session = null;
        }
        [ProtoBuf.ProtoMemberAttribute(2, Name=@"stats_only")]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool StatsOnly {
            get { return __pbn__StatsOnly.GetValueOrDefault(); }
            set { __pbn__StatsOnly = value; }
        }
        public bool ShouldSerializeStatsOnly() {
            return __pbn__StatsOnly != null;
        }
        public void ResetStatsOnly() {
            __pbn__StatsOnly = null;
        }
        /// <summary>
        /// Each byte array in the list is written as one field-3 entry, and an empty list writes
        /// nothing.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3, Name=@"certificates")]
        public global::System.Collections.Generic.List<byte[]> Certificates {
            get;
            private set;
        }
        [ProtoBuf.ProtoMemberAttribute(4, Name=@"from_client")]
        public Stats FromClient {
            get;
            set;
        }
        [ProtoBuf.ProtoMemberAttribute(5, Name=@"from_server")]
        public Stats FromServer {
            get;
            set;
        }
        [ProtoBuf.ProtoMemberAttribute(6, Name=@"udp_packets")]
        public uint UdpPackets {
            get { return __pbn__UdpPackets.GetValueOrDefault(); }
            set { __pbn__UdpPackets = value; }
        }
        public bool ShouldSerializeUdpPackets() {
            return __pbn__UdpPackets != null;
        }
        public void ResetUdpPackets() {
            __pbn__UdpPackets = null;
        }
        [ProtoBuf.ProtoMemberAttribute(7, Name=@"tcp_packets")]
        public uint TcpPackets {
            get { return __pbn__TcpPackets.GetValueOrDefault(); }
            set { __pbn__TcpPackets = value; }
        }
        public bool ShouldSerializeTcpPackets() {
            return __pbn__TcpPackets != null;
        }
        public void ResetTcpPackets() {
            __pbn__TcpPackets = null;
        }
        [ProtoBuf.ProtoMemberAttribute(8, Name=@"udp_ping_avg")]
        public float UdpPingAvg {
            // Returns 0.0f when unset, which cannot be told apart from a measured zero without
            // ShouldSerializeUdpPingAvg.
            get { return __pbn__UdpPingAvg.GetValueOrDefault(); }
            set { __pbn__UdpPingAvg = value; }
        }
        public bool ShouldSerializeUdpPingAvg() {
            return __pbn__UdpPingAvg != null;
        }
        public void ResetUdpPingAvg() {
            __pbn__UdpPingAvg = null;
        }
        [ProtoBuf.ProtoMemberAttribute(9, Name=@"udp_ping_var")]
        public float UdpPingVar {
            get { return __pbn__UdpPingVar.GetValueOrDefault(); }
            set { __pbn__UdpPingVar = value; }
        }
        public bool ShouldSerializeUdpPingVar() {
            return __pbn__UdpPingVar != null;
        }
        public void ResetUdpPingVar() {
            __pbn__UdpPingVar = null;
        }
        [ProtoBuf.ProtoMemberAttribute(10, Name=@"tcp_ping_avg")]
        public float TcpPingAvg {
            get { return __pbn__TcpPingAvg.GetValueOrDefault(); }
            set { __pbn__TcpPingAvg = value; }
        }
        public bool ShouldSerializeTcpPingAvg() {
            return __pbn__TcpPingAvg != null;
        }
        public void ResetTcpPingAvg() {
            __pbn__TcpPingAvg = null;
        }
        [ProtoBuf.ProtoMemberAttribute(11, Name=@"tcp_ping_var")]
        public float TcpPingVar {
            get { return __pbn__TcpPingVar.GetValueOrDefault(); }
            set { __pbn__TcpPingVar = value; }
        }
        public bool ShouldSerializeTcpPingVar() {
            return __pbn__TcpPingVar != null;
        }
        public void ResetTcpPingVar() {
            __pbn__TcpPingVar = null;
        }
        [ProtoBuf.ProtoMemberAttribute(12, Name=@"version")]
        public Version Version {
            get;
            set;
        }
        [ProtoBuf.ProtoMemberAttribute(13, Name=@"celt_versions")]
        public int[] CeltVersions {
            get;
            set;
        }
        [ProtoBuf.ProtoMemberAttribute(14, Name=@"address")]
        public byte[] Address {
            // Unlike the string properties, there is no fallback, so callers get null when no
            // address was set.
            get { return __pbn__Address; }
            set { __pbn__Address = value; }
        }
        /// <summary>
        /// Tests the array reference itself, so an assigned zero-length array counts as set and is
        /// written as an empty field.
        /// </summary>
        public bool ShouldSerializeAddress() {
            return __pbn__Address != null;
        }
        public void ResetAddress() {
            __pbn__Address = null;
        }
        [ProtoBuf.ProtoMemberAttribute(15, Name=@"bandwidth")]
        public uint Bandwidth {
            // Unset reads as 0, the same as an explicit 0; ShouldSerializeBandwidth tells the two
            // apart.
            get { return __pbn__Bandwidth.GetValueOrDefault(); }
            set { __pbn__Bandwidth = value; }
        }
        public bool ShouldSerializeBandwidth() {
            return __pbn__Bandwidth != null;
        }
        public void ResetBandwidth() {
            __pbn__Bandwidth = null;
        }
        [ProtoBuf.ProtoMemberAttribute(16, Name=@"onlinesecs")]
        public uint Onlinesecs {
            // Onlinesecs and Idlesecs follow the same nullable pattern, and each is written only
            // when set.
            get { return __pbn__Onlinesecs.GetValueOrDefault(); }
            set { __pbn__Onlinesecs = value; }
        }
        public bool ShouldSerializeOnlinesecs() {
            return __pbn__Onlinesecs != null;
        }
        public void ResetOnlinesecs() {
            __pbn__Onlinesecs = null;
        }
        [ProtoBuf.ProtoMemberAttribute(17, Name=@"idlesecs")]
        public uint Idlesecs {
            get { return __pbn__Idlesecs.GetValueOrDefault(); }
            set { __pbn__Idlesecs = value; }
        }
        public bool ShouldSerializeIdlesecs() {
            return __pbn__Idlesecs != null;
        }
        public void ResetIdlesecs() {
            __pbn__Idlesecs = null;
        }
        [ProtoBuf.ProtoMemberAttribute(18, Name=@"strong_certificate")]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool StrongCertificate {
            // The declared default of false matches the getter's fallback.
            get { return __pbn__StrongCertificate.GetValueOrDefault(); }
            set { __pbn__StrongCertificate = value; }
        }
        public bool ShouldSerializeStrongCertificate() {
            return __pbn__StrongCertificate != null;
        }
        public void ResetStrongCertificate() {
            __pbn__StrongCertificate = null;
        }
        [ProtoBuf.ProtoMemberAttribute(19, Name=@"opus")]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool Opus {
            get { return __pbn__Opus.GetValueOrDefault(); }
            set { __pbn__Opus = value; }
        }
        public bool ShouldSerializeOpus() {
            return __pbn__Opus != null;
        }
        public void ResetOpus() {
            __pbn__Opus = null;
        }
        /// <summary>
        /// Nested counters message used by both FromClient and FromServer; each counter is optional
        /// on its own, so a message may carry, for example, only good and lost.
        /// </summary>
        [ProtoBuf.ProtoContractAttribute()]
        public class Stats : ProtoBuf.IExtensible {
            private ProtoBuf.IExtension __pbn__extensionData;
            private uint? __pbn__Good;
            private uint? __pbn__Late;
            private uint? __pbn__Lost;
            private uint? __pbn__Resync;
            /// <summary>
            /// Each Stats instance keeps its own extension store, separate from the UserStats
            /// holding it.
            /// </summary>
            ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
                return ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
            }
            public Stats() {
            }
            [ProtoBuf.ProtoMemberAttribute(1, Name=@"good")]
            public uint Good {
                // Returns 0 when the counter is absent; check ShouldSerializeGood before treating
                // 0 as a reported value.
                get { return __pbn__Good.GetValueOrDefault(); }
                set { __pbn__Good = value; }
            }
            public bool ShouldSerializeGood() {
                return __pbn__Good != null;
            }
            public void ResetGood() {
                __pbn__Good = null;
            }
            [ProtoBuf.ProtoMemberAttribute(2, Name=@"late")]
            public uint Late {
                get { return __pbn__Late.GetValueOrDefault(); }
                set { __pbn__Late = value; }
            }
            public bool ShouldSerializeLate() {
                return __pbn__Late != null;
            }
            public void ResetLate() {
                __pbn__Late = null;
            }
            [ProtoBuf.ProtoMemberAttribute(3, Name=@"lost")]
            public uint Lost {
                get { return __pbn__Lost.GetValueOrDefault(); }
                set { __pbn__Lost = value; }
            }
            public bool ShouldSerializeLost() {
                return __pbn__Lost != null;
            }
            public void ResetLost() {
                __pbn__Lost = null;
            }
            [ProtoBuf.ProtoMemberAttribute(4, Name=@"resync")]
            public uint Resync {
                // Same presence pattern as the other counters: ResetResync drops the field, while
                // Resync = 0 still writes it.
                get { return __pbn__Resync.GetValueOrDefault(); }
                set { __pbn__Resync = value; }
            }
            public bool ShouldSerializeResync() {
                return __pbn__Resync != null;
            }
            public void ResetResync() {
                __pbn__Resync = null;
            }
        }
    }
    
    /// <summary>
    /// Holds only repeated integer arrays, so it has no nullable backing fields and no
    /// ShouldSerialize or Reset methods.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class RequestBlob : ProtoBuf.IExtensible {
        private ProtoBuf.IExtension __pbn__extensionData;
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
            return ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
        }
        public RequestBlob() {
        }
        /// <summary>
        /// Null on a new instance; assign an array to send entries, each written as a separate
        /// field-1 value.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1, Name=@"session_texture")]
        public uint[] SessionTextures {
            get;
            set;
        }
        [ProtoBuf.ProtoMemberAttribute(2, Name=@"session_comment")]
        public uint[] SessionComments {
            get;
            set;
        }
        /// <summary>
        /// Field 3 works like the two arrays above; leaving it null sends nothing for it.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3, Name=@"channel_description")]
        public uint[] ChannelDescriptions {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Every field is optional and uses the presence pattern, so a decoded message reports only the
    /// values the sender included.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class ServerConfig : ProtoBuf.IExtensible {
        private ProtoBuf.IExtension __pbn__extensionData;
        private uint? __pbn__MaxBandwidth;
        private string __pbn__WelcomeText;
        private bool? __pbn__AllowHtml;
        private uint? __pbn__MessageLength;
        private uint? __pbn__ImageMessageLength;
        private uint? __pbn__MaxUsers;
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
            return ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
        }
        public ServerConfig() {
        }
        [ProtoBuf.ProtoMemberAttribute(1, Name=@"max_bandwidth")]
        public uint MaxBandwidth {
            // An unset MaxBandwidth reads as 0; code that treats 0 as a real limit should check
            // ShouldSerializeMaxBandwidth first.
            get { return __pbn__MaxBandwidth.GetValueOrDefault(); }
            set { __pbn__MaxBandwidth = value; }
        }
        public bool ShouldSerializeMaxBandwidth() {
            return __pbn__MaxBandwidth != null;
        }
        public void ResetMaxBandwidth() {
            __pbn__MaxBandwidth = null;
        }
        [ProtoBuf.ProtoMemberAttribute(2, Name=@"welcome_text")]
        [global::System.ComponentModel.DefaultValueAttribute("")]
        public string WelcomeText {
            // An unset WelcomeText reads as "", while assigning "" writes an empty string field;
            // assigning null has the same effect as ResetWelcomeText.
            get { return __pbn__WelcomeText ?? ""; }
            set { __pbn__WelcomeText = value; }
        }
        public bool ShouldSerializeWelcomeText() {
            return __pbn__WelcomeText != null;
        }
        public void ResetWelcomeText() {
            __pbn__WelcomeText = null;
        }
        [ProtoBuf.ProtoMemberAttribute(3, Name=@"allow_html")]
        public bool AllowHtml {
            // With no value received, AllowHtml reads false, which cannot be told apart from an
            // explicit false without ShouldSerializeAllowHtml.
            get { return __pbn__AllowHtml.GetValueOrDefault(); }
            set { __pbn__AllowHtml = value; }
        }
        public bool ShouldSerializeAllowHtml() {
            return __pbn__AllowHtml != null;
        }
        public void ResetAllowHtml() {
            __pbn__AllowHtml = null;
        }
        [ProtoBuf.ProtoMemberAttribute(4, Name=@"message_length")]
        public uint MessageLength {
            // MessageLength and ImageMessageLength read 0 when absent, the same as an explicit 0.
            get { return __pbn__MessageLength.GetValueOrDefault(); }
            set { __pbn__MessageLength = value; }
        }
        public bool ShouldSerializeMessageLength() {
            return __pbn__MessageLength != null;
        }
        public void ResetMessageLength() {
            __pbn__MessageLength = null;
        }
        [ProtoBuf.ProtoMemberAttribute(5, Name=@"image_message_length")]
        public uint ImageMessageLength {
            get { return __pbn__ImageMessageLength.GetValueOrDefault(); }
            set { __pbn__ImageMessageLength = value; }
        }
        public bool ShouldSerializeImageMessageLength() {
            return __pbn__ImageMessageLength != null;
        }
        public void ResetImageMessageLength() {
            __pbn__ImageMessageLength = null;
        }
        [ProtoBuf.ProtoMemberAttribute(6, Name=@"max_users")]
        public uint MaxUsers {
            // Like the other limits, 0 is returned both when unset and when set to 0.
            get { return __pbn__MaxUsers.GetValueOrDefault(); }
            set { __pbn__MaxUsers = value; }
        }
        public bool ShouldSerializeMaxUsers() {
            return __pbn__MaxUsers != null;
        }
        public void ResetMaxUsers() {
            __pbn__MaxUsers = null;
        }
    }
    
    /// <summary>
    /// Three optional fields, each tracked for presence, so a receiver can act only on the ones
    /// that were sent.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class SuggestConfig : ProtoBuf.IExtensible {
        private ProtoBuf.IExtension __pbn__extensionData;
        private uint? __pbn__Version;
        private bool? __pbn__Positional;
        private bool? __pbn__PushToTalk;
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) {
            return ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
        }
        public SuggestConfig() {
        }
        [ProtoBuf.ProtoMemberAttribute(1, Name=@"version")]
        public uint Version {
            // Here Version is a plain uint with presence tracking, unlike the message-typed
            // Version property on UserStats.
            get { return __pbn__Version.GetValueOrDefault(); }
            set { __pbn__Version = value; }
        }
        public bool ShouldSerializeVersion() {
            return __pbn__Version != null;
        }
        public void ResetVersion() {
            __pbn__Version = null;
        }
        [ProtoBuf.ProtoMemberAttribute(2, Name=@"positional")]
        public bool Positional {
            // A bool? backing lets the message carry true, false or no value at all; the getter
            // collapses "no value" to false.
            get { return __pbn__Positional.GetValueOrDefault(); }
            set { __pbn__Positional = value; }
        }
        public bool ShouldSerializePositional() {
            return __pbn__Positional != null;
        }
        public void ResetPositional() {
            __pbn__Positional = null;
        }
        [ProtoBuf.ProtoMemberAttribute(3, Name=@"push_to_talk")]
        public bool PushToTalk {
            get { return __pbn__PushToTalk.GetValueOrDefault(); }
            set { __pbn__PushToTalk = value; }
        }
        /// <summary>
        /// Returns true after PushToTalk = false, so an explicit false is still written; only
        /// ResetPushToTalk leaves the field out.
        /// </summary>
        public bool ShouldSerializePushToTalk() {
            return __pbn__PushToTalk != null;
        }
        public void ResetPushToTalk() {
            __pbn__PushToTalk = null;
        }
    }
    
}
