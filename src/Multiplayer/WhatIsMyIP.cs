/*
 * Downloads a text page from the URL given at construction and, when the whole body parses as an
 * IP address, raises onResult with it. A failed, cancelled or unparsable download raises nothing.
 */
using System;
using System.Net;

namespace Common.Multiplayer
{
    public class WhatIsMyIP
    {
        public delegate void WhatIsMyIPResult(IPAddress address);
        public event WhatIsMyIPResult onResult;

        private string WANQueryURL { get; set; }
        private WebClient client;

        public WhatIsMyIP(string WANQueryURL)
        {
            this.WANQueryURL = WANQueryURL;
            client = new WebClient();
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
        }

        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
                return;

            IPAddress address = null;
            if (IPAddress.TryParse(e.Result, out address))
                if (onResult != null) onResult(address);
        }

        public void Dispose()
        {
            try
            {
                if (client != null)
                {
                    client.DownloadStringCompleted -= new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
                    client.Dispose();
                }
            }
            catch { }
            client = null;
        }

        public void Query()
        {
            // A call made while a download is still running is dropped, not queued. After Dispose,
            // client is null and this line throws.
            if (!client.IsBusy)
                client.DownloadStringAsync(new Uri(WANQueryURL));
        }

    }
}
