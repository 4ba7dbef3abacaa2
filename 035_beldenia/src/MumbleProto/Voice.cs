/*
 * Defines two protobuf-net message contracts: Version, with four optional fields under tags 1 to
 * 4, and UDPTunnel, with one required byte-array field under tag 1. Each optional field keeps a
 * nullable backing value. Its getter returns 0 or an empty string when the field is unset.
 * ShouldSerialize reports whether the field was assigned, and Reset returns it to unset. Both
 * types implement IExtensible, so unknown fields read from the wire are kept in the extension
 * object.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace MumbleProto { 
	[global::ProtoBuf.ProtoContract()]
	public class Version : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension __pbn__extensionData;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
		
		[global::ProtoBuf.ProtoMember(1)]
		public uint version
		{
			get => __pbn__version.GetValueOrDefault();
			set => __pbn__version = value;
		}
		/// <summary>
		/// protobuf-net calls this by name. Assigning 0 still counts as set and is written, while
		/// an untouched field is skipped.
		/// </summary>
		public bool ShouldSerializeversion() => __pbn__version != null;
		public void Resetversion() => __pbn__version = null;
		private uint? __pbn__version;
		
		[global::ProtoBuf.ProtoMember(2, Name = @"release")]
		[global::System.ComponentModel.DefaultValue("")]
		public string Release
		{
			// Reading an unset field returns "", but ShouldSerializeRelease still sees null, so
			// reading never marks the field as set.
			get => __pbn__Release ?? "";
			set => __pbn__Release = value;
		}
		public bool ShouldSerializeRelease() => __pbn__Release != null;
		public void ResetRelease() => __pbn__Release = null;
		private string __pbn__Release;
		
		[global::ProtoBuf.ProtoMember(3, Name = @"os")]
		[global::System.ComponentModel.DefaultValue("")]
		public string Os
		{
			get => __pbn__Os ?? "";
			set => __pbn__Os = value;
		}
		public bool ShouldSerializeOs() => __pbn__Os != null;
		public void ResetOs() => __pbn__Os = null;
		private string __pbn__Os;
		
		[global::ProtoBuf.ProtoMember(4, Name = @"os_version")]
		[global::System.ComponentModel.DefaultValue("")]
		public string OsVersion
		{
			get => __pbn__OsVersion ?? "";
			set => __pbn__OsVersion = value;
		}
		public bool ShouldSerializeOsVersion() => __pbn__OsVersion != null;
		public void ResetOsVersion() => __pbn__OsVersion = null;
		private string __pbn__OsVersion;
	}

	[global::ProtoBuf.ProtoContract()]
	public class UDPTunnel : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension __pbn__extensionData;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
		
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"packet")]
		public byte[] Packet { get; set; }
	}
}
