/*
 * Holds the lookup result. The address list is empty when the lookup failed, HasError tells
 * whether it did, and SocketErrorCode is set for socket failures. GetIPv4Addresses returns the
 * IPv4 entries as strings.
 */
namespace Common.Network.Connection
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// The result of a host name lookup.
    /// </summary>
    public class DNSHostResolvedEventArgs : System.EventArgs
    {
        private readonly IPAddress[] aAddresses;

        internal DNSHostResolvedEventArgs(IPAddress[] addresses, Exception error)
        {
            this.aAddresses = addresses ?? new IPAddress[0];
            this.HasError = error != null;
            // Any other exception type sets HasError but leaves SocketErrorCode at 0.
            if (error is SocketException)
            {
                this.SocketErrorCode = ((SocketException)error).ErrorCode;
            }
        }

        public Boolean HasError { get; private set; }

        public Int32 SocketErrorCode { get; private set; }

        public String[] GetIPv4Addresses()
        {
            List<String> list = new List<String>();
            foreach (IPAddress address in this.aAddresses)
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    list.Add(address.ToString());
                }
            }
            return list.ToArray();
        }
    }
}
