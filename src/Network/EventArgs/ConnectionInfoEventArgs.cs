/*
 * Reports connection status, optionally with an error code and message.
 */
using System;

namespace Common.Network.EventArgs
{
    public class ConnectionInfoEventArgs
        : NetworkEventArgs
    {
        internal ConnectionInfoEventArgs(NetworkManagerConnection client)
            : base(client)
        {
            this.ErrorCode = 0;
            this.ErrorMessage = string.Empty;
        }
        internal ConnectionInfoEventArgs(NetworkManagerConnection client, int errorcode, string errormessage)
            : base(client)
        {
            this.ErrorCode = errorcode;
            this.ErrorMessage = errormessage;
        }


        public int ErrorCode { get; protected set; }
        public string ErrorMessage { get; protected set; }
        /// <summary>
        /// True if either field is set. For example, code 0 with a non-empty message counts as an
        /// error, and so does a null message, because null is not equal to string.Empty.
        /// </summary>
        public bool IsError { get { return this.ErrorCode != 0 || this.ErrorMessage != string.Empty; } }
    }
}
