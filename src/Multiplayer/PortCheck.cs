/*
 * Asks a remote checker service whether a given IP address and port can be reached from outside. A
 * constructor fixes the address and port, Query sends one asynchronous GET, and the reply is
 * reported once through PortCheckResult as a success flag and a text. Dispose detaches the handler
 * and frees the WebClient. Subscribe before calling Query, because a result with no subscribers is
 * dropped.
 */
using System;
using System.Net;
using Common.Network.Simplification;

namespace Common.Multiplayer
{
    ///This class is used to interface with the public server port forward checker
    public class PortCheck
    {
        private WebClient client;
        private string url;

        public delegate void OnPortCheckResult(bool success,string details);
        public event OnPortCheckResult PortCheckResult;
        public ushort Port
        {
            get;
            set;
        }
        public string IPAddress
        {
            get;
            set;
        }

        ///Construct with the LSW base URL and the IP Addressaand port.
        public PortCheck(string url,string IPAddress,ushort port)
        {
            this.url=url;
            this.IPAddress=IPAddress;
            this.Port=port;

            this.client=new WebClient();
            this.client.DownloadStringCompleted+=new DownloadStringCompletedEventHandler( client_DownloadStringCompleted );
        }

        ///Construct with the LSW base URL and the server code of the business server
        public PortCheck(string url,string servercode)
        {
            // Start values for the ref arguments; TryParseShort decodes the server code into the
            // address and port.
            ushort port=0;
            System.Net.IPAddress ip=null;
            ConnectNumber.TryParseShort( servercode,ref ip,ref port );

            this.url=url;
            this.IPAddress=ip.ToString();
            this.Port=port;

            this.client=new WebClient();
            this.client.DownloadStringCompleted+=new DownloadStringCompletedEventHandler( client_DownloadStringCompleted );
        }

        ///Called when the checker has replied.
        void client_DownloadStringCompleted(object sender,DownloadStringCompletedEventArgs e)
        {
            bool success=false;
            string details="";

            // A reply starting with "OK" is a success. A reply starting with "ERROR" is a failure
            // with the reply as details, and any other non-empty reply is a failure with empty
            // details. Transport errors give the exception message, and cancellation gives
            // "Cancelled".
            if (!e.Cancelled&&e.Error==null&&!string.IsNullOrEmpty( e.Result )) {
                if (e.Result.StartsWith( "OK" )) {
                    success=true;
                    details="Port appears to be open and properly forwarded.";
                } else if (e.Result.StartsWith( "ERROR" )) {
                    details=e.Result;
                }
            } else {

                if (e.Error!=null) {
                    details=e.Error.Message;
                } else if (e.Cancelled) {
                    details="Cancelled";
                }

            }

            if (PortCheckResult!=null) {
                PortCheckResult.Invoke( success,details );
            }
        }

        ///Issue a request to the server
        public void Query()
        {
            Uri targ=new Uri( url+"?ip="+IPAddress+"&port="+Port+"&ttl=15" );
            client.DownloadStringAsync( targ );
        }

        public void Dispose()
        {
            client.DownloadStringCompleted-=new DownloadStringCompletedEventHandler( client_DownloadStringCompleted );
            client.Dispose();
        }
    }
}
