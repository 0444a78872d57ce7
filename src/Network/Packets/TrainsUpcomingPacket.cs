/*
 * Carries a list of upcoming trains, each a TrainUpcoming with seven fields, sent after a leading
 * count. Serialize writes ETA, from, isElectric, status, time, trainID and type in that order.
 * Both the stream constructor and Deserialize read them back in the same order, with the Read
 * overload chosen by each field's type.
 */
using System;
using System.Collections.Generic;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
	public class TrainsUpcomingPacket : INetworkPacket
	{
		#region Internal Constructors
		internal TrainsUpcomingPacket(Common.IO.StreamHelper stream)
		{
			Int32 count = stream.ReadInt();
			#region Validation
			// A negative count becomes zero, so the packet ends up with an empty TrainsUpcoming
			// array.
			if (count < 0)
			{
				count = 0;
			}
			#endregion
			List<TrainUpcoming> trainsupcoming = new List<TrainUpcoming>();
			for (int i = 0; i < count; i++)
			{
				TrainUpcoming train = new TrainUpcoming();
				// Any change to this sequence must be mirrored in Serialize. The stream carries no
				// field names or per-train lengths that a reader could use to realign.
				stream.Read(out train.ETA);
				stream.Read(out train.from);
				stream.Read(out train.isElectric);
				stream.Read(out train.status);
				stream.Read(out train.time);
				stream.Read(out train.trainID);
				stream.Read(out train.type);
				trainsupcoming.Add(train);
			}
			TrainsUpcoming = trainsupcoming.ToArray();
		}
		#endregion

		#region Public Constructors
		public TrainsUpcomingPacket(List<TrainUpcoming> trainsupcoming)
		{
			// The list is copied to an array. An empty list gives a packet whose body is only a
			// zero count.
			this.TrainsUpcoming = trainsupcoming.ToArray();
		}
		#endregion

		#region Public Properties
		public TrainUpcoming[] TrainsUpcoming { get; protected set; }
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
			List<TrainUpcoming> trainsupcoming = new List<TrainUpcoming>();
			for (int i = 0; i < count; i++)
			{
				TrainUpcoming train = new TrainUpcoming();
				stream.Read(out train.ETA);
				stream.Read(out train.from);
				stream.Read(out train.isElectric);
				stream.Read(out train.status);
				stream.Read(out train.time);
				stream.Read(out train.trainID);
				stream.Read(out train.type);
				trainsupcoming.Add(train);
			}
			TrainsUpcoming = trainsupcoming.ToArray();
		}

		void INetworkPacket.Serialize(Common.IO.StreamHelper stream)
		{
			stream.Write(TrainsUpcoming.Length);

			foreach (TrainUpcoming trainUpcoming in TrainsUpcoming)
			{
				stream.Write(trainUpcoming.ETA);
				stream.Write(trainUpcoming.from);
				stream.Write(trainUpcoming.isElectric);
				stream.Write(trainUpcoming.status);
				stream.Write(trainUpcoming.time);
				stream.Write(trainUpcoming.trainID);
				stream.Write(trainUpcoming.type);
			}
		}
		#endregion
	}
}
