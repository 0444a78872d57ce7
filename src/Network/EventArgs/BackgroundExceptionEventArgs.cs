/*
 * Reports an exception raised while an event handler ran, together with the connection and the
 * name of the event being raised.
 */
using System;

namespace Common.Network.EventArgs
{
    public class BackgroundExceptionEventArgs
        : NetworkEventArgs
    {
        internal BackgroundExceptionEventArgs(
            NetworkManagerConnection sender,
            Exception exception,
            string eventname)
            : base(sender)
        {
            this.Exception = exception;
            this.Eventname = eventname;
        }      

        public string Eventname { get; protected set; }
        public Exception Exception { get; protected set; }
        /// <summary>
        /// Reads the message from the stored exception, so it needs a non-null Exception.
        /// </summary>
        public string Message { get { return this.Exception.Message; } }
    }
}
