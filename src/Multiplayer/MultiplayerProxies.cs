/*
 * Declares the delegate signatures that carry multiplayer state, such as tracks, switches,
 * signals, trains, panels, communication and dispatcher data, mostly as MPTypes values, tile
 * Points or strings. None takes a sender; each passes its payload directly. CurrentTrainsChanged,
 * EngineeringChanged and UpcomingTrainsChanged are bare notifications, paired with Update
 * delegates that carry the new lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Common.TileTypes;

namespace Common.Multiplayer
{

    #region delegates

    public delegate void BlinkUpdate(MPTypes.Blinking data, MPTypes.BlinkChange change);
    public delegate void ClientDescriptorChange(Point tile, string value);
    public delegate void CommLocationCommandSent(string command);
    public delegate void CommStringAdded(MPTypes.Communication item);
    public delegate void CommunicationDataUpdate(MPTypes.Communication data);
    public delegate void ConvoButtonAdd(MPTypes.ConvoButton button);
    public delegate void ConvoButtonsClear();
    public delegate void ConvoButtonsReadyToSend(MPTypes.ConvoUpdate data);
    public delegate void CurrentTrainsChanged();
    public delegate void CurrentTrainsUpdate(List<MPTypes.TrainCurrent> data);
    public delegate void DescriptorUpdate(MPTypes.TrainDescriptors data);
    public delegate void DispatcherItemsChanged(int index);
    public delegate void DispatcherUpdate(int index, MPTypes.DispatcherItem[] items, MPTypes.DispatcherProperties props);
    public delegate void EngineeringChanged();
    public delegate void EngineeringUpdate(List<MPTypes.Engineering> data);
    public delegate void GroupBtnUpdate(MPTypes.GroupButtonUpdate data);
    /// <summary>
    /// The action type is nested in the network packet class TrainIDListUpdatePacket, so every
    /// handler references that packet type.
    /// </summary>
    public delegate void KnownTrainIDChange(Common.Network.Packets.TrainIDListUpdatePacket.TrainIDListAction action, List<string> ids);
    public delegate void LocationPanelStateReadyToSend(MPTypes.CommSystemLocationUpdate data);
    /// <summary>
    /// Delivers five lists in one call; OnUpdateTrack, OnUpdateSwitch, OnUpdateSignal,
    /// OnUpdateDistantSignal and OnUpdateRRCrossing carry the same element types one at a time.
    /// </summary>
    public delegate void OnBulkUpdate(List<MPTypes.MPTrack> tracks, List<MPTypes.MPSwitch> switches, List<MPTypes.MPSignal> signals, List<MPTypes.MPDistantSignal> distSignals, List<MPTypes.MPRRCrossing> rrCrossings);
    public delegate void OnCollarUpdate(string button, CollarKind kind);
    public delegate void OnMagnetUpdate(List<MPTypes.MPMagnet> magnets);
    /// <summary>
    /// Passes an undecoded byte array, so the handler must parse the layout itself.
    /// </summary>
    public delegate void OnMultiTileUpdate(byte[] data);
    /// <summary>
    /// The dictionary is a reference type, so a handler sees and can change the caller's instance
    /// rather than a copy.
    /// </summary>
    public delegate void OnRequestTileDataToSend(List<Point> tiles, Dictionary<Point, Common.VectorUI.VectorGraphic> data);
    public delegate void OnUpdateDistantSignal(MPTypes.MPDistantSignal dist);
    public delegate void OnUpdatePortalInformation(List<PortalInfo> info);
    public delegate void OnUpdateRRCrossing(MPTypes.MPRRCrossing xing);
    public delegate void OnUpdateSignal(MPTypes.MPSignal signal);
    public delegate void OnUpdateSwitch(MPTypes.MPSwitch sw);
    public delegate void OnUpdateTrack(MPTypes.MPTrack track);
    public delegate void OnZNP801Changed(string value, bool blink);
    public delegate void PanelDataUpdate(MPTypes.PanelUpdate data);
    public delegate void RequestTrainChoices(string username, string buttonID, List<MPTypes.TrainChoice> trains);
    public delegate void SimTimeChanged(DateTime time);
    public delegate void SuperPanelDataUpdate(MPTypes.PanelUpdate[] data);
    /// <summary>
    /// All state arrives as positional arguments; swapping the two same-typed ids, channels or
    /// flags still compiles.
    /// </summary>
    public delegate void TelerailChanged(string TrainIDLeft, string TrainIDRight, int ChannelLeft, int ChannelRight, bool BlinkingSeeking, bool IncomingAlarm, MPTypes.CommElements State);
    public delegate void TelerailCommand(MPTypes.CommSystemCommand command);
    /// <summary>
    /// Same signature as TelerailCommand but a distinct type: one method fits both, yet an instance
    /// of one cannot be assigned to the other.
    /// </summary>
    public delegate void TelerailCommandReceived(MPTypes.CommSystemCommand command);
    public delegate void TelerailUpdate(MPTypes.CommSystemUpdate data);
    /// <summary>
    /// Five bool flags follow the two lists in fixed order, and a caller that swaps them still
    /// compiles.
    /// </summary>
    public delegate void TileUI(List<string> tileButtons, List<string> groupButtons, bool RouteReleaseActivated, bool RouteRevokeActivated, bool AllowedToCatenaryLessTrack, bool ViaRouteActivated, bool OverlapRouteReleaseActivated);
    public delegate void TrainChosen(string buttonID, string guid);
    public delegate void TrainDescriptorsChanged(int index, string ID, string value);
    public delegate void UpcomingTrainsChanged();
    public delegate void UpcomingTrainsUpdate(List<MPTypes.TrainUpcoming> data);
    public delegate void VectorBlockIDChange();
    public delegate void VectorTrainIDChange();
    #endregion
}
