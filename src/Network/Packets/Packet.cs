using System;

namespace Common.Network.Packets
{
	public class Packet
	{
		public Packet()
		{
		}

		internal Type Type
		{
			// Reports the runtime subclass, not Packet itself, so TypeName is the derived class's
			// short name without its namespace.
			get { return this.GetType(); }
		}

		internal string TypeName
		{
			get { return this.Type.Name; }
		}

		/// <summary>
		/// Writes the packet's fields after its type name; a packet type overrides it to write
		/// what its StreamHelper constructor reads back.
		/// </summary>
		internal virtual void WriteBytesTo(Common.Helpers.StreamHelper stream)
		{
		}
	}
}
