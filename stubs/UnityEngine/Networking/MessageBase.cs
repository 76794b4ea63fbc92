// Stand-in for UNet's message serialization: MessageBase, NetworkWriter/NetworkReader and the NetworkSystem messages.
using System.IO;

namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter() { writer = new BinaryWriter(stream); }

        public void Write(string value) { writer.Write(value ?? ""); }
        public void Write(bool value) { writer.Write(value); }
        public void Write(int value) { writer.Write(value); }
        public void WritePackedUInt32(uint value) { writer.Write7BitEncodedInt((int)value); }
        public byte[] ToArray() { writer.Flush(); return stream.ToArray(); }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;

        public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer)); }

        public string ReadString() { return reader.ReadString(); }
        public bool ReadBoolean() { return reader.ReadBoolean(); }
        public int ReadInt32() { return reader.ReadInt32(); }
        public uint ReadPackedUInt32() { return (uint)reader.Read7BitEncodedInt(); }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class EmptyMessage : MessageBase { }

    public class ErrorMessage : MessageBase
    {
        public int errorCode;
        public override void Serialize(NetworkWriter writer) { writer.WritePackedUInt32((uint)errorCode); }
        public override void Deserialize(NetworkReader reader) { errorCode = (int)reader.ReadPackedUInt32(); }
    }

    public class StringMessage : MessageBase
    {
        public string value;
        public override void Serialize(NetworkWriter writer) { writer.Write(value); }
        public override void Deserialize(NetworkReader reader) { value = reader.ReadString(); }
    }

    public class IntegerMessage : MessageBase
    {
        public int value;
        public override void Serialize(NetworkWriter writer) { writer.WritePackedUInt32((uint)value); }
        public override void Deserialize(NetworkReader reader) { value = (int)reader.ReadPackedUInt32(); }
    }
}
