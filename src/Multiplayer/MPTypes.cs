/*
 * Holds the records that carry panel, communication, train-list, dispatcher and crossing state,
 * plus hand-written binary encoders for the tile grid and its track, switch, signal,
 * distant-signal, level-crossing and button elements. MPTileGrid.Write writes six count-prefixed
 * lists in a fixed order by calling each element's own Write, and MPTileGrid.Read rebuilds them by
 * creating each element and calling its Read, so every Write/Read pair must keep the same field
 * order and types. MPTile has that positional encoding and also a keyed ISerializable form. The
 * element classes override Equals to compare state fields without Name, and DispatcherItem renders
 * a fixed-width text row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using Common;
using Common.IO;
using System.Runtime.Serialization;

namespace Common.Multiplayer
{
    /// <summary>
    /// Serves only as a container for nested types and one static helper; it has no instance state
    /// of its own.
    /// </summary>
    public class MPTypes
    {
        /// <summary>
        /// No explicit values, so Start, End and PanelUpdateEnd are 0, 1 and 2 by declaration
        /// order.
        /// </summary>
        public enum BlinkChange
        {
            Start,
            End,
            PanelUpdateEnd
        }
        /// <summary>
        /// Byte-backed with explicit values, so the numbers stay fixed even if members are
        /// reordered; MPCrossingGroup stores one of these per group.
        /// </summary>
        public enum CrossingType : byte
        {
            Ahob = 0,
            Aki = 1
        }

        /// <summary>
        /// Byte-backed, with Left as 0 and Right as 1 by declaration order.
        /// </summary>
        public enum Direction : byte
        {
            Left,
            Right
        }

        /// <summary>
        /// Explicit byte values 0 through 4, so each state fits in one byte and keeps its number if
        /// members move.
        /// </summary>
        public enum MPRouteState : byte
        {
            None = 0,
            Train = 1,
            TrainPrepared = 2,
            Shunt = 3,
            ShuntPrepared = 4
        }

        /// <summary>
        /// Each member is a distinct power of two, so any combination fits in one ulong and
        /// combines with bitwise OR; for example Phone | UIT is 2 + 4 = 6. NONE is zero, the PAD_0
        /// to PAD_9 bits run from 2^13 to 2^22 between TFN (2^12) and Defect (2^23), and Unknown at
        /// 2^25 is the highest bit used.
        /// </summary>
        [Flags]
        public enum CommElements : ulong
        {
            NONE = 0L,
            A = 1L,
            Phone = 2L,
            UIT = 4L,
            KAN = 8L,
            MCN = 16L,
            ALG = 32L,
            HC = 64L,
            Alarm = 128L,
            Test = 256L,
            OV = 512L,
            Door = 1024L,
            TR = 2048L,
            TFN = 4096L,
            PAD_0 = 8192L,
            PAD_1 = 16384L,
            PAD_2 = 32768L,
            PAD_3 = 65536L,
            PAD_4 = 131072L,
            PAD_5 = 262144L,
            PAD_6 = 524288L,
            PAD_7 = 1048576L,
            PAD_8 = 2097152L,
            PAD_9 = 4194304L,
            Defect = 8388608L,
            Waiting = 16777216L,
            Unknown = 33554432L
        }

        /// <summary>
        /// True only when every bit of ToTest is also set in State. With State = Phone | UIT (6):
        /// ToTest = Phone (2) gives 6 &amp; 2 = 2, so true; ToTest = Phone | KAN (10) gives 6 &amp;
        /// 10 = 2, not 10, so false. ToTest = NONE gives 0 == 0, so it is true for any State.
        /// </summary>
        public static Boolean IsSet(CommElements State, CommElements ToTest)
        {
            return (State & ToTest) == ToTest;
        }

        /// <summary>
        /// Carries the channel and train ID for each side, two blink flags and a CommElements
        /// bitmask; [Serializable] lets runtime formatters serialize all its fields.
        /// </summary>
        [Serializable]
        public struct CommSystemUpdate
        {
            public Int16 ChannelLeft;
            public Int16 ChannelRight;
            public String TrainIDLeft;
            public String TrainIDRight;
            public Boolean BlinkingSeeking;
            public Boolean BlinkingIncomingAlarm;
            public CommElements State;

            /// <summary>
            /// Copies each argument into the field of the same name without checks, so either train
            /// ID may be null.
            /// </summary>
            public CommSystemUpdate(Int16 ChannelLeft, Int16 ChannelRight, String TrainIDLeft, String TrainIDRight, Boolean BlinkingSeeking, Boolean BlinkingIncomingAlarm,
                CommElements State)
            {
                this.ChannelLeft = ChannelLeft;
                this.ChannelRight = ChannelRight;
                this.TrainIDLeft = TrainIDLeft;
                this.TrainIDRight = TrainIDRight;
                this.BlinkingSeeking = BlinkingSeeking;
                this.BlinkingIncomingAlarm = BlinkingIncomingAlarm;
                this.State = State;
            }
        }

        /// <summary>
        /// Pressed is a bitmask, so one command can report several elements at once; test single
        /// elements with IsSet.
        /// </summary>
        [Serializable]
        public struct CommSystemCommand
        {
            public CommElements Pressed;

            public CommSystemCommand(CommElements Pressed)
            {
                this.Pressed = Pressed;
            }
        }

        /// <summary>
        /// Carries the pressed location as a single string.
        /// </summary>
        [Serializable]
        public struct CommSystemLocationCommand
        {
            public String Pressed;

            public CommSystemLocationCommand(String command)
            {
                Pressed = command;
            }
        }

        /// <summary>
        /// Two string arrays, one for active and one for blinking entries.
        /// </summary>
        [Serializable]
        public struct CommSystemLocationUpdate
        {
            public String[] Active;
            public String[] Blinking;

            /// <summary>
            /// ToArray copies the lists, so later changes to them don't reach this update; a null
            /// list throws here.
            /// </summary>
            public CommSystemLocationUpdate(List<String> active, List<String> blinking)
            {
                this.Active = active.ToArray();
                this.Blinking = blinking.ToArray();
            }

            /// <summary>
            /// Keeps the given array references, so changes made to those arrays after construction
            /// show through.
            /// </summary>
            public CommSystemLocationUpdate(String[] active, String[] blinking)
            {
                this.Active = active;
                this.Blinking = blinking;
            }
        }

        /// <summary>
        /// Both dictionaries are keyed by string and stored by reference, not copied.
        /// </summary>
        [Serializable]
        public struct GroupButtonUpdate
        {
            public SerializableDictionary<String, Int32> Counters;
            public SerializableDictionary<String, Boolean> Lights;

            public GroupButtonUpdate(SerializableDictionary<String, Int32> counters, SerializableDictionary<String, Boolean> lights)
            {
                this.Counters = counters;
                this.Lights = lights;
            }
        }

        /// <summary>
        /// Pairs display text with a Guid; ConvoChoice carries a Guid of the same type.
        /// </summary>
        public struct ConvoButton
        {
            public String Text;
            public Guid ID;
            public ConvoButton(String Text, Guid ID)
            {
                this.ID = ID;
                this.Text = Text;
            }
        }

        public struct ConvoUpdate
        {
            public ConvoButton[] buttons;
            /// <summary>
            /// True only when the array exists and has zero length; a default ConvoUpdate has a
            /// null array, so Empty is false for it.
            /// </summary>
            public Boolean Empty
            {
                get
                {
                    Boolean ret = false;
                    if (buttons != null)
                    {
                        if (buttons.Length == 0)
                        {
                            ret = true;
                        }
                    }
                    return ret;
                }
            }

            /// <summary>
            /// Copies the list into an array; a null list throws.
            /// </summary>
            public ConvoUpdate(List<ConvoButton> buttons)
            {
                this.buttons = buttons.ToArray();
            }
        }

        public struct ConvoChoice
        {
            public Guid ID;
            public ConvoChoice(Guid ID)
            {
                this.ID = ID;
            }
        }

        

        /// <summary>
        /// Groups a train, its stations, a date and a list of crossing display units; the list is
        /// created in the constructor, so callers can Add to it straight away.
        /// </summary>
        public class MPCrossingWO
        {
            public String TrainID { get; set; }
            public String Destination { get; set; }
            public String Station { get; set; }
            public String IssuingStation { get; set; }
            public DateTime Date { get; set; }
            public List<DisplayUnit> Crossings { get; set; }
            public Boolean IssueToTrain { get; set; }

            /// <summary>
            /// The parameter order differs from the property order: Station and IssuingStation come
            /// before Destination, and positional calls must follow the parameters, not the
            /// properties.
            /// </summary>
            public MPCrossingWO(String TrainID, String Station, String IssuingStation, String Destination, DateTime Date, Boolean IssueToTrain)
            {
                // Starts Crossings empty rather than null.
                this.Crossings = new List<DisplayUnit>();
                this.Destination = Destination;
                this.TrainID = TrainID;
                this.Station = Station;
                this.IssuingStation = IssuingStation;
                this.Date = Date;
                this.IssueToTrain = IssueToTrain;
            }

            /// <summary>
            /// Holds a group key and the text shown for it; ToString returns only displayName, so
            /// string formatting and any caller of ToString shows that text.
            /// </summary>
            public struct DisplayUnit
            {
                public String group;
                public String displayName;

                /// <summary>
                /// The milePost argument is what becomes displayName.
                /// </summary>
                public DisplayUnit(String group, String milePost)
                {
                    this.group = group;
                    this.displayName = milePost;
                }

                public override string ToString()
                {
                    return displayName;
                }
            }
        }

       

        /// <summary>
        /// All public properties have private setters and are set only in the constructor, so a
        /// group can't be changed after it is built; Type is private and can't be read from
        /// outside.
        /// </summary>
        public class MPCrossingGroup
        {
            public String AreaL { get; private set; }
            public String AreaR { get; private set; }
            public String Name { get; private set; }
            public String MilePost { get; private set; }
            private MPTypes.CrossingType Type { get; set; }

            public MPCrossingGroup(String name, String areaL, String areaR, String milePost, MPTypes.CrossingType type)
            {
                this.AreaL = areaL;
                this.AreaR = areaR;
                this.Name = name;
                this.MilePost = milePost;
                this.Type = type;
            }
        }

        /// <summary>
        /// The identifier is kept as a String rather than a Guid, next to the text shown for it.
        /// </summary>
        public struct TrainChoice
        {
            public String guid;
            public String DisplayValue;

            public TrainChoice(String guid, String DisplayValue)
            {
                this.guid = guid;
                this.DisplayValue = DisplayValue;
            }
        }

        /// <summary>
        /// Holds the same four values as DispatcherAdditional without its index.
        /// </summary>
        public class DispatcherProperties
        {
            public Int32 future;
            public Int32 past;
            public String line0;
            public String line1;
        }

        

        /// <summary>
        /// Describes one tile: grid position, descriptor and base flags, four bounding rectangles,
        /// raw graphic bytes, element names for each side and switch parts. It has two encodings,
        /// the positional Write/Read pair over StreamHelper and the keyed ISerializable pair, and
        /// each pair must be kept in step with itself when fields change.
        /// </summary>
        [Serializable]
        public class MPTile : ISerializable
        {
            public Int32 X;
            public Int32 Y;

            public Boolean IsTrainDescriptor;
            public Boolean IsRightTrainDescriptor;
            public Boolean IsBlockDescriptor;
            public Boolean IsRightBlockDescriptor;
            
            public Boolean IsBaseOnly;
            public Boolean HasBleedingStatics;
            public Boolean HasBleedingNonBase;

            public RectangleF BoundsStaticAndAbove;
            public RectangleF Bounds;
            public RectangleF TrainNumBounds;
            public RectangleF BlockNumBounds;

            public Byte[] Graphic;

            public String trackAName, trackBName;       // a and b don't actually mean A and B, just refer to both sides of tiles
            public String switchAName, switchBName;
            public String signalAName, signalBName;
            public String distantAName, distantBName;
            public String rrCrossingName;
            public String ExtensionSwitch;

            /// <summary>
            /// Both Write and the keyed form store this as a byte value, so its underlying values
            /// must fit in 0 to 255.
            /// </summary>
            public TileTypes.SwitchParts SwParts;

            /// <summary>
            /// Read uses this empty constructor and then fills every field from the stream.
            /// </summary>
            public MPTile()
            {
            }
            
            /// <summary>
            /// Writes fields by position with no names or tags, so Read must take them in exactly
            /// this order and with the same types; a new field has to go in at the same place in
            /// both. Graphic must be non-null because its Length is written first.
            /// </summary>
            internal void Write(StreamHelper stream)
            {
                stream.Write(X);
                stream.Write(Y);
                stream.Write(IsTrainDescriptor);
                stream.Write(IsRightTrainDescriptor);
                stream.Write(IsBlockDescriptor);
                stream.Write(IsRightBlockDescriptor);
                stream.Write(IsBaseOnly);
                // HasBleedingNonBase goes before HasBleedingStatics here, the reverse of the
                // declaration order, and Read follows this order.
                stream.Write(HasBleedingNonBase);
                stream.Write(HasBleedingStatics);
                stream.Write(BoundsStaticAndAbove);
                stream.Write(Bounds);
                stream.Write(TrainNumBounds);
                stream.Write(BlockNumBounds);
                // The Int32 length prefix tells Read how many graphic bytes to take before the
                // strings begin.
                stream.Write(this.Graphic.Length);
                stream.Write(this.Graphic);
                // Absent names go as empty strings.
                stream.Write(this.ExtensionSwitch ?? "");
                stream.Write(this.trackAName ?? "");
                stream.Write(this.trackBName ?? "");
                stream.Write(this.switchAName ?? "");
                stream.Write(this.switchBName ?? "");
                stream.Write(this.signalAName ?? "");
                stream.Write(this.signalBName ?? "");
                stream.Write(this.distantAName ?? "");
                stream.Write(this.distantBName ?? "");
                stream.Write(this.rrCrossingName ?? "");
                // SwParts travels as a single byte at the very end.
                stream.Write((Byte)this.SwParts);
            }

            /// <summary>
            /// A static factory, unlike the element classes whose Read fills an existing instance;
            /// it builds a new tile and consumes the stream in the order Write produced it.
            /// </summary>
            internal static MPTypes.MPTile Read(StreamHelper stream)
            {
                MPTypes.MPTile ret = new MPTile();

                stream.Read(out ret.X);
                stream.Read(out ret.Y);
                stream.Read(out ret.IsTrainDescriptor);
                stream.Read(out ret.IsRightTrainDescriptor);
                stream.Read(out ret.IsBlockDescriptor);
                stream.Read(out ret.IsRightBlockDescriptor);
                stream.Read(out ret.IsBaseOnly);
                // Reads HasBleedingNonBase before HasBleedingStatics to match Write, not the
                // declaration order.
                stream.Read(out ret.HasBleedingNonBase);
                stream.Read(out ret.HasBleedingStatics);
                stream.Read(out ret.BoundsStaticAndAbove);
                stream.Read(out ret.Bounds);
                stream.Read(out ret.TrainNumBounds);
                stream.Read(out ret.BlockNumBounds);
                // Reads the graphic length, allocates exactly that many bytes and fills them; a
                // length of 0 gives an empty array, and a negative length throws when the array is
                // allocated.
                Int32 length;
                stream.Read(out length);
                ret.Graphic = new Byte[length];
                stream.Read(ret.Graphic, 0, length);
                ret.ExtensionSwitch = stream.ReadString();
                stream.Read(out ret.trackAName);
                stream.Read(out ret.trackBName);
                stream.Read(out ret.switchAName);
                stream.Read(out ret.switchBName);
                stream.Read(out ret.signalAName);
                stream.Read(out ret.signalBName);
                stream.Read(out ret.distantAName);
                stream.Read(out ret.distantBName);
                stream.Read(out ret.rrCrossingName);
                // Turns the trailing byte back into the enum without checking that it names a
                // defined member.
                ret.SwParts = (TileTypes.SwitchParts)stream.ReadByte();

                return ret;
            }

            /// <summary>
            /// Deserialization constructor of the ISerializable pattern: the formatter calls it
            /// with the values GetObjectData stored. Keys are matched by name, so their order here
            /// needn't match GetObjectData, but every key read must have been added there, or
            /// GetValue throws a SerializationException.
            /// </summary>
            public MPTile(SerializationInfo info, StreamingContext context)
            {
                X = (Int32)info.GetValue("X", typeof(Int32));
                Y = (Int32)info.GetValue("Y", typeof(Int32));
                IsTrainDescriptor = (Boolean)info.GetValue("Desc", typeof(Boolean));
                IsRightTrainDescriptor = (Boolean)info.GetValue("RDesc", typeof(Boolean));
                IsBlockDescriptor = (Boolean)info.GetValue("BDesc", typeof(Boolean));
                IsRightBlockDescriptor = (Boolean)info.GetValue("BRDesc", typeof(Boolean));
                IsBaseOnly = (Boolean)info.GetValue("Base", typeof(Boolean));
                HasBleedingStatics = (Boolean)info.GetValue("BlSt", typeof(Boolean));
                HasBleedingNonBase = (Boolean)info.GetValue("BlNb", typeof(Boolean));
                BoundsStaticAndAbove = (RectangleF)info.GetValue("BnsSt", typeof(RectangleF));
                Bounds = (RectangleF)info.GetValue("Bns", typeof(RectangleF));
                TrainNumBounds = (RectangleF)info.GetValue("TnBns", typeof(RectangleF));
                BlockNumBounds = (RectangleF)info.GetValue("BlBns", typeof(RectangleF));
                Int32 size = (Int32)info.GetValue("i", typeof(Int32));
                // The byte array stored under "data" carries its own length.
                this.Graphic = (Byte[])info.GetValue("data", typeof(Byte[]));

                trackAName = (String)info.GetValue("Ta", typeof(String));
                trackBName = (String)info.GetValue("Tb", typeof(String));
                switchAName = (String)info.GetValue("SwitchA", typeof(String));
                switchBName = (String)info.GetValue("SwitchB", typeof(String));
                distantAName = (String)info.GetValue("Da", typeof(String));
                distantBName = (String)info.GetValue("Db", typeof(String));
                signalAName = (String)info.GetValue("Sa", typeof(String));
                signalBName = (String)info.GetValue("Sb", typeof(String));
                rrCrossingName = (String)info.GetValue("RRX", typeof(String));

                SwParts = (TileTypes.SwitchParts)info.GetValue("SP", typeof(Byte));
                this.ExtensionSwitch = (String)info.GetValue("Ex", typeof(String));
            }

            #region ISerializable Members

            /// <summary>
            /// Explicit interface implementation, so it is reached only through ISerializable, as
            /// formatters do. The short keys are the contract with the deserialization constructor;
            /// renaming one on only one side breaks reading.
            /// </summary>
            void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("X", X);
                info.AddValue("Y", Y);
                info.AddValue("Desc", IsTrainDescriptor);
                info.AddValue("RDesc", IsRightTrainDescriptor);
                info.AddValue("BDesc", IsBlockDescriptor);
                info.AddValue("BRDesc", IsRightBlockDescriptor);
                info.AddValue("Base", IsBaseOnly);
                info.AddValue("BlSt", HasBleedingStatics);
                info.AddValue("BlNb", HasBleedingNonBase);
                info.AddValue("BnsSt", BoundsStaticAndAbove);
                info.AddValue("Bns", Bounds);
                info.AddValue("TnBns", TrainNumBounds);
                info.AddValue("BlBns", BlockNumBounds);
                // The length is stored under its own key next to the array.
                info.AddValue("i", this.Graphic.Length);
                info.AddValue("data", this.Graphic);

                info.AddValue("Ta", trackAName);
                info.AddValue("Tb", trackBName);
                info.AddValue("Sa", signalAName);
                info.AddValue("Sb", signalBName);
                info.AddValue("SwitchA", switchAName);
                info.AddValue("SwitchB", switchBName);
                info.AddValue("Da", distantAName);
                info.AddValue("Db", distantBName);
                info.AddValue("SP", SwParts);
                info.AddValue("Ex", ExtensionSwitch);
                info.AddValue("RRX", rrCrossingName);
            }

            #endregion
        }

        /// <summary>
        /// Bundles the element lists of a panel together with a Tiles byte array. Only the six
        /// lists go through Write and Read; Tiles is set by the constructor and is not part of that
        /// encoding.
        /// </summary>
        public class MPTileGrid
        {
            public Byte[] Tiles;

            public List<MPTileButton> Buttons;
            public List<MPTrack> Tracks;
            public List<MPSwitch> Switches;
            public List<MPSignal> Signals;
            public List<MPDistantSignal> DistantSignals;
            public List<MPRRCrossing> RRCrossings;

            /// <summary>
            /// Leaves every field null; Read creates the lists, so call it before using them.
            /// </summary>
            public MPTileGrid()
            {
            }

            /// <summary>
            /// Stores the given references without copying.
            /// </summary>
            public MPTileGrid(Byte[] data, List<MPTileButton> Buttons, List<MPTrack> Tracks, List<MPSwitch> Switches, List<MPSignal> Signals,
                List<MPDistantSignal> DistantSignals, List<MPRRCrossing> RRCrossings)
            {
                this.Tiles = data;
                this.Buttons = Buttons;
                this.Tracks = Tracks;
                this.Switches = Switches;
                this.Signals = Signals;
                this.DistantSignals = DistantSignals;
                this.RRCrossings = RRCrossings;
            }

            /// <summary>
            /// Writes six sections in the fixed order buttons, tracks, switches, signals, distant
            /// signals, crossings, each an Int32 count followed by that many records. With 2
            /// buttons and no tracks the stream holds 2, two button records, 0, then the switch
            /// count. Every list must be non-null.
            /// </summary>
            internal void Write(StreamHelper stream)
            {
                stream.Write(this.Buttons.Count);
                foreach (MPTileButton button in Buttons)
                {
                    button.Write(stream);
                }
                stream.Write(this.Tracks.Count);
                foreach (MPTrack track in Tracks)
                {
                    track.Write(stream);
                }
                stream.Write(this.Switches.Count);
                foreach (MPSwitch sw in Switches)
                {
                    sw.Write(stream);
                }
                stream.Write(this.Signals.Count);
                foreach (MPSignal sig in Signals)
                {
                    sig.Write(stream);
                }
                stream.Write(this.DistantSignals.Count);
                foreach (MPDistantSignal dist in DistantSignals)
                {
                    dist.Write(stream);
                }
                stream.Write(this.RRCrossings.Count);
                foreach (MPRRCrossing rr in RRCrossings)
                {
                    rr.Write(stream);
                }
            }

            /// <summary>
            /// Replaces all six lists with new ones, dropping anything they held before, then reads
            /// the sections in the order Write wrote them; a count of zero leaves an empty list
            /// rather than null. Tiles is not touched.
            /// </summary>
            internal void Read(StreamHelper stream)
            {
                Buttons = new List<MPTileButton>();
                Tracks = new List<MPTrack>();
                Switches = new List<MPSwitch>();
                Signals = new List<MPSignal>();
                DistantSignals = new List<MPDistantSignal>();
                RRCrossings = new List<MPRRCrossing>();

                Int32 count;
                stream.Read(out count);

                // Each record is read into a new instance before it is added, so the list never
                // holds a half-filled element.
                for (Int32 i = 0; i < count; i++)
                {
                    MPTileButton mpButton = new MPTileButton();
                    mpButton.Read(stream);
                    this.Buttons.Add(mpButton);
                }

                stream.Read(out count);
                for (Int32 i = 0; i < count; i++)
                {
                    MPTrack mpTrack = new MPTrack();
                    mpTrack.Read(stream);
                    this.Tracks.Add(mpTrack);
                }

                stream.Read(out count);
                for (Int32 i = 0; i < count; i++)
                {
                    MPSwitch mpSwitch = new MPSwitch();
                    mpSwitch.Read(stream);
                    this.Switches.Add(mpSwitch);
                }

                stream.Read(out count);
                for (Int32 i = 0; i < count; i++)
                {
                    MPSignal mpSignal = new MPSignal();
                    mpSignal.Read(stream);
                    this.Signals.Add(mpSignal);
                }

                stream.Read(out count);
                for (Int32 i = 0; i < count; i++)
                {
                    MPDistantSignal mpSig = new MPDistantSignal();
                    mpSig.Read(stream);
                    this.DistantSignals.Add(mpSig);
                }

                stream.Read(out count);
                for (Int32 i = 0; i < count; i++)
                {
                    MPRRCrossing mpCrossing = new MPRRCrossing();
                    mpCrossing.Read(stream);
                    this.RRCrossings.Add(mpCrossing);
                }
            }
        }

        /// <summary>
        /// Records a button's position as Int16, its code and hash strings, and its type and collar
        /// kind.
        /// </summary>
        public class MPTileButton
        {
            public Int16 X { get; set; }
            public Int16 Y { get; set; }
            public String Code { get; set; }
            public String Hash { get; set; }
            public TileTypes.TileButtonType Type { get; set; }
            public TileTypes.CollarKind Collar { get; set; }

            public MPTileButton() { }

            /// <summary>
            /// The Int32 coordinates are cast to Int16, so they must lie between -32768 and 32767;
            /// outside that range, in the default unchecked context, the high bits are lost, and
            /// 40000 becomes -25536.
            /// </summary>
            public MPTileButton(Int32 X, Int32 Y, String code, String hash, TileTypes.TileButtonType Type, TileTypes.CollarKind Kind)
            {
                this.X = (Int16)X;
                this.Y = (Int16)Y;
                this.Type = Type;
                this.Collar = Kind;
                Code = code;
                Hash = hash;
            }

            /// <summary>
            /// Order on the stream is X, Y, Type, Collar, Code, Hash, and Read mirrors it.
            /// </summary>
            internal void Write(StreamHelper stream)
            {
                stream.Write(this.X);
                stream.Write(this.Y);
                // Both enums are written as one byte each, so their values must fit in a byte.
                stream.Write((Byte)this.Type);
                stream.Write((Byte)this.Collar);
                stream.Write(this.Code);
                stream.Write(this.Hash);
            }
            /// <summary>
            /// Fills this existing instance rather than returning a new one; MPTileGrid.Read
            /// creates the instance first.
            /// </summary>
            internal void Read(StreamHelper stream)
            {
                this.X = stream.ReadShort();
                this.Y = stream.ReadShort();
                this.Type = (TileTypes.TileButtonType)stream.ReadByte();
                this.Collar = (TileTypes.CollarKind)stream.ReadByte();
                Code = stream.ReadString();
                Hash = stream.ReadString();
            }
        }

        /// <summary>
        /// Carries one signal's name, side flag, aspect and lock state flags and its
        /// classification.
        /// </summary>
        public class MPSignal
        {
            public String Name;
            public Boolean IsSignalA;

            public Boolean AutoModeActivated;
            public Boolean AutoModeAttempted;
            public Boolean IsProceed;
            public Boolean IsDisabled;
            public Boolean SubsidiaryActivated;
            public Boolean IsCoverSignal;
            public Boolean HasARouteLock;
            public bool isTrainRouteAndProceed;
            public TileTypes.SignalClassification Classification;
            public Boolean hasNextMainSignal;
            public Boolean DistanceToNextMainSignalWithinLimits;
            public Boolean NextMainShowsRealClearAspect;
            public Boolean IsPermissiveAndShowsRealClearAspect;

            public Boolean ShowsShuntAspect;
            public Boolean ShowsTrainAspect;

            public bool MPOverlapOk;
            public bool OverlapReleaseTimerRunning;

            public Boolean ManualLocked;

            public bool RouteLockShouldBeOn;
            public bool CoverSignalLockShouldBeOn;

            /// <summary>
            /// Writes Name, then 20 booleans with Classification as a single byte after
            /// isTrainRouteAndProceed; Read must follow the same sequence.
            /// </summary>
            internal void Write(StreamHelper stream)
            {
                stream.Write(this.Name);
                stream.Write(this.IsSignalA);
                stream.Write(this.AutoModeActivated);
                stream.Write(AutoModeAttempted);
                stream.Write(this.IsProceed);
                stream.Write(this.IsDisabled);
                stream.Write(this.SubsidiaryActivated);
                stream.Write(IsCoverSignal);
                stream.Write(this.HasARouteLock);
                stream.Write(isTrainRouteAndProceed);
                // The classification enum goes as one byte, so its values must fit in 0 to 255.
                stream.Write((Byte)Classification);
                stream.Write(hasNextMainSignal);
                stream.Write(DistanceToNextMainSignalWithinLimits);
                stream.Write(NextMainShowsRealClearAspect);
                stream.Write(IsPermissiveAndShowsRealClearAspect);
                stream.Write(ShowsShuntAspect);
                stream.Write(ShowsTrainAspect);
                stream.Write(MPOverlapOk);
                stream.Write(OverlapReleaseTimerRunning);
                stream.Write(ManualLocked);
                stream.Write(RouteLockShouldBeOn);
                stream.Write(CoverSignalLockShouldBeOn);
            }

            /// <summary>
            /// Takes the values in Write's order; moving one line here without moving it in Write
            /// shifts every later field.
            /// </summary>
            internal void Read(StreamHelper stream)
            {
                Name = stream.ReadString();
                IsSignalA = stream.ReadBool();
                AutoModeActivated = stream.ReadBool();
                AutoModeAttempted = stream.ReadBool();
                IsProceed = stream.ReadBool();
                IsDisabled = stream.ReadBool();
                SubsidiaryActivated = stream.ReadBool();
                IsCoverSignal = stream.ReadBool();
                HasARouteLock = stream.ReadBool();
                this.isTrainRouteAndProceed = stream.ReadBool();
                Classification = (TileTypes.SignalClassification)stream.ReadByte();
                this.hasNextMainSignal = stream.ReadBool();
                this.DistanceToNextMainSignalWithinLimits = stream.ReadBool();
                this.NextMainShowsRealClearAspect = stream.ReadBool();
                this.IsPermissiveAndShowsRealClearAspect = stream.ReadBool();
                this.ShowsShuntAspect = stream.ReadBool();
                this.ShowsTrainAspect = stream.ReadBool();
                MPOverlapOk = stream.ReadBool();
                OverlapReleaseTimerRunning = stream.ReadBool();
                ManualLocked = stream.ReadBool();
                RouteLockShouldBeOn = stream.ReadBool();
                CoverSignalLockShouldBeOn = stream.ReadBool();
            }

            /// <summary>
            /// Compares every field Write sends except Name, checking all of them without stopping
            /// early; two signals with the same state but different names compare equal, so check
            /// the names separately when identity matters.
            /// </summary>
            public override bool Equals(object obj)
            {
                Boolean equal = true;
                MPSignal sig = obj as MPSignal;
                if (sig != null)
                {
                    if (sig.IsSignalA != this.IsSignalA) equal = false;
                    if (sig.AutoModeActivated != this.AutoModeActivated) equal = false;
                    if (sig.AutoModeAttempted != this.AutoModeAttempted) equal = false;
                    if (sig.IsProceed != this.IsProceed) equal = false;
                    if (sig.IsDisabled != this.IsDisabled) equal = false;
                    if (sig.SubsidiaryActivated != this.SubsidiaryActivated) equal = false;
                    if (sig.IsCoverSignal != this.IsCoverSignal) equal = false;
                    if (sig.HasARouteLock != this.HasARouteLock) equal = false;
                    if (sig.isTrainRouteAndProceed != this.isTrainRouteAndProceed) equal = false;
                    if (sig.Classification != this.Classification) equal = false;
                    if (sig.hasNextMainSignal != this.hasNextMainSignal) equal = false;
                    if (sig.DistanceToNextMainSignalWithinLimits != this.DistanceToNextMainSignalWithinLimits) equal = false;
                    if (sig.NextMainShowsRealClearAspect != this.NextMainShowsRealClearAspect) equal = false;
                    if (sig.IsPermissiveAndShowsRealClearAspect != this.IsPermissiveAndShowsRealClearAspect) equal = false;
                    if (sig.ShowsShuntAspect != this.ShowsShuntAspect) equal = false;
                    if (sig.ShowsTrainAspect != this.ShowsTrainAspect) equal = false;
                    if (sig.MPOverlapOk != this.MPOverlapOk) equal = false;
                    if (sig.OverlapReleaseTimerRunning != this.OverlapReleaseTimerRunning) equal = false;
                    if (sig.ManualLocked != this.ManualLocked) equal = false;
                    if (sig.RouteLockShouldBeOn != this.RouteLockShouldBeOn) equal = false;
                    if (sig.CoverSignalLockShouldBeOn != this.CoverSignalLockShouldBeOn) equal = false;
                }

                return equal;
            }
        }

        /// <summary>
        /// No explicit values, so Normal to GoingToReverse are 0 to 4; MPSwitch sends these as
        /// bytes, so reordering the members changes what a reader decodes.
        /// </summary>
        [Serializable]
        public enum State : byte
        {
            Normal,
            Reverse,
            OutOfCorrespondence,
            GoingToNormal,
            GoingToReverse,
        }

        /// <summary>
        /// Holds a switch's name, its linked track and whether that track is occupied, its real and
        /// commanded positions, light flags and manual lock flags.
        /// </summary>
        public class MPSwitch
        {
            public String Name;
            public String LinkedTrack;
            public Boolean LinkedTrackOccupied;
            public Boolean BaseShouldBeLit;
            public State SwitchStateRealLife;
            public State CommandedState;
            public Boolean NormalReverseShouldBeLit;
            public Boolean LockedLightShouldBeLit;
            public Boolean ManualLocked;
            public Boolean OrderToSetManually;

            /// <summary>
            /// Writes the two State fields as single bytes between the booleans; Read follows the
            /// same order.
            /// </summary>
            internal void Write(StreamHelper stream)
            {
                stream.Write(this.Name);
                stream.Write(this.LinkedTrack);
                stream.Write(this.LinkedTrackOccupied);
                stream.Write(this.BaseShouldBeLit);
                stream.Write((Byte)this.SwitchStateRealLife);
                stream.Write((Byte)this.CommandedState);
                stream.Write(NormalReverseShouldBeLit);
                stream.Write(LockedLightShouldBeLit);
                stream.Write(ManualLocked);
                stream.Write(OrderToSetManually);
            }

            internal void Read(StreamHelper stream)
            {
                Name = stream.ReadString();
                LinkedTrack = stream.ReadString();
                LinkedTrackOccupied = stream.ReadBool();
                BaseShouldBeLit = stream.ReadBool();
                SwitchStateRealLife = (State)stream.ReadByte();
                CommandedState = (State)stream.ReadByte();
                NormalReverseShouldBeLit = stream.ReadBool();
                LockedLightShouldBeLit = stream.ReadBool();
                ManualLocked = stream.ReadBool();
                OrderToSetManually = stream.ReadBool();
            }

            /// <summary>
            /// Compares every field Write sends except Name, including LinkedTrack by string value.
            /// </summary>
            public override bool Equals(object obj)
            {
                Boolean equal = true;
                MPSwitch sw = obj as MPSwitch;
                if (sw != null)
                {
                    if (sw.LinkedTrack != this.LinkedTrack) equal = false;
                    if (sw.LinkedTrackOccupied != this.LinkedTrackOccupied) equal = false;
                    if (sw.BaseShouldBeLit != this.BaseShouldBeLit) equal = false;
                    if (sw.SwitchStateRealLife != this.SwitchStateRealLife) equal = false;
                    if (sw.CommandedState != this.CommandedState) equal = false;
                    if (sw.LockedLightShouldBeLit != this.LockedLightShouldBeLit) equal = false;
                    if (sw.NormalReverseShouldBeLit != this.NormalReverseShouldBeLit) equal = false;
                    if (sw.ManualLocked != this.ManualLocked) equal = false;
                    if (sw.OrderToSetManually != this.OrderToSetManually) equal = false;
                }

                return equal;
            }

            /// <summary>
            /// Shows only the name and the occupancy of the linked track, not the switch position.
            /// </summary>
            public override string ToString()
            {
                return String.Format("Name: {0} Occupied: {1}", Name, LinkedTrackOccupied);
            }
        }

        /// <summary>
        /// Holds a track section's occupancy, route display, availability, auto-block direction and
        /// lock flags; the three direction values are separate booleans, not one enum.
        /// </summary>
        public class MPTrack
        {
            public String Name;
            public Boolean Occupied;
            public Boolean RouteShouldBeShown;
            public Boolean ShowFreeAvailability;
            public Boolean AutoBlockDirectionLocked;
            public Boolean AutoBlockDirectionLeft;
            public Boolean AutoBlockDirectionNeutral;
            public Boolean AutoBlockDirectionRight;
            public Boolean ManualLock;

            /// <summary>
            /// Shows the name, occupancy and route flag only.
            /// </summary>
            public override string ToString()
            {
                return String.Format("Name: {0} Occupied: {1} Route: {2}", Name, Occupied, RouteShouldBeShown);
            }

            /// <summary>
            /// Writes Name and then eight booleans in declaration order; Read matches.
            /// </summary>
            internal void Write(StreamHelper stream)
            {
                stream.Write(Name);
                stream.Write(Occupied);
                stream.Write(RouteShouldBeShown);
                stream.Write(ShowFreeAvailability);
                stream.Write(AutoBlockDirectionLocked);
                stream.Write(AutoBlockDirectionLeft);
                stream.Write(AutoBlockDirectionNeutral);
                stream.Write(AutoBlockDirectionRight);
                stream.Write(ManualLock);
            }

            internal void Read(StreamHelper stream)
            {
                Name = stream.ReadString();
                Occupied = stream.ReadBool();
                RouteShouldBeShown = stream.ReadBool();
                ShowFreeAvailability = stream.ReadBool();
                AutoBlockDirectionLocked = stream.ReadBool();
                AutoBlockDirectionLeft = stream.ReadBool();
                AutoBlockDirectionNeutral = stream.ReadBool();
                AutoBlockDirectionRight = stream.ReadBool();
                ManualLock = stream.ReadBool();
            }

            /// <summary>
            /// Compares the eight flags but not Name.
            /// </summary>
            public override bool Equals(object obj)
            {
                Boolean equal = true;
                MPTrack tr = obj as MPTrack;
                if (tr != null)
                {
                    if (tr.AutoBlockDirectionLeft != this.AutoBlockDirectionLeft) equal = false;
                    if (tr.AutoBlockDirectionLocked != this.AutoBlockDirectionLocked) equal = false;
                    if (tr.AutoBlockDirectionNeutral != this.AutoBlockDirectionNeutral) equal = false;
                    if (tr.AutoBlockDirectionRight != this.AutoBlockDirectionRight) equal = false;
                    if (tr.ShowFreeAvailability != this.ShowFreeAvailability) equal = false;
                    if (tr.RouteShouldBeShown != this.RouteShouldBeShown) equal = false;
                    if (tr.Occupied != Occupied) equal = false;
                    if (tr.ManualLock != ManualLock) equal = false;
                }

                return equal;
            }
        }

        /// <summary>
        /// Holds a distant signal's name and four flags about the next main signal.
        /// </summary>
        public class MPDistantSignal
        {
            public String Name;

            public Boolean HasNextMainSignal;
            public Boolean DistanceToNextMainSignalDistanceWithinLimits;
            public Boolean NextMainSignalIsProceed;
            public Boolean NextMainSignalAnySubsidiaryShown;

            /// <summary>
            /// Name, then the four flags in declaration order; Read uses the same order.
            /// </summary>
            internal void Write(StreamHelper stream)
            {
                stream.Write(this.Name);
                stream.Write(this.HasNextMainSignal);
                stream.Write(this.DistanceToNextMainSignalDistanceWithinLimits);
                stream.Write(this.NextMainSignalIsProceed);
                stream.Write(NextMainSignalAnySubsidiaryShown);
            }

            internal void Read(StreamHelper stream)
            {
                Name = stream.ReadString();
                HasNextMainSignal = stream.ReadBool();
                DistanceToNextMainSignalDistanceWithinLimits = stream.ReadBool();
                NextMainSignalIsProceed = stream.ReadBool();
                NextMainSignalAnySubsidiaryShown = stream.ReadBool();
            }

            /// <summary>
            /// Compares the four flags but not Name.
            /// </summary>
            public override bool Equals(object obj)
            {
                Boolean equal = true;
                MPDistantSignal dist = obj as MPDistantSignal;
                if (dist != null)
                {
                    if (dist.HasNextMainSignal != this.HasNextMainSignal) equal = false;
                    if (dist.DistanceToNextMainSignalDistanceWithinLimits != this.DistanceToNextMainSignalDistanceWithinLimits) equal = false;
                    if (dist.NextMainSignalIsProceed != this.NextMainSignalIsProceed) equal = false;
                    if (dist.NextMainSignalAnySubsidiaryShown != this.NextMainSignalAnySubsidiaryShown) equal = false;
                }

                return equal;
            }
        }

        /// <summary>
        /// Holds an identifier, position, text and colour; MPTileGrid doesn't carry these, so its
        /// Write and Read are called on their own.
        /// </summary>
        public class MPMagnet
        {
            public String MagnetID;
            public PointF Location;
            public String Text;
            public Color Color;

            /// <summary>
            /// Order is ID, location, text, colour, and Read takes the values back through
            /// ReadPointF and ReadColor in the same order.
            /// </summary>
            internal void Write(StreamHelper stream)
            {
                stream.Write(MagnetID);
                stream.Write(Location);
                stream.Write(Text);
                stream.Write(Color);
            }

            internal void Read(StreamHelper stream)
            {
                MagnetID = stream.ReadString();
                Location = stream.ReadPointF();
                Text = stream.ReadString();
                Color = stream.ReadColor();
            }
        }

        /// <summary>
        /// Ties a switch to the switch part it extends; BelongsTo only passes through to its
        /// backing field.
        /// </summary>
        public class MPTileExtension
        {
            private MPSwitch belongsTo;
            public MPSwitch BelongsTo
            {
                get
                {
                    return this.belongsTo;
                }
                set
                {
                    this.belongsTo = value;
                }
            }
            public TileTypes.SwitchParts Extends { get; set; }
        }

        /// <summary>
        /// Holds a level crossing's name and its closing, locking, defect and request flags.
        /// </summary>
        public class MPRRCrossing
        {
            public String Name;
            public Boolean DontCloseAutomatically;
            public Boolean GroupKeepClosed;
            public Boolean GroupIsClosing;
            public Boolean ShouldBeClosed;
            public Boolean CloseRequested;
            public Boolean RouteLocked;
            public Boolean GroupDefective;
            public Boolean CloseAndLockRequestByRoute;
            public Boolean TrainsHaveRequestedClosure;

            /// <summary>
            /// Writes Name and then nine booleans in declaration order; Read follows this order.
            /// </summary>
            internal void Write(StreamHelper stream)
            {
                stream.Write(this.Name);
                stream.Write(DontCloseAutomatically);
                stream.Write(GroupKeepClosed);
                stream.Write(GroupIsClosing);
                stream.Write(this.ShouldBeClosed);
                stream.Write(CloseRequested);
                stream.Write(RouteLocked);
                stream.Write(GroupDefective);
                stream.Write(CloseAndLockRequestByRoute);
                stream.Write(TrainsHaveRequestedClosure);
            }

            internal void Read(StreamHelper stream)
            {
                this.Name = stream.ReadString();
                DontCloseAutomatically = stream.ReadBool();
                GroupKeepClosed = stream.ReadBool();
                GroupIsClosing = stream.ReadBool();
                this.ShouldBeClosed = stream.ReadBool();
                CloseRequested = stream.ReadBool();
                RouteLocked = stream.ReadBool();
                GroupDefective = stream.ReadBool();
                CloseAndLockRequestByRoute = stream.ReadBool();
                TrainsHaveRequestedClosure = stream.ReadBool();
            }

            /// <summary>
            /// Compares the nine flags but not Name; the order of the checks here doesn't matter,
            /// unlike the order in Write and Read.
            /// </summary>
            public override bool Equals(object obj)
            {
                Boolean equal = true;
                MPRRCrossing rry = obj as MPRRCrossing;
                if (rry != null)
                {
                    if (rry.DontCloseAutomatically != this.DontCloseAutomatically) equal = false;
                    if (rry.GroupKeepClosed != this.GroupKeepClosed) equal = false;
                    if (rry.GroupIsClosing != this.GroupIsClosing) equal = false;
                    if (rry.ShouldBeClosed != this.ShouldBeClosed) equal = false;
                    if (rry.CloseRequested != this.CloseRequested) equal = false;
                    if (rry.RouteLocked != this.RouteLocked) equal = false;
                    if (rry.GroupDefective != this.GroupDefective) equal = false;
                    if (rry.TrainsHaveRequestedClosure != this.TrainsHaveRequestedClosure) equal = false;
                    if (rry.CloseAndLockRequestByRoute != this.CloseAndLockRequestByRoute) equal = false;
                }

                return equal;
            }
        }

        /// <summary>
        /// Puts a train number at an Int16 grid position with a blink flag.
        /// </summary>
        [Serializable]
        public class TrainVectorID
        {
            public Int16 X, Y;
            public String number;
            public Boolean blink;
        }

        /// <summary>
        /// Same shape as TrainVectorID, kept as a separate type for block numbers.
        /// </summary>
        [Serializable]
        public class BlockVectorID
        {
            public Int16 X, Y;
            public String number;
            public Boolean blink;
        }

        /// <summary>
        /// Explicit values fix each kind's number regardless of declaration order; Unknown = 0 is
        /// also what an unset UpdateType holds.
        /// </summary>
        public enum UpdateType
        {
            Unknown = 0,
            HitPoints = 1,
            CommunicationItem = 2,
            EngineeringList = 3,
            UpcomingTrainList = 4,
            CurrentTrainList = 5,
            PanelInitial = 6,
            PanelChange = 7,
            SoundPlayOnce = 8,
            SoundPlayRepeat = 9,
            SoundStopPlaying = 10,
            ClientMouseClick = 11,
            CommSystemItem = 12,
            ConvoButtons = 13,
            GroupButtons = 14,
            TrainVectorID = 15
        }

        /// <summary>
        /// Stores colours as ARGB integers rather than Color values; Color.FromArgb turns them back
        /// into colours.
        /// </summary>
        [Serializable]
        public struct Communication
        {
            public String channel, sender, text;
            public Int32 color, topColor;
            public Boolean generic;

            /// <summary>
            /// Builds a message with a channel and sender and clears generic.
            /// </summary>
            public Communication(String channel, String sender, String text, Color color, Color topColor)
            {
                this.channel = channel;
                this.sender = sender;
                this.text = text;
                // ToArgb packs alpha, red, green and blue into one Int32; opaque red is
                // 0xFFFF0000, which is -65536 as a signed Int32.
                this.color = color.ToArgb();
                this.topColor = topColor.ToArgb();
                this.generic = false;
            }

            /// <summary>
            /// Builds a message with no channel or sender: both are set to empty strings and
            /// generic is true.
            /// </summary>
            public Communication(String genericText, Color color, Color topColor)
            {
                channel = "";
                sender = "";
                text = genericText;
                this.color = color.ToArgb();
                this.topColor = topColor.ToArgb();
                this.generic = true;
            }
        }

        /// <summary>
        /// A and B are untyped object arrays, so for formatter serialization every object in them
        /// must itself be serializable.
        /// </summary>
        [Serializable]
        public struct Blinking
        {
            public String id;
            public Point location;
            public Object[] A, B;
            public String treeName;

            public Blinking(String id, Point location, Object[] A, Object[] B, String treeName)
            {
                this.id = id;
                this.location = location;
                this.A = A;
                this.B = B;
                this.treeName = treeName;
            }
        }

        /// <summary>
        /// Links an index and an ID to a descriptor value.
        /// </summary>
        [Serializable]
        public struct TrainDescriptors
        {
            public Int32 index;
            public String ID;
            public String value;

            public TrainDescriptors(Int32 index, String ID, String value)
            {
                this.index = index;
                this.ID = ID;
                this.value = value;
            }
        }

        /// <summary>
        /// Byte-backed, with Left as 0 and Right as 1.
        /// </summary>
        public enum DispatcherColumn : byte
        {
            Left, Right
        }

        /// <summary>
        /// One row of a dispatcher list: position, column, train, location, arrival and departure,
        /// delay and a strike-through flag; Text renders it as fixed-width text.
        /// </summary>
        [Serializable]
        public struct DispatcherItem
        {
            public Int32 index;
            public DispatcherColumn column;

            public String trainID, location;
            public DateTime arrive, depart;
            public Int32 delay;
            public String delayLocation;
            public Boolean strikeThrough;

            /// <summary>
            /// Replaces null location and delayLocation with empty strings so Text can pad them;
            /// trainID is stored as given, and Text calls PadLeft on it, so it must be non-null.
            /// </summary>
            public DispatcherItem(Int32 index, DispatcherColumn column, String trainID, String location, DateTime arrive, DateTime depart, Int32 delay, String delayLocation, Boolean strikeThrough)
            {
                this.trainID = trainID;
                this.location = location ?? "";
                this.arrive = arrive;
                this.depart = depart;
                this.delay = delay;
                this.delayLocation = delayLocation ?? "";
                this.strikeThrough = strikeThrough;
                this.index = index;
                this.column = column;
            }

            /// <summary>
            /// Right-aligns the train ID in 6 characters plus a space, the location in 3 plus two
            /// spaces, then arrival, dash, departure plus a space, delay in 3, a space and the
            /// delay location in 3. For "512", "AB", 10:05, 10:07, delay 4, "XY" this gives "   512
            /// AB  10:05-10:07  +4  XY". Padding never truncates, so longer values push the later
            /// columns to the right.
            /// </summary>
            public String Text
            {
                get
                {
                    return String.Format("{0,-7}{1,-5}{2,-5}{3,-1}{4,-6}{5,-3} {6,-1}", trainID.PadLeft(6, ' '), location.PadLeft(3, ' '), FormatArrive(arrive), FormatDash(),
                        FormatDepart(depart), DelayString().PadLeft(3, ' '), DelayLocationString().PadLeft(3, ' '));
                }
            }

            /// <summary>
            /// Equal times give "+", checked first, so it wins even if both are MaxValue; otherwise
            /// strikeThrough keeps "-"; otherwise a MaxValue on either side gives a blank. With
            /// arrive 10:05 and depart MaxValue and no strike-through the dash is a space, but with
            /// strike-through it stays "-".
            /// </summary>
            private String FormatDash()
            {
                String dash = "-";
                if (arrive == depart)
                {
                    dash = "+";
                }
                else if (strikeThrough)
                {
                    dash = "-";
                }
                else if (arrive == DateTime.MaxValue || depart == DateTime.MaxValue)
                {
                    dash = " ";
                }
                return dash;
            }

            /// <summary>
            /// The delay location appears only with a positive delay, so a zero or negative delay
            /// blanks both delay columns together.
            /// </summary>
            private String DelayLocationString()
            {
                String ret = "";
                if (delay > 0)
                {
                    ret = this.delayLocation;
                }
                return ret;
            }

            /// <summary>
            /// Checks the arrive and depart fields, not the time argument, for equality; when they
            /// are equal the arrival is blank and FormatDash shows "+" in its place. Otherwise it
            /// gives HH:mm in 24-hour form, or five spaces for MaxValue, so the column is always
            /// five wide.
            /// </summary>
            private String FormatArrive(DateTime time)
            {
                String ret = new String(' ', 5);
                if (arrive != depart)
                {
                    if (time != DateTime.MaxValue)
                    {
                        ret = time.ToString("HH:mm");
                    }
                }

                return ret;
            }

            /// <summary>
            /// Blank only for MaxValue; unlike FormatArrive it shows the time even when arrival and
            /// departure are equal.
            /// </summary>
            private String FormatDepart(DateTime time)
            {
                String ret = new String(' ', 5);
                if (time != DateTime.MaxValue)
                {
                    ret = time.ToString("HH:mm");
                }
                return ret;
            }

            /// <summary>
            /// Gives "+" and the number for a positive delay; 12 gives "+12", which fills the
            /// three-character column exactly, while 123 gives "+123" and shifts the following
            /// columns by one.
            /// </summary>
            private String DelayString()
            {
                String ret = "";
                if (delay > 0)
                {
                    ret = "+" + delay.ToString();
                }

                return ret;
            }
        }

        /// <summary>
        /// The same four values as DispatcherProperties plus an index.
        /// </summary>
        public struct DispatcherAdditional
        {
            public Int32 index;
            public Int32 future, past;
            public String line0, line1;

            public DispatcherAdditional(Int32 index, Int32 future, Int32 past, String line0, String line1)
            {
                this.index = index;
                this.future = future;
                this.past = past;
                this.line0 = line0;
                this.line1 = line1;
            }
        }

        /// <summary>
        /// Keeps the kind both as the EngType enum and as a string; the constructor stores both as
        /// given and does not derive one from the other.
        /// </summary>
        [Serializable]
        public struct Engineering
        {
            public enum EngType
            {
                Catenary,
                Track
            }
            public EngType engineeringType;
            public String type;     //"Catenary", "Track"
            public DateTime date, start, end;
            public String location;
            public Boolean active;

            public Engineering(EngType engineeringType, String type, DateTime date, DateTime start, DateTime end, String location, Boolean active)
            {
                this.active = active;
                this.engineeringType = engineeringType;
                this.type = type;
                this.date = date;
                this.start = start;
                this.end = end;
                this.location = location;
            }
        }

        /// <summary>
        /// One current train: ID, type, location, direction, destination, next stop, delay and
        /// traction flag.
        /// </summary>
        [Serializable]
        public struct TrainCurrent
        {
            public String trainID;
            public String type;
            public String location;
            public String directionInfo;    //WBD, NBD, etc.
            public String destination;
            public String nextStop;
            public Int32 delay;
            public Boolean isElectric;

            public TrainCurrent(String trainID, String type, String location, String directionInfo, String destination, String nextStop, Int32 delay, Boolean isElectric)
            {
                this.trainID = trainID;
                this.type = type;
                this.location = location;
                this.directionInfo = directionInfo;
                this.destination = destination;
                this.nextStop = nextStop;
                this.delay = delay;
                this.isElectric = isElectric;
            }

            /// <summary>
            /// Joins all fields with no separators; "512", "IC", "AB", "WBD", "CD", "EF", 3, true
            /// gives "512ICABWBDCDEF3True". Null strings add nothing, so different field values can
            /// produce the same text.
            /// </summary>
            public override string ToString()
            {
                StringBuilder builder = new StringBuilder(trainID);
                builder.Append(type);
                builder.Append(location);
                builder.Append(directionInfo);
                builder.Append(destination);
                builder.Append(this.nextStop);
                builder.Append(this.delay);
                builder.Append(this.isElectric);
                return builder.ToString();
            }
        }

        /// <summary>
        /// The scheduled time is a DateTime, while ETA is held as text.
        /// </summary>
        [Serializable]
        public struct TrainUpcoming
        {
            public DateTime time;
            public String trainID;
            public String type;
            public String from;
            public String status;
            public String ETA;
            public Boolean isElectric;

            public TrainUpcoming(DateTime time, String trainID, String type, String from, String status, String ETA, Boolean isElectric)
            {
                this.time = time;
                this.trainID = trainID;
                this.type = type;
                this.from = from;
                this.status = status;
                this.ETA = ETA;
                this.isElectric = isElectric;
            }
        }

        /// <summary>
        /// Has two modes set by its constructors: draw parameters at a location, or erase a
        /// rectangle only.
        /// </summary>
        [Serializable]
        public struct PanelUpdate
        {
            public Object[] _params;
            public Point Location;
            public String treeName;
            public Boolean eraseOnly;
            public Rectangle eraseRect;
            public Boolean erase;

            /// <summary>
            /// Draw mode: eraseOnly is false, erase comes from the caller and eraseRect is
            /// Rectangle.Empty.
            /// </summary>
            public PanelUpdate(Object[] _params, Point Location, String treeName, Boolean erase)
            {
                this.eraseOnly = false;
                this.erase = erase;
                this._params = _params;
                this.Location = Location;
                this.treeName = treeName;
                this.eraseRect = Rectangle.Empty;
            }

            /// <summary>
            /// Erase-only mode: sets eraseOnly, clears erase, and uses an empty parameter array,
            /// Point.Empty and an empty tree name so no field is left null.
            /// </summary>
            public PanelUpdate(Rectangle eraseRect)
            {
                this.eraseOnly = true;
                this.erase = false;
                this._params = new Object[0];
                this.Location = Point.Empty;
                this.treeName = "";
                this.eraseRect = eraseRect;
            }
        }

        

        /// <summary>
        /// Holds channel and train ID values for both sides as integers.
        /// </summary>
        [Serializable]
        public struct CommSystemItem
        {
            public Int32 ChannelLeft;
            public Int32 ChannelRight;
            public Int32 TrainIDLeft;
            public Int32 TrainIDRight;
        }

        /// <summary>
        /// One cell's text with its colour.
        /// </summary>
        public struct MPListViewSubItem
        {
            public String text;
            public Color color;

            public MPListViewSubItem(String text, Color color)
            {
                this.text = text;
                this.color = color;
            }
        }

        public struct MPListViewItem
        {
            public MPListViewSubItem[] items;

            /// <summary>
            /// Copies the list into an array, so later changes to the list don't reach the item; a
            /// null list throws.
            /// </summary>
            public MPListViewItem(List<MPListViewSubItem> items)
            {
                this.items = items.ToArray();
            }
        }
    }
}
