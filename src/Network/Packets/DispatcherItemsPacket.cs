/*
 * Carries the dispatcher rows and display properties for one Index. On the wire it is an int
 * Index, an int row count, each row's nine fields in a fixed order, and then the four
 * DispatcherProperties fields. The stream constructor and Deserialize hold identical read code,
 * and Serialize writes the same order. A field added to one of the three must be added to the
 * other two in the same place, or every later read goes out of step.
 */
using System.Collections.Generic;
using Common.IO;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
    public class DispatcherItemsPacket : INetworkPacket
    {
        internal DispatcherItemsPacket()
        {
            Index = 0;
            Items = null;
            Props = null;
        }
        internal DispatcherItemsPacket(StreamHelper stream)
        {
            Index = stream.ReadInt();
            int count = stream.ReadInt();

            // A negative count from the stream becomes zero, so Items is an empty array rather
            // than a failed allocation. For example, -5 yields no rows, and the next value read is
            // Props.future.
            if (count < 0)
                count = 0;

            Items = new DispatcherItem[count];
            for (int i = 0; i < count; i++)
            {
                // Fields are set directly on each array element in alphabetical field order, which
                // is the order Serialize writes them.
                Items[i].arrive = stream.ReadDateTime();
                // column travels as a single byte and is cast back to DispatcherColumn.
                Items[i].column = (DispatcherColumn)stream.ReadByte();
                Items[i].delay = stream.ReadInt();
                Items[i].delayLocation = stream.ReadString();
                Items[i].depart = stream.ReadDateTime();
                Items[i].index = stream.ReadInt();
                Items[i].location = stream.ReadString();
                Items[i].strikeThrough = stream.ReadBool();
                Items[i].trainID = stream.ReadString();
            }

            // Props is always rebuilt after the rows, so it is never null after reading, even when
            // there are no rows.
            Props = new DispatcherProperties();
            Props.future = stream.ReadInt();
            Props.past = stream.ReadInt();
            Props.line0 = stream.ReadString();
            Props.line1 = stream.ReadString();
        }

        /// <summary>
        /// Copies the caller's list into an array, so later changes to that list do not reach the
        /// packet. Props is stored as passed.
        /// </summary>
        public DispatcherItemsPacket(int Index, List<DispatcherItem> Items, DispatcherProperties Props)
        {
            this.Index = Index;
            this.Items = Items.ToArray();
            this.Props = Props;
        }

        public int Index { get; protected set; }
        public DispatcherItem[] Items { get; protected set; }
        public DispatcherProperties Props { get; protected set; }

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            Index = stream.ReadInt();
            int count = stream.ReadInt();

            if (count < 0)
                count = 0;

            Items = new DispatcherItem[count];
            for (int i = 0; i < count; i++)
            {
                Items[i].arrive = stream.ReadDateTime();
                Items[i].column = (DispatcherColumn)stream.ReadByte();
                Items[i].delay = stream.ReadInt();
                Items[i].delayLocation = stream.ReadString();
                Items[i].depart = stream.ReadDateTime();
                Items[i].index = stream.ReadInt();
                Items[i].location = stream.ReadString();
                Items[i].strikeThrough = stream.ReadBool();
                Items[i].trainID = stream.ReadString();
            }

            Props = new DispatcherProperties();
            Props.future = stream.ReadInt();
            Props.past = stream.ReadInt();
            Props.line0 = stream.ReadString();
            Props.line1 = stream.ReadString();
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            stream.Write(Index);
            // The row count goes first so the reader knows how many nine-field rows follow before
            // the properties block.
            stream.Write(Items.Length);
            foreach (DispatcherItem item in Items)
            {
                stream.Write(item.arrive);
                stream.Write((byte)item.column);
                stream.Write(item.delay);
                stream.Write(item.delayLocation);
                stream.Write(item.depart);
                stream.Write(item.index);
                stream.Write(item.location);
                stream.Write(item.strikeThrough);
                stream.Write(item.trainID);
            }

            stream.Write(Props.future);
            stream.Write(Props.past);
            stream.Write(Props.line0);
            stream.Write(Props.line1);
        }
    }
}
