/*
 * Shows a client's handshake to server-side handlers and collects their decision. The app name,
 * client type, version, username and password are copied from the packet. The args start out
 * rejected with reason Unknown, so a handler must call Accept for the client to be admitted.
 * Reject stores a specific reason for the caller to report.
 */
using System;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class ConfirmHandshakeEventArgs : NetworkEventArgs
    {
        internal ConfirmHandshakeEventArgs(NetworkManagerConnection client, HandshakeServerPacket packet)
            : base(client)
        {
            this.ClientAppName = packet.AppName;
            this.ClientTyp = packet.ClientType;
            this.ClientVersion = packet.Version;
            // Default decision: not accepted until a handler says otherwise.
            this.IsAccepted = false;
            this.Password = packet.Password;
            this.ReasonForRejection = RejectReason.Unknown;
            this.Username = packet.Username;
        }


        /// <summary>
        /// Also resets the reason, so calling Reject and then Accept leaves no old reason behind.
        /// </summary>
        public void Accept()
        {
            this.IsAccepted = true;
            this.ReasonForRejection = RejectReason.Unknown;
        }
        public string ClientAppName { get; protected set; }
        public ClientTypes ClientTyp { get; protected set; }
        public string ClientVersion { get; protected set; }
        public bool IsAccepted { get; protected set; }
        public RejectReason ReasonForRejection { get; protected set; }
        public string Password { get; protected set; }
        public void Reject(RejectReason reason)
        {
            this.IsAccepted = false;
            this.ReasonForRejection = reason;
        }
        public string Username { get; protected set; }


        /// <summary>
        /// Numbered reasons for refusal; HandshakeRejectedEventArgs uses this type for its Reason.
        /// </summary>
        public enum RejectReason
        {
            Unknown = 0x00,
            IncorrectPassword = 0x01,
            UserBanned = 0x02,
            MaxClientsReached = 0x03,
            InsufficientVersion = 0x04
        }
    }
}
