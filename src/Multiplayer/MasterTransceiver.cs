/*
 * Keeps shared multiplayer display state (blinking items, train descriptors, dispatcher lists,
 * engineering and train lists, vector train and block IDs, and per-name caches of track objects)
 * and turns each change into an event for whatever code subscribes. Most setters first check
 * Enabled, which only the constructor sets, and they store the new data before raising the
 * matching event so handlers see the updated collections. Changes are filtered before they go out:
 * a hash comparison for current trains, field comparison for vector IDs, and Equals against a
 * per-name cache for track objects. Two batching schemes exist. Begin/EndCollectPanelUpdates
 * gathers Draw calls into one event, and the nestable Begin/EndCollectTileUpdates gathers
 * track-object changes into one bulk event.
 */
namespace Common.Multiplayer
{
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using Helpers;
using Network;
using Network.Packets;
using SCO;
using TileTypes;
using VectorUI;

    public class MasterTransceiver
    {
        /// <summary>
        /// Events without an initializer stay null until something subscribes, so every raise of
        /// them is guarded by a null check. The events initialized with an empty delegate (ZNP801,
        /// bulk, magnet and collar) are raised directly without a check.
        /// </summary>
        public event CommunicationDataUpdate onCommunicationDataUpdate;
        public event PanelDataUpdate onPanelDataUpdate;
        public event SuperPanelDataUpdate onSuperPanelDataUpdate;
        public event EngineeringUpdate onEngineeringUpdate;
        public event CurrentTrainsUpdate onCurrentTrainsUpdate;
        public event UpcomingTrainsUpdate onUpcomingTrainsUpdate;
        public event BlinkUpdate onBlinkUpdate;
        public event DescriptorUpdate onDescriptorUpdate;
        public event DispatcherUpdate onDispatcherItemsUpdate;
        public event TelerailUpdate onTelerailUpdate;
        public event GroupBtnUpdate onGroupButtonUpdate;
        public event TelerailCommandReceived onTelerailCommandReceived;
        public event ConvoButtonsReadyToSend onConvoButtonsReadyToSend;
        public event LocationPanelStateReadyToSend onLocationPanelStateReadyToSend;
        public event RequestTrainChoices onRequestTrainChoices;
        public event KnownTrainIDChange onKnownTrainIDChange;
        public event VectorTrainIDChange onVectorTrainIDChange;
        public event VectorBlockIDChange onVectorBlockIDChange;
        public event VectorTileChange onVectorTileChange;
        public event OnMultiTileUpdate onMultiTileChange;
        public event OnRequestTileDataToSend onRequestDataToSend;
        public event OnZNP801Changed onZNP801Changed = delegate { };
        public event OnUpdateTrack onUpdateTrack;
        public event OnUpdateSwitch onUpdateSwitch;
        public event OnUpdateSignal onUpdateSignal;
        public event OnUpdateDistantSignal onUpdateDistantSignal;
        public event OnUpdateRRCrossing onUpdateRRCrossing;
        public event OnBulkUpdate onBulkUpdate = delegate { };
        public event OnMagnetUpdate onMagnetUpdate = delegate { };
        public event OnCollarUpdate onCollarUpdate = delegate { };

        /// <summary>
        /// Only the constructor sets this. When it is false, most setters and the Begin/End methods
        /// return without storing anything or raising events. Several methods do not consult it,
        /// including Erase, TelerailCommand, SetLocationPanel, RequestSelectTrain, the known-ID and
        /// recent-request methods, UpdateSimObj, UpdateMagnets and UpdateCollar.
        /// </summary>
        private bool enabled;
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
        }

        /// <summary>
        /// Keyed by each blink's id. AddBlinking ignores an id that is already present, so there is
        /// at most one entry per id.
        /// </summary>
        private Dictionary<string, MPTypes.Blinking> blinkingItems;
        private Dictionary<string, MPTypes.Blinking> BlinkingItems
        {
            get
            {
                // The lock covers only the lazy creation of the collection. Reads and writes
                // through the returned object happen outside it, and the other lazily created
                // collections below follow the same pattern.
                lock (this.locker)
                {
                    if (this.blinkingItems == null)
                    {
                        this.blinkingItems = new Dictionary<string, MPTypes.Blinking>();
                    }
                    return this.blinkingItems;
                }
            }
        }

        /// <summary>
        /// The outer key is the index passed to SetDescriptor and the inner key is the descriptor
        /// ID. SetDescriptor creates the inner dictionary the first time an index is used.
        /// </summary>
        private Dictionary<int, Dictionary<string, string>> descriptors;
        private Dictionary<int, Dictionary<string, string>> Descriptors
        {
            get
            {
                lock (this.locker)
                {
                    if (this.descriptors == null)
                    {
                        this.descriptors = new Dictionary<int, Dictionary<string, string>>();
                    }
                    return this.descriptors;
                }
            }
        }

        /// <summary>
        /// For each dispatcher index, this holds the last item array given to SetDispatcherItems.
        /// The matching future, past and line settings live in DispatcherProps under the same
        /// index.
        /// </summary>
        private Dictionary<int, List<MPTypes.DispatcherItem>> dispatcherItems;
        private Dictionary<int, List<MPTypes.DispatcherItem>> DispatcherItems
        {
            get
            {
                lock (this.locker)
                {
                    if (this.dispatcherItems == null)
                    {
                        this.dispatcherItems = new Dictionary<int, List<MPTypes.DispatcherItem>>();
                    }
                    return this.dispatcherItems;
                }
            }
        }
        /// <summary>
        /// Flattens the nested descriptor dictionaries into one entry per (index, ID) pair. For
        /// example, {1: {"A": "x", "B": "y"}} yields (1, A, x) and (1, B, y). The list is rebuilt
        /// on every get, so changing it does not change the stored descriptors.
        /// </summary>
        public List<MPTypes.TrainDescriptors> DescriptorsAsList
        {
            get
            {
                List<MPTypes.TrainDescriptors> tempDesc = new List<MPTypes.TrainDescriptors>();
                foreach (var index in Descriptors)
                {
                    foreach (var item in index.Value)
                    {
                        tempDesc.Add(new MPTypes.TrainDescriptors(index.Key, item.Key, item.Value));
                    }
                }
                return tempDesc;
            }
        }
        /// <summary>
        /// Concatenates the item lists of every dispatcher index in dictionary enumeration order.
        /// The index itself is not added, so callers only see whatever the items carry.
        /// </summary>
        public List<MPTypes.DispatcherItem> DispatcherItemsAsList
        {
            get
            {
                List<MPTypes.DispatcherItem> tempDispatch = new List<MPTypes.DispatcherItem>();
                foreach (var index in DispatcherItems)
                {
                    foreach (MPTypes.DispatcherItem item in index.Value)
                    {
                        tempDispatch.Add(item);
                    }
                }
                return tempDispatch;
            }
        }
        /// <summary>
        /// Builds one entry per dispatcher index from DispatcherProps, copying the future, past,
        /// line0 and line1 values that SetDispatcherItems last stored.
        /// </summary>
        public List<MPTypes.DispatcherAdditional> DispatcherAdditionalItemsAsList
        {
            get
            {
                List<MPTypes.DispatcherAdditional> tempDispatchAdditional = new List<MPTypes.DispatcherAdditional>();
                foreach (var item in DispatcherProps)
                {
                    tempDispatchAdditional.Add(new MPTypes.DispatcherAdditional(item.Key, item.Value.future, item.Value.past, item.Value.line0, item.Value.line1));
                }
                return tempDispatchAdditional;
            }
        }

        private List<Rectangle> hitRects;
        public List<Rectangle> HitRects
        {
            get
            {
                lock (this.locker)
                {
                    if (this.hitRects == null)
                    {
                        this.hitRects = new List<Rectangle>();
                    }
                    return this.hitRects;
                }
            }
        }

        /// <summary>
        /// SetEngineeringWork replaces this list wholesale, and onEngineeringUpdate receives this
        /// stored list itself rather than the array that was passed in.
        /// </summary>
        private List<MPTypes.Engineering> engineering;
        public List<MPTypes.Engineering> Engineering
        {
            get
            {
                lock (this.locker)
                {
                    if (this.engineering == null)
                    {
                        this.engineering = new List<MPTypes.Engineering>();
                    }
                    return this.engineering;
                }
            }
        }

        private List<MPTypes.TrainUpcoming> upcomingTrains;
        public List<MPTypes.TrainUpcoming> UpcomingTrains
        {
            get
            {
                lock (this.locker)
                {
                    if (this.upcomingTrains == null)
                    {
                        this.upcomingTrains = new List<MPTypes.TrainUpcoming>();
                    }
                    return this.upcomingTrains;
                }
            }
        }

        /// <summary>
        /// Besides being replaced by SetCurrentTrains, this list is re-sorted by trainID in place
        /// whenever CurrentTrainsActuallyChanged compares it against an equal-length array.
        /// </summary>
        private List<MPTypes.TrainCurrent> currentTrains;
        public List<MPTypes.TrainCurrent> CurrentTrains
        {
            get
            {
                lock (this.locker)
                {
                    if (this.currentTrains == null)
                    {
                        this.currentTrains = new List<MPTypes.TrainCurrent>();
                    }
                    return this.currentTrains;
                }
            }
        }

        /// <summary>
        /// Lazily created without taking the lock. LoadBanList fills it and WriteBanList saves it.
        /// </summary>
        private BanList bannedUsers;
        public BanList BannedUsers
        {
            get
            {
                if (this.bannedUsers == null)
                {
                    this.bannedUsers = new BanList();
                }
                return this.bannedUsers;
            }
        }
        /// <summary>
        /// DispatcherProps creates the dictionary on first access. The field is public, so outside
        /// code can also read or replace it directly.
        /// </summary>
        public Dictionary<int, MPTypes.DispatcherProperties> dispatcherProps;
        public Dictionary<int, MPTypes.DispatcherProperties> DispatcherProps => dispatcherProps ?? (dispatcherProps = new Dictionary<int, MPTypes.DispatcherProperties>());

        /// <summary>
        /// Guards only the lazy creation of the collections above.
        /// </summary>
        private object locker = new object();
        private System.Security.Cryptography.SHA1 hasher;
        /// <summary>
        /// Draw appends here while collectingPanelUpdates is true. EndCollectPanelUpdates sends the
        /// contents and then empties the list.
        /// </summary>
        private List<MPTypes.PanelUpdate> collectedPanelUpdates = new List<MPTypes.PanelUpdate>();
        private bool collectingPanelUpdates = false;
        private List<string> knownTrainIDs;
        /// <summary>
        /// Filled by SetConvoButton and emptied by SendConvoButtons or ClearConvoButtons.
        /// </summary>
        public List<MPTypes.ConvoButton> bufferedConvoUpdates = new List<MPTypes.ConvoButton>();
        /// <summary>
        /// Maps a train ID to the connections recorded against it by SetRecent. Every access
        /// through the methods below holds recentLock.
        /// </summary>
        private Dictionary<string, List<NetworkManagerConnection>> recentRequests;
        private object recentLock = new object();
        /// <summary>
        /// Each list holds at most one entry per (X, Y) position, because the Update methods modify
        /// an existing entry instead of adding another one.
        /// </summary>
        public List<MPTypes.TrainVectorID> VectorIDs = new List<MPTypes.TrainVectorID>();
        public List<MPTypes.BlockVectorID> BlockIDs = new List<MPTypes.BlockVectorID>();
        /// <summary>
        /// These caches hold the last state seen for each object name. The IsSimObjDifferent
        /// overloads use them to drop updates whose state has not changed.
        /// </summary>
        private Dictionary<string, MPTypes.MPTrack> trackCache = new Dictionary<string, MPTypes.MPTrack>();
        private Dictionary<string, MPTypes.MPSignal> signalCache = new Dictionary<string, MPTypes.MPSignal>();
        private Dictionary<string, MPTypes.MPSwitch> switchCache = new Dictionary<string, MPTypes.MPSwitch>();
        private Dictionary<string, MPTypes.MPDistantSignal> distantSignalCache = new Dictionary<string, MPTypes.MPDistantSignal>();
        private Dictionary<string, MPTypes.MPRRCrossing> crossingCache = new Dictionary<string, MPTypes.MPRRCrossing>();
        /// <summary>
        /// Nesting depth of BeginCollectTileUpdates calls. While it is above zero, UpdateSimObj
        /// stores changes in the bulk lists instead of raising per-object events.
        /// </summary>
        private int tileCollectDepth = 0;
        /// <summary>
        /// These lists hold at most one pending entry per name during a collection, because each
        /// add first removes any earlier entry with the same Name.
        /// </summary>
        private List<MPTypes.MPTrack> BulkUpdateTracks = new List<MPTypes.MPTrack>();
        private List<MPTypes.MPSwitch> BulkUpdateSwitches = new List<MPTypes.MPSwitch>();
        private List<MPTypes.MPSignal> BulkUpdateSignals = new List<MPTypes.MPSignal>();
        private List<MPTypes.MPDistantSignal> BulkUpdateDistantSignals = new List<MPTypes.MPDistantSignal>();
        private List<MPTypes.MPRRCrossing> BulkUpdateRRCrossings = new List<MPTypes.MPRRCrossing>();
        public MasterTransceiver(bool enable)
        {
            enabled = enable;
        }

        /// <summary>
        /// A missing file leaves the ban list as it was, without any error. When the file exists,
        /// BanList.Read parses it from the stream.
        /// </summary>
        public void LoadBanList(string path)
        {
            FileInfo info = new FileInfo(path);
            if (info.Exists)
            {
                using (FileStream stream = new FileStream(path, FileMode.Open))
                {
                    BannedUsers.Read(stream);
                }
            }
        }
        /// <summary>
        /// FileMode.Create overwrites any existing file at the path. The using block disposes the
        /// stream after the explicit Flush and Close.
        /// </summary>
        public void WriteBanList(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                BannedUsers.Write(stream);
                stream.Flush();
                stream.Close();
            }
        }
        public void AddCommunication(MPTypes.Communication item)
        {
            if (this.Enabled)
            {
                this.Update(MPTypes.UpdateType.CommunicationItem, item);
            }
        }
        /// <summary>
        /// Replaces the stored list before calling Update, so the event hands subscribers the new
        /// contents.
        /// </summary>
        public void SetEngineeringWork(MPTypes.Engineering[] items)
        {
            if (this.Enabled)
            {
                this.Engineering.Clear();
                this.Engineering.AddRange(items);
                this.Update(MPTypes.UpdateType.EngineeringList, items);
            }
        }
        public void PlaySoundOnce(string name)
        {
            if (this.Enabled)
            {
                this.Update(MPTypes.UpdateType.SoundPlayOnce, name);
            }
        }
        public void PlaySoundRepeat(string name)
        {
            if (this.Enabled)
            {
                this.Update(MPTypes.UpdateType.SoundPlayRepeat, name);
            }
        }
        public void StopSound(string name)
        {
            if (this.Enabled)
            {
                this.Update(MPTypes.UpdateType.SoundStopPlaying, name);
            }
        }
        /// <summary>
        /// Adds the value or overwrites it. Both branches raise onDescriptorUpdate, so setting the
        /// same value twice still raises two events.
        /// </summary>
        public void SetDescriptor(int index, string ID, string value)
        {
            if (this.Enabled)
            {
                if (!this.Descriptors.ContainsKey(index))
                {
                    this.Descriptors.Add(index, new Dictionary<string, string>());
                }
                if (!this.Descriptors[index].ContainsKey(ID))
                {
                    this.Descriptors[index].Add(ID, value);
                    if (onDescriptorUpdate != null)
                    {
                        onDescriptorUpdate(new MPTypes.TrainDescriptors(index, ID, value));
                    }
                }
                else
                {
                    this.Descriptors[index][ID] = value;
                    if (onDescriptorUpdate != null)
                    {
                        onDescriptorUpdate(new MPTypes.TrainDescriptors(index, ID, value));
                    }
                }
            }
        }
        /// <summary>
        /// Creates the item list and the property record for a new index. It then overwrites all
        /// four properties and replaces the items, so nothing from a previous call for this index
        /// survives. The event receives the passed array together with the stored property object.
        /// </summary>
        public void SetDispatcherItems(int index, MPTypes.DispatcherItem[] data, int future, int past, string line0, string line1)
        {
            if (Enabled)
            {
                if (!DispatcherItems.ContainsKey(index))
                {
                    DispatcherItems.Add(index, new List<MPTypes.DispatcherItem>());
                }

                if (!DispatcherProps.ContainsKey(index))
                {
                    DispatcherProps.Add(index, new MPTypes.DispatcherProperties());
                }

                DispatcherProps[index].future = future;
                DispatcherProps[index].past = past;
                DispatcherProps[index].line0 = line0;
                DispatcherProps[index].line1 = line1;

                DispatcherItems[index].Clear();
                DispatcherItems[index].AddRange(data);
                if (onDispatcherItemsUpdate != null)
                {
                    onDispatcherItemsUpdate(index, data, DispatcherProps[index]);
                }
            }
        }
        /// <summary>
        /// Unlike SetCurrentTrains, this replaces the list and raises the event on every call
        /// without checking whether anything changed.
        /// </summary>
        public void SetUpcomingTrains(MPTypes.TrainUpcoming[] items)
        {
            if (this.Enabled)
            {
                this.UpcomingTrains.Clear();
                this.UpcomingTrains.AddRange(items);
                this.Update(MPTypes.UpdateType.UpcomingTrainList, items);
            }
        }
        /// <summary>
        /// The change check runs before the list is replaced, because it compares the incoming
        /// array against the stored contents.
        /// </summary>
        public void SetCurrentTrains(MPTypes.TrainCurrent[] items)
        {
            if (this.Enabled && this.CurrentTrainsActuallyChanged(items))
            {
                this.CurrentTrains.Clear();
                this.CurrentTrains.AddRange(items);
                this.Update(MPTypes.UpdateType.CurrentTrainList, items);
            }
        }
        /// <summary>
        /// A length difference counts as a change without any hashing. For example, 3 incoming
        /// items against 2 stored returns true immediately. For equal lengths, both sides are
        /// sorted by trainID and their concatenated string forms are hashed, so order does not
        /// matter and only what each item's ToString includes is compared.
        /// </summary>
        private bool CurrentTrainsActuallyChanged(MPTypes.TrainCurrent[] items)
        {
            bool ret = false;

            if (Enabled)
            {
                if (items.Length != CurrentTrains.Count)
                {
                    ret = true;
                }
                else
                {
                    List<MPTypes.TrainCurrent> newItems = new List<MPTypes.TrainCurrent>(items);
                    newItems.Sort(CompareCurrentTrains);
                    // This sorts the stored list in place, so CurrentTrains stays ordered by
                    // trainID after any equal-length comparison.
                    CurrentTrains.Sort(CompareCurrentTrains);
                    string hashString = Hash(CurrentTrains);
                    string hashNewString = Hash(newItems);
                    if (hashString != hashNewString)
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Created on first use and then reused for every Hash call.
        /// </summary>
        public System.Security.Cryptography.SHA1 Hasher
        {
            get
            {
                if (hasher == null)
                {
                    hasher = SHA1.Create();
                }
                return hasher;
            }
        }
        /// <summary>
        /// Appends each item's string form, encodes the result as UTF-8 and returns the SHA-1
        /// digest in Base64. When Enabled is false it returns an empty string.
        /// </summary>
        private string Hash(List<MPTypes.TrainCurrent> list)
        {
            if (Enabled)
            {
                StringBuilder builder = new StringBuilder();
                foreach (MPTypes.TrainCurrent item in list)
                {
                    builder.Append(item);
                }

                byte[] data = Encoding.UTF8.GetBytes(builder.ToString());
                return Convert.ToBase64String(Hasher.ComputeHash(data, 0, data.Length));
            }
            return string.Empty;
        }
        /// <summary>
        /// Orders trains by trainID alone. List.Sort is not stable, so the relative order of items
        /// with equal IDs is not fixed.
        /// </summary>
        private static int CompareCurrentTrains(MPTypes.TrainCurrent itemA, MPTypes.TrainCurrent itemB)
        {
            return itemA.trainID.CompareTo(itemB.trainID);
        }
        /// <summary>
        /// If a blinking item sits at this location, the draw ends that blink instead. The draw's
        /// parameters go out with the PanelUpdateEnd blink event, and the draw is neither collected
        /// nor sent as a panel update.
        /// </summary>
        public void Draw(object[] _params, System.Drawing.Point location, string treeName, bool erase)
        {
            if (this.Enabled)
            {
                // Only the first matching blink is handled. The return right after RemoveBlinking
                // also stops the enumeration of the dictionary that was just modified.
                foreach (MPTypes.Blinking blink in this.BlinkingItems.Values)
                {
                    if (blink.location == location)
                    {
                        this.RemoveBlinking(blink.id, new MPTypes.PanelUpdate(_params, location, treeName, erase));
                        return;
                    }
                }
                // While collecting, draws are queued for EndCollectPanelUpdates instead of being
                // raised one by one.
                if (this.collectingPanelUpdates)
                {
                    this.collectedPanelUpdates.Add(new MPTypes.PanelUpdate(_params, location, treeName, erase));
                }
                else if (onPanelDataUpdate != null)
                {
                    onPanelDataUpdate(new MPTypes.PanelUpdate(_params, location, treeName, erase));
                }
            }
        }

        /// <summary>
        /// Raises a panel update built from the rectangle alone, whether or not the transceiver is
        /// enabled or collecting.
        /// </summary>
        public void Erase(Rectangle rect)
        {
            if (onPanelDataUpdate != null)
            {
                onPanelDataUpdate(new MPTypes.PanelUpdate(rect));
            }
        }
        /// <summary>
        /// Collection does not nest. A second Begin has no effect, and the first End sends
        /// everything gathered so far.
        /// </summary>
        public void BeginCollectPanelUpdates()
        {
            if (this.Enabled)
            {
                this.collectingPanelUpdates = true;
            }
        }
        /// <summary>
        /// One queued update goes out through onPanelDataUpdate and several go out together as an
        /// array through onSuperPanelDataUpdate. An empty queue raises nothing.
        /// </summary>
        public void EndCollectPanelUpdates()
        {
            if (this.Enabled && this.collectingPanelUpdates)
            {
                if (this.collectedPanelUpdates.Count > 0)
                {
                    if (this.collectedPanelUpdates.Count == 1)
                    {
                        if (onPanelDataUpdate != null)
                        {
                            onPanelDataUpdate(this.collectedPanelUpdates[0]);
                        }
                    }
                    else if (onSuperPanelDataUpdate != null)
                    {
                        onSuperPanelDataUpdate(this.collectedPanelUpdates.ToArray());
                    }
                    // The queue is cleared even when no handler was attached, so collected draws
                    // are dropped rather than kept for a later End.
                    this.collectedPanelUpdates.Clear();
                }
                this.collectingPanelUpdates = false;
            }
        }
        /// <summary>
        /// Routes each update type to its event. For the list types the stored collection is passed
        /// instead of data, so handlers see the state the caller has just written.
        /// </summary>
        private void Update(MPTypes.UpdateType type, object data)
        {
            switch (type)
            {
                case MPTypes.UpdateType.Unknown:
                    return;
                case MPTypes.UpdateType.PanelChange:
                    {
                        MPTypes.PanelUpdate update = (MPTypes.PanelUpdate)data;
                        if (onPanelDataUpdate != null)
                        {
                            onPanelDataUpdate(update);
                        }
                        return;
                    }
                case MPTypes.UpdateType.CommunicationItem:
                    {
                        MPTypes.Communication comm = (MPTypes.Communication)data;
                        if (onCommunicationDataUpdate != null)
                        {
                            onCommunicationDataUpdate(comm);
                        }
                        return;
                    }
                case MPTypes.UpdateType.EngineeringList:
                    {
                        if (onEngineeringUpdate != null)
                        {
                            onEngineeringUpdate(this.Engineering);
                        }
                        return;
                    }
                case MPTypes.UpdateType.UpcomingTrainList:
                    {
                        if (onUpcomingTrainsUpdate != null)
                        {
                            onUpcomingTrainsUpdate(this.UpcomingTrains);
                        }
                        return;
                    }
                case MPTypes.UpdateType.CurrentTrainList:
                    {
                        if (onCurrentTrainsUpdate != null)
                        {
                            onCurrentTrainsUpdate(this.CurrentTrains);
                        }
                        return;
                    }
                default:
                    {
                        return;
                    }
            }
        }
        /// <summary>
        /// Central raise point for blink start and end events, used by AddBlinking and both
        /// RemoveBlinking overloads.
        /// </summary>
        private void UpdateBlinking(MPTypes.Blinking item, MPTypes.BlinkChange change)
        {
            if (onBlinkUpdate != null)
            {
                onBlinkUpdate(item, change);
            }
        }
        public bool IsBlinking(string id)
        {
            return this.BlinkingItems.ContainsKey(id);
        }

        /// <summary>
        /// A blink whose id is already active is ignored, so no second Start event is raised for
        /// it.
        /// </summary>
        public void AddBlinking(MPTypes.Blinking blinkItem)
        {
            if (this.Enabled && !IsBlinking(blinkItem.id))
            {
                this.BlinkingItems.Add(blinkItem.id, blinkItem);
                UpdateBlinking(blinkItem, MPTypes.BlinkChange.Start);
            }
        }
        /// <summary>
        /// Does nothing for an unknown id. The entry is looked up before removal so the End event
        /// can still carry it.
        /// </summary>
        public void RemoveBlinking(string id)
        {
            if (this.Enabled && this.IsBlinking(id))
            {
                MPTypes.Blinking item = this.BlinkingItems[id];
                this.BlinkingItems.Remove(id);
                UpdateBlinking(item, MPTypes.BlinkChange.End);
            }
        }

        /// <summary>
        /// Used by Draw when a blinking location is redrawn. The draw parameters and tree name are
        /// written onto the stored blink item before the PanelUpdateEnd event is raised.
        /// </summary>
        public void RemoveBlinking(string id, MPTypes.PanelUpdate panelupdate)
        {
            if (this.Enabled && this.IsBlinking(id))
            {
                MPTypes.Blinking item = this.BlinkingItems[id];
                this.BlinkingItems.Remove(id);
                item.A = panelupdate._params;
                item.treeName = panelupdate.treeName;
                UpdateBlinking(item, MPTypes.BlinkChange.PanelUpdateEnd);
            }
        }

        public void SetTelerail(MPTypes.CommSystemUpdate data)
        {
            if (this.Enabled && onTelerailUpdate != null)
            {
                onTelerailUpdate(data);
            }
        }

        public void SetGroupButtonState(MPTypes.GroupButtonUpdate data)
        {
            if (this.Enabled && onGroupButtonUpdate != null)
                onGroupButtonUpdate(data);
        }

        public void TelerailCommand(MPTypes.CommSystemCommand command)
        {
            if (onTelerailCommandReceived != null)
            {
                onTelerailCommandReceived(command);
            }
        }

        /// <summary>
        /// Only buffers the button. Nothing is raised until SendConvoButtons is called.
        /// </summary>
        public void SetConvoButton(string text, Guid id)
        {
            if (this.Enabled)
            {
                this.bufferedConvoUpdates.Add(new MPTypes.ConvoButton(text, id));
            }
        }

        /// <summary>
        /// An empty buffer raises nothing. After raising, the buffer is cleared so the next batch
        /// starts empty.
        /// </summary>
        public void SendConvoButtons()
        {
            if (this.Enabled && this.bufferedConvoUpdates.Count > 0)
            {
                if (onConvoButtonsReadyToSend != null)
                {
                    onConvoButtonsReadyToSend(new MPTypes.ConvoUpdate(this.bufferedConvoUpdates));
                }
                this.bufferedConvoUpdates.Clear();
            }
        }

        /// <summary>
        /// Unlike SendConvoButtons, this raises the event even though the buffer is now empty, so
        /// subscribers receive an update with no buttons.
        /// </summary>
        public void ClearConvoButtons()
        {
            if (this.Enabled)
            {
                this.bufferedConvoUpdates.Clear();
                if (onConvoButtonsReadyToSend != null)
                {
                    onConvoButtonsReadyToSend(new MPTypes.ConvoUpdate(this.bufferedConvoUpdates));
                }
            }
        }

        public void SetLocationPanel(MPTypes.CommSystemLocationUpdate update)
        {
            if (onLocationPanelStateReadyToSend != null)
            {
                onLocationPanelStateReadyToSend(update);
            }
        }

        public void RequestSelectTrain(
            string username,
            string buttonID,
            List<MPTypes.TrainChoice> choices)
        {
            if (this.onRequestTrainChoices != null)
            {
                this.onRequestTrainChoices(username, buttonID, choices);
            }
        }

        public List<string> KnownTrainIDs
        {
            get { return this.knownTrainIDs ?? (this.knownTrainIDs = new List<string>()); }
        }

        /// <summary>
        /// Replaces the whole list without raising onKnownTrainIDChange, unlike AddKnownID and
        /// RemoveKnownID.
        /// </summary>
        public void InitialSetKnownID(IEnumerable<string> ids)
        {
            this.KnownTrainIDs.Clear();
            this.KnownTrainIDs.AddRange(ids);
        }

        /// <summary>
        /// Duplicates are ignored. A newly added ID is announced as a one-element list with the Add
        /// action.
        /// </summary>
        public void AddKnownID(string id)
        {
            if (!this.KnownTrainIDs.Contains(id))
            {
                this.KnownTrainIDs.Add(id);
                if (this.onKnownTrainIDChange != null)
                {
                    List<string> list = new List<string>();
                    list.Add(id);
                    this.onKnownTrainIDChange(Network.Packets.TrainIDListUpdatePacket.TrainIDListAction.Add, list);
                }
            }
        }
        /// <summary>
        /// An unknown ID is ignored. Only a removal that actually happens raises the Remove action,
        /// again with a one-element list.
        /// </summary>
        public void RemoveKnownID(string id)
        {
            if (this.KnownTrainIDs.Contains(id))
            {
                this.KnownTrainIDs.Remove(id);
                if (this.onKnownTrainIDChange != null)
                {
                    List<string> list = new List<string>();
                    list.Add(id);
                    this.onKnownTrainIDChange(Network.Packets.TrainIDListUpdatePacket.TrainIDListAction.Remove, list);
                }
            }
        }

        private Dictionary<string, List<NetworkManagerConnection>> RecentRequests
        {
            get { return this.recentRequests ?? (this.recentRequests = new Dictionary<string, List<NetworkManagerConnection>>()); }
        }

        /// <summary>
        /// Returns a copy of the connection list taken under the lock, so the caller can enumerate
        /// it freely. Keys are never removed, so the method can return true with an empty list once
        /// every connection for that train has been removed.
        /// </summary>
        public bool ContainsRecent(string trainID, out List<NetworkManagerConnection> sockets)
        {
            bool ret = false;
            sockets = new List<NetworkManagerConnection>();
            lock (this.recentLock)
            {
                if (this.RecentRequests.ContainsKey(trainID))
                {
                    sockets.AddRange(this.RecentRequests[trainID]);
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// The socket is first removed from every train's list, so a connection passed only through
        /// SetRecent is recorded under at most one train ID. The removal and the add are two
        /// separate locked sections.
        /// </summary>
        public void SetRecent(string trainID, NetworkManagerConnection socket)
        {
            this.RemoveRecent(socket);
            lock (this.recentLock)
            {
                if (!this.RecentRequests.ContainsKey(trainID))
                {
                    this.RecentRequests[trainID] = new List<NetworkManagerConnection>();
                }
                if (!this.RecentRequests[trainID].Contains(socket))
                {
                    this.RecentRequests[trainID].Add(socket);
                }
            }
        }
        /// <summary>
        /// Removes the connection from every train's list but leaves the train keys in place, even
        /// when their lists become empty.
        /// </summary>
        public void RemoveRecent(NetworkManagerConnection socket)
        {
            lock (this.recentLock)
            {
                foreach (var item in this.RecentRequests)
                {
                    List<NetworkManagerConnection> sockets = item.Value;
                    if (sockets.Contains(socket))
                    {
                        sockets.Remove(socket);
                    }
                }
            }
        }

        /// <summary>
        /// Drops every connection that is no longer connected or has been disposed, across all
        /// trains.
        /// </summary>
        public void RemoveRecent()
        {
            lock (this.recentLock)
            {
                foreach (var item in this.RecentRequests)
                {
                    List<NetworkManagerConnection> sockets = item.Value;
                    // Enumerates a copy so that removing from the list does not invalidate the
                    // enumeration.
                    foreach (NetworkManagerConnection socket in sockets.ToArray())
                    {
                        if (!socket.IsConnected || socket.IsDisposed)
                        {
                            sockets.Remove(socket);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds or updates the block ID at a position and raises onVectorBlockIDChange only when
        /// something changed. A matching entry with the same number and blink state raises nothing.
        /// </summary>
        public void UpdateVectorBlockIDs(int X, int Y, string value, bool blink)
        {
            if (Enabled)
            {
                bool exists = false;
                bool sendUpdate = false;
                foreach (MPTypes.BlockVectorID item in BlockIDs)
                {
                    // Positions are stored as short, so coordinates beyond its range wrap. For
                    // example, X = 40000 is stored as -25536 and is compared in that form.
                    if (item.X == (short)X && item.Y == (short)Y)
                    {
                        exists = true;
                        if(value == item.number && blink == item.blink)
                        {
                            break; // unchanged, get out
                        }

                        // The entry is modified in place, so the list and any packet built from it
                        // see the new values.
                        item.number = value;
                        item.blink = blink;
                        sendUpdate = true;
                        break;
                    }
                }

                if (!exists)
                {
                    MPTypes.BlockVectorID id = new MPTypes.BlockVectorID();
                    id.X = (short)X;
                    id.Y = (short)Y;
                    id.number = value;
                    id.blink = blink;
                    BlockIDs.Add(id);
                    sendUpdate = true;
                }
                if (sendUpdate && onVectorBlockIDChange != null)
                {
                    onVectorBlockIDChange();
                }
            }
        }
        public VectorBlockIDPacket GetCurrentVectorBlockIDs()
        {
            return new VectorBlockIDPacket(BlockIDs);
        }

        /// <summary>
        /// Skips positions whose number is null or empty, which are the entries that have been
        /// cleared.
        /// </summary>
        public List<MPTypes.BlockVectorID> GetNonEmptyVectorBlockIDs()
        {
            List<MPTypes.BlockVectorID> ret = new List<MPTypes.BlockVectorID>();
            foreach (var item in this.BlockIDs)
            {
                if (!string.IsNullOrEmpty(item.number))
                {
                    ret.Add(item);
                }
            }
            return ret;
        }

        /// <summary>
        /// Works the same way as UpdateVectorBlockIDs, but on VectorIDs and raising
        /// onVectorTrainIDChange.
        /// </summary>
        public void UpdateVectorTrainIDs(int X, int Y, string value, bool blink)
        {
            if (Enabled)
            {
                bool exists = false;
                bool sendUpdate = false;
                foreach (MPTypes.TrainVectorID item in VectorIDs)
                {
                    if (item.X == (short)X && item.Y == (short)Y)
                    {
                        exists = true;
                        if (value == item.number && blink == item.blink)
                        {
                            break; // unchanged, get out
                        }

                        item.number = value;
                        item.blink = blink;
                        sendUpdate = true;
                        break;
                    }
                }

                if (!exists)
                {
                    MPTypes.TrainVectorID id = new MPTypes.TrainVectorID();
                    id.X = (short)X;
                    id.Y = (short)Y;
                    id.number = value;
                    id.blink = blink;
                    VectorIDs.Add(id);
                    sendUpdate = true;
                }
                if (sendUpdate && onVectorTrainIDChange != null)
                {
                    onVectorTrainIDChange();
                }
            }
        }
        public VectorTrainIDPacket GetCurrentVectorTrainIDs()
        {
            return new VectorTrainIDPacket(VectorIDs);
        }

        /// <summary>
        /// Skips train IDs whose number is null or empty.
        /// </summary>
        public List<MPTypes.TrainVectorID> GetNonEmptyVectorTrainIDs()
        {
            List<MPTypes.TrainVectorID> ret = new List<MPTypes.TrainVectorID>();
            foreach (var item in this.VectorIDs)
            {
                if (!string.IsNullOrEmpty(item.number))
                {
                    ret.Add(item);
                }
            }
            return ret;
        }
        /// <summary>
        /// The &amp;&amp; short-circuits, so with no onUpdateTrack subscriber the cache is not
        /// checked or updated. An unchanged track raises nothing. During tile collection the change
        /// goes to the bulk list instead.
        /// </summary>
        public void UpdateSimObj(MPTypes.MPTrack track)
        {
            if (onUpdateTrack != null && IsSimObjDifferent(track))
            {
                if (tileCollectDepth > 0)
                {
                    // Replaces any pending entry with the same name, so a bulk update carries only
                    // the latest state of each track.
                    BulkUpdateTracks.RemoveAll(mptk => mptk.Name == track.Name);
                    BulkUpdateTracks.Add(track);
                }
                else
                {
                    onUpdateTrack(track);
                }
            }
        }
        public void UpdateSimObj(MPTypes.MPRRCrossing crossing)
        {
            if (onUpdateRRCrossing != null && IsSimObjDifferent(crossing))
            {
                if (tileCollectDepth > 0)
                {
                    BulkUpdateRRCrossings.RemoveAll(xing => xing.Name == crossing.Name); // remove multiple updates
                    BulkUpdateRRCrossings.Add(crossing);
                }
                else
                {
                    onUpdateRRCrossing(crossing);
                }
            }
        }
        /// <summary>
        /// Unlike the other overloads, switches are not compared against switchCache here. Every
        /// call with a subscriber is forwarded or queued.
        /// </summary>
        public void UpdateSimObj(MPTypes.MPSwitch sw)
        {
            if (onUpdateSwitch != null)
            {
                if (tileCollectDepth > 0)
                {
                    BulkUpdateSwitches.RemoveAll(mpsw => mpsw.Name == sw.Name);
                    BulkUpdateSwitches.Add(sw);
                }
                else
                {
                    onUpdateSwitch(sw);
                }
            }
        }
        public void UpdateSimObj(MPTypes.MPSignal signal)
        {
            if (onUpdateSignal != null && IsSimObjDifferent(signal))
            {
                if (tileCollectDepth > 0)
                {
                    BulkUpdateSignals.RemoveAll(mpsig => mpsig.Name == signal.Name);
                    BulkUpdateSignals.Add(signal);
                }
                else
                {
                    onUpdateSignal(signal);
                }
            }
        }
        public void UpdateSimObj(MPTypes.MPDistantSignal dist)
        {
            if (onUpdateDistantSignal != null && IsSimObjDifferent(dist))
            {
                if (tileCollectDepth > 0)
                {
                    BulkUpdateDistantSignals.RemoveAll(mpsig => mpsig.Name == dist.Name);
                    BulkUpdateDistantSignals.Add(dist);
                }
                else
                {
                    onUpdateDistantSignal(dist);
                }
            }
        }
        /// <summary>
        /// The cache is updated whenever a difference is found, so the next call compares against
        /// this state. Whether two objects count as equal depends on MPTrack.Equals. The other
        /// overloads below follow the same logic for their own caches.
        /// </summary>
        private bool IsSimObjDifferent(MPTypes.MPTrack track)
        {
            bool ret = false;
            if (!trackCache.ContainsKey(track.Name))
            {
                trackCache.Add(track.Name, track);
                ret = true;
            }
            else
            {
                if (!trackCache[track.Name].Equals(track))
                {
                    trackCache[track.Name] = track;
                    ret = true;
                }
            }
            return ret;
        }
        private bool IsSimObjDifferent(MPTypes.MPSignal signal)
        {
            bool ret = false;
            if (!signalCache.ContainsKey(signal.Name))
            {
                signalCache.Add(signal.Name, signal);
                ret = true;
            }
            else
            {
                if (!signalCache[signal.Name].Equals(signal))
                {
                    signalCache[signal.Name] = signal;
                    ret = true;
                }
            }
            return ret;
        }
        private bool IsSimObjDifferent(MPTypes.MPDistantSignal dist)
        {
            bool ret = false;
            if (!distantSignalCache.ContainsKey(dist.Name))
            {
                distantSignalCache.Add(dist.Name, dist);
                ret = true;
            }
            else
            {
                if (!distantSignalCache[dist.Name].Equals(dist))
                {
                    distantSignalCache[dist.Name] = dist;
                    ret = true;
                }
            }
            return ret;
        }
        private bool IsSimObjDifferent(MPTypes.MPSwitch sw)
        {
            bool ret = false;
            if (!switchCache.ContainsKey(sw.Name))
            {
                switchCache.Add(sw.Name, sw);
                ret = true;
            }
            else
            {
                if (!switchCache[sw.Name].Equals(sw))
                {
                    switchCache[sw.Name] = sw;
                    ret = true;
                }
            }
            return ret;
        }
        private bool IsSimObjDifferent(MPTypes.MPRRCrossing xing)
        {
            bool ret = false;
            if (!crossingCache.ContainsKey(xing.Name))
            {
                crossingCache.Add(xing.Name, xing);
                ret = true;
            }
            else
            {
                if (!crossingCache[xing.Name].Equals(xing))
                {
                    crossingCache[xing.Name] = xing;
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// The bulk lists are cleared only on the outermost Begin. Nested Begins just raise the
        /// depth, so changes from an inner scope stay queued.
        /// </summary>
        public void BeginCollectTileUpdates()
        {
            if (Enabled)
            {
                if (tileCollectDepth == 0)
                {
                    BulkUpdateTracks.Clear();
                    BulkUpdateSignals.Clear();
                    BulkUpdateSwitches.Clear();
                    BulkUpdateDistantSignals.Clear();
                    BulkUpdateRRCrossings.Clear();
                }
                tileCollectDepth++;
            }
        }
        /// <summary>
        /// Only the End that brings the depth back to zero raises onBulkUpdate. For example, Begin,
        /// Begin, End leaves depth 1 and raises nothing, and the next End raises the bulk update.
        /// An unmatched End is clamped to zero and still raises, possibly with empty lists.
        /// </summary>
        public void EndCollectTileUpdates()
        {
            if (Enabled)
            {
                tileCollectDepth--;
                if (tileCollectDepth <= 0)
                {
                    tileCollectDepth = 0;
                    // Handlers receive copies, so clearing the bulk lists right afterwards does
                    // not empty what they were given.
                    this.onBulkUpdate(
                        new List<MPTypes.MPTrack>(BulkUpdateTracks),
                        new List<MPTypes.MPSwitch>(BulkUpdateSwitches),
                        new List<MPTypes.MPSignal>(BulkUpdateSignals),
                        new List<MPTypes.MPDistantSignal>(BulkUpdateDistantSignals),
                        new List<MPTypes.MPRRCrossing>(BulkUpdateRRCrossings));
                    BulkUpdateTracks.Clear();
                    BulkUpdateSignals.Clear();
                    BulkUpdateSwitches.Clear();
                    BulkUpdateDistantSignals.Clear();
                    BulkUpdateRRCrossings.Clear();
                }
            }
        }

        /// <summary>
        /// Serializes the position-to-graphic map with BinaryFormatter, compresses the bytes with
        /// GZipper and raises them as a single buffer. Nothing is serialized when there is no
        /// subscriber.
        /// </summary>
        private void DoMultipleTileUpdate(Dictionary<Point, VectorGraphic> dataToSend)
        {
            if (onMultiTileChange != null)
            {
                using (Helpers.MemoryStream memory = new Helpers.MemoryStream())
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(memory, dataToSend);
                    byte[] buffer = GZipper.Compress(memory.ToArray());
                    onMultiTileChange(buffer);
                }
            }
        }

        /// <summary>
        /// Raised without an Enabled check. The empty default delegate allows the raise when
        /// nothing is subscribed.
        /// </summary>
        public void UpdateMagnets(System.Collections.Generic.List<MPTypes.MPMagnet> magnets)
        {
            this.onMagnetUpdate(magnets);
        }

        /// <summary>
        /// Like UpdateMagnets, this forwards the button and kind directly, without an Enabled
        /// check.
        /// </summary>
        public void UpdateCollar(string button, CollarKind kind)
        {
            this.onCollarUpdate(button, kind);
        }

        /// <summary>
        /// Forwards the value and blink state only while enabled. The empty default delegate allows
        /// the raise without a subscriber.
        /// </summary>
        public void UpdateZNP801(string value, bool blink)
        {
            if (Enabled)
            {
                this.onZNP801Changed(value, blink);
            }
        }
    }
}
