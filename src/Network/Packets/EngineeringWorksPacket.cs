/*
 * Carries a list of engineering works entries. On the wire it is an int count followed by seven
 * fields per entry, with the type enum sent as an int. The stream constructor and Deserialize
 * share the same read sequence and Serialize mirrors it, so the three must be edited together.
 */
using System.Collections.Generic;
using Common.IO;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
    public class EngineeringWorksPacket : INetworkPacket
    {
        internal EngineeringWorksPacket()
        {
            EngineeringWorks = null;
        }
        internal EngineeringWorksPacket(StreamHelper stream)
        {
            int count = stream.ReadInt();

            // A negative count is treated as zero and gives an empty EngineeringWorks array. For
            // example, a count of -1 reads no entries.
            if (count < 0)
                count = 0;

            EngineeringWorks = new Engineering[count];
            for (int i = 0; i < count; i++)
            {
                // Fields are read in alphabetical order, active through type, matching the write
                // order in Serialize.
                EngineeringWorks[i].active = stream.ReadBool();
                EngineeringWorks[i].date = stream.ReadDateTime();
                EngineeringWorks[i].end = stream.ReadDateTime();
                // engineeringType is carried as an int and cast back to Engineering.EngType
                // without checking the range.
                EngineeringWorks[i].engineeringType = (Engineering.EngType)stream.ReadInt();
                EngineeringWorks[i].location = stream.ReadString();
                EngineeringWorks[i].start = stream.ReadDateTime();
                EngineeringWorks[i].type = stream.ReadString();
            }
        }

        public EngineeringWorksPacket(List<Engineering> engineeringworks)
        {
            // Copies the list into an array, so the packet does not follow later edits to the
            // caller's list.
            EngineeringWorks = engineeringworks.ToArray();
        }

        public Engineering[] EngineeringWorks { get; protected set; }

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            int count = stream.ReadInt();

            if (count < 0)
                count = 0;

            EngineeringWorks = new Engineering[count];
            for (int i = 0; i < count; i++)
            {
                EngineeringWorks[i].active = stream.ReadBool();
                EngineeringWorks[i].date = stream.ReadDateTime();
                EngineeringWorks[i].end = stream.ReadDateTime();
                EngineeringWorks[i].engineeringType = (Engineering.EngType)stream.ReadInt();
                EngineeringWorks[i].location = stream.ReadString();
                EngineeringWorks[i].start = stream.ReadDateTime();
                EngineeringWorks[i].type = stream.ReadString();
            }
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            // The entry count precedes the entries so the reader can size its array before reading
            // them.
            stream.Write(EngineeringWorks.Length);
            foreach (var eng in EngineeringWorks)
            {
                stream.Write(eng.active);
                stream.Write(eng.date);
                stream.Write(eng.end);
                stream.Write((int)eng.engineeringType);
                stream.Write(eng.location);
                stream.Write(eng.start);
                stream.Write(eng.type);
            }
        }
    }
}
