/*
 * Keeps a local copy of simulation state that callers push in through its Set, Add and Process
 * methods: trains, engineering work, train descriptors, dispatcher columns, sim time, crossing
 * groups and known train IDs. After most changes it raises the matching event so listeners can
 * refresh. Other methods store nothing and only forward their arguments to an event, as for
 * telerail, convo buttons, tile UI, train choice and client descriptors. Collections are created
 * lazily by their properties, several of them under one shared lock. SetCrossingData fills the
 * crossing lookups that CrossingGroupType and CrossingsByStation later read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using Common.Network.Packets;
using static Common.Multiplayer.MPTypes;

namespace Common.Multiplayer
{
    public class SlaveTransceiver
    {
        /// <summary>
        /// Shared by the lazy getters of the descriptor, dispatcher, blinking, train and
        /// engineering collections. It covers only creating each collection; callers read and write
        /// the returned object after the lock is released.
        /// </summary>
        private object locker = new object();

        #region Events/Triggers

        /// <summary>
        /// Every event is raised synchronously on the thread that calls the matching method, after
        /// a null check, so an event with no subscribers is skipped.
        /// </summary>
        public event UpcomingTrainsChanged onUpcomingTrainsChanged;
        public event CurrentTrainsChanged onCurrentTrainsChanged;
        public event CommStringAdded onCommStringAdded;
        public event EngineeringChanged onEngineeringChanged;
        public event TrainDescriptorsChanged onTrainDescriptorsChanged;
        public event DispatcherItemsChanged onDispatcherItemsChanged;
        public event SimTimeChanged onSimTimeChanged;
        public event TelerailChanged onTelerailChanged;
        public event TelerailCommand onTelerailCommand;
        public event ConvoButtonAdd onConvoButtonAdd;
        public event ConvoButtonsClear onConvoButtonsClear;
        public event CommLocationCommandSent onCommLocationCommandSent;
        public event TrainChosen onTrainChosen;
        public event TileUI onTileUI;
        public event ClientDescriptorChange onClientDescriptorChange;

        #endregion

        #region Collections

        /// <summary>
        /// Outer key is the train index, inner key the descriptor ID, and the value is the
        /// descriptor text; inside this class it is written only by SetDescriptor.
        /// </summary>
        private Dictionary<int, Dictionary<string, string>> Descriptors
        {
            get
            {
                lock (locker)
                {
                    if (descriptors == null)
                        descriptors = new Dictionary<int, Dictionary<string, string>>();

                    return descriptors;
                }
            }
        }
        /// <summary>
        /// Dispatcher entries grouped by index; being private, it changes only through the two
        /// SetDispatcherItems overloads.
        /// </summary>
        private Dictionary<int, List<DispatcherItem>> DispatcherItems
        {
            get
            {
                lock (locker)
                {
                    if (dispatcherItems == null)
                        dispatcherItems = new Dictionary<int, List<DispatcherItem>>();

                    return dispatcherItems;
                }
            }
        }
        public Dictionary<string, Blinking> BlinkingItems
        {
            get
            {
                lock (locker)
                {
                    if (blinkingItems == null)
                        blinkingItems = new Dictionary<string, Blinking>();

                    return blinkingItems;
                }
            }
        }
        public Dictionary<string, Blinking> BlinkedItems
        {
            get
            {
                lock (locker)
                {
                    if (blinkedItems == null)
                        blinkedItems = new Dictionary<string, Blinking>();

                    return blinkedItems;
                }
            }
        }
        /// <summary>
        /// Created lazily without taking the lock, unlike the train collections; SetHitpoints
        /// replaces its contents wholesale.
        /// </summary>
        public List<Rectangle> HitRects
        {
            get
            {
                if (hitRects == null)
                    hitRects = new List<Rectangle>();

                return hitRects;
            }
        }
        public List<TrainUpcoming> UpcomingTrains
        {
            get
            {
                lock (locker)
                {
                    if (upcomingTrains == null)
                        upcomingTrains = new List<TrainUpcoming>();

                    return upcomingTrains;
                }
            }
        }
        public List<TrainCurrent> CurrentTrains
        {
            get
            {
                lock (locker)
                {
                    if (currentTrains == null)
                        currentTrains = new List<TrainCurrent>();

                    return currentTrains;
                }
            }
        }
        public List<Engineering> EngineeringWork
        {
            get
            {
                lock (locker)
                {
                    if (engineeringWork == null)
                        engineeringWork = new List<Engineering>();

                    return engineeringWork;
                }
            }
        }

        #endregion

        #region Train Data

        private Dictionary<int, Dictionary<string, string>> descriptors;
        private Dictionary<int, List<DispatcherItem>> dispatcherItems;

        private Dictionary<string, Blinking> blinkingItems;
        private Dictionary<string, Blinking> blinkedItems;
        private List<Rectangle> hitRects;
        private List<TrainUpcoming> upcomingTrains;
        private List<TrainCurrent> currentTrains;
        private List<Engineering> engineeringWork;
        /// <summary>
        /// Per-index dispatcher settings, also reachable through DispatcherProps. The per-index
        /// setter stores the caller's object, while the bulk setter builds fresh objects and copies
        /// four fields into them.
        /// </summary>
        public Dictionary<int, DispatcherProperties> dispatcherProps;
        /// <summary>
        /// Snapshot returned by InitialTelerail; null until SetInitialTelerail runs.
        /// </summary>
        private CommSystemUpdate commSystemUpdate;

        #endregion

        #region Telecrossing Data

            /// <summary>
            /// Holds one entry per Group element seen by SetCrossingData. Entries are only
            /// appended, so a second call adds its groups after those of the first call.
            /// </summary>
            private List<MPCrossingGroup> crossingGroups;
        public List<MPCrossingGroup> CrossingGroups
        {
            get
            {
                if (crossingGroups == null)
                    crossingGroups = new List<MPCrossingGroup>();

                return crossingGroups;
            }
        }

            /// <summary>
            /// Maps a group name to its crossing type. The first type stored for a name is kept,
            /// and later groups with the same name do not change it.
            /// </summary>
            private Dictionary<string, CrossingType> crossingTypes;
            private Dictionary<string, CrossingType> CrossingTypes
            {
                get
                {
                    if (crossingTypes == null)
                        crossingTypes = new Dictionary<string, CrossingType>();

                    return crossingTypes;
                }
            }

            /// <summary>
            /// Returns Aki for a null or empty name, or for a name SetCrossingData never stored, so
            /// callers always get a value. A group that SetCrossingData stored with its Ahob
            /// default reports Ahob here.
            /// </summary>
            public CrossingType CrossingGroupType(string group)
            {
                if (string.IsNullOrEmpty(group)) return CrossingType.Aki;
                if (!CrossingTypes.ContainsKey(group)) return CrossingType.Aki;

                CrossingType result = CrossingType.Aki;
                try
                {
                    result = CrossingTypes[group];
                }
                catch { result = CrossingType.Aki; }

                return result;
            }

        #endregion

        #region Control Desk Data

            /// <summary>
            /// Only ProcessTrainIDUpdate fills and trims this list, and it skips IDs already
            /// present, so each ID appears once as long as no other code adds to it.
            /// </summary>
            private List<string> knownTrainIDs;
            public List<string> KnownTrainIDs
            {
                get
                {
                    if (knownTrainIDs == null)
                        knownTrainIDs = new List<string>();

                    return knownTrainIDs;
                }
            }

        #endregion

        #region Setters

        #region UpcomingTrains

        /// <summary>
        /// Replaces the whole list before notifying, so handlers read the new set through
        /// CurrentTrains; the event itself carries no data. SetUpcomingTrains and
        /// SetEngineeringData follow the same pattern.
        /// </summary>
        public void SetCurrentTrains(IEnumerable<TrainCurrent> items)
        {
            CurrentTrains.Clear();
            CurrentTrains.AddRange(items);
            if (onCurrentTrainsChanged != null) onCurrentTrainsChanged();
        }
        public void SetUpcomingTrains(IEnumerable<TrainUpcoming> items)
        {
            UpcomingTrains.Clear();
            UpcomingTrains.AddRange(items);
            if (onUpcomingTrainsChanged != null) onUpcomingTrainsChanged();
        }
        /// <summary>
        /// Stores nothing: the item reaches listeners only through the event, so a subscriber added
        /// later misses earlier items.
        /// </summary>
        public void AddCommString(Communication item)
        {
            if (onCommStringAdded != null) onCommStringAdded(item);
        }
        public void SetEngineeringData(IEnumerable<Engineering> items)
        {
            EngineeringWork.Clear();
            EngineeringWork.AddRange(items);
            if (onEngineeringChanged != null) onEngineeringChanged();
        }
        /// <summary>
        /// Replaces the rectangles without raising any event, so readers see the change only on
        /// their next read of HitRects.
        /// </summary>
        public void SetHitpoints(IEnumerable<Rectangle> items)
        {
            HitRects.Clear();
            HitRects.AddRange(items);
        }

        #endregion

        #region Descriptors

        /// <summary>
        /// Inserts or overwrites, then raises the event with the same arguments in both cases, so
        /// listeners cannot tell a new descriptor from a changed one. Example: SetDescriptor(3,
        /// "A", "x") followed by SetDescriptor(3, "A", "y") leaves Descriptors[3]["A"] as "y" and
        /// raises the event twice.
        /// </summary>
        public void SetDescriptor(int index, string ID, string value)
        {
            if (!Descriptors.ContainsKey(index))
                Descriptors.Add(index, new Dictionary<string, string>());

            if (!Descriptors[index].ContainsKey(ID))
            {
                Descriptors[index].Add(ID, value);
                if (onTrainDescriptorsChanged != null) onTrainDescriptorsChanged(index, ID, value);
            }
            else
            {
                Descriptors[index][ID] = value;
                if (onTrainDescriptorsChanged != null) onTrainDescriptorsChanged(index, ID, value);
            }
        }
        /// <summary>
        /// Flattens the nested dictionary into one TrainDescriptors per index and ID, building a
        /// new list on each read. Example: index 1 with IDs a and b, plus index 2 with ID c, gives
        /// three entries, in dictionary enumeration order.
        /// </summary>
        public List<TrainDescriptors> DescriptorsAsList
        {
            get
            {
                List<TrainDescriptors> result = new List<TrainDescriptors>();
                foreach (KeyValuePair<int, Dictionary<string, string>> item in Descriptors)
                    foreach (KeyValuePair<string, string> desc in item.Value)
                        result.Add(new TrainDescriptors(item.Key, desc.Key, desc.Value));

                return result;
            }
        }

        #endregion

        #region Dispatcher Items

        public Dictionary<int, DispatcherProperties> DispatcherProps
        {
            get
            {
                return dispatcherProps ?? (dispatcherProps = new Dictionary<int, DispatcherProperties>());
            }
        }
        /// <summary>
        /// Replaces the items and properties of one index, then raises the event with that index;
        /// other indexes are left untouched.
        /// </summary>
        public void SetDispatcherItems(int index, DispatcherItem[] data, DispatcherProperties props)
        {
            if (!DispatcherItems.ContainsKey(index))
                DispatcherItems.Add(index, new List<DispatcherItem>());

            if (!DispatcherProps.ContainsKey(index))
                DispatcherProps.Add(index, new DispatcherProperties());

            // Overwrites the placeholder added just above, so the entry ends up as the caller's
            // props object itself.
            DispatcherProps[index] = props;

            DispatcherItems[index].Clear();
            DispatcherItems[index].AddRange(data);

            if (onDispatcherItemsChanged != null) onDispatcherItemsChanged(index);
        }
        /// <summary>
        /// Returns a new list, so callers may change it without touching stored data; an unknown
        /// index yields an empty list.
        /// </summary>
        public List<DispatcherItem> GetDispatcherItems(int index)
        {
            List<DispatcherItem> result = new List<DispatcherItem>();
            if (DispatcherItems.ContainsKey(index))
                result.AddRange(DispatcherItems[index]);

            return result;
        }

        /// <summary>
        /// Rebuilds every index from scratch and raises no event. Items are grouped by their own
        /// index field: items with indexes 0, 0 and 2 give key 0 with two items and key 2 with one.
        /// </summary>
        public void SetDispatcherItems(DispatcherItem[] items, DispatcherAdditional[] additional)
        {
            DispatcherItems.Clear();
            DispatcherProps.Clear();

            foreach (DispatcherItem item in items)
            {
                if (!DispatcherItems.ContainsKey(item.index))
                    DispatcherItems.Add(item.index, new List<DispatcherItem>());

                DispatcherItems[item.index].Add(item);
            }

            // Each record creates or reuses the DispatcherProperties for its index and copies four
            // fields into it; a later record for the same index overwrites those fields. An index
            // that has items but no record gets no properties entry.
            foreach (DispatcherAdditional item in additional)
            {
                if (!DispatcherProps.ContainsKey(item.index))
                    DispatcherProps.Add(item.index, new DispatcherProperties());

                DispatcherProps[item.index].future = item.future;
                DispatcherProps[item.index].past = item.past;
                DispatcherProps[item.index].line0 = item.line0;
                DispatcherProps[item.index].line1 = item.line1;
            }
        }
        /// <summary>
        /// Copies the same way as the index-only overload, but keeps only items whose column
        /// matches.
        /// </summary>
        public List<DispatcherItem> GetDispatcherItems(int index, DispatcherColumn column)
        {
            List<DispatcherItem> result = new List<DispatcherItem>();
            if (DispatcherItems.ContainsKey(index))
                result.AddRange(DispatcherItems[index].FindAll(d => d.column == column));

            return result;
        }

        #endregion

        #region Simulation Time

        public DateTime Time { get; set; }
        public void SetTime(DateTime time)
        {
            Time = time;
            if (onSimTimeChanged != null) onSimTimeChanged(Time);
        }

        #endregion

        #region Telerail

        /// <summary>
        /// Only forwards the state to listeners and stores nothing, so InitialTelerail does not
        /// change.
        /// </summary>
        public void SetTelerail(string TrainIDLeft, string TrainIDRight, int ChannelLeft, int ChannelRight, bool BlinkingSeeking, bool IncomingAlarm, CommElements State)
        {
            if(onTelerailChanged != null) onTelerailChanged(TrainIDLeft, TrainIDRight, ChannelLeft, ChannelRight, BlinkingSeeking, IncomingAlarm, State);
        }
        private void TelerailCommand(CommSystemCommand command)
        {
            if (onTelerailCommand != null) onTelerailCommand(command);
        }
        /// <summary>
        /// Wraps the element in a CommSystemCommand and raises onTelerailCommand through the
        /// private overload.
        /// </summary>
        public void TelerailCommand(CommElements command)
        {
            TelerailCommand(new CommSystemCommand(command));
        }
        public CommSystemUpdate InitialTelerail
        {
            get { return commSystemUpdate; }
        }
        public void SetInitialTelerail(CommSystemUpdate commSystemUpdate)
        {
            this.commSystemUpdate = commSystemUpdate;
        }

        #endregion

        #region ConvoButtons

        /// <summary>
        /// Pass-through to listeners: no list of buttons is kept, so ClearConvoButtons likewise
        /// only signals.
        /// </summary>
        public void AddConvoButton(ConvoButton button)
        {
            if (onConvoButtonAdd != null)
                onConvoButtonAdd(button);
        }
        public void ClearConvoButtons()
        {
            if (onConvoButtonsClear != null)
                onConvoButtonsClear();
        }
        public void SendCommLocationCommand(string command)
        {
            if (onCommLocationCommandSent != null)
                onCommLocationCommandSent(command);
        }
        #endregion

        #region Telecrossings

        /// <summary>
        /// Parses both XML strings. For each Group element in the first, it builds an
        /// MPCrossingGroup whose type comes from the Entry with the same name in the second, then
        /// indexes the group under both of its station areas. Results are added to the existing
        /// collections, which are never cleared here. Malformed XML makes LoadXml throw before
        /// anything is added.
        /// </summary>
        public void SetCrossingData(string crossingData, string boxData)
        {
            XmlDataDocument xgDoc = new XmlDataDocument();
            // A null resolver keeps the parser from fetching external resources referenced by the
            // input, such as DTDs.
            xgDoc.XmlResolver = null;
            xgDoc.LoadXml(crossingData);
            XmlDataDocument boxDoc = new XmlDataDocument();
            boxDoc.XmlResolver = null;
            boxDoc.LoadXml(boxData);

            XmlNodeList xgroups = xgDoc.GetElementsByTagName("Group");    // and everytime you find one
            foreach (XmlNode xgroup in xgroups)
            {
                // If a Group lacks any of these four attributes, .Value throws
                // NullReferenceException and the loop ends, with earlier groups already added.
                string name = xgroup.Attributes["id"].Value;
                string areaL = xgroup.Attributes["areaL"].Value;
                string areaR = xgroup.Attributes["areaR"].Value;
                string desc = xgroup.Attributes["desc"].Value;
                // Ahob stays when no Entry matches or when the type text does not parse.
                CrossingType ctype = CrossingType.Ahob;

                XmlNode boxCross = null;
                // Scans every Entry for each group. The first Entry whose name equals the group id
                // wins, and entries without a name are skipped.
                foreach (XmlNode entry in boxDoc.GetElementsByTagName("Entry"))
                {
                    XmlAttribute entryName = entry.Attributes["name"];
                    if (entryName != null && entryName.Value == name)
                    {
                        boxCross = entry;
                        break;
                    }
                }
                if (boxCross != null)
                {
                    // This read sits outside the try, so a matching Entry without a type attribute
                    // throws.
                    string typeString = boxCross.Attributes["type"].Value;
                    try
                    {
                        // The parse is case-insensitive and trims the text first, so " aki "
                        // matches the Aki member.
                        ctype = (CrossingType)Enum.Parse(typeof(CrossingType), typeString.Trim(), true);
                    }
                    catch (Exception)
                    {
                        // it doesn't matter. AHOB it is.
                    }
                }

                MPCrossingGroup newG = new MPCrossingGroup(name, areaL, areaR, desc, ctype);
                CrossingGroups.Add(newG);

                // Add crossing type information (Aki, ahob, ...)
                if (!CrossingTypes.ContainsKey(name))
                    CrossingTypes.Add(name, ctype);

                // make left and right lists for quick access later
                if (!String.IsNullOrEmpty(areaL))
                {
                    if (!CrossingsByStation.ContainsKey(areaL))
                        CrossingsByStation.Add(areaL, new List<MPCrossingWO.DisplayUnit>());

                    // Trim strips any leading or trailing k, m and space characters, so a desc of
                    // "12.5 km" shows as "12.5". A group with both areas set appears under both
                    // stations.
                    CrossingsByStation[areaL].Add(new MPCrossingWO.DisplayUnit(newG.Name, desc.Trim(new char[] { 'k', 'm', ' ' })));
                }
                if (!String.IsNullOrEmpty(areaR))
                {
                    if (!CrossingsByStation.ContainsKey(areaR))
                        CrossingsByStation.Add(areaR, new List<MPCrossingWO.DisplayUnit>());

                    CrossingsByStation[areaR].Add(new MPCrossingWO.DisplayUnit(newG.Name, desc.Trim(new char[] { 'k', 'm', ' ' })));
                }
            }
        }

        #endregion

        #region ControlDesk

        /// <summary>
        /// Maps a station area name to the display units of crossings on its left or right;
        /// SetCrossingData fills it.
        /// </summary>
        private Dictionary<string, List<MPCrossingWO.DisplayUnit>> crossingsByStation;
        public Dictionary<string, List<MPCrossingWO.DisplayUnit>> CrossingsByStation
        {
            get
            {
                return crossingsByStation ?? (crossingsByStation = new Dictionary<string, List<MPCrossingWO.DisplayUnit>>());
            }
        }

        public void ChooseTrain(string buttonID, string guid)
        {
            if (onTrainChosen != null) onTrainChosen(buttonID, guid);
        }
        /// <summary>
        /// Add and Update both append only IDs not yet known and never remove any. Remove drops the
        /// first occurrence of each listed ID and ignores unknown ones. Any other action changes
        /// nothing.
        /// </summary>
        public void ProcessTrainIDUpdate(Common.Network.EventArgs.TrainIDListUpdateEventArgs e)
        {
            switch (e.Action)
            {
                case TrainIDListUpdatePacket.TrainIDListAction.Add:
                    foreach (string ID in e.TrainIDs)
                        if (!KnownTrainIDs.Contains(ID))
                            KnownTrainIDs.Add(ID);
                    break;

                case TrainIDListUpdatePacket.TrainIDListAction.Remove:
                    foreach (string ID in e.TrainIDs)
                        KnownTrainIDs.Remove(ID);
                    break;

                case TrainIDListUpdatePacket.TrainIDListAction.Update:
                    foreach (string ID in e.TrainIDs)
                        if (!KnownTrainIDs.Contains(ID))
                            KnownTrainIDs.Add(ID);

                    break;
            }
        }
        public void UpdateTileUI(List<string> tileButtons, List<string> groupButtons, bool RouteReleaseActivated, bool RouteRevokeActivated, bool AllowedToCatenaryLessTrack, bool ViaRouteActivated, bool OverlapRouteReleaseActivated)
        {
            if (onTileUI != null) onTileUI(tileButtons, groupButtons, RouteReleaseActivated, RouteRevokeActivated, AllowedToCatenaryLessTrack, ViaRouteActivated, OverlapRouteReleaseActivated);
        }
        /// <summary>
        /// Packs the two coordinates into a Point for listeners and stores nothing.
        /// </summary>
        public void UpdateDescriptor(int X, int Y, string value)
        {
            if (onClientDescriptorChange != null) onClientDescriptorChange(new Point(X, Y), value);
        }

        #endregion

        #endregion
    }
}
