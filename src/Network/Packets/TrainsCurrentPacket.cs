/*
 * Carries a snapshot list of current trains, each a TrainCurrent with eight fields. Serialize
 * writes the count and then each train's fields in a fixed order. The stream constructor and
 * Deserialize read them back in that same order, using the Read overload that matches each field's
 * type. Adding, removing or retyping a TrainCurrent field therefore needs the same change in all
 * three places.
 */
using System;
using System.Collections.Generic;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
	public class TrainsCurrentPacket : INetworkPacket
	{
		#region Internal Constructors
		internal TrainsCurrentPacket(Common.IO.StreamHelper stream)
		{
			Int32 count = stream.ReadInt();
			#region Validation
			// A negative count is treated as zero and yields an empty TrainsCurrent array.
			if (count < 0)
			{
				count = 0;
			}
			#endregion
			List<TrainCurrent> trainscurrent = new List<TrainCurrent>();
			for (int i = 0; i < count; i++)
			{
				// Each TrainCurrent is filled field by field through out arguments. This read
				// order must match the write order in Serialize, or every later field and train is
				// misread.
				TrainCurrent train = new TrainCurrent();
				stream.Read(out train.delay);
				stream.Read(out train.destination);
				stream.Read(out train.directionInfo);
				stream.Read(out train.isElectric);
				stream.Read(out train.location);
				stream.Read(out train.nextStop);
				stream.Read(out train.trainID);
				stream.Read(out train.type);
				trainscurrent.Add(train);
			}
			TrainsCurrent = trainscurrent.ToArray();
		}
		#endregion

		#region Public Constructors
		public TrainsCurrentPacket(List<TrainCurrent> trainscurrent)
		{
			// The list is copied into an array, so the packet holds its own array of the entries.
			this.TrainsCurrent = trainscurrent.ToArray();
		}
		#endregion

		#region Public Properties
		public TrainCurrent[] TrainsCurrent { get; protected set; }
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
			List<TrainCurrent> trainscurrent = new List<TrainCurrent>();
			for (int i = 0; i < count; i++)
			{
				TrainCurrent train = new TrainCurrent();
				stream.Read(out train.delay);
				stream.Read(out train.destination);
				stream.Read(out train.directionInfo);
				stream.Read(out train.isElectric);
				stream.Read(out train.location);
				stream.Read(out train.nextStop);
				stream.Read(out train.trainID);
				stream.Read(out train.type);
				trainscurrent.Add(train);
			}
			TrainsCurrent = trainscurrent.ToArray();
		}

		void INetworkPacket.Serialize(Common.IO.StreamHelper stream)
		{
			stream.Write(TrainsCurrent.Length);

			foreach (TrainCurrent trainCurrent in TrainsCurrent)
			{
				stream.Write(trainCurrent.delay);
				stream.Write(trainCurrent.destination);
				stream.Write(trainCurrent.directionInfo);
				stream.Write(trainCurrent.isElectric);
				stream.Write(trainCurrent.location);
				stream.Write(trainCurrent.nextStop);
				stream.Write(trainCurrent.trainID);
				stream.Write(trainCurrent.type);
			}
		}
		#endregion
	}
}
