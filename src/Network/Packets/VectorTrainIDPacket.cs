/*
 * Carries a list of train labels with positions, preceded by an entry count. Each entry is a
 * number string, two short coordinates and a blink flag.
 */
using System;
using System.Collections.Generic;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
	public class VectorTrainIDPacket : INetworkPacket
	{
		#region Internal Constructors
		internal VectorTrainIDPacket(Common.IO.StreamHelper stream)
		{
			Int32 count = stream.ReadInt();
			#region Validation
			// A negative count is treated as zero and gives an empty TrainIDs array.
			if (count < 0)
			{
				count = 0;
			}
			#endregion

			List<TrainVectorID> trainIDs = new List<TrainVectorID>();
			for (int i = 0; i < count; i++)
			{
				TrainVectorID trainID = new TrainVectorID();
				// Per entry, the layout is string, short X, short Y, then bool, matching the order
				// in Serialize.
				trainID.number = stream.ReadString();
				trainID.X = stream.ReadShort();
				trainID.Y = stream.ReadShort();
				trainID.blink = stream.ReadBool();
				trainIDs.Add(trainID);
			}
			TrainIDs = trainIDs.ToArray();
		}
		#endregion

		#region Public Constructors
		public VectorTrainIDPacket(List<TrainVectorID> TrainIDs)
		{
			this.TrainIDs = TrainIDs.ToArray();
		}
		#endregion

		#region Public Properties
		public TrainVectorID[] TrainIDs { get; protected set; }
		#endregion

		#region INetwork Packet Members

		void INetworkPacket.Deserialize(Common.IO.StreamHelper stream)
		{
			Int32 count = stream.ReadInt();
			#region Validation
			if (count < 0)
			{
				count = 0;
			}
			#endregion

			List<TrainVectorID> trainIDs = new List<TrainVectorID>();
			for (int i = 0; i < count; i++)
			{
				TrainVectorID trainID = new TrainVectorID();
				trainID.number = stream.ReadString();
				trainID.X = stream.ReadShort();
				trainID.Y = stream.ReadShort();
				trainID.blink = stream.ReadBool();
				trainIDs.Add(trainID);
			}
			TrainIDs = trainIDs.ToArray();
		}

		void INetworkPacket.Serialize(Common.IO.StreamHelper stream)
		{
			stream.Write(TrainIDs.Length);

			foreach (TrainVectorID trainID in TrainIDs)
			{
				// A null number is sent as an empty string, so the receiver reads an empty string
				// in its place.
				stream.Write(trainID.number ?? "");
				stream.Write(trainID.X);
				stream.Write(trainID.Y);
				stream.Write(trainID.blink);
			}
		}

		#endregion
	}
}
