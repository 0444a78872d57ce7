using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Common.IO;

namespace Common.Network.Packaging
{
	/// <summary>
	/// Helper class for packet infrastructure.
	/// </summary>
	public class PacketHelper
	{
		/// <summary>
		/// Maps the uppercase hex MD5 of each packet type's full name to the type. The hash string
		/// is the wire header, so both ends must register the same types under the same full names.
		/// </summary>
		protected static System.Collections.Generic.SortedList<string, Type> slPacketTypes = new System.Collections.Generic.SortedList<string, Type>();

		/// <summary>
		/// Deserialize a byte buffer to a network packet.
		/// </summary>
		/// <param name="buffer">The byte buffer to deserialize.</param>
		/// <returns>The deserialized network packet.</returns>
		public static INetworkPacket Deserialize(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}

			// The header string is read first, and the packet body is read from the same stream
			// position right after it.
			using (StreamHelper stream = new StreamHelper(buffer))
			{
				string strHash;
				stream.Read(out strHash);
				// An unknown hash, including one from an unregistered assembly, falls through and
				// returns null rather than throwing.
				int index = slPacketTypes.IndexOfKey(strHash);
				if (index >= 0)
				{
					Type t = slPacketTypes.Values[index];

					// A constructor taking StreamHelper is preferred and reads the body itself.
					// Otherwise a parameterless constructor is used, followed by Deserialize.
					ConstructorInfo ci = t.GetConstructor(
						BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
						null,
						new Type[] { typeof(StreamHelper) },
						null);
					if (ci != null)
					{
						INetworkPacket packet = (INetworkPacket)ci.Invoke(new object[] { stream });
						return packet;
					}
					else
					{
						ci = t.GetConstructor(
							BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
							null,
							new Type[] { },
							null);
						if (ci != null)
						{
							INetworkPacket packet = (INetworkPacket)ci.Invoke(null);
							packet.Deserialize(stream);
							return packet;
						}
					}
				}
			}

			// Returns null when the type is unknown or has neither constructor shape.
			return null;
		}

		/// <summary>
		/// Matches on the short type name, not the hash. The first registered type with that name
		/// wins, so two types with equal names in different namespaces cannot be told apart.
		/// </summary>
		public static INetworkPacket DeserializeOld(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}

			using (StreamHelper stream = new StreamHelper(buffer))
			{
				int index = -1;
				string strTypeName;
				stream.Read(out strTypeName);
				if (!string.IsNullOrEmpty(strTypeName))
				{
					// This is a linear scan over all registered types, because the keys are hashes
					// and not names.
					for (int i = 0; i < slPacketTypes.Values.Count; ++i)
					{
						if (strTypeName == slPacketTypes.Values[i].Name)
						{
							index = i;
							break;
						}
					}
				}
				if (index >= 0)
				{
					Type t = slPacketTypes.Values[index];

					ConstructorInfo ci = t.GetConstructor(
						BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
						null,
						new Type[] { typeof(StreamHelper) },
						null);
					if (ci != null)
					{
						INetworkPacket packet = (INetworkPacket)ci.Invoke(new object[] { stream });
						return packet;
					}
					else
					{
						ci = t.GetConstructor(
							BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
							null,
							new Type[] { },
							null);
						if (ci != null)
						{
							INetworkPacket packet = (INetworkPacket)ci.Invoke(null);
							packet.Deserialize(stream);
							return packet;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Registers the network packet types of the executing assembly (DLL) to the network packer.
		/// </summary>
		/// <remarks>
		/// This should be called in every class library.
		/// </remarks>
		public static void RegisterPacketTypes()
		{
			// Registers the assembly that called this method, so it must be called from the
			// library that holds the packets.
			RegisterPacketTypes(Assembly.GetCallingAssembly());
		}

		/// <summary>
		/// Registers the network packet types of an assembly to the network packer.
		/// </summary>
		/// <param name="assembly">The assembly (DLL) that shall be register.</param>
		public static void RegisterPacketTypes(Assembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}

			// MD5 is used here only to build a fixed-length name key, not for any secrecy.
			MD5 md5 = new MD5CryptoServiceProvider();

			string strINetworkPacket = typeof(INetworkPacket).FullName;
			Type[] types = assembly.GetTypes();

			foreach (Type t in types)
			{
				if (t.GetInterface(strINetworkPacket) != null)
				{
					// For example, every type name hashes to 16 bytes, which become 32 hex
					// characters once the dashes are removed.
					byte[] hash = md5.ComputeHash(Encoding.ASCII.GetBytes(t.FullName));
					string key = BitConverter.ToString(hash);
					key = key.Replace("-", "");
					// A type that is already registered is skipped, so registering the same
					// assembly again is harmless.
					if (!slPacketTypes.ContainsKey(key))
					{
						slPacketTypes.Add(key, t);
					}
				}
			}

			md5.Clear();
		}

		/// <summary>
		/// Serialize a network packet to a byte buffer.
		/// </summary>
		/// <param name="networkpacket">The network packet to serialize.</param>
		/// <returns>Buffer represents serialized network packet.</returns>
		public static byte[] Serialize(INetworkPacket networkpacket)
		{
			if (networkpacket == null)
			{
				throw new ArgumentNullException("networkpacket");
			}

			Type t = networkpacket.GetType();
			// The reverse lookup by value is a linear search over the list.
			int index = slPacketTypes.IndexOfValue(t);
			byte[] buffer;

			if (index >= 0)
			{
				using (StreamHelper stream = new StreamHelper())
				{
					// Writes the 32-character hash header ahead of the packet's own fields;
					// Deserialize expects this order.
					stream.Write(slPacketTypes.Keys[index]);
					networkpacket.Serialize(stream);
					buffer = stream.ToArray();
				}
			}
			else
			{
				throw new Exception("Unknown or not registred network packet type!");
			}

			return buffer;
		}

		public static byte[] SerializeOld(INetworkPacket networkpacket)
		{
			if (networkpacket == null)
			{
				throw new ArgumentNullException("networkpacket");
			}

			Type t = networkpacket.GetType();
			int index = slPacketTypes.IndexOfValue(t);
			byte[] buffer;

			if (index >= 0)
			{
				using (StreamHelper stream = new StreamHelper())
				{
					// Writes the short type name as the header, which only DeserializeOld can
					// read.
					stream.Write(t.Name);
					networkpacket.Serialize(stream);
					buffer = stream.ToArray();
				}
			}
			else
			{
				throw new Exception("Unknown or not registred network packet type!");
			}

			return buffer;
		}

		/// <summary>
		/// Called by a class library if it is being unloaded.
		/// </summary>
		public static void UnregisterPacketTypes()
		{
			UnregisterPacketTypes(Assembly.GetCallingAssembly());
		}

		/// <summary>
		/// Called by a class library if it is being unloaded.
		/// </summary>
		/// <param name="assembly">The assembly that shall be unregister.</param>
		public static void UnregisterPacketTypes(Assembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}

			string strINetworkPacket = typeof(INetworkPacket).FullName;
			Type[] types = assembly.GetTypes();

			foreach (Type t in types)
			{
				if (t.GetInterface(strINetworkPacket) != null)
				{
					int index = slPacketTypes.IndexOfValue(t);
					if (index >= 0)
					{
						// Removing one entry shifts later indices, but the index is looked up
						// again for each type, so this stays correct.
						slPacketTypes.RemoveAt(index);
					}
				}
			}
		}
	}
}
