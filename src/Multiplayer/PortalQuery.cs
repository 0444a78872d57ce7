/*
 * Fetches a server list over HTTP and turns it into PortalInfo entries for subscribers. BeginQuery
 * builds the request URL and starts an asynchronous download on the shared WebClient. When the
 * download completes, the handler parses the XML reply and raises updatePortalInformation with the
 * list. Only one query can run at a time, and after Dispose releases the client, BeginQuery
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Xml;

namespace Common.Multiplayer
{
    public class PortalQuery : IDisposable
    {
        WebClient client;
        string queryBaseUrl = String.Empty;

        /// <summary>
        /// Starts with an empty handler, so the event can be raised without a null check when
        /// nobody has subscribed.
        /// </summary>
        public event OnUpdatePortalInformation updatePortalInformation = delegate(List<PortalInfo> p) { };

        public string APIkey { get; set; }
        public string URL { get { return queryBaseUrl; } set { queryBaseUrl = value; } }

        public PortalQuery(string url)
        {
            queryBaseUrl = url;
            client = new WebClient();
            client.DownloadStringCompleted += DownloadStringCompleted;
        }

        /// <summary>
        /// Returns false without starting anything while an earlier download is still running;
        /// otherwise the results arrive later through updatePortalInformation.
        /// </summary>
        public bool BeginQuery()
        {
            bool begun = true;

            if (IsDisposed == true)
                throw new ObjectDisposedException("PortalQuery");

            if (client.IsBusy == true)
                begun = false;
            else
                client.DownloadStringAsync(new Uri(BuildQuery()));

            return begun;
        }

        /// <summary>
        /// Example: base "srv/list" and APIkey "abc" give "srv/list?key=abc", while with no key the
        /// result ends in a bare "?". The key is appended without URL encoding.
        /// </summary>
        private string BuildQuery()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(queryBaseUrl);
            sb.Append("?");

            if (String.IsNullOrEmpty(APIkey) == false)
                sb.Append("key=" + APIkey);

            return sb.ToString();
        }

        #region IDisposable Members
        public bool IsDisposed
        {
            // Dispose sets the client to null, which is also what makes a second Dispose do
            // nothing.
            get { return client == null; }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool managed)
        {
            if (managed == true && !IsDisposed)
            {
                // dispose managed objects
                client.DownloadStringCompleted -= DownloadStringCompleted;
                client.Dispose();
                client = null;
            }
        }
        #endregion

        #region Events
        void DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Failed or cancelled downloads raise nothing.
            if (e.Error == null && e.Cancelled == false)
                updatePortalInformation(Parse(e.Result));
        }
        #endregion

        #region Parse
        private List<PortalInfo> Parse(string data)
        {
            List<PortalInfo> output = new List<PortalInfo>();
            XmlDataDocument doc = new XmlDataDocument();
            // With no resolver, the document does not fetch external resources named in the reply.
            doc.XmlResolver = null;

            // A reply that is not well-formed XML is swallowed here rather than thrown, so the
            // event can still fire with fewer or no entries.
            try
            {
                doc.LoadXml(data);
            }
            catch (Exception err) {}
            
            foreach (XmlElement p in doc.GetElementsByTagName("server"))
            {
                PortalInfo info = null;
                
                if (ParseServer(p, ref info) == true)
                    output.Add(info);
            }

            return output;
        }

        /// <summary>
        /// Absent children keep their defaults (empty text, zero), and a repeated child overwrites
        /// the earlier one. If uptime or lastseen is not an integer, for example "12h", info stays
        /// null and Parse drops that server.
        /// </summary>
        private bool ParseServer(XmlElement p, ref PortalInfo info)
        {
            bool parsed = true;

            string app = String.Empty;
            string code = String.Empty;
            int uptime = 0;
            int lastseen = 0;
            string conns = String.Empty;

            foreach (XmlElement e in p.ChildNodes)
            {
                if (e.Name == "app")
                    app = e.InnerText;

                if (e.Name == "servercode")
                    code = e.InnerText;

                if (e.Name == "uptime")
                    if (int.TryParse(e.InnerText, out uptime) == false)
                        parsed = false;

                if (e.Name == "lastseen")
                    if (int.TryParse(e.InnerText, out lastseen) == false)
                        parsed = false;

                if (e.Name == "openconnections")
                    conns = e.InnerText;
            }

            if (parsed)
                info = new PortalInfo(app, code, uptime, lastseen, conns);

            return parsed;
        }
        #endregion
    }
}
