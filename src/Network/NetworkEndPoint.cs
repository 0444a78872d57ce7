/*
 * Holds one alias, address and port plus a settable in-use flag. The parameterless constructor
 * leaves all of them unset, so each must be assigned before use.
 */
using System.Net;

namespace Common.Network
{
	public class NetworkEndPoint
	{
		IPAddress address;
		ushort port;
		string alias;
		bool inUse;

		public IPAddress Address
		{
			get
			{
				return address;
			}
			set
			{
				address = value;
			}
		}

		public ushort Port
		{
			get
			{
				return port;
			}
			set
			{
				port = value;
			}
		}

		public string Alias
		{
			get
			{
				return alias;
			}
			set
			{
				alias = value;
			}
		}

		public bool InUse
		{
			get
			{
				return inUse;
			}
			set
			{
				inUse = value;
			}
		}

		public NetworkEndPoint()
		{
		}

		public NetworkEndPoint( string alias, IPAddress address, ushort port )
		{
			Alias = alias;
			Address = address;
			Port = port;
		}

		public override string ToString()
		{
			return alias + " " + address.ToString() + ":" + port.ToString();
		}
	}
}
