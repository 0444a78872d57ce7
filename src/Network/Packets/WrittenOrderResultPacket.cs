/*
 * Carries the result of a written order: station, train and destination strings, an issue-to-train
 * flag, an integer Result and a list of crossings, each a group and a display name. The public
 * constructor copies these values from an MPCrossingWO, using an empty list when its Crossings is
 * null so Serialize can always write a count. The stream constructor and Deserialize read the same
 * order that Serialize writes.
 */
using System;
using System.Collections.Generic;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
	public class WrittenOrderResultPacket : INetworkPacket
	{
		#region Internal Constructors
		internal WrittenOrderResultPacket(Common.IO.StreamHelper stream)
		{
			Station = stream.ReadString();
			TrainID = stream.ReadString();
			Destination = stream.ReadString();
			IssueToTrain = stream.ReadBool();
			Result = stream.ReadInt(); 

			// Crossing count. A negative value is treated as zero, which gives an empty Crossings
			// list.
			Int32 count = stream.ReadInt();
			#region Validation
			if (count < 0)
			{
				count = 0;
			}
			#endregion
			Crossings = new List<MPCrossingWO.DisplayUnit>();
			for (Int32 i = 0; i < count; i++)
			{
				// Each crossing is read as group then display name, the order Serialize writes
				// them.
				string group = stream.ReadString();
				string displayName = stream.ReadString();

				Crossings.Add(new MPCrossingWO.DisplayUnit(group, displayName));
			}
		}
		#endregion

		#region Public Constructors
		public WrittenOrderResultPacket(MPCrossingWO order, int Result)
		{
			// When the order has a list, the packet shares that list rather than copying it.
			// Changes made to it before sending therefore appear in the packet.
			Crossings = order.Crossings ?? new List<MPCrossingWO.DisplayUnit>();
			this.Station = order.Station;
			this.IssueToTrain = order.IssueToTrain;
			this.TrainID = order.TrainID;
			this.Destination = order.Destination;
			this.Result = Result;
		}
		#endregion

		#region Public Properties
		public List<MPCrossingWO.DisplayUnit> Crossings { get; protected set; }
		public String Station { get; protected set; }
		public Boolean IssueToTrain { get; protected set; }
		public String TrainID { get; protected set; }
		public String Destination { get; protected set; }
		public int Result { get; protected set; }
		#endregion

		#region INetwork Packet Members

		void INetworkPacket.Deserialize(Common.IO.StreamHelper stream)
		{
			Station = stream.ReadString();
			TrainID = stream.ReadString();
			Destination = stream.ReadString();
			IssueToTrain = stream.ReadBool();
			Result = stream.ReadInt(); 

			Int32 count = stream.ReadInt();
			#region Validation
			if (count < 0)
			{
				count = 0;
			}
			#endregion
			Crossings = new List<MPCrossingWO.DisplayUnit>();
			for (Int32 i = 0; i < count; i++)
			{
				string group = stream.ReadString();
				string displayName = stream.ReadString();

				Crossings.Add(new MPCrossingWO.DisplayUnit(group, displayName));
			}
		}

		void INetworkPacket.Serialize(Common.IO.StreamHelper stream)
		{
			stream.Write(Station);
			stream.Write(TrainID);
			stream.Write(Destination);
			stream.Write(IssueToTrain);
			stream.Write(Result);

			stream.Write(Crossings.Count);
			foreach (MPCrossingWO.DisplayUnit displayUnit in Crossings)
			{
				stream.Write(displayUnit.group);
				stream.Write(displayUnit.displayName);
			}
		}
		#endregion
	}
}
