/*
 * Completion callback reporting an error, a cancellation flag and a string result.
 */
using System;

namespace Common.Network
{
    public delegate void HttpWebRequestExCompleted(Exception error, bool cancelled, string result);
}
