/*
 * Completes the asynchronous accept, connect, receive and send operations that are started with an
 * AsyncNetworkState as their async state. Each callback ends its operation, stores the result or
 * exception on the state, sets Active, and raises the state's Update event so the subscribed
 * handler sees the outcome. Accept and receive then start the next operation with the same state,
 * looping until Active turns false; connect and send run once. Each state is disposed after its
 * final update has been raised.
 */
namespace Common.Network.Connection
{
    using System;
    using System.Net.Sockets;

    internal class TCPConnectionCallbacks
    {
        internal static void AcceptCallback(IAsyncResult acceptresult)
        {
            AsyncNetworkState state = (AsyncNetworkState)acceptresult.AsyncState;
            try
            {
                // EndAccept returns the newly accepted socket, while state.Handle keeps the
                // listening socket for the next accept.
                state.IncomingHandle = state.Handle.EndAccept(acceptresult);
            }
            catch (Exception ex)
            {
                state.Error = ex;
            }
            // Update handlers read Active to tell whether the loop has ended, so it is set before
            // the event is raised.
            state.Active = state.Error == null;
            state.RaiseUpdateEvent();

            if (state.Active)
            {
                state.Reset();
                try
                {
                    // Starts the next accept with the same state object, so one state serves every
                    // accepted connection until a failure.
                    state.Handle.BeginAccept(AcceptCallback, state);
                }
                catch (Exception ex)
                {
                    state.Active = false;
                    state.Error = ex;
                    // A failed restart is reported as a second update with Active false, so
                    // handlers still see the loop end before disposal.
                    state.RaiseUpdateEvent();
                }
            }

            if (!state.Active)
            {
                state.Dispose();
            }
        }
        internal static void ConnectCallback(IAsyncResult connectresult)
        {
            AsyncNetworkState state = (AsyncNetworkState)connectresult.AsyncState;
            try
            {
                state.Handle.EndConnect(connectresult);
            }
            catch (Exception ex)
            {
                state.Error = ex;
            }
            // A connect completes at most once; a null Error tells the handler that it succeeded.
            state.Active = false;
            state.RaiseUpdateEvent();

            state.Dispose();
        }
        internal static void ReceiveCallback(IAsyncResult receiveresult)
        {
            AsyncNetworkState state = (AsyncNetworkState)receiveresult.AsyncState;
            try
            {
                state.Count = state.Handle.EndReceive(receiveresult);
            }
            catch (Exception ex)
            {
                state.Error = ex;
            }
            // EndReceive returns zero bytes when the peer has closed its side, so a Count of 0
            // ends the loop just as an exception does; a Count of 512 keeps it running.
            state.Active = state.Error == null && state.Count != 0;
            state.RaiseUpdateEvent();

            if (state.Active)
            {
                state.Reset();
                try
                {
                    state.Handle.BeginReceive(state.Buffer, 0, state.BufferSize,
                        SocketFlags.None, ReceiveCallback, state);
                }
                catch (Exception ex)
                {
                    state.Active = false;
                    state.Error = ex;
                    state.RaiseUpdateEvent();
                }
            }

            if (!state.Active)
            {
                state.Dispose();
            }
        }
        internal static void SendCallback(IAsyncResult sendresult)
        {
            AsyncNetworkState state = (AsyncNetworkState)sendresult.AsyncState;
            try
            {
                state.Count = state.Handle.EndSend(sendresult);
            }
            catch (Exception ex)
            {
                state.Error = ex;
            }
            // The update reports the sent byte count in Count, and the state is then disposed.
            state.Active = false;
            state.RaiseUpdateEvent();

            if (state.Active)
            {
                state.Reset();
                try
                {
                    state.Handle.BeginSend(state.Buffer, 0, state.Buffer.Length,
                        SocketFlags.None, SendCallback, state);
                }
                catch (Exception ex)
                {
                    state.Active = false;
                    state.Error = ex;
                    state.RaiseUpdateEvent();
                }
            }

            if (!state.Active)
            {
                state.Dispose();
            }
        }
    }
}
