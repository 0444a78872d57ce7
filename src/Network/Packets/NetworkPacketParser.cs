/*
 * Wraps serialized packets for the wire and turns them back into packets. GetBytes writes a
 * packet's type name followed by its own fields, and GetPacket reads that name back, finds the
 * type by reflection and lets a constructor that takes the stream read the rest. Compress and
 * Decompress add or strip an outer envelope of a flag and a byte array, so a payload is compressed
 * only when that is tried and succeeds. ReadParamObjects and WriteParamObjects encode small
 * argument arrays as a count followed by a tag byte and a value per item.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Common.Compression;
using Common.Helpers;

namespace Common.Network.Packets
{
	public class NetworkPacketParser
	{
		/// <summary>
		/// The payload goes out uncompressed when firstsend is set or when it is 1024 bytes or
		/// shorter; for example, 1024 bytes stays raw and 1025 bytes is tried. A compressor that
		/// throws or returns null leaves the flag false and sends the original bytes, so the flag
		/// always matches the array that follows it.
		/// </summary>
		public static byte[] Compress(byte[] buffer, Compressor compressor, bool firstsend)
		{
		    bool isCompressed = false;
		    byte[] compressed = null;
            using (StreamHelper stream = new StreamHelper())
            {
                if (buffer.Length > 1024 && !firstsend)
                {
                    try { compressed = compressor.Compress(buffer); }
                    catch { }
                    isCompressed = (compressed != null);
                }
                if (compressed == null)
                    compressed = buffer;
                stream.Write(isCompressed);
                stream.Write(compressed);
                // The array is taken inside the using block, before the helper is disposed.
                compressed = stream.ToArray();
            }
		    return compressed;
		}

		/// <summary>
		/// Reads the flag and the array in the order Compress wrote them; when the flag is false,
		/// the array is returned as read.
		/// </summary>
		public static byte[] Decompress(byte[] buffer, Decompressor decompressor)
		{
            bool isCompressed;
            byte[] compressed;
            using (StreamHelper stream = new StreamHelper(buffer))
            {
                stream.Read(out isCompressed);
                stream.Read(out compressed);
            }
		    if (isCompressed)
            {
                byte[] tempDecompressed = null;
                try { tempDecompressed = decompressor.Decompress(compressed); }
                catch { }
                // A payload that does not decompress gives null, not its still-compressed bytes.
                compressed = tempDecompressed;
            }
		    return compressed;
		}

        /// <summary>
        /// The type name goes first because GetPacket needs it before it can choose which
        /// constructor reads the remaining fields.
        /// </summary>
        public static byte[] GetBytes(Packet packet)
		{
            byte[] buffer = null;
            using (StreamHelper stream = new StreamHelper())
            {
                stream.Write(packet.TypeName);
                packet.WriteBytesTo(stream);
                buffer = stream.ToArray();
            }
            return buffer;
		}

        public static Packet GetPacket(byte[] buffer)
		{
            Packet packet = null;
            using (StreamHelper stream = new StreamHelper(buffer))
            {
                string typeName;
                stream.Read(out typeName);
                if (!string.IsNullOrEmpty(typeName))
                {
                    // The name on the wire is unqualified, so the namespace is added here;
                    // Type.GetType with no assembly name looks only in the calling assembly and
                    // the core library.
                    typeName = "Common.Network.Packets." + typeName;
                    Type packetType = Type.GetType(typeName);
                    if (packetType != null)
                    {
                        // GetConstructor with just a type array finds public instance constructors
                        // only; when neither the type nor such a constructor is found, the method
                        // returns null instead of throwing.
                        ConstructorInfo consInfo = packetType.GetConstructor(new Type[] { typeof(StreamHelper) });
                        if (consInfo != null)
                            packet = (Packet)consInfo.Invoke(new object[] { stream });
                    }
                }
            }
            return packet;
		}

		internal static object[] ReadParamObjects(StreamHelper stream)
		{
			object[] _params = null;
			int _paramsCount = stream.ReadInt();
			// A negative count gives null and zero gives an empty array; WriteParamObjects never
			// writes a negative count.
			if (_paramsCount >= 0)
			{
                List<object> paramList = new List<object>();
                for (int index = 0; index < _paramsCount; index++)
                {
                    // Tag 1 is a string and tag 2 is an Int wrapper, matching WriteParamObjects;
                    // any other tag stops the read with an exception.
                    byte type = stream.ReadByte();
                    switch (type)
                    {
                        case 1:
                            paramList.Add(stream.ReadString());
                            break;
                        case 2:
                            paramList.Add(new Common.Wrappers.Int(stream.ReadInt()));
                            break;
                        default:
                            throw new Exception ("Object type number \"" + type + "\" is unknown!");

                    }
                }
                _params = paramList.ToArray();
			}
			return _params;
		}

		internal static void WriteParamObjects(object[] _params, StreamHelper stream)
		{
            if (_params == null) throw new ArgumentNullException("_params");
            stream.Write(_params.Length);
            foreach (object obj in _params)
            {
                if (obj is string)
                {
                    stream.Write((byte)1);
                    stream.Write((string)obj);
                }
                else if (obj is Common.Wrappers.Int)
                {
                    stream.Write((byte)2);
                    stream.Write((obj as Common.Wrappers.Int).Value);
                }
                else throw new Exception("Object type \"" + obj.GetType().Name + "\" is unknown!");
            }
		}
	}
}
