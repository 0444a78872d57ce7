/*
 * Checks packet serialization by reflection: every concrete INetworkPacket type in the packets
 * assembly is built with each field set to a non-default value, sent through
 * PacketHelper.Serialize and Deserialize, and compared field by field, recursing into nested
 * objects, collections and images. Mismatches are gathered as path strings, and those matching the
 * NotSent patterns are dropped before the single assertion. Make and Fill share the counter field
 * so that successive values differ. Two further tests check that TileUpdatePacket rejects a
 * declared length larger than its data without allocating it, and that BinarySerializer
 * round-trips an object array of message values while returning null for an ArrayList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Common.IO;
using Common.Network;
using Common.Network.Packaging;
using Common.Network.Packets;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// xUnit runs the test classes of one collection one after another, so these tests never
    /// overlap with the other "NetworkManagers" tests.
    /// </summary>
    [Collection("NetworkManagers")]
    public class PacketTests
    {
        /// <summary>
        /// Instance fields and constructors of any visibility, so private state is filled and
        /// compared too.
        /// </summary>
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// Raised by each Make call; xUnit builds a new class instance per test, so every test
        /// starts it at zero.
        /// </summary>
        private int counter;

        [Fact]
        public void EveryPacketTypeSurvivesSerializeAndDeserialize()
        {
            // Registered the way NetworkManager's constructor registers them.
            TestUtil.OnUiThread(owner => new NetworkManagerServer(owner).Dispose());

            List<string> errors = new List<string>();
            // Interfaces and abstract types are skipped because they cannot be instantiated.
            Type[] types = typeof(INetworkPacket).Assembly.GetTypes()
                .Where(t => typeof(INetworkPacket).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract).ToArray();
            // A floor on the count, so a type scan that finds almost nothing cannot pass without
            // checking anything.
            Assert.True(types.Length > 40);
            foreach (Type type in types)
            {
                // A throwing type is recorded as an error and the loop goes on to the next type.
                try
                {
                    foreach (INetworkPacket packet in Samples(type))
                    {
                        // The original stays the reference: Compare walks its fields and looks up
                        // the same path in the copy.
                        INetworkPacket back = PacketHelper.Deserialize(PacketHelper.Serialize(packet));
                        Compare(packet, back, type.Name, errors);
                    }
                }
                catch (Exception e)
                {
                    errors.Add(type.Name + ": " + e.GetType().Name + " " + e.Message);
                }
            }
            // Paths look like "Type.field[0].name", and auto-property backing fields appear as
            // "<Name>", which is what the NotSent patterns match.
            errors.RemoveAll(e => NotSent.Any(p => Regex.IsMatch(e, p)));
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        [Fact]
        public void TileUpdatePacketAllocatesNoMoreThanThePacketHolds()
        {
            byte[] bytes;
            using (StreamHelper stream = new StreamHelper())
            {
                stream.Write(3);
                stream.Write(4);
                stream.Write(1 << 30); // a data length of 1 GB, followed by two bytes
                stream.Write(new byte[] { 1, 2 });
                bytes = stream.ToArray();
            }
            // GetTotalMemory(false) forces no collection, so the difference roughly covers what
            // the constructor allocated.
            long before = GC.GetTotalMemory(false);
            // Only two bytes follow the declared length, so reading must end in an IOException.
            Assert.Throws<IOException>(() => new TileUpdatePacket(new StreamHelper(bytes)));
            // 1 << 28 is 256 MB, a quarter of the declared 1 << 30, so buffering the declared size
            // would fail this check.
            Assert.True(GC.GetTotalMemory(false) - before < (1 << 28), "the declared length was allocated");
        }

        [Fact]
        public void BinarySerializerReadsTheMessageTypesAndRefusesOthers()
        {
            using (Common.Network.Formatters.BinarySerializer serializer = new Common.Network.Formatters.BinarySerializer())
            {
                Bitmap bitmap = new Bitmap(2, 1);
                bitmap.SetPixel(1, 0, Color.Red);
                // The array mixes a string, a 2x1 bitmap with one red pixel and a dictionary of
                // PointF lists, and each is checked after the round trip.
                object[] back = (object[])serializer.Deserialize(serializer.Serialize(new object[] { "cam", bitmap,
                    new Dictionary<Point, List<PointF>> { { new Point(1, 2), new List<PointF> { new PointF(3, 4) } } } }));
                Assert.Equal("cam", back[0]);
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)back[1]).GetPixel(1, 0).ToArgb());
                Assert.Equal(new PointF(3, 4), ((Dictionary<Point, List<PointF>>)back[2])[new Point(1, 2)].Single());
                // An ArrayList is refused: Deserialize returns null rather than the list.
                Assert.Null(serializer.Deserialize(serializer.Serialize(new ArrayList { 1 })));
            }
        }

        /// <summary>What the packets leave off the wire by design.</summary>
        private static readonly string[] NotSent =
        {
            @"^BlinkingUpdatePacket\..*\]\.erase", // blinking entries carry params, location and tree only
            @"^ConvoButtonsPacket\.<Empty>",       // worked out from the buttons on arrival
            @"^SetupDataPacketDE\.<TileGrid>.*\.Tiles",       // MPTileGrid writes no Tiles
        };

        /// <summary>
        /// SimObjUpdatePacket gets one sample per constructor, skipping the StreamHelper one, with
        /// the first parameter made by Make; any other type is a single instance from New, then
        /// Fill.
        /// </summary>
        private IEnumerable<INetworkPacket> Samples(Type type)
        {
            // A SimObjUpdatePacket carries the one payload its constructor chose.
            if (type == typeof(SimObjUpdatePacket))
                return type.GetConstructors().Select(c => c.GetParameters()[0].ParameterType)
                    .Where(p => p != typeof(StreamHelper)).Select(p => (INetworkPacket)Activator.CreateInstance(type, Make(p, 0)));
            return new[] { (INetworkPacket)Fill(New(type), 0) };
        }

        private static object New(Type t)
        {
            ConstructorInfo ci = t.GetConstructor(All, null, Type.EmptyTypes, null);
            // GetUninitializedObject runs no constructor, so fields stay at their defaults until
            // Fill sets them.
            return ci != null ? ci.Invoke(null) : FormatterServices.GetUninitializedObject(t);
        }

        private static IEnumerable<FieldInfo> Fields(Type t)
        {
            // Climbs the base types and asks each only for its declared fields, so inherited
            // fields appear once and object and ValueType add none.
            for (; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(All | BindingFlags.DeclaredOnly))
                    if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) yield return f;
        }

        private static bool IsLeaf(Type t)
        {
            // Leaf types are compared with Equals; System.Drawing structs such as Point and PointF
            // count, but Color does not, since Compare checks it by ToArgb.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(DateTime) || t == typeof(Guid)
                || t == typeof(TimeSpan) || t == typeof(decimal) || (t.IsValueType && t.Namespace == "System.Drawing" && t != typeof(Color));
        }

        /// <summary>Makes a value of type t in which every field differs from its default.</summary>
        private object Make(Type t, int depth)
        {
            // n differs on each call, which keeps generated values, dictionary keys included,
            // apart.
            int n = ++counter;
            if (t == typeof(string) || t == typeof(object)) return "s" + n;
            if (t == typeof(bool)) return true;
            if (t.IsEnum)
            {
                Array values = Enum.GetValues(t);
                // Index 0 is skipped when there is a choice: with four values and n = 7 the pick
                // is 1 + 7 % 3 = index 2.
                return values.GetValue(values.Length > 1 ? 1 + n % (values.Length - 1) : 0);
            }
            // n % 100 + 1 stays within 1 to 100, nonzero and small enough for byte or sbyte; n =
            // 250 gives 51.
            if (t.IsPrimitive) return Convert.ChangeType(n % 100 + 1, t);
            if (t == typeof(DateTime)) return new DateTime(2020, 1, 2).AddMinutes(n);
            if (t == typeof(TimeSpan)) return TimeSpan.FromSeconds(n);
            if (t == typeof(Guid)) return new Guid(n, 1, 2, new byte[8]);
            if (t == typeof(Color)) return Color.FromArgb(255, n % 256, 2, 3);
            // A 2x1 bitmap whose pixel (1, 0) carries n in its red channel, the same pixel Compare
            // reads.
            if (typeof(Image).IsAssignableFrom(t))
            {
                Bitmap b = new Bitmap(2, 1);
                b.SetPixel(1, 0, Color.FromArgb(255, n % 256, 0, 0));
                return b;
            }
            if (t.IsArray)
            {
                // Every array gets two elements, each built one level deeper.
                Array a = Array.CreateInstance(t.GetElementType(), 2);
                for (int i = 0; i < 2; i++) a.SetValue(Make(t.GetElementType(), depth + 1), i);
                return a;
            }
            // Past depth 4, and for non-generic System reference types, the field is left null,
            // which bounds recursion through self-referencing types.
            if (depth > 4 || ((t.Namespace ?? "").StartsWith("System") && !t.IsGenericType && !t.IsValueType)) return null;
            object o = t.IsValueType ? Activator.CreateInstance(t) : New(t);
            // Generic dictionaries and lists get two entries each; with bool keys both are true,
            // so a dictionary keeps one entry.
            if (o is IDictionary && t.IsGenericType)
            {
                Type[] args = t.GetGenericArguments();
                for (int i = 0; i < 2; i++) ((IDictionary)o)[Make(args[0], depth + 1)] = Make(args[1], depth + 1);
            }
            else if (o is IList && t.IsGenericType)
            {
                for (int i = 0; i < 2; i++) ((IList)o).Add(Make(t.GetGenericArguments()[0], depth + 1));
            }
            else if (IsLeaf(t))
            {
                // SetValue changes the boxed struct held in o, and that box is what is returned,
                // so the changes are kept.
                foreach (FieldInfo f in Fields(t)) f.SetValue(o, Make(f.FieldType, depth + 1));
            }
            else
            {
                // Other types recurse through Fill, which adds the depth step itself.
                o = Fill(o, depth);
            }
            return o;
        }

        private object Fill(object o, int depth)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
                f.SetValue(o, Make(f.FieldType, depth + 1));
            return o;
        }

        /// <summary>
        /// a is the original and b the round-tripped copy; each mismatch is added to errors with
        /// its path instead of throwing.
        /// </summary>
        private static void Compare(object a, object b, string path, List<string> errors)
        {
            if (a == null || b == null)
            {
                // Two nulls match, while one null against a value is a mismatch.
                if (a != b) errors.Add(path + ": " + (a ?? "null") + " came back as " + (b ?? "null"));
                return;
            }
            Type t = a.GetType();
            if (t == typeof(DateTime))
            {
                // Compared by Ticks, so the DateTime Kind plays no part.
                if (((DateTime)a).Ticks != ((DateTime)b).Ticks) errors.Add(path + ": " + a + " came back as " + b);
            }
            else if (IsLeaf(t))
            {
                if (!a.Equals(b)) errors.Add(path + ": " + a + " came back as " + b);
            }
            else if (a is Color)
            {
                if (((Color)a).ToArgb() != ((Color)b).ToArgb()) errors.Add(path + ": " + a + " came back as " + b);
            }
            else if (a is Bitmap)
            {
                Bitmap x = (Bitmap)a, y = (Bitmap)b;
                // Only the size and the one pixel Make set are checked.
                if (x.Size != y.Size || x.GetPixel(1, 0).ToArgb() != y.GetPixel(1, 0).ToArgb()) errors.Add(path + ": image differs");
            }
            else if (a is IDictionary)
            {
                IDictionary x = (IDictionary)a, y = (IDictionary)b;
                if (x.Count != y.Count) errors.Add(path + ": " + x.Count + " entries came back as " + y.Count);
                else foreach (object key in x.Keys) Compare(x[key], y.Contains(key) ? y[key] : null, path + "[" + key + "]", errors);
            }
            else if (a is IEnumerable)
            {
                // Strings are leaves and caught earlier; other enumerables are compared item by
                // item by position.
                object[] x = ((IEnumerable)a).Cast<object>().ToArray(), y = ((IEnumerable)b).Cast<object>().ToArray();
                if (x.Length != y.Length) errors.Add(path + ": " + x.Length + " items came back as " + y.Length);
                else for (int i = 0; i < x.Length; i++) Compare(x[i], y[i], path + "[" + i + "]", errors);
            }
            else
            {
                // Anything else is walked field by field, with ".fieldName" added to the path.
                foreach (FieldInfo f in Fields(t)) Compare(f.GetValue(a), f.GetValue(b), path + "." + f.Name, errors);
            }
        }
    }
}
