/*
 * Carries a list of train choices, each a display text and an identifier string, together with a
 * button identifier. On the wire the choice count comes first, then the pairs in order, and the
 * button identifier last. The stream constructor and Deserialize both read that layout back into
 * an array.
 */
using Common.Multiplayer;
using static Common.Multiplayer.MPTypes;
using System;
using System.Collections.Generic;

namespace Common.Network.Packets
{
	public class TrainChoicesPacket : INetworkPacket
	{
		#region Internal Constructors
		internal TrainChoicesPacket(Common.IO.StreamHelper stream)
		{
			Int32 count = stream.ReadInt();

			#region Validation
			// A negative count is treated as zero. No choices are read, and ButtonID is taken from
			// the next string in the stream.
			if (count < 0)
			{
				count = 0;
			}
			#endregion

			List<TrainChoice> choices = new List<TrainChoice>();

			for (int i = 0; i < count; i++)
			{
				TrainChoice choice = new TrainChoice();
				choice.DisplayValue = stream.ReadString();
				choice.guid = stream.ReadString();
				choices.Add(choice);
			}
			Choices = choices.ToArray();
			ButtonID = stream.ReadString();
		}
		#endregion

		#region Public Constructors
		public TrainChoicesPacket(String buttonID, List<TrainChoice> choices)
		{
			this.ButtonID = buttonID;
			// The caller's list is copied into a new array, so later additions to or removals from
			// that list do not change the packet.
			this.Choices = choices.ToArray();
		}
		#endregion

		#region Public Properties
		public String ButtonID { get; protected set; }
		public TrainChoice[] Choices { get; protected set; }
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

			List<TrainChoice> choices = new List<TrainChoice>();

			for (int i = 0; i < count; i++)
			{
				TrainChoice choice = new TrainChoice();
				choice.DisplayValue = stream.ReadString();
				choice.guid = stream.ReadString();
				choices.Add(choice);
			}
			Choices = choices.ToArray();
			ButtonID = stream.ReadString();
		}

		void INetworkPacket.Serialize(Common.IO.StreamHelper stream)
		{
			stream.Write(Choices.Length);
			foreach (TrainChoice choice in Choices)
			{
				stream.Write(choice.DisplayValue);
				stream.Write(choice.guid);
			}
			stream.Write(ButtonID);
		}
		#endregion
	}
}
