/*
 * Carries one train identifier as a single string, which is the whole packet body in both
 * directions.
 */
using System;

namespace Common.Network.Packets
{
	public class TimeTableSearchPacket : INetworkPacket
	{
		#region Internal Constructors
		internal TimeTableSearchPacket(Common.IO.StreamHelper stream)
		{
			this.TrainID = stream.ReadString();
		}
		#endregion

		#region Public Constructors
		public TimeTableSearchPacket(String trainid)
		{
			// The public constructor rejects both null and empty identifiers. The stream
			// constructor and Deserialize keep whatever string arrives.
			if (String.IsNullOrEmpty(trainid))
			{
				throw new ArgumentNullException("trainid");
			}
			this.TrainID = trainid;
		}
		#endregion

		#region Public Properties
		public String TrainID { get; protected set; }
		#endregion

		#region INetwork Packet Members

		void INetworkPacket.Deserialize(Common.IO.StreamHelper stream)
		{
			this.TrainID = stream.ReadString();
		}

		void INetworkPacket.Serialize(Common.IO.StreamHelper stream)
		{
			stream.Write(this.TrainID);
		}

		#endregion
	}
}
