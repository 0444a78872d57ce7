/*
 * Carries a request for a written order: train, station, destination and issuing station strings,
 * a date, a direction, an issue-to-train flag and two integer states. The wire order is the four
 * strings, the date, the direction as an Int32, the flag, and then SuccessState and FailState. The
 * stream constructor and Deserialize read exactly that order.
 */
using System;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
	public class WrittenOrderRequestPacket : INetworkPacket
	{
		#region Internal Constructors
		internal WrittenOrderRequestPacket(Common.IO.StreamHelper stream)
		{
			TrainID = stream.ReadString();
			Station = stream.ReadString();
			Destination = stream.ReadString();
			IssuingStation = stream.ReadString();
			Date = stream.ReadDateTime();
			// Direction crosses the wire as its Int32 value and is cast back to the enum here.
			Direction = (Direction)stream.ReadInt();
			IssueToTrain = stream.ReadBool();

			// SuccessState and FailState are plain integers passed through unchanged. This packet
			// gives them no meaning of its own.
			SuccessState = stream.ReadInt();
			FailState = stream.ReadInt();

		}
		#endregion

		#region Public Constructors
		/// <summary>
		/// The parameter order differs from the wire order: issuingStation comes before destination
		/// here, so match arguments by name and not by the field order on the wire.
		/// </summary>
		public WrittenOrderRequestPacket(String trainID, String station, String issuingStation, String destination, System.DateTime date, Direction direction, bool issueToTrain, int successState, int failState)
		{
			this.TrainID = trainID;
			this.Station = station;
			this.IssuingStation = issuingStation;
			this.Date = date;
			this.Direction = direction;
			this.IssueToTrain = issueToTrain;
			this.SuccessState = successState;
			this.FailState = failState;
			this.Destination = destination;
		}
		#endregion

		#region Public Properties
		public String TrainID { get; protected set; }
		public String Destination { get; protected set; }
		public Direction Direction { get; protected set; }
		public String Station { get; protected set; }
		public String IssuingStation { get; protected set; }
		public System.DateTime Date { get; protected set; }
		public int SuccessState { get; protected set; }
		public int FailState { get; protected set; }
		public bool IssueToTrain { get; protected set; }
		#endregion

		#region INetwork Packet Members

		void INetworkPacket.Deserialize(Common.IO.StreamHelper stream)
		{
			TrainID = stream.ReadString();
			Station = stream.ReadString();
			Destination = stream.ReadString();
			IssuingStation = stream.ReadString();
			Date = stream.ReadDateTime();
			Direction = (Direction)stream.ReadInt();
			IssueToTrain = stream.ReadBool();

			SuccessState = stream.ReadInt();
			FailState = stream.ReadInt();
		}

		void INetworkPacket.Serialize(Common.IO.StreamHelper stream)
		{
			stream.Write(TrainID);
			stream.Write(Station);
			stream.Write(Destination);
			stream.Write(IssuingStation);
			stream.Write(Date);
			stream.Write((Int32)Direction);
			stream.Write(IssueToTrain);
			stream.Write(SuccessState);
			stream.Write(FailState);
		}
		#endregion
	}
}
