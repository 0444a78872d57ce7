/*
 * Tests SoundManager on DirectSound secondary buffers, using silent WAV files written into a
 * per-test temporary directory. Wav builds the files. Buffers reads the manager's private
 * toDispose and userDispose lists by reflection. WithManager creates a manager without a window,
 * records each onUpdate as "name type pan" and disposes it afterwards. Volumes are DirectSound
 * attenuations in hundredths of a decibel, where -10000 is silence. A private timer named expired
 * sweeps finished and killed buffers out of the lists, and the tests wait for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Common.Wrappers;
using Microsoft.DirectX.DirectSound;
using Xunit;

namespace Common.Tests
{
    public class SoundTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own directory, which
        /// Dispose deletes recursively.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "sound" + Guid.NewGuid().ToString("N"));

        public SoundTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>Writes a silent 16-bit 8000 Hz WAV file of the given length, stereo by default.</summary>
        string Wav(string name, double seconds, short channels = 2)
        {
            // The data size is samples × 2 bytes × channels; for example, 0.3 s in stereo is 2400
            // × 2 × 2 = 9600 bytes.
            int data = (int)(seconds * 8000) * 2 * channels;
            string path = Path.Combine(dir, name + ".wav");
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size is 36 + data, which counts everything after the size field. It is
                // followed by a 16-byte PCM fmt chunk with format 1, 8000 Hz, a byte rate of 16000
                // × channels, a block align of 2 × channels and 16 bits.
                w.Write("RIFF".ToCharArray()); w.Write(36 + data); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write(channels); w.Write(8000); w.Write(16000 * channels);
                w.Write((short)(2 * channels)); w.Write((short)16); w.Write("data".ToCharArray()); w.Write(data);
                // All-zero samples make the file silent.
                w.Write(new byte[data]);
            }
            return path;
        }

        /// <summary>The buffers the manager holds: one-shots first, then loops.</summary>
        static List<SecondaryBuffer> Buffers(SoundManager sm)
        {
            // Snapshots through List.ToArray, as the timer's sweep may be changing the lists.
            Func<string, Array> field = n =>
            {
                object list = typeof(SoundManager).GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sm);
                return (Array)list.GetType().GetMethod("ToArray").Invoke(list, null);
            };
            // One-shot buffers come first, then each loop's buffer through UserDispose, so index
            // checks such as [1] count the one-shots in the order they were started.
            return field("toDispose").Cast<SecondaryBuffer>().Concat(field("userDispose").Cast<UserDispose>().Select(u => u.buffer)).ToList();
        }

        // No window: the stand-in takes any handle, and a Control here would take Mono's one
        // WindowsFormsSynchronizationContext from the other tests.
        static void WithManager(Action<SoundManager, List<string>> test)
        {
            SoundManager sm = new SoundManager(IntPtr.Zero);
            List<string> events = new List<string>();
            // Records the name, the event type and the pan, but not the volume.
            sm.onUpdate += (s, name, type, pan, vol) => events.Add(name + " " + type + " " + pan);
            try { test(sm, events); }
            finally { sm.Dispose(); }
        }

        [Fact]
        public void PlaysLoopsKillsAndReleasesSounds()
        {
            WithManager((sm, events) =>
            {
                sm.AddFile("bell", Wav("bell", 0.3));
                sm.AddFile("hum", Wav("hum", 0.3));

                sm.Play("bell");
                sm.Play2D("bell", new SoundLocation { volume = 50, pan = -3000 });
                // The second one-shot started is the Play2D one.
                SecondaryBuffer located = Buffers(sm)[1];
                // -2000 comes from the location's volume of 50 alone, so with the default master
                // volume the master adds no attenuation.
                Assert.Equal(-2000, located.Volume);
                Assert.Equal(-3000, located.Pan);
                sm.PlayLoop("hum", 2500);
                Assert.True(sm.IsPlaying("bell"));
                Assert.True(sm.IsLooping("hum"));
                Assert.False(sm.IsLooping("bell"));
                // The loop's event carries the pan it was started with, 2500.
                Assert.Equal(new[] { "bell Start 0", "bell Start -3000", "hum StartRepeating 2500" }, events);

                sm.KillNonRepeating("bell");
                Assert.False(sm.IsPlaying("bell"));
                // Both one-shot bell buffers are killed, and each reports pan 0.
                Assert.Equal(new[] { "bell Kill 0", "bell Kill 0" }, events.Skip(3));

                System.Threading.Thread.Sleep(500); // past the files' length
                Assert.True(sm.IsLooping("hum"));
                // The sweep releases the two killed one-shots and leaves only the loop.
                Assert.True(TestUtil.WaitUntil(() => Buffers(sm).Count == 1)); // the killed ones released
                sm.Kill("hum");
                Assert.False(sm.IsLooping("hum"));
                Assert.Equal("hum KillRepeating 0", events.Last());

                events.Clear();
                sm.Play("bell");
                SecondaryBuffer once = Buffers(sm).Last();
                // A one-shot that plays to its end is disposed by the sweep without being killed.
                Assert.True(TestUtil.WaitUntil(() => once.Disposed));
                Assert.False(sm.IsPlaying("bell"));
                sm.KillNonRepeating("bell");
                // With nothing left playing, KillNonRepeating reports no event.
                Assert.Equal(new[] { "bell Start 0" }, events);
            });
        }

        [Fact]
        public void VolumeMutePanAndLength()
        {
            WithManager((sm, events) =>
            {
                sm.AddFile("hum", Wav("hum", 2));
                sm.PlayLoop("hum");
                SecondaryBuffer loop = Buffers(sm).Single();

                sm.Volume = 75;
                // Volume 75 gives -1000 and volume 50 gives -2000, a step of 1000 for every 25
                // points below 100.
                Assert.Equal(-1000, loop.Volume);
                sm.Mute = true;
                Assert.Equal(-10000, loop.Volume);
                sm.Volume = 50;
                sm.Play("hum");
                sm.Play2D("hum", new SoundLocation { volume = 50 });
                // Buffers started while muted also start at -10000.
                Assert.All(Buffers(sm), b => Assert.Equal(-10000, b.Volume));
                sm.Mute = false;
                // After unmuting, every existing buffer reads -2000, the master level alone,
                // including the one started with a location while muted.
                Assert.All(Buffers(sm), b => Assert.Equal(-2000, b.Volume));
                sm.Play2D("hum", new SoundLocation { volume = 50 });
                Assert.Equal(-4000, Buffers(sm)[2].Volume); // the location's -2000 below the master's

                sm.PanLooping("hum", 4000);
                Assert.Equal(4000, loop.Pan);
                // LengthOf gives seconds. A 0.6 s mono file is 9600 bytes, the same as 0.3 s in
                // stereo, so its length must take the channel count into account.
                Assert.Equal(2, sm.LengthOf("hum"), 2);
                sm.AddFile("mono", Wav("mono", 0.6, 1));
                Assert.Equal(0.6, sm.LengthOf("mono"), 2);

                events.Clear();
                // Every call with an unknown name does nothing: no event and no new buffer, so the
                // count stays at the four made above.
                sm.Play("nope");
                sm.Play2D("nope", new SoundLocation());
                sm.PlayLoop("nope", 100);
                sm.PanLooping("nope", 100);
                sm.Kill("nope");
                sm.KillNonRepeating("nope");
                Assert.False(sm.IsPlaying("nope") || sm.IsLooping("nope"));
                Assert.Empty(events);
                Assert.Equal(4, Buffers(sm).Count);
            });
        }

        [Fact]
        public void PlaysAndKillsWhileTheSweepRuns()
        {
            WithManager((sm, events) =>
            {
                // The file is 40 samples long, so each one-shot ends almost at once and the sweep
                // keeps finding buffers to release.
                sm.AddFile("tick", Wav("tick", 0.005));
                // The sweep runs every millisecond here, so its thread meets the calls below often.
                ((System.Timers.Timer)typeof(SoundManager).GetField("expired", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sm)).Interval = 1;
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                // For two seconds, this loop creates and kills buffers while the sweep runs on the
                // timer's thread.
                while (watch.ElapsedMilliseconds < 2000)
                {
                    sm.Play("tick");
                    sm.Play2D("tick", new SoundLocation { volume = 100 });
                    sm.KillNonRepeating("tick");
                }
                Assert.True(TestUtil.WaitUntil(() => Buffers(sm).Count == 0)); // each one released
            });
        }

        [Fact]
        public void EnumeratesTheDeviceAndPlaysOnIt()
        {
            // Returns device names mapped to GUIDs. The test expects exactly one device.
            Dictionary<string, Guid> devices = SoundManager.EnumerateDevices();
            Assert.Single(devices);
            // This overload plays on the chosen device's GUID.
            SoundManager sm = new SoundManager(IntPtr.Zero, devices.Values.Single());
            sm.AddFile("hum", Wav("hum", 0.1));
            sm.PlayLoop("hum");
            Assert.True(sm.IsLooping("hum"));
            sm.Dispose();
        }
    }
}
