/*
 * ResolveHost starts Dns.BeginGetHostAddresses. Its callback runs on a pool thread, turns the
 * addresses or the exception into a DNSHostResolvedEventArgs, and uses the owner's BeginInvoke to
 * queue HostResolved onto the owner's UI thread. After Dispose, ResolveHost returns false, a
 * lookup that is still running raises nothing, and an invoke already queued finds no subscribers.
 */
namespace Common.Network.Connection
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Windows.Forms;

    /// <summary>
    /// Resolves a host name in the background and raises HostResolved on the owner's thread.
    /// </summary>
    public class DNSResolveHelper : IDisposable
    {
        public event EventHandler<DNSHostResolvedEventArgs> HostResolved;

        public DNSResolveHelper(Control owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            this.Owner = owner;
        }

        protected Control Owner { get; private set; }

        /// <summary>
        /// Starts the lookup of host; returns false if it could not be started.
        /// </summary>
        public Boolean ResolveHost(String host)
        {
            // Owner is null only after Dispose.
            if (this.Owner == null)
            {
                return false;
            }
            try
            {
                // No state is passed, so overlapping calls each raise their own event and the
                // results can't be told apart except by their addresses.
                Dns.BeginGetHostAddresses(host, this.ResolveCallback, null);
                return true;
            }
            catch (Exception)
            {
                // Failures to start, such as a null host, which makes BeginGetHostAddresses throw
                // ArgumentNullException, return false instead of throwing.
                return false;
            }
        }

        private void ResolveCallback(IAsyncResult result)
        {
            IPAddress[] addresses = null;
            Exception error = null;
            try
            {
                // EndGetHostAddresses rethrows the lookup failure; catching it keeps the event
                // firing, with HasError set.
                addresses = Dns.EndGetHostAddresses(result);
            }
            catch (Exception ex)
            {
                error = ex;
            }

            DNSHostResolvedEventArgs e = new DNSHostResolvedEventArgs(addresses, error);
            // A local copy is taken because Dispose on another thread can set Owner to null.
            Control owner = this.Owner;
            try
            {
                // If the owner has no window handle yet, the result is dropped without any event.
                if (owner != null && owner.IsHandleCreated)
                {
                    owner.BeginInvoke(new EventHandler<DNSHostResolvedEventArgs>(this.RaiseHostResolvedEvent),
                        new Object[] { this, e });
                }
            }
            catch (InvalidOperationException)
            {
                // The owner's handle went away in the meantime; nobody is left to tell.
            }
        }

        private void RaiseHostResolvedEvent(Object sender, DNSHostResolvedEventArgs e)
        {
            // The local copy keeps a subscriber removed during the call from causing a null call.
            EventHandler<DNSHostResolvedEventArgs> handler = this.HostResolved;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void Dispose()
        {
            this.HostResolved = null;
            this.Owner = null;
        }
    }
}
