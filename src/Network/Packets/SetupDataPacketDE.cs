/*
 * Carries the full state a client needs to set up: the tile grid, vector train IDs, magnets,
 * engineering works, current and upcoming trains, communication system lamps, known train IDs,
 * group button maps, and then simulation time, pause state and speed. Deserialize reads these
 * blocks in exactly the order Serialize writes them. Most lists are sent as an int count followed
 * by per-item fields, and the grid and magnets read and write themselves through their own Read
 * and Write methods. Changing the position of any block changes the meaning of every later byte.
 */
using System;
using System.Collections.Generic;
using Common.IO;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
    public class SetupDataPacketDE : INetworkPacket
    {
        /// <summary>
        /// The default state is paused, at DateTime.MinValue, with speed zero and no collections.
        /// Deserialize replaces all of this.
        /// </summary>
        internal SetupDataPacketDE()
        {
            this.CPZState = default(Common.Multiplayer.MPTypes.CommSystemLocationUpdate);
            this.EngineeringWorks = null;
            this.KnownTrainIDs = null;
            this.PauseState = true;
            this.SimDateTime = DateTime.MinValue;
            this.SpeedMultiplier = 0;
            this.TrainsCurrent = null;
            this.TrainsUpcoming = null;
            this.TileGrid = null;
            this.VectorTrainIDs = null;
            this.Magnets = null;
        }
        public SetupDataPacketDE(MPTileGrid tileGrid, List<TrainVectorID> vectorTrainIDs, List<MPMagnet> magnets, List<Engineering> engineeringworks, List<TrainCurrent> trainscurrent, List<TrainUpcoming> trainsupcoming, CommSystemLocationUpdate cpzState, GroupButtonUpdate groupButtonState, List<string> trainIDs, DateTime currentDateTime, bool currentPauseState, float speedMultiplier)
        {
            this.TileGrid = tileGrid;
            // The list arguments are copied into arrays, except magnets, which is stored as the
            // caller's own list.
            this.EngineeringWorks = engineeringworks.ToArray();
            this.TrainsCurrent = trainscurrent.ToArray();
            this.TrainsUpcoming = trainsupcoming.ToArray();
            this.SimDateTime = currentDateTime;
            this.PauseState = currentPauseState;
            this.CPZState = cpzState;
            this.GroupButtonState = groupButtonState;
            this.SpeedMultiplier = speedMultiplier;
            this.KnownTrainIDs = trainIDs.ToArray();
            this.VectorTrainIDs = vectorTrainIDs.ToArray();
            this.Magnets = magnets;
        }

        public List<MPMagnet> Magnets { get; protected set; }
        public TrainVectorID[] VectorTrainIDs { get; protected set; }
        public MPTileGrid TileGrid { get; protected set; }
        public CommSystemLocationUpdate CPZState { get; protected set; }
        public bool PauseState { get; protected set; }
        public DateTime SimDateTime { get; protected set; }
        public float SpeedMultiplier { get; protected set; }
        public Engineering[] EngineeringWorks { get; protected set; }
        public TrainCurrent[] TrainsCurrent { get; protected set; }
        public TrainUpcoming[] TrainsUpcoming { get; protected set; }
        public string[] KnownTrainIDs { get; protected set; }
        public GroupButtonUpdate GroupButtonState { get; protected set; }


        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            // The grid comes first and parses its own bytes, so MPTileGrid.Read must consume
            // exactly what TileGrid.Write produced.
            TileGrid = new MPTileGrid();
            TileGrid.Read(stream);

            int count = stream.ReadInt();
            if (count < 0)
                count = 0;
            VectorTrainIDs = new TrainVectorID[count];
            for (int i = 0; i < count; i++)
            {
                // A new TrainVectorID is created for each slot before its number, coordinates and
                // blink flag are read.
                VectorTrainIDs[i] = new TrainVectorID();
                VectorTrainIDs[i].number = stream.ReadString();
                // X and Y travel as shorts, matching the short values written in Serialize.
                VectorTrainIDs[i].X = stream.ReadShort();
                VectorTrainIDs[i].Y = stream.ReadShort();
                VectorTrainIDs[i].blink = stream.ReadBool();
            }

            // The magnet count is not clamped. A negative value simply makes the loop run zero
            // times and leaves Magnets empty.
            count = stream.ReadInt();

            Magnets = new List<MPMagnet>();
            for (int i = 0; i < count; i++)
            {
                var magnet = new MPMagnet();
                // Each MPMagnet reads its own fields and must stop exactly where MPMagnet.Write
                // stopped.
                magnet.Read(stream);
                Magnets.Add(magnet);
            }

            // Same layout as EngineeringWorksPacket: seven fields per entry, with the type as an
            // int.
            count = stream.ReadInt();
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

            stream.Read(out count);
            if (count < 0)
                count = 0;
            TrainsCurrent = new TrainCurrent[count];
            for (int i = 0; i < count; i++)
            {
                // Current trains are eight fields each, delay through type, in the order Serialize
                // writes them.
                TrainsCurrent[i].delay = stream.ReadInt();
                TrainsCurrent[i].destination = stream.ReadString();
                TrainsCurrent[i].directionInfo = stream.ReadString();
                TrainsCurrent[i].isElectric = stream.ReadBool();
                TrainsCurrent[i].location = stream.ReadString();
                TrainsCurrent[i].nextStop = stream.ReadString();
                TrainsCurrent[i].trainID = stream.ReadString();
                TrainsCurrent[i].type = stream.ReadString();
            }

            stream.Read(out count);
            if (count < 0)
                count = 0;
            TrainsUpcoming = new TrainUpcoming[count];
            for (int i = 0; i < count; i++)
            {
                // Upcoming trains are seven fields each. Only time is a DateTime, and ETA and
                // status travel as strings.
                TrainsUpcoming[i].ETA = stream.ReadString();
                TrainsUpcoming[i].from = stream.ReadString();
                TrainsUpcoming[i].isElectric = stream.ReadBool();
                TrainsUpcoming[i].status = stream.ReadString();
                TrainsUpcoming[i].time = stream.ReadDateTime();
                TrainsUpcoming[i].trainID = stream.ReadString();
                TrainsUpcoming[i].type = stream.ReadString();
            }

            // Both lamp counts come before either list, so both are read first. For example, 2
            // active and 1 blinking arrives as the ints 2 and 1 followed by three strings: two
            // active entries, then one blinking entry.
            int numActive = stream.ReadInt();
            if (numActive < 0)
                numActive = 0;
            int numBlinking = stream.ReadInt();
            if (numBlinking < 0)
                numBlinking = 0;
            string[] active = new string[numActive];
            string[] blinking = new string[numBlinking];
            for (int i = 0; i < active.Length; i++)
            {
                stream.Read(out active[i]);
            }
            for (int i = 0; i < blinking.Length; i++)
            {
                stream.Read(out blinking[i]);
            }

            // The lamp arrays are wrapped into a new CommSystemLocationUpdate, replacing any
            // earlier state.
            CPZState = new CommSystemLocationUpdate(active, blinking);

            stream.Read(out count);
            if (count < 0)
                count = 0;
            KnownTrainIDs = new string[count];
            for (int i = 0; i < count; i++)
            {
                KnownTrainIDs[i] = stream.ReadString();
            }

            // The group button block uses the same layout as GroupButtonUpdatePacket: a counters
            // map of string/int pairs, then a lights map of string/bool pairs.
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
            GroupButtonState = new GroupButtonUpdate(counters, lights);

            // The three scalars close the packet and are read only after every list has been
            // consumed.
            SimDateTime = stream.ReadDateTime();
            PauseState = stream.ReadBool();
            SpeedMultiplier = stream.ReadFloat();
        }
        void INetworkPacket.Serialize(StreamHelper stream)
        {
            TileGrid.Write(stream);

            stream.Write(VectorTrainIDs.Length);
            foreach (var vec in VectorTrainIDs)
            {
                // A null train number is sent as an empty string, so the receiver gets "" rather
                // than null.
                stream.Write(vec.number ?? "");
                stream.Write(vec.X);
                stream.Write(vec.Y);
                stream.Write(vec.blink);
            }

            stream.Write(Magnets.Count);
            foreach (var mag in Magnets)
            {
                mag.Write(stream);
            }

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

            stream.Write(TrainsCurrent.Length);
            foreach (var tc in TrainsCurrent)
            {
                stream.Write(tc.delay);
                stream.Write(tc.destination);
                stream.Write(tc.directionInfo);
                stream.Write(tc.isElectric);
                stream.Write(tc.location);
                stream.Write(tc.nextStop);
                stream.Write(tc.trainID);
                stream.Write(tc.type);
            }

            stream.Write(TrainsUpcoming.Length);
            foreach (var tu in TrainsUpcoming)
            {
                stream.Write(tu.ETA);
                stream.Write(tu.from);
                stream.Write(tu.isElectric);
                stream.Write(tu.status);
                stream.Write(tu.time);
                stream.Write(tu.trainID);
                stream.Write(tu.type);
            }

            // Both lengths are written before the entries, to match the reader, which takes both
            // counts up front.
            stream.Write(CPZState.Active.Length);
            stream.Write(CPZState.Blinking.Length);
            for (int i = 0; i < CPZState.Active.Length; i++)
            {
                stream.Write(CPZState.Active[i]);
            }
            for (int i = 0; i < CPZState.Blinking.Length; i++)
            {
                stream.Write(CPZState.Blinking[i]);
            }

            stream.Write(KnownTrainIDs.Length);
            foreach (string t in KnownTrainIDs)
            {
                stream.Write(t);
            }

            stream.Write(GroupButtonState.Counters.Count);
            foreach (var opt in GroupButtonState.Counters)
            {
                stream.Write(opt.Key);
                stream.Write(opt.Value);
            }
            stream.Write(GroupButtonState.Lights.Count);
            foreach (var opt in GroupButtonState.Lights)
            {
                stream.Write(opt.Key);
                stream.Write(opt.Value);
            }

            // Time, pause state and speed are written last, in the order Deserialize expects.
            stream.Write(SimDateTime);
            stream.Write(PauseState);
            stream.Write(SpeedMultiplier);
        }
    }
}
