/*
 * Sends a full snapshot of the panel state: the panel image, engineering works, current and
 * upcoming trains, blinking items, hit rectangles, train descriptors, dispatcher rows, two
 * communication system states, known train IDs and the simulation clock. Serialize writes each
 * collection as an int count followed by its items, then the single values. Deserialize reads the
 * same sequence back field by field. Nothing marks where one section ends, so any change to a
 * field's order or width on one side has to be made on the other too. The public constructors copy
 * caller lists into arrays; the internal ones build an empty packet or fill it from a stream.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Common.IO;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
    public class SetupDataPacket : INetworkPacket
    {
        /// <summary>
        /// Unlike the other parts, this has no property; it is set by the constructors and
        /// Deserialize, and Serialize writes it between the upcoming trains and the hit rectangles.
        /// </summary>
        private Blinking[] blinkingItems;

        /// <summary>
        /// Leaves every array null, so Serialize, which reads each array's Length, needs
        /// Deserialize or a public constructor to fill them first. Pause starts true, the clock at
        /// DateTime.MinValue and the speed at 0.
        /// </summary>
        internal SetupDataPacket()
        {
            CPZState = new CommSystemLocationUpdate();
            Descriptors = null;
            DispatcherAdditionalItems = null;
            DispatcherItems = null;
            EngineeringWorks = null;
            HitPointRectangles = null;
            KnownTrainIDs = null;
            blinkingItems = null;
            PanelImage = null;
            PauseState = true;
            SimDateTime = DateTime.MinValue;
            SpeedMultiplier = 0F;
            TelerailState = new CommSystemUpdate();
            TrainsCurrent = null;
            TrainsUpcoming = null;
        }

        /// <summary>
        /// Explicit interface members cannot be called on this directly, hence the cast.
        /// </summary>
        internal SetupDataPacket(StreamHelper stream)
        {
            (this as INetworkPacket).Deserialize(stream);
        }

        /// <summary>
        /// Takes no blinking items: the field is set to an empty array, so this packet goes out
        /// with a blinking count of 0. Each list argument is turned into a new array with ToArray,
        /// so none may be null, and adding to or removing from a list afterwards does not change
        /// the packet.
        /// </summary>
        public SetupDataPacket(Image panelimage, List<Engineering> engineeringworks, List<TrainCurrent> trainscurrent,
            List<TrainUpcoming> trainsupcoming, List<Rectangle> hitpointrectangles, List<TrainDescriptors> descriptors,
            List<DispatcherItem> dispatcherItems, List<DispatcherAdditional> dispatcherAdditionalItems, CommSystemUpdate telerailState, CommSystemLocationUpdate cpzState, List<string> trainIDs,
            DateTime currentDateTime, bool currentPauseState, float speedMultiplier)
        {
            PanelImage = panelimage;
            EngineeringWorks = engineeringworks.ToArray();
            TrainsCurrent = trainscurrent.ToArray();
            TrainsUpcoming = trainsupcoming.ToArray();
            HitPointRectangles = hitpointrectangles.ToArray();
            SimDateTime = currentDateTime;
            blinkingItems = new Blinking[0];
            Descriptors = descriptors.ToArray();
            DispatcherItems = dispatcherItems.ToArray();
            DispatcherAdditionalItems =dispatcherAdditionalItems.ToArray();
            TelerailState = telerailState;
            CPZState = cpzState;
            PauseState = currentPauseState;
            SpeedMultiplier = speedMultiplier;
            KnownTrainIDs = trainIDs.ToArray();
        }

        /// <summary>
        /// Works like the other public constructor but also carries the given blinking items.
        /// </summary>
        public SetupDataPacket(Image panelimage, List<Engineering> engineeringworks, List<TrainCurrent> trainscurrent,
            List<TrainUpcoming> trainsupcoming, List<Blinking> blinkingitems, List<Rectangle> hitpointrectangles, List<TrainDescriptors> descriptors,
            List<DispatcherItem> dispatcherItems, List<DispatcherAdditional> dispatcherAdditionalItems, CommSystemUpdate telerailState, CommSystemLocationUpdate cpzState, List<string> trainIDs,
            DateTime currentDateTime, bool currentPauseState, float speedMultiplier)
        {
            PanelImage = panelimage;
            EngineeringWorks = engineeringworks.ToArray();
            TrainsCurrent = trainscurrent.ToArray();
            TrainsUpcoming = trainsupcoming.ToArray();
            blinkingItems = blinkingitems.ToArray();
            HitPointRectangles = hitpointrectangles.ToArray();
            SimDateTime = currentDateTime;
            Descriptors = descriptors.ToArray();
            DispatcherItems = dispatcherItems.ToArray();
            DispatcherAdditionalItems = dispatcherAdditionalItems.ToArray();
            PauseState = currentPauseState;
            TelerailState = telerailState;
            CPZState = cpzState;
            SpeedMultiplier = speedMultiplier;
            KnownTrainIDs = trainIDs.ToArray();
        }

        public CommSystemLocationUpdate CPZState { get; protected set; }

        public bool PauseState { get; protected set; }

        public DateTime SimDateTime { get; protected set; }

        public CommSystemUpdate TelerailState { get; protected set; }

        public float SpeedMultiplier { get; protected set; }

        public Engineering[] EngineeringWorks { get; protected set; }

        public Rectangle[] HitPointRectangles { get; protected set; }

        public Image PanelImage { get; protected set; }

        public TrainCurrent[] TrainsCurrent { get; protected set; }

        public TrainUpcoming[] TrainsUpcoming { get; protected set; }

        public TrainDescriptors[] Descriptors { get; protected set; }

        public Common.Multiplayer.MPTypes.DispatcherItem[] DispatcherItems { get; protected set; }

        public Common.Multiplayer.MPTypes.DispatcherAdditional[] DispatcherAdditionalItems { get; protected set; }

        public string[] KnownTrainIDs { get; protected set; }

        #region INetworkPacket Members

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            // The variable length is reused: after each block, the next block's count is read into
            // it with Read(out length), since Serialize writes each count just before its items.
            PanelImage = stream.ReadBitmap();
            int length = stream.ReadInt();
            List<Engineering> engineeringWorks = new List<Engineering>();
            for (int index = 0; index < length; index++)
            {
                Engineering eng = new Engineering();
                eng.active = stream.ReadBool();
                eng.date = stream.ReadDateTime();
                eng.end = stream.ReadDateTime();
                // The enum travels as its int value, matching the cast in Serialize.
                eng.engineeringType = (Engineering.EngType)stream.ReadInt();
                eng.location = stream.ReadString();
                eng.start = stream.ReadDateTime();
                eng.type = stream.ReadString();
                engineeringWorks.Add(eng);
            }
            EngineeringWorks = engineeringWorks.ToArray();
            stream.Read(out length);

            List<TrainCurrent> trainsCurrent = new List<TrainCurrent>();
            for (int index = 0; index < length; index++)
            {
                TrainCurrent trn = new TrainCurrent();
                trn.delay = stream.ReadInt();
                trn.destination = stream.ReadString();
                trn.directionInfo = stream.ReadString();
                trn.isElectric = stream.ReadBool();
                trn.location = stream.ReadString();
                trn.nextStop = stream.ReadString();
                trn.trainID = stream.ReadString();
                trn.type = stream.ReadString();
                trainsCurrent.Add(trn);
            }
            TrainsCurrent = trainsCurrent.ToArray();
            stream.Read(out length);

            List<TrainUpcoming> trainsUpcoming = new List<TrainUpcoming>();
            for (int index = 0; index < length; index++)
            {
                TrainUpcoming trn = new TrainUpcoming();
                trn.ETA = stream.ReadString();
                trn.from = stream.ReadString();
                trn.isElectric = stream.ReadBool();
                trn.status = stream.ReadString();
                trn.time = stream.ReadDateTime();
                trn.trainID = stream.ReadString();
                trn.type = stream.ReadString();
                trainsUpcoming.Add(trn);
            }
            TrainsUpcoming = trainsUpcoming.ToArray();
            stream.Read(out length);

            List<Blinking> blinkItems = new List<Blinking>();
            for (int index = 0; index < length; index++)
            {
                Blinking item = new Blinking();
                // Each blinking item carries two parameter arrays in the PanelUpdatePacket
                // encoding, A before B; a negative count on the wire leaves that array null.
                item.A = PanelUpdatePacket.ReadParams(stream);
                item.B = PanelUpdatePacket.ReadParams(stream);
                item.id = stream.ReadString();
                item.location = stream.ReadPoint();
                item.treeName = stream.ReadString();
                blinkItems.Add(item);
            }
            blinkingItems = blinkItems.ToArray();
            stream.Read(out length);

            List<Rectangle> hitPointRectangles = new List<Rectangle>();
            for (int index = 0; index < length; index++)
            {
                hitPointRectangles.Add(stream.ReadRectangle());
            }
            HitPointRectangles = hitPointRectangles.ToArray();
            stream.Read(out length);

            List<TrainDescriptors> descriptors = new List<TrainDescriptors>();
            for (int index = 0; index < length; index++)
            {
                TrainDescriptors td = new TrainDescriptors();
                td.index = stream.ReadInt();
                td.ID = stream.ReadString();
                td.value = stream.ReadString();
                descriptors.Add(td);
            }
            Descriptors = descriptors.ToArray();
            stream.Read(out length);

            List<DispatcherItem> dispatcherItems = new List<DispatcherItem>();
            for (int index = 0; index < length; index++)
            {
                DispatcherItem di = new DispatcherItem();
                di.arrive = stream.ReadDateTime();
                // The column is a single byte on the wire, so only enum values from 0 to 255
                // survive the round trip.
                di.column = (DispatcherColumn)stream.ReadByte();
                di.delay = stream.ReadInt();
                di.delayLocation = stream.ReadString();
                di.depart = stream.ReadDateTime();
                di.index = stream.ReadInt();
                di.location = stream.ReadString();
                di.strikeThrough = stream.ReadBool();
                di.trainID = stream.ReadString();
                dispatcherItems.Add(di);
            }
            DispatcherItems = dispatcherItems.ToArray();
            stream.Read(out length);

            List<DispatcherAdditional> dispatcherAdditionalItems = new List<DispatcherAdditional>();
            for (int index = 0; index < length; index++)
            {
                DispatcherAdditional di = new DispatcherAdditional();
                di.index = stream.ReadInt();
                di.future = stream.ReadInt();
                di.past = stream.ReadInt();
                di.line0 = stream.ReadString();
                di.line1 = stream.ReadString();
                dispatcherAdditionalItems.Add(di);
            }
            DispatcherAdditionalItems = dispatcherAdditionalItems.ToArray();


            // The values are read in stream order: two train IDs, the state as a long, two
            // channels as shorts, then two flags. They are then passed to the constructor in its
            // own order, channels first. Serialize writes the channels from
            // TelerailState.ChannelLeft and ChannelRight, and the later fields only line up if
            // those go out as shorts.
            string trainIDLeft = stream.ReadString(), trainIDRight = stream.ReadString();
            CommElements state = (CommElements)stream.ReadLong();
            short channelLeft = stream.ReadShort(), channelRight = stream.ReadShort();
            bool blinkingSeeking = stream.ReadBool(), incomingAlarm = stream.ReadBool();
            TelerailState = new CommSystemUpdate(channelLeft,channelRight,trainIDLeft,trainIDRight,blinkingSeeking,incomingAlarm,state);

            // Both counts come before both lists; for example, two active entries and one blinking
            // entry arrive as 2, 1, active0, active1, blinking0.
            int activeCount = stream.ReadInt();
            int blinkingCount = stream.ReadInt();
            List<string> active = new List<string>();
            List<string> blinking = new List<string>();
            string entry;
            for (int index = 0; index < activeCount; index++) { stream.Read(out entry); active.Add(entry); }
            for (int index = 0; index < blinkingCount; index++) { stream.Read(out entry); blinking.Add(entry); }
            CPZState = new CommSystemLocationUpdate(active.ToArray(), blinking.ToArray());


            stream.Read(out length);
            List<string> knownTrainIDs = new List<string>();
            for (int index = 0; index < length; index++) knownTrainIDs.Add(stream.ReadString());
            KnownTrainIDs = knownTrainIDs.ToArray();

            // The clock values close the stream; SpeedMultiplier is read as a float here, while
            // SimTimePacket carries its multiplier as a double.
            SimDateTime = stream.ReadDateTime();
            PauseState = stream.ReadBool();
            SpeedMultiplier = stream.ReadFloat();
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            // The as cast hands an Image that is not a Bitmap to Write as null.
            stream.Write(PanelImage as System.Drawing.Bitmap);
            // Each array below is written as its Length followed by its elements, so every array
            // must be non-null at this point.
            stream.Write(EngineeringWorks.Length);
            foreach (Engineering eng in EngineeringWorks)
            {
                stream.Write(eng.active);
                stream.Write(eng.date);
                stream.Write(eng.end);
                // Stored as its int value; Deserialize casts it back to the enum.
                stream.Write((int)eng.engineeringType);
                stream.Write(eng.location);
                stream.Write(eng.start);
                stream.Write(eng.type);
            }
            
            stream.Write(TrainsCurrent.Length);
            foreach (TrainCurrent trn in TrainsCurrent)
            {
                stream.Write(trn.delay);
                stream.Write(trn.destination);
                stream.Write(trn.directionInfo);
                stream.Write(trn.isElectric);
                stream.Write(trn.location);
                stream.Write(trn.nextStop);
                stream.Write(trn.trainID);
                stream.Write(trn.type);
            }

            stream.Write(TrainsUpcoming.Length);
            foreach (TrainUpcoming trn in TrainsUpcoming)
            {
                stream.Write(trn.ETA);
                stream.Write(trn.from);
                stream.Write(trn.isElectric);
                stream.Write(trn.status);
                stream.Write(trn.time);
                stream.Write(trn.trainID);
                stream.Write(trn.type);
            }

            // Written from the private field; the first public constructor leaves it empty, so
            // packets built that way always send a count of 0 here.
            stream.Write(blinkingItems.Length);
            foreach (Blinking item in blinkingItems)
            {
                PanelUpdatePacket.WriteParams(item.A, stream);
                PanelUpdatePacket.WriteParams(item.B, stream);
                stream.Write(item.id);
                stream.Write(item.location);
                stream.Write(item.treeName);
            }

            stream.Write(HitPointRectangles.Length);
            foreach (Rectangle rect in HitPointRectangles)
            {
                stream.Write(rect);
            }

            stream.Write(Descriptors.Length);
            foreach (TrainDescriptors td in Descriptors)
            {
                stream.Write(td.index);
                stream.Write(td.ID);
                stream.Write(td.value);
            }

            stream.Write(DispatcherItems.Length);
            foreach (DispatcherItem di in DispatcherItems)
            {
                stream.Write(di.arrive);
                // Narrowed to a byte, matching the ReadByte in Deserialize.
                stream.Write((byte)di.column);
                stream.Write(di.delay);
                stream.Write(di.delayLocation);
                stream.Write(di.depart);
                stream.Write(di.index);
                stream.Write(di.location);
                stream.Write(di.strikeThrough);
                stream.Write(di.trainID);
            }

            stream.Write(DispatcherAdditionalItems.Length);
            foreach (DispatcherAdditional di in DispatcherAdditionalItems)
            {
                stream.Write(di.index);
                stream.Write(di.future);
                stream.Write(di.past);
                stream.Write(di.line0);
                stream.Write(di.line1);
            }

            // Written in the order Deserialize reads: train IDs, the state widened to long, the
            // channels, then the seeking and incoming-alarm flags.
            stream.Write(TelerailState.TrainIDLeft); stream.Write(TelerailState.TrainIDRight);
            stream.Write((long)TelerailState.State);
            stream.Write(TelerailState.ChannelLeft); stream.Write(TelerailState.ChannelRight);
            stream.Write(TelerailState.BlinkingSeeking); stream.Write(TelerailState.BlinkingIncomingAlarm);

            // Both lengths go out before any entry, so Deserialize can read the two counts first.
            stream.Write(CPZState.Active.Length);
            stream.Write(CPZState.Blinking.Length);
            for (int index = 0; index < CPZState.Active.Length; index++) stream.Write(CPZState.Active[index]);
            for (int index = 0; index < CPZState.Blinking.Length; index++) stream.Write(CPZState.Blinking[index]);

            stream.Write(KnownTrainIDs.Length);
            foreach (string id in KnownTrainIDs) stream.Write(id);

            // These three fixed-size values end the packet and have no count before them.
            stream.Write(SimDateTime);
            stream.Write(PauseState);
            stream.Write(SpeedMultiplier);
        }
        #endregion
    }
}
