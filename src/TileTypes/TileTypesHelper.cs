/*
 * Tile enums for signal classes, collar kinds, switch parts and button types. CollarKind,
 * SwitchParts and TileButtonType are byte-backed, so each value fits one byte. Their zero members
 * (None, Base, Unknown), like Main for signals, are what default() yields.
 */
namespace Common.TileTypes
{             
    public enum SignalClassification
    {
        Main, MainPermissive, Shunt, ShuntPermissive, Combined, WrittenOrderStopPoint, Cover, ShuntMain
    }

    public enum CollarKind : byte
    {
        None, Red, Glass
    }

    public enum SwitchParts : byte
    {
        Base, Normal, Reverse
    }

    public enum TileButtonType : byte
    {
        Unknown,
        Switch,
        Main,
        Shunt,
        Track,
        BlockTrack,
        Direction,
        MainEnd,
        ShuntEnd,
        Descriptor,
        Station,
        Cover,
        Overlap,
        RRCrossingMain,
        RRCrossingAuxiliary
    }

}
