/*
 * Carries a chosen train's identifier string and the button identifier it answers. The two are
 * written and read as two strings, with the identifier first.
 */
using static Common.Multiplayer.MPTypes;
using System;

namespace Common.Network.Packets
{
	public class TrainChosenPacket : INetworkPacket
	{
		#region Internal Constructors
		/// <summary>
		/// Both properties start as empty strings rather than null until Deserialize replaces them.
		/// </summary>
		internal TrainChosenPacket()
		{
			this.Guid = String.Empty;
			this.ButtonID = String.Empty;
		}
		internal TrainChosenPacket(Common.IO.StreamHelper stream)
		{
			this.Guid = stream.ReadString();
			this.ButtonID = stream.ReadString();
		}
		#endregion

		#region Public Constructors
		/// <summary>
		/// The arguments are ordered button first, then identifier, which is the reverse of the
		/// wire order.
		/// </summary>
		public TrainChosenPacket(string buttonID, string guid)
		{
			this.Guid = guid;
			this.ButtonID = buttonID;
		}
		#endregion

		#region Public Properties
		public String ButtonID { get; protected set; }
		public String Guid { get; protected set; }
		#endregion

		#region INetwork Packet Members

		void INetworkPacket.Deserialize(Common.IO.StreamHelper stream)
		{
			this.Guid = stream.ReadString();
			this.ButtonID = stream.ReadString();
		}

		void INetworkPacket.Serialize(Common.IO.StreamHelper stream)
		{
			stream.Write(this.Guid);
			stream.Write(this.ButtonID);
		}
		#endregion
	}
}
