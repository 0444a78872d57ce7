/*
 * Lists the IPv4 addresses returned by DNS resolution of the local host name, optionally adding
 * the loopback address.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Common.Network.Query
{
	/// <summary>
	/// Helper class.
	/// </summary>
	public class IPInfo
	{
		#region Public Fields
		public static String LOCALHOST = "127.0.0.1";
		#endregion

		#region Public Functions
		public static List<IPAddress> GetIPv4Addresses(Boolean includeLocalHost)
		{
			String hostname = System.Net.Dns.GetHostName();
			IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(hostname);
			IPAddress[] addresses = hostEntry.AddressList;

			List<IPAddress> result = new List<IPAddress>(addresses);

			// Drops every address whose family is not InterNetwork, which removes IPv6 entries
			// from the resolved list.
			result.RemoveAll(delegate(IPAddress ipaddr)
			{
				return !(ipaddr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
			});

			if (includeLocalHost)
			{
				// When requested, loopback is appended after the resolved addresses, at the end of
				// the list.
				result.Add(IPAddress.Parse(LOCALHOST));
			}

			return result;
		}
		#endregion
	}
}
