// Stand-in for Managed DirectX's Microsoft.DirectX.DirectSound (Windows only): just the members
// SoundManager calls. No audio is output; a buffer reads its WAV file's header, and a one-shot
// play counts as playing until the header's length has passed, a looping play until Stop.
using System;
using System.Diagnostics;
using System.IO;

namespace Microsoft.DirectX.DirectSound
{
    public enum CooperativeLevel { Normal }

    public enum BufferPlayFlags { Default = 0, Looping = 1 }

    public class Device
    {
        // There is one device and nothing is output, so the driver and the level change nothing.
        public Device() { }

        public Device(Guid driverGuid) { }

        public void SetCooperativeLevel(IntPtr owner, CooperativeLevel level) { }
    }

    public class BufferDescription
    {
        public bool ControlPan, ControlVolume, ControlFrequency, ControlEffects, GlobalFocus;
    }

    public class WaveFormat
    {
        public short BitsPerSample;
        public short Channels;
        public int SamplesPerSecond;
    }

    public struct BufferStatus
    {
        public bool Playing;
    }

    public class SecondaryBuffer : IDisposable
    {
        readonly double seconds;
        readonly Stopwatch clock = new Stopwatch();
        bool looping;

        public SecondaryBuffer(string file, BufferDescription desc, Device device)
        {
            if (desc == null || device == null) throw new ArgumentNullException(desc == null ? "desc" : "device");
            Format = new WaveFormat();
            int bytesPerSecond = 0;
            using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
            {
                if (new string(r.ReadChars(4)) != "RIFF") throw new InvalidDataException("not a RIFF file");
                r.ReadInt32();
                if (new string(r.ReadChars(4)) != "WAVE") throw new InvalidDataException("not a WAVE file");
                while (true)
                {
                    string id = new string(r.ReadChars(4));
                    int size = r.ReadInt32();
                    if (id == "data")
                    {
                        if (bytesPerSecond == 0) throw new InvalidDataException("no fmt chunk");
                        seconds = size / (double)bytesPerSecond;
                        break;
                    }
                    long next = r.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        r.ReadInt16();
                        Format.Channels = r.ReadInt16();
                        Format.SamplesPerSecond = r.ReadInt32();
                        bytesPerSecond = r.ReadInt32();
                        r.ReadInt16();
                        Format.BitsPerSample = r.ReadInt16();
                    }
                    r.BaseStream.Position = next;
                }
            }
        }

        public WaveFormat Format { get; private set; }

        /// <summary>
        /// Volume and Pan only store what they are given. Managed DirectSound rejects a volume
        /// outside -10000 to 0, a pan outside -10000 to 10000, and a control the buffer description
        /// did not enable; this stub ignores the description's flags and never throws.
        /// </summary>
        public int Volume { get; set; }

        public int Pan { get; set; }

        public bool Disposed { get; private set; }

        public BufferStatus Status
        {
            get
            {
                BufferStatus s;
                s.Playing = clock.IsRunning && (looping || clock.Elapsed.TotalSeconds < seconds);
                return s;
            }
        }

        public void Play(int priority, BufferPlayFlags flags)
        {
            looping = (flags & BufferPlayFlags.Looping) != 0;
            clock.Restart();
        }

        public void Stop() { clock.Stop(); }

        public void Dispose() { clock.Stop(); Disposed = true; }
    }

    public struct DeviceInformation
    {
        public string Description;
        public Guid DriverGuid;
    }

    /// <summary>Lists the one device of this machine, the primary sound driver.</summary>
    public class DevicesCollection
    {
        readonly DeviceInformation[] devices = { new DeviceInformation { Description = "Primary Sound Driver", DriverGuid = Guid.Empty } };
        int index = -1;

        public object Current
        {
            get { return index >= 0 && index < devices.Length ? (object)devices[index] : null; }
        }

        public bool MoveNext() { return ++index < devices.Length; }

        public void Reset() { index = -1; }
    }
}
