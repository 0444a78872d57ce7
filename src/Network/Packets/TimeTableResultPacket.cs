/*
 * Carries the answer to a timetable lookup as one flat record: five header values, then a list of
 * display rows whose cells each hold text and a color, then a list of order strings. The
 * stream-reading constructor and Deserialize read the fields in exactly the order Serialize writes
 * them, so any new field has to go in the same place in all three. The public constructor starts
 * with empty Items and Orders lists, and the caller fills them through those properties before the
 * packet is sent.
 */
using System;
using System.Collections.Generic;
using static Common.Multiplayer.MPTypes;
using System.Drawing;

namespace Common.Network.Packets
{
	public class TimeTableResultPacket : INetworkPacket
	{
		#region Internal Constructors
		internal TimeTableResultPacket(Common.IO.StreamHelper stream)
		{
			StartNX = stream.ReadString();
			EndNX = stream.ReadString();
			MaxTechAllowed = stream.ReadDouble();
			LastUILocation = stream.ReadString();
			TrainInstructions = stream.ReadString();
			Length = stream.ReadInt();
			// Row count. Each row is then read as its own cell count followed by that many text
			// and color pairs, so a row with no cells travels as a single zero count.
			Int32 count = stream.ReadInt();
			Items = new List<MPListViewItem>();
			for (int i = 0; i < count; i++)
			{
				Int32 subcount = stream.ReadInt();
				List<MPListViewSubItem> items = new List<MPListViewSubItem>();
				for (int j = 0; j < subcount; j++)
				{
					String text = stream.ReadString();
					Color color = stream.ReadColor();
					items.Add(new MPListViewSubItem(text, color));
				}
				Items.Add(new MPListViewItem(items));
			}

			// The order count is read through the out overload into the same Int32 variable. It
			// pairs with the Orders.Count value that Serialize writes after the last row.
			stream.Read(out count);
			Orders = new List<string>();
			for (int i = 0; i < count; i++)
				Orders.Add(stream.ReadString());
		}
		#endregion

		#region Public Constructors
		public TimeTableResultPacket(String StartNX, String EndNX, 
			Double MaxTechAllowed, String LastUILocation, String TrainInstructions, Int32 Length)
		{
			this.StartNX = StartNX;
			this.EndNX = EndNX;
			this.MaxTechAllowed = MaxTechAllowed;
			this.LastUILocation = LastUILocation;
			this.TrainInstructions = TrainInstructions;
			this.Length = Length;
			this.Items = new List<MPListViewItem>();

			Orders = new List<string>();
		}
		#endregion

		#region Public Properties
		public String EndNX { get; protected set; }
		public List<MPListViewItem> Items { get; protected set; }
		public String LastUILocation { get; protected set; }
		public Int32 Length { get; protected set; }
		public Double MaxTechAllowed { get; protected set; }

		/// <summary>
		/// State 5 Only!
		/// </summary>
		public List<string> Orders { get; protected set; }

		public String StartNX { get; protected set; }
		public String TrainInstructions { get; protected set; }

		#endregion

		#region INetwork Packet Members

		void INetworkPacket.Deserialize(Common.IO.StreamHelper stream)
		{
			StartNX = stream.ReadString();
			EndNX = stream.ReadString();
			MaxTechAllowed = stream.ReadDouble();
			LastUILocation = stream.ReadString();
			TrainInstructions = stream.ReadString();
			Length = stream.ReadInt();
			Int32 count = stream.ReadInt();
			Items = new List<MPListViewItem>();
			for (int i = 0; i < count; i++)
			{
				Int32 subcount = stream.ReadInt();
				List<MPListViewSubItem> items = new List<MPListViewSubItem>();
				for (int j = 0; j < subcount; j++)
				{
					String text = stream.ReadString();
					Color color = stream.ReadColor();
					items.Add(new MPListViewSubItem(text, color));
				}
				Items.Add(new MPListViewItem(items));
			}

			stream.Read(out count);
			Orders = new List<string>();
			for (int i = 0; i < count; i++)
				Orders.Add(stream.ReadString());
		}

		void INetworkPacket.Serialize(Common.IO.StreamHelper stream)
		{
			stream.Write(StartNX);
			stream.Write(EndNX);
			stream.Write(MaxTechAllowed);
			stream.Write(LastUILocation);
			stream.Write(TrainInstructions);
			stream.Write(Length);
			stream.Write(Items.Count);
			for (int i = 0; i < Items.Count; i++)
			{
				// Writes each row's cell array length. This is the subcount read back per row, so
				// the reader knows how many text and color pairs follow.
				stream.Write(Items[i].items.Length);
				for (int j = 0; j < Items[i].items.Length; j++)
				{
					stream.Write(Items[i].items[j].text);
					stream.Write(Items[i].items[j].color);
				}
			}

			stream.Write(Orders.Count);
			for (int i = 0; i < Orders.Count; i++)
				stream.Write(Orders[i]);
		}

		#endregion
	}
}
