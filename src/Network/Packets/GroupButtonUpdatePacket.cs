/*
 * Carries group button state as two keyed maps: int counters and bool lights. On the wire it is a
 * count followed by string/int pairs, then a count followed by string/bool pairs. The stream
 * constructor and Deserialize rebuild both dictionaries with identical code and wrap them in a new
 * GroupButtonUpdate. Serialize enumerates data.Counters and data.Lights in that same order.
 */
using Common.IO;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
    public class GroupButtonUpdatePacket : INetworkPacket
    {
        /// <summary>
        /// A public field, unlike the property-based packets. Serialize reads Counters and Lights
        /// from it, so it must hold an update with both maps set.
        /// </summary>
        public Common.Multiplayer.MPTypes.GroupButtonUpdate data;
        public GroupButtonUpdatePacket(Common.Multiplayer.MPTypes.GroupButtonUpdate data)
        {
            this.data = data;
        }

        public GroupButtonUpdatePacket(StreamHelper stream)
        {
            int entryCount;
            var counters = new SerializableDictionary<string, int>();
            // A negative count makes the loop run zero times and leaves the counters map empty.
            // The lights count is read next in either case.
            stream.Read(out entryCount);
            for (int i = 0; i < entryCount; i++)
            {
                string key = stream.ReadString();
                int value = stream.ReadInt();
                counters[key] = value;
            }
            var lights = new SerializableDictionary<string, bool>();
            stream.Read(out entryCount);
            for (int i = 0; i < entryCount; i++)
            {
                string key = stream.ReadString();
                bool value = stream.ReadBool();
                lights[key] = value;
            }
            // Both maps must be fully read before the update is built, because the lights block
            // follows the counters block on the wire.
            data = new GroupButtonUpdate(counters, lights);
        }

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            int entryCount;
            var counters = new SerializableDictionary<string, int>();
            stream.Read(out entryCount);
            for (int i = 0; i < entryCount; i++)
            {
                string key = stream.ReadString();
                int value = stream.ReadInt();
                counters[key] = value;
            }
            var lights = new SerializableDictionary<string, bool>();
            stream.Read(out entryCount);
            for (int i = 0; i < entryCount; i++)
            {
                string key = stream.ReadString();
                bool value = stream.ReadBool();
                lights[key] = value;
            }
            data = new GroupButtonUpdate(counters, lights);
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            // Each map's count is written just before its own pairs, which is what lets the reader
            // tell where counters end and lights begin.
            stream.Write(data.Counters.Count);
            foreach (var opt in data.Counters)
            {
                stream.Write(opt.Key);
                stream.Write(opt.Value);
            }
            stream.Write(data.Lights.Count);
            foreach (var opt in data.Lights)
            {
                stream.Write(opt.Key);
                stream.Write(opt.Value);
            }
        }
    }
}
