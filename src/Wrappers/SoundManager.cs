using System;
using System.IO;
using System.Collections.Generic;
using System.Timers;
using Microsoft.DirectX.DirectSound;

namespace Common.Wrappers
{
    /// <summary>
    /// One entry per one-shot sound started by Play or Play2D. It lets IsPlaying and
    /// KillNonRepeating find a buffer by its registered name.
    /// </summary>
    public struct CurrentPlaying
    {
        public SecondaryBuffer buffer;
        public string name;
    }

    /// <summary>
    /// One entry per looping sound started by PlayLoop. The expiry timer never disposes these; only
    /// Kill or Dispose releases them.
    /// </summary>
    public struct UserDispose
    {
        public SecondaryBuffer buffer;
        public string name;
    }

    /// <summary>
    /// Wraps a DirectSound device and plays named sounds registered through AddFile. One-shot
    /// buffers are disposed by a timer once they stop; looping buffers stay alive until killed.
    /// </summary>
    public class SoundManager
    {
        /// <summary>
        /// This is the DirectSound attenuation floor in hundredths of a decibel, used as silence.
        /// PlayLoop also uses it as the lower pan limit, since both ranges start at -10000.
        /// </summary>
        const int MUTEVOLUME = -10000;

        #region Various variables
        /// <summary>
        /// Raised after a sound starts or is killed, so listeners such as networked clients can
        /// mirror it.
        /// </summary>
        public event SoundUpdateEvent onUpdate;
        
        public enum SoundUpdateEventType
        {
            Start,
            StartRepeating,
            Kill,
            KillRepeating,
        }

        /// <summary>
        /// Makes sure the initialisation error box is shown at most once per instance.
        /// </summary>
        bool errorReported = false;

        /// <summary>
        /// Holds the last volume set through Volume, already in DirectSound units. Unmuting
        /// restores it.
        /// </summary>
        int rememberVolume;

        int RememberVolume
        {
            get { return rememberVolume; }
            set { rememberVolume = value; }
        }

        bool mute = false;
      

        /// <summary>
        /// Muting drops every live buffer to MUTEVOLUME. Unmuting restores RememberVolume, so a
        /// volume set while muted only becomes audible after unmuting.
        /// </summary>
        public bool Mute
        {
            get { return mute; }
            set 
            { 
                mute = value;
                if(mute)
                {
                    volume = MUTEVOLUME;
                    SetVolumeCurrentlyPlaying(volume);
                }
                else 
                {
                    volume = RememberVolume;
                    SetVolumeCurrentlyPlaying(volume);
                }
            }
        }

        System.Drawing.Point observerLocation;
        double scaling2D;
        double falloffDistance;
        Dictionary<String, double> soundLengths;

        Device dSound;
        Dictionary<String, String> soundFiles;
        /// <summary>
        /// Keep track of sounds we need to dispose of once they are finished.
        /// </summary>
        List<SecondaryBuffer> toDispose;
        /// <summary>
        /// Only sounds with a one time play require disposal.  This keeps track of those.
        /// </summary>
        List<CurrentPlaying> currentPlaying;
        /// <summary>
        /// This is the list of sounds that have no more references on them.
        /// </summary>
        List<SecondaryBuffer> disposed;
        /// <summary>
        /// This is the list of user disposable sound buffers.
        /// </summary>
        List<UserDispose> userDispose;
        /// <summary>
        /// Guards toDispose, currentPlaying and disposed, which the timer's sweep changes on a
        /// thread-pool thread while the play and kill methods use them on the caller's.
        /// </summary>
        readonly object listLock = new object();

        // This is the buffer description for all sounded played in this instance.
        BufferDescription bDesc;

        // The lifetime watcher for sounds played with no decay and no reference.
        System.Timers.Timer expired;
        #endregion

        public System.Drawing.Point ObserverLocation
        {
            get { return observerLocation; }
            set { observerLocation = value; }
        }

        public double Scaling2D
        {
            get { return scaling2D; }
            set { scaling2D = value; }
        }

        public double FalloffDistance
        {
            get { return falloffDistance; }
            set { falloffDistance = value; }
        }

        #region Constructors

        /// <summary>
        /// On failure dSound and bDesc stay null. Every later buffer creation then throws and is
        /// swallowed by the play methods, so the manager stays silent instead of crashing.
        /// </summary>
        private void CreateDevice(IntPtr handle)
        {
            try
            {
                dSound = new Device();
                // Normal cooperative level needs a window handle; a bad handle lands in the catch.
                dSound.SetCooperativeLevel(handle, CooperativeLevel.Normal);

                bDesc = new BufferDescription();
                bDesc.ControlPan = true;
                bDesc.ControlVolume = true;
                bDesc.ControlFrequency = true;
                bDesc.ControlEffects = true;
                // GlobalFocus keeps sounds audible when the application window loses focus.
                bDesc.GlobalFocus = true;
            }
            catch (Exception)
            {
                if (!errorReported && System.Windows.Forms.MessageBox.Show("Error initialising sounds.  Sound functionality may be incorrect or absent.",
                    "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error) == System.Windows.Forms.DialogResult.OK)
                {
                    errorReported = true;
                }
            }
        }

        /// <summary>
        /// Same as the default overload but opens the device with the given driver GUID, as
        /// returned by EnumerateDevices.
        /// </summary>
        private void CreateDevice(IntPtr handle, Guid device)
        {
            try
            {
                dSound = new Device(device);
                dSound.SetCooperativeLevel(handle, CooperativeLevel.Normal);

                bDesc = new BufferDescription();
                bDesc.ControlPan = true;
                bDesc.ControlVolume = true;
                bDesc.ControlFrequency = true;
                bDesc.ControlEffects = true;
                bDesc.GlobalFocus = true;
            }
            catch
            {
                if (!errorReported && System.Windows.Forms.MessageBox.Show("Error initialising sounds.  Sound functionality may be incorrect or absent.",
                    "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error) == System.Windows.Forms.DialogResult.OK)
                {
                    errorReported = true;
                }
            }
        }

        public SoundManager(IntPtr handle)
        {
            soundFiles = new Dictionary<string,string>();
            soundLengths = new Dictionary<string, double>();

            CreateDevice(handle);
            // Create a new set of buffers.
            toDispose = new List<SecondaryBuffer>();
            userDispose = new List<UserDispose>();
            currentPlaying = new List<CurrentPlaying>();
            disposed = new List<SecondaryBuffer>();

            // System.Timers.Timer fires on a thread-pool thread, so the sweep runs alongside calls
            // that add to the same lists; listLock keeps them apart.
            expired = new System.Timers.Timer(1200.0);
            expired.Elapsed += new ElapsedEventHandler(expired_Elapsed);
            expired.Start();
        }

        public SoundManager(IntPtr handle, Guid device)
        {
            soundFiles = new Dictionary<string, string>();
            soundLengths = new Dictionary<string, double>();

            CreateDevice(handle, device);
            // Create a new set of buffers.
            toDispose = new List<SecondaryBuffer>();
            userDispose = new List<UserDispose>();
            currentPlaying = new List<CurrentPlaying>();
            disposed = new List<SecondaryBuffer>();

            expired = new System.Timers.Timer(1200.0);
            expired.Elapsed += new ElapsedEventHandler(expired_Elapsed);
            expired.Start();
        }
        #endregion

        #region Some properties
        private int volume;

        /// <summary>
        /// Takes a 0 to 100 scale and stores DirectSound units: 100 gives 0 (full), 75 gives -1000,
        /// 0 gives -4000. The getter returns the converted value.
        /// </summary>
        public int Volume
        {
            get { return volume; }
            set 
            { 
                // DirectX uses A = 40 lambda - 4000
                volume = 40 * value - 4000;
                RememberVolume = volume;
                if (mute) volume = MUTEVOLUME;
                // Adjust the volume of any currently playing sounds
                SetVolumeCurrentlyPlaying(volume);
            }
        }

        /// <summary>
        /// Uses the volume field, not the parameter, so callers must assign the field first. Each
        /// list is copied with ToArray, and a failure on one buffer is swallowed.
        /// </summary>
        private void SetVolumeCurrentlyPlaying(int vol)
        {
            lock (listLock)
            {
                try
                {
                    foreach (SecondaryBuffer sb in toDispose.ToArray())
                    {
                        if (!sb.Disposed)
                            sb.Volume = volume;
                    }
                }
                catch
                {
                }
            }

            try
            {
                // Also the user disposable ones
                foreach (UserDispose ud in userDispose.ToArray())
                {
                    if (!ud.buffer.Disposed)
                        ud.buffer.Volume = volume;
                }
            }
            catch
            {
            }
        }    
        #endregion

        /// <summary>
        /// This will iterate through all sound devices and return a name, guid list of them.
        /// </summary>
        public static Dictionary<string, Guid> EnumerateDevices()
        {
            // Duplicate device descriptions keep only the first GUID, so two identical cards show
            // as one entry.
            DevicesCollection deviceCol = new DevicesCollection();
            Dictionary<string, Guid> items = new Dictionary<string, Guid>();

            deviceCol.Reset();

            do
            {
                if (deviceCol.Current != null)
                {
                    DeviceInformation device = (DeviceInformation)deviceCol.Current;                   
                    if (!items.ContainsKey(device.Description))
                    {
                        items.Add(device.Description, device.DriverGuid);
                    }
                }

            } while (deviceCol.MoveNext());

            return items;
        }

        /// <summary>
        /// Only the first looping buffer with this name that is currently playing gets the new pan.
        /// </summary>
        public void PanLooping(string name, int pan)
        {
            foreach (UserDispose ud in userDispose)
            {
                if (name == ud.name)
                {
                    if (ud.buffer.Status.Playing)
                    {
                        ud.buffer.Pan = pan;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Estimates duration in seconds from the file size. For example, a 176400-byte stereo file
        /// at 44100 Hz and 16 bits gives 1411200 / 705600 / 2 = 1 s. The trailing division is by
        /// the file's channel count, and header bytes are counted as audio.
        /// </summary>
        public double LengthOf(string soundName)
        {
            if (!soundLengths.ContainsKey(soundName))
            {
                try
                {
                    FileStream fs = new FileStream(soundFiles[soundName], FileMode.Open, FileAccess.Read);
                    SecondaryBuffer sb;
                    sb = new SecondaryBuffer(soundFiles[soundName], bDesc, dSound);

                    // Opening the file also throws for an unregistered name. That case falls
                    // through to the catch, which caches 1.
                    double length = ((fs.Length * 8.0) / (sb.Format.SamplesPerSecond * sb.Format.BitsPerSample)) / sb.Format.Channels;

                    soundLengths.Add(soundName, length);
                    sb.Dispose();
                    fs.Close();
                    fs.Dispose();
                }
                catch
                {
                    // Any failure is cached as 1 second, so the file is not retried for that name.
                    soundLengths.Add(soundName, 1);
                }
            }

            return soundLengths[soundName];
        }

        /// <summary>
        /// Disposes one-shot buffers that have stopped. They are collected first and removed
        /// afterwards, because removing from toDispose inside the foreach would throw.
        /// </summary>
        private void expired_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (listLock)
            {
                try
                {
                    int j;
                    foreach (SecondaryBuffer sb in toDispose)
                    {
                        /* incase they come apart in the loop */
                        try
                        {
                            // Stopped buffers are also dropped from currentPlaying, so IsPlaying
                            // and KillNonRepeating no longer see them.
                            if (!sb.Status.Playing)
                            {
                                disposed.Add(sb);

                                for (j = 0; j < currentPlaying.Count; j++)
                                {
                                    if (sb == currentPlaying[j].buffer)
                                    {
                                        currentPlaying.RemoveAt(j);
                                        break;
                                    }
                                }
                                sb.Dispose();
                            }
                        }
                        catch {
                        }
                    }
                }
                catch {
                }

                // The second pass removes from toDispose outside the enumeration above.
                try {
                    foreach (SecondaryBuffer sb in disposed)
                    {
                        toDispose.Remove(sb);
                    }
                }
                catch {
                }

                disposed.Clear();
            }
        }
        
        /// <summary>
        /// Throws ArgumentException if the name is already registered.
        /// </summary>
        public void AddFile(string name, string file)
        {
            soundFiles.Add(name, file);
        }

        /// <summary>
        /// Plays the sound once at the current volume. Unknown names and unreadable files are
        /// ignored silently.
        /// </summary>
        public void Play(string name)
        {
            string file = "";
            bool skip = false;
            try
            {
                file = soundFiles[name];
            }
            catch
            {
                // Something has requested a missing or corrupt file, ignore it
                skip = true;
            }

            if (!skip)
            {
                try
                {
                    lock (listLock)
                    {
                        // Load the sound into a buffer ready to play
                        SecondaryBuffer sb = new SecondaryBuffer(file, bDesc, dSound);
                        toDispose.Add(sb);
                        CurrentPlaying cp;
                        cp = new CurrentPlaying();
                        cp.buffer = sb;
                        cp.name = name;
                        currentPlaying.Add(cp);

                        sb.Volume = Volume;       // By default

                        // Play a once off sound 
                        sb.Play(0, BufferPlayFlags.Default);
                    }

                    SoundUpdateEvent(name, 0, 0, SoundUpdateEventType.Start);
                }
                catch
                {
                    // A file that isn't supported by lib Directx, like cd track wav files.
                }
            }
        }

        /// <summary>
        /// Like Play(name), but with a DirectSound pan from -10000 (left) to 10000 (right). The pan
        /// is not clamped here, so an out-of-range value throws and is swallowed.
        /// </summary>
        public void Play(string name, int pan)
        {
            string file = "";
            bool skip = false;
            try
            {
                file = soundFiles[name];
            }
            catch
            {
                // Something has requested a missing or corrupt file, ignore it
                skip = true;
            }

            if (!skip)
            {
                try
                {
                    lock (listLock)
                    {
                        // Load the sound into a buffer ready to play
                        SecondaryBuffer sb = new SecondaryBuffer(file, bDesc, dSound);
                        toDispose.Add(sb);
                        CurrentPlaying cp;
                        cp = new CurrentPlaying();
                        cp.buffer = sb;
                        cp.name = name;
                        currentPlaying.Add(cp);

                        sb.Volume = Volume;       // By default

                        sb.Pan = pan;

                        // Play a once off sound 
                        sb.Play(0, BufferPlayFlags.Default);
                    }

                    SoundUpdateEvent(name, 0, 0, SoundUpdateEventType.Start);
                }
                catch
                {
                    // A file that isn't supported by lib Directx, like cd track wav files.
                }
            }
        }

        /// <summary>
        /// Passes the values through to onUpdate; callers send 0 where they have no value.
        /// </summary>
        private void SoundUpdateEvent(String name, double pan, double volume, SoundUpdateEventType type)
        {
            if (onUpdate != null)
                onUpdate(this, name, type, pan, volume);
        }

        /// <summary>
        /// Takes volume and pan from the location data; the event reports the pan but sends 0 for
        /// volume.
        /// </summary>
        public void Play2D(string name, SoundLocation sl)
        {
            string file = "";
            bool skip = false;
            try
            {
                file = soundFiles[name];
            }
            catch
            {
                // Something has requested a missing or corrupt file, ignore it
                skip = true;
            }

            if (!skip)
            {
                try
                {
                    lock (listLock)
                    {
                        // Load the sound into a buffer ready to play
                        SecondaryBuffer sb = new SecondaryBuffer(file, bDesc, dSound);                    
                        toDispose.Add(sb);
                        CurrentPlaying cp;
                        cp = new CurrentPlaying();
                        cp.buffer = sb;
                        cp.name = name;
                        currentPlaying.Add(cp);

                        int v = LocationVolume(sl.volume);

                        sb.Volume = v;       // By default

                        // Set the angles
                        sb.Pan = (int)sl.pan;

                        // Play a once off sound 
                        sb.Play(0, BufferPlayFlags.Default);
                    }

                    SoundUpdateEvent(name, sl.pan, 0, SoundUpdateEventType.Start);
                }
                catch
                {
                    // A file that isn't supported by lib Directx, like cd track wav files.
                }
            }
        }

        /// <summary>
        /// Calculate the 2D sound source volume in respect to which way we are facing
        /// </summary>
        /// <param name="locationVol">The volume from location</param>
        /// <returns></returns>
        private int LocationVolume(double locationVol)
        {
            // Converts the location volume with the same 40x - 4000 rule and adds the master
            // Volume, down to MUTEVOLUME. For example, location 50 at master 50 gives
            // -2000 + -2000 = -4000; while muted it gives MUTEVOLUME.
            return Math.Max(MUTEVOLUME, (int)((40.0 * locationVol) - 4000) + Volume);
        }

        /// <summary>
        /// Starts a looping sound kept in userDispose until Kill. Calling it twice with one name
        /// creates two independent loops.
        /// </summary>
        public void PlayLoop(string name)
        {
            string file = "";
            bool skip = true;
            try
            {
                file = soundFiles[name];
                skip = false;
            }
            catch
            {
                // Something has requested a missing or corrupt file, ignore it
            }

            if (!skip)
            {
                try
                {
                    // Load the sound into a buffer ready to play
                    SecondaryBuffer sb = new SecondaryBuffer(file, bDesc, dSound);

                    UserDispose ud;
                    ud = new UserDispose();
                    ud.buffer = sb;
                    ud.name = name;
                    userDispose.Add(ud);

                    sb.Volume = Volume;       // By default
                    // Play the loop
                    sb.Play(0, BufferPlayFlags.Looping);

                    SoundUpdateEvent(name, 0, 0, SoundUpdateEventType.StartRepeating);
                }
                catch
                {
                    // A file that isn't supported by lib Directx, like cd track wav files.
                }
            }
        }

        public void PlayLoop(string name, int pan)
        {
            string file = "";
            bool skip = true;
            try
            {
                file = soundFiles[name];
                skip = false;
            }
            catch
            {
                // Something has requested a missing or corrupt file, ignore it
            }

            if (!skip)
            {
                try
                {
                    // Load the sound into a buffer ready to play
                    SecondaryBuffer sb = new SecondaryBuffer(file, bDesc, dSound);

                    // Clamps pan to the DirectSound range -10000..10000.
                    sb.Pan = Math.Min(Math.Max(MUTEVOLUME, pan), 10000);

                    UserDispose ud;
                    ud = new UserDispose();
                    ud.buffer = sb;
                    ud.name = name;
                    userDispose.Add(ud);

                    sb.Volume = Volume;       // By default
                    // Play the loop
                    sb.Play(0, BufferPlayFlags.Looping);

                    SoundUpdateEvent(name, pan, 0, SoundUpdateEventType.StartRepeating);
                }
                catch
                {
                    // A file that isn't supported by lib Directx, like cd track wav files.
                }
            }
        }

        /// <summary>
        /// Stops and disposes only the first loop with this name. Extra loops need further calls.
        /// </summary>
        public void Kill(string name)
        {
            for (int i = 0; i < userDispose.Count; i++)
            {
                UserDispose ud = userDispose[i];
                if (ud.name == name)
                {
                    // The entry is removed before Stop and Dispose, so the list no longer holds it
                    // if those throw.
                    userDispose.RemoveAt(i);
                    ud.buffer.Stop();
                    ud.buffer.Dispose();

                    SoundUpdateEvent(name, 0, 0, SoundUpdateEventType.KillRepeating);

                    return;
                }
            }
        }

        /// <summary>
        /// Stops every one-shot with this name but leaves disposal to the timer sweep.
        /// </summary>
        public void KillNonRepeating(string name)
        {
            lock (listLock)
            {
                for (int i = 0; i < currentPlaying.Count; i++)
                {
                    if (currentPlaying[i].name == name)
                    {
                        currentPlaying[i].buffer.Stop();

                        SoundUpdateEvent(name, 0, 0, SoundUpdateEventType.Kill);
                    }
                }
            }
        }        

        /// <summary>
        /// Checks only one-shot sounds; loops are checked by IsLooping.
        /// </summary>
        public bool IsPlaying(string name)
        {
            bool ret = false;

            lock (listLock)
            {
                foreach (CurrentPlaying cp in currentPlaying.ToArray())
                {
                    if (name == cp.name)
                    {
                        if (cp.buffer.Status.Playing)
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        public bool IsLooping(string name)
        {
            bool ret = false;

            foreach (UserDispose ud in userDispose.ToArray())
            {
                if (name == ud.name)
                {
                    if (ud.buffer.Status.Playing)
                    {
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// The timer is stopped first, and listLock waits for a sweep already running, so the sweep
        /// cannot run against the lists while they are emptied. Removal sits in finally, so one
        /// failing buffer cannot stall the loop.
        /// </summary>
        public void Dispose()
        {
            expired.Stop();

            lock (listLock)
            {
                while (toDispose.Count > 0)
                {
                    try
                    {
                        toDispose[0].Dispose();
                    }
                    catch {
                    }
                    finally {
                        toDispose.RemoveAt(0);
                    }
                }
            }

            while (userDispose.Count > 0)
            {
                try
                {
                    userDispose[0].buffer.Dispose();
                }
                catch {
                }
                finally {
                    userDispose.RemoveAt(0);
                }
            }
            expired.Close();
        }


    }
}
