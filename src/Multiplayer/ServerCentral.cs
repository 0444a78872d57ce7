/*
 * Announces a game server to a central HTTP service and keeps that announcement current. Each
 * public call builds a query-string URL for one command and queues it. A Windows Forms timer then
 * sends at most one queued command per tick on the shared WebClient, so commands go out in the
 * order they were queued. Replies are checked for an uncertified notice or a rating line, and each
 * becomes an event. Kill drops everything still queued, stops the timer and sends the kill command
 * synchronously on a worker thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Windows.Forms;
using System.Web;

namespace Common.Multiplayer
{
    public class ServerCentral
    {
        #region Nested Types
        /// <summary>
        /// Member names are sent verbatim as the cmd value, so renaming one changes what the server
        /// receives.
        /// </summary>
        enum Command
        {
            connect,
            updateusers,
            keepalive,
            kill
        }
        #endregion
        #region Private Data
        /// <summary>
        /// Query-string keys, which are appended without encoding.
        /// </summary>
        const string SERVER_APPNAME = "update.php";
        const string F_COUNT = "count";
        const string F_CODE = "code";
        const string F_SERVERNAME = "sname";
        const string F_OPNAME = "oname";
        const string F_PRODUCT = "product";
        const string F_MAXUSERS = "max";
        const string F_LANGUAGE = "lang";
        const string F_PASSWORD = "passwd";
        const string F_CERTNAME = "cert";
        const string F_AUTH = "auth";

        public delegate void OnServerOnline();
        public delegate void OnNotifyUncertified();
        public delegate void OnNotifyRating(int rating, int logins, int up, int down);

        public event OnServerOnline serverOnline;
        public event OnNotifyUncertified notifyUncertified;
        public event OnNotifyRating notifyRating;

        public Queue<Uri> commands;
        WebClient webServer;
        public Timer timer;

        Queue<Uri> Commands
        {
            // Created on first use, so access through this property never sees null.
            get { return commands ?? (commands = new Queue<Uri>()); }
        }
        #endregion
        #region Public Data
        public string ServerURL { get; private set; }
        public string ServerCode { get; private set; }
        public string OperatorName { get; private set; }
        public string ServerName { get; private set; }
        public string Product { get; private set; }
        public bool UsePassword { get; private set; }
        public int MaxUsers { get; private set; }
        public string Language { get; private set; }
        public int CurrentUsers { get; private set; }
        #endregion

        #region Constructor
        public ServerCentral(string ServerCode,
            string OperatorName,
            string ServerName,
            string Product,
            bool UsePassword,
            int MaxUsers,
            string ServerURL,
            string Language)
        {
            this.ServerCode = ServerCode;
            this.OperatorName = OperatorName;
            this.ServerName = ServerName;
            this.Product = Product;
            this.MaxUsers = MaxUsers;
            this.ServerURL = ServerURL;
            this.Language = Language;
            this.UsePassword = UsePassword;

            webServer = new WebClient();
            webServer.DownloadStringCompleted += webServer_DownloadStringCompleted;
            timer = new Timer();
            // Ticks come 1600 ms apart and each sends at most one command, so a burst of five
            // queued commands takes about eight seconds to drain.
            timer.Interval = 1600;
            timer.Tick += timer_Tick;
            timer.Start();
        }
        #endregion

        #region timer_Tick
        void timer_Tick(object sender, EventArgs e)
        {
            FlushCommand(false);
        }
        #endregion
        #region webServer_DownloadStringCompleted
        void webServer_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Empty, failed or cancelled replies are ignored.
            if (e.Error == null && e.Cancelled == false && String.IsNullOrEmpty(e.Result) == false)
            {
                if (e.Result.StartsWith("UNCERTIFIED") && notifyUncertified != null)
                    notifyUncertified();

                if (e.Result.StartsWith("RATING"))
                {
                    // A reply such as "RATING:5:L:10:U:3:D:1" splits on ":" into eight parts, with
                    // the numbers at indices 1, 3, 5 and 7. Any other part count, or a value that
                    // is not a number, drops the reply silently.
                    string[] parts = e.Result.Split(new string[]{":", "\\r\\n"}, StringSplitOptions.None);

                    int rating;
                    int logins;
                    int up;
                    int down;
                    
                    // Only a rating above zero raises notifyRating.
                    if (parts.Length == 8)
                        if (int.TryParse(parts[1], out rating))
                            if (int.TryParse(parts[3], out logins))
                                if (int.TryParse(parts[5], out up))
                                    if (int.TryParse(parts[7], out down))
                                        if (rating > 0 && notifyRating != null)
                                            notifyRating(rating, logins, up, down);
                }
            }
        }
        #endregion

        #region Public Functions
        public void Connect()
        {
            // The password flag is sent as 1 or 0 through Convert.ToByte.
            SendCommand(Command.connect,
                F_CODE, ServerCode,
                F_SERVERNAME, ServerName,
                F_PRODUCT, Product,
                F_PASSWORD, Convert.ToByte(UsePassword),
                F_OPNAME, OperatorName,
                F_MAXUSERS, MaxUsers,
                F_LANGUAGE, Language);
        }

        /// <summary>
        /// Sends the same fields as Connect() plus the cert and auth values.
        /// </summary>
        public void Connect(string certCode, string authHash)
        {
            SendCommand(Command.connect,
                F_CODE, ServerCode,
                F_SERVERNAME, ServerName,
                F_PRODUCT, Product,
                F_PASSWORD, Convert.ToByte(UsePassword),
                F_OPNAME, OperatorName,
                F_MAXUSERS, MaxUsers,
                F_LANGUAGE, Language,
                F_CERTNAME, certCode,
                F_AUTH, authHash);
        }

        public void IncrementUserCount()
        {
            CurrentUsers++;

            // Clamped to MaxUsers: with MaxUsers 8 and eight users already counted, one more
            // increment still reports 8. The update is queued even when the count did not change.
            if (CurrentUsers > MaxUsers)
                CurrentUsers = MaxUsers;

            SendCommand(Command.updateusers, F_CODE, ServerCode, F_COUNT, CurrentUsers);
        }

        public void DecrementUserCount()
        {
            CurrentUsers--;

            // Never drops below zero, and the update is queued even when the count did not change.
            if (CurrentUsers < 0)
                CurrentUsers = 0;
            
            SendCommand(Command.updateusers, F_CODE, ServerCode, F_COUNT, CurrentUsers);
        }

        public void KeepAlive()
        {
            SendCommand(Command.keepalive, F_CODE, ServerCode);
        }

        /// <summary>
        /// Clearing the queue and stopping the timer first means nothing else is sent before or
        /// after the kill command. The flush runs on a thread-pool thread through BeginInvoke with
        /// sync true, so the returned IAsyncResult completes once the kill request has returned.
        /// </summary>
        public IAsyncResult Kill()
        {
            Commands.Clear();
            timer.Stop();

            SendCommand(Command.kill, F_CODE, ServerCode);
            WaitOnFlush flush = new WaitOnFlush(FlushCommand);
            return flush.BeginInvoke(true, null, null);
        }

        delegate void WaitOnFlush(bool sync);
        /// <summary>
        /// Does nothing when the queue is empty or a request is already running, and the command
        /// then stays queued. With sync true the call first waits for a running request to end,
        /// then blocks until the reply arrives.
        /// </summary>
        private void FlushCommand(bool sync)
        {
            // Polls every 50 ms, because a request started by an earlier tick must finish before
            // the client can send another.
            while (sync && webServer.IsBusy)
                System.Threading.Thread.Sleep(50);
            if (Commands.Count > 0 && !webServer.IsBusy)
            {
                if (sync)
                    webServer.DownloadString(Commands.Dequeue());
                else
                    webServer.DownloadStringAsync(Commands.Dequeue());
            }
        }
        #endregion

        #region Private Functions
        private void SendCommand(Command command, params object[] parameters)
        {
            // Example: ServerURL "srv" and a keepalive for code ABC give
            // "srv/update.php?cmd=keepalive&code=ABC".
            string url = ServerURL + "/" + SERVER_APPNAME + "?" + BuildCommand(command, parameters);
            Commands.Enqueue(new Uri(HttpUtility.UrlPathEncode(url)));
        }

        private string BuildCommand(Command command, object[] parameters)
        {
            StringBuilder sb = new StringBuilder();
            
            sb.Append("cmd=");
            sb.Append(command.ToString());
            
            // Parameters are read as name/value pairs, and an odd count makes parameters[i + 1]
            // throw IndexOutOfRangeException. Only the values are URL-encoded, after
            // Convert.ToString.
            for (int i = 0; i < parameters.Length; i += 2)
            {
                sb.Append("&");
                sb.Append(parameters[i]);
                sb.Append("=");
                sb.Append(HttpUtility.UrlEncode(Convert.ToString(parameters[i + 1])));
            }

            return sb.ToString();
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Stopping the timer keeps later ticks from using the disposed client.
        /// </summary>
        public void Dispose()
        {
            webServer.Dispose();
            timer.Stop();
            timer.Dispose();
        }

        #endregion
    }
}
