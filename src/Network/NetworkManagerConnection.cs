/*
 * Adds per-client session state to a TCP packet connection: an authentication flag, client type,
 * user name, and a rolling window of up to ten ping samples that can be averaged. Each incoming
 * packet is first decoded in the format that last worked, then in the other format. Whichever
 * format succeeds sets OldPackaging, and outgoing serialization follows that flag, so replies use
 * the format the client last sent. SendPacketBuffer skips serialization and sends an already
 * encoded buffer behind a length prefix.
 */
using System;
using System.Collections.Generic;
using Common.IO;

namespace Common.Network
{
    public class NetworkManagerConnection :
        Connection.TCPPacketConnection
    {
        internal NetworkManagerConnection(
            System.Windows.Forms.Control owner)
            : base(owner, 2048)
        {
            Authenticated = false;
            ClientType = ClientTypes.Unknown;
            OldPackaging = false;
            // The initial capacity matches the ten-sample cap that AddPing enforces.
            Pings = new List<TimeSpan>(10);
            Username = string.Empty;
        } // NetworkManagerConnection


        #region Properties

        internal bool Authenticated
        {
            get;
            set;
        } // Authenticated

        internal ClientTypes ClientType
        {
            get;
            set;
        } // ClientType

        internal bool OldPackaging
        {
            get;
            private set;
        } // OldPackaging

        protected List<TimeSpan> Pings
        {
            get;
            private set;
        } // Pings

        internal string Username
        {
            get;
            set;
        } // Username

        #endregion


        #region Methods

        internal void AddPing(
            TimeSpan value)
        {
            if (Pings != null)
            {
                // Once ten samples are held, the oldest is dropped so the list works as a sliding
                // window; the eleventh call removes the first sample before adding the new one.
                if (Pings.Count >= 10)
                    Pings.RemoveAt(0);

                Pings.Add(value);
            } // if (this.Pings != null)
        } // AddPing(value)

        protected override void Dispose(
            bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                Authenticated = false;
                ClientType = ClientTypes.Unknown;
                OldPackaging = false;

                // Pings becomes null after disposal, which is why AddPing, ResetAveragePing and
                // GetAveragePing all check for null.
                if (Pings != null)
                {
                    Pings.Clear();
                    Pings = null;
                } // if (this.Pings != null)

                if (!(String.IsNullOrEmpty(Username)))
                {
                    Username = null;
                }
            } // if (disposing)
        } // Dispose(disposing)

        internal TimeSpan GetAveragePing()
        {
            // Starts at 0.001 ms, so with no samples the result is one microsecond. With samples,
            // the offset is added to the sum before dividing: samples of 20 and 40 ms give (0.001
            // + 60) / 2 = 30.0005 ms.
            double t = 0.001;

            if (Pings != null)
            {
                TimeSpan[] ts = Pings.ToArray();

                if ((ts != null) && (ts.Length > 0))
                {
                    foreach (var item in ts)
                        t += item.TotalMilliseconds;

                    t /= ts.Length;
                } // if ((ts != null) && (ts.Length > 0))
            } // if (this.Pings != null)

            return TimeSpan.FromMilliseconds(t);
        } // GetAveragePing()

        override protected INetworkPacket OnDeserializePacket(
            byte[] buffer)
        {
            INetworkPacket ip;

            #region Manage conversions between old and new packaging
            // The format is detected per packet. Only a failed parse triggers the other format,
            // and if both fail the flag is left as it was and null is returned.
            if (OldPackaging == false)
            {
                // Attempt to deserialize with the new structure.
                ip = Packaging.PacketHelper.Deserialize(buffer);

                // Failure, try deserializing with the old structure
                if (ip == null)
                {
                    #region Deserialize with old packaging
                    ip = Packaging.PacketHelper.DeserializeOld(buffer);

                    // Success - Mark it as old packaging
                    if (ip != null)
                        OldPackaging = true;
                    #endregion
                }
            }
            else
            {
                // Attempt to deserialize as an old structure.
                ip = Packaging.PacketHelper.DeserializeOld(buffer);

                // Failure - try deserializing with the new structure
                if (ip == null)
                {
                    #region Deserialize with new packaging
                    ip = Packaging.PacketHelper.Deserialize(buffer);

                    // Success, mark it as new rather than old
                    if (ip != null)
                        OldPackaging = false;
                    #endregion
                }
            }
            #endregion

            return ip;
        } // OnDeserializePacket(buffer)

        override protected byte[] OnSerializePacket(
            INetworkPacket networkpacket)
        {
            // Uses the format of the last successful decode. Before any packet arrives, the new
            // format is used because OldPackaging starts false.
            return
                OldPackaging ?
                    Packaging.PacketHelper.SerializeOld(networkpacket) :
                    Packaging.PacketHelper.Serialize(networkpacket);
        } // OnSerializePacket(networkpacket)

        internal void ResetAveragePing()
        {
            if (Pings != null)
                Pings.Clear();
        } // ResetAveragePing()

        internal bool SendPacketBuffer(
            byte[] buffer)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            byte[] iobuffer;
            // The buffer is sized for a four-byte length written ahead of the payload bytes.
            using (StreamHelper sh = new StreamHelper(4 + buffer.Length))
            {
                sh.Write(buffer.Length);
                sh.Write(buffer);
                iobuffer = sh.ToArray();
            } // using (StreamHelper sh = new StreamHelper(4 + buffer.Length))

            // The payload goes out as given, without OnSerializePacket, so the caller must already
            // have encoded it in the format the peer expects.
            return InternalSend(iobuffer);
        } // SendPacketBuffer(buffer)

        #endregion
    } // NetworkManagerConnection
} // Common.Network
