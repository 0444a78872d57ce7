/*
 * Carries one action, add, remove or update, to apply to a list of train identifier strings. The
 * action travels as a single byte, from the enum's byte base type, followed by the identifier
 * count and then the strings in order. Reading and writing both reject a null stream before
 * touching it.
 */
using System;
using System.Collections.Generic;

namespace Common.Network.Packets
{
	/// <summary>
	/// A packet that informs clients of trains added or removed by dispatchers.
	/// </summary>
	public class TrainIDListUpdatePacket : INetworkPacket
	{
		/// <summary>
		/// Values are cast to and from the byte on the wire, so renumbering a member changes what
		/// the other side reads it as.
		/// </summary>
		public enum TrainIDListAction : byte
		{
			Add = 0,
			Remove = 1,
			Update = 2,
		}

		#region Internal Constructors
		/// <summary>
		/// TrainIDs is left null here, so Deserialize must run before Serialize, which reads
		/// TrainIDs.Length.
		/// </summary>
		internal TrainIDListUpdatePacket()
		{
			this.Action = TrainIDListAction.Add;
			this.TrainIDs = null;
		}

		internal TrainIDListUpdatePacket(Common.IO.StreamHelper stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			// The byte is cast directly to the enum, so a value outside 0 to 2 becomes an Action
			// with no named member.
			this.Action = (TrainIDListAction)stream.ReadByte();

			Int32 count = stream.ReadInt();
			#region Validation
			if (count < 0)
			{
				count = 0;
			}
			#endregion
			List<String> trainids = new List<String>();
			for (Int32 i = 0; i < count; i++)
			{
				trainids.Add(stream.ReadString());
			}
			this.TrainIDs = trainids.ToArray();
		}
		#endregion

		#region Public Constructors
		public TrainIDListUpdatePacket(TrainIDListAction action, String[] trainids)
		{
			if (trainids == null)
			{
				throw new ArgumentNullException("trainids");
			}
			this.Action = action;
			// The array is stored as given, not copied, so the caller's later edits to it show up
			// in the packet.
			this.TrainIDs = trainids;
		}
		#endregion

		#region Public Properties
		public TrainIDListAction Action { get; protected set; }
		public String[] TrainIDs { get; protected set; }
		#endregion

		#region INetwork Packet Members

		void INetworkPacket.Deserialize(Common.IO.StreamHelper stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			this.Action = (TrainIDListAction)stream.ReadByte();

			Int32 count = stream.ReadInt();
			#region Validation
			if (count < 0)
			{
				count = 0;
			}
			#endregion
			List<String> trainids = new List<String>();
			for (Int32 i = 0; i < count; i++)
			{
				trainids.Add(stream.ReadString());
			}
			this.TrainIDs = trainids.ToArray();
		}

		void INetworkPacket.Serialize(Common.IO.StreamHelper stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			stream.Write((byte)this.Action);

			stream.Write(this.TrainIDs.Length);
			foreach (String trainid in this.TrainIDs)
			{
				stream.Write(trainid);
			}
		}

		#endregion
	}
}
