/*
 * Downloads a list of active servers from a fixed URL and hands the parsed result to subscribers.
 * QueryServers starts an asynchronous request on the shared WebClient and raises beginFindServers.
 * The completion handler clears Servers, refills it from the XML reply and raises foundServers
 * with that same list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using System.Web;

namespace Common.Multiplayer
{
    public class ServerCentralClient
    {
        #region Private Data
        public delegate void OnFoundServers(List<ServerCentralItem> servers);
        public delegate void OnBeginFindServers();

        public event OnFoundServers foundServers;
        public event OnBeginFindServers beginFindServers;

        string url;
        string key;
        List<ServerCentralItem> servers;
        WebClient client;

        public List<ServerCentralItem> Servers 
        {
            // Created lazily, so the property never returns null.
            get { return servers ?? (servers = new List<ServerCentralItem>()); }
            private set { servers = value; } 
        }

        #endregion

        #region Constructor
        public ServerCentralClient(string url)
        {
            this.url = url;
            client = new WebClient();
            client.DownloadStringCompleted += client_DownloadStringCompleted;
        }

        #endregion

        #region Public Functions
        public void QueryServers()
        {
            // A call made while a request is running is ignored, and beginFindServers is not
            // raised for it.
            if (!client.IsBusy)
            {
                client.DownloadStringAsync(new Uri(url));
                if (beginFindServers != null) beginFindServers();
            }
        }

        #endregion

        #region Private Functions
        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                Servers.Clear();
                ParseServerData(e.Result);
                // Handlers receive the list held here, so the next successful query clears and
                // refills the same instance.
                if (foundServers != null) foundServers(Servers);
            }
            
        }

        /// <summary>
        /// Expects exactly one servers element whose children are entries; a reply with none or
        /// several adds nothing. A load failure leaves the list empty, because it was cleared
        /// beforehand. A child whose Parse throws is skipped and the rest are still read.
        /// </summary>
        private void ParseServerData(string data)
        {
            XmlDataDocument doc = new XmlDataDocument();
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(data);
                XmlNodeList serverLists = doc.GetElementsByTagName("servers");

                if (serverLists.Count == 1)
                {
                    XmlNodeList nodes = serverLists[0].ChildNodes;

                    foreach (XmlNode node in nodes)
                    {
                        ServerCentralItem item = new ServerCentralItem();
                        try 
                        {
                            item.Parse(node);
                            Servers.Add(item);
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex) { }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            client.Dispose();
        }

        #endregion
    }
}
