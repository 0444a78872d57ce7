using System;
using System.Text;
using System.Net;
using System.ComponentModel;

namespace Common.Network
{
    /// <summary>
    /// A class representing a simple HTTP GET request to a web server.
    /// </summary>
    public class HttpWebRequestEx : IDisposable
    {
        /// <summary>
        /// The path placed after GET on the request line, for example "/index.html".
        /// </summary>
        private string page;
        /// <summary>
        /// Sent only as the Host header. The connection itself goes to address, not to this name.
        /// </summary>
        private string domain;
        /// <summary>
        /// Must be a literal IP address. IPAddress.Parse throws on a host name, and Begin turns
        /// that into the "ERROR" result.
        /// </summary>
        private string address;
        /// <summary>
        /// Runs Begin on a pool thread. RunWorkerCompleted then raises OnCompleted, on the UI
        /// thread when BeginGetResponse was called from one.
        /// </summary>
        private BackgroundWorker worker;

        /// <summary>
        /// The event handler for the request completion.
        /// </summary>
        public event HttpWebRequestExCompleted OnCompleted = delegate { };

        /// <summary>
        /// Creates a new instance of the HttpWebRequestEx class.
        /// </summary>
        public HttpWebRequestEx(string address, string domain, string page)
        {
            // Set the domain and page.
            this.domain = domain;
            
            this.address = address;

            this.page = page;
            
            // Create a new background worker.
            this.worker = new BackgroundWorker();

            // Add handlers.
            worker.DoWork += new DoWorkEventHandler(Begin);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }

        /// <summary>
        /// Disposes the object in a standard fashion.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the background worker.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the worker is held, so a call with false has nothing to release.
            if (disposing)
            {
                worker.Dispose();
            }
        }

        /// <summary>
        /// Begins the request process and invokes the correct callback when a response is obtained.
        /// </summary>
        public void BeginGetResponse()
        {
            // Start the background worker.
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Gets if the background worker is currently processing a request.
        /// </summary>
        public bool IsBusy
        {
            get { return worker.IsBusy; }
        }

        /// <summary>
        /// The work event handler.
        /// </summary>
        private void Begin(object sender, DoWorkEventArgs e)
        {
            // Build the message to send.
            string send = string.Format("GET {0} HTTP/1.1\r\nHost: {1}\r\nConnection: Close\r\n\r\n", this.page, this.domain);
            // Get the encoding of the message.
            Encoding enc = Encoding.ASCII;
            // Get the bytes of the message.
            byte[] data = enc.GetBytes(send);
            // Create a byte array to hold the buffer.
            byte[] buffer = new byte[256];
            // Create a socket instance.
            System.Net.Sockets.Socket socket = null;
            // Create a string to hold the received contents.
            string recContents = string.Empty;

            // Build and connect to a remote endpoint.
            try
            {
                // Always port 80, plain HTTP. The request sends Connection: Close so the server
                // ends the stream after one response; Receive then returns 0 and the read loop
                // stops.
                IPEndPoint endpoint = new IPEndPoint(IPAddress.Parse(address), 80);

                // Create the socket.
                socket = new System.Net.Sockets.Socket(endpoint.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);

                // Connect.
                socket.Connect(endpoint);
                // Send the request.
                socket.Send(data, data.Length, System.Net.Sockets.SocketFlags.None);
                // Get the first bit of data.
                int received = socket.Receive(buffer, buffer.Length, System.Net.Sockets.SocketFlags.None);

                // Add to local buffer.
                recContents += enc.GetString(buffer, 0, received);

                // While we have a bit of data left to get...
                while (received > 0)
                {
                    // Get more data.
                    received = socket.Receive(buffer, buffer.Length, System.Net.Sockets.SocketFlags.None);

                    // Add to local buffer.
                    recContents += enc.GetString(buffer, 0, received);
                }

                // Finish dealing with the local buffer.
                e.Result = StripPreamble(recContents);
            }
            catch
            {
                // Every failure (parse, connect, send or receive) yields the literal "ERROR"
                // instead of an exception, so e.Error stays null and callers must check the result
                // string.
                e.Result = "ERROR";
            }

            // Close the socket.
            if (socket != null)
            {
                // Reached after both success and failure, because the catch does not rethrow.
                socket.Close();
            }
        }

        /// <summary>
        /// Strips the preamble of the specified data.
        /// </summary>
        /// <param name="content">The data to strip.</param>
        /// <returns></returns>
        private string StripPreamble(string content)
        {
            // Create the return result.
            string result = string.Empty;

            // Find the first CRLF CRLF.
            int index = content.IndexOf("\r\n\r\n");

            // Did we find it?
            if (index >= 0)
            {
                // Get everything after the \r\n\r\n.
                result = content.Substring(index + 4);
            }

            // Empty when no blank line ends the headers. Example: "HTTP/1.1 200 OK\r\n\r\nhello"
            // gives "hello", since index + 4 skips the four CR LF characters.
            return result;
        }

        /// <summary>
        /// The work completed event for the background worker.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Invoke the event.
            OnCompleted(e.Error, e.Cancelled, e.Result as string);
        }
    }
}
