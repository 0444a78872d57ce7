/*
 * Keeps a list of named endpoints, fills it from semicolon-separated text and tracks which aliases
 * are marked in use. Every lookup goes through GetEndPoint by exact alias, and Use and Release
 * change the flag only on an entry found there.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Common.Network
{
	public class NetworkEndPointManager
	{
		List<NetworkEndPoint> endpoints;
		bool			loaded;

		public List<NetworkEndPoint> Endpoints
		{
			get
			{
				if ( endpoints == null )
				{
					endpoints = new List<NetworkEndPoint>();
				}

				return endpoints;
			}
		}

		public bool IsInUse( string alias )
		{
			NetworkEndPoint ep = GetEndPoint( alias );
			// An unknown alias counts as in use, so Use and Release both do nothing for it.
			bool inUse = true;
			if ( ep != null )
			{
				inUse = ep.InUse;
			}
			return inUse;
		}

		public void Use( string alias )
		{
			if ( !IsInUse( alias ) )
			{
				NetworkEndPoint ep = GetEndPoint( alias );
				if ( ep != null )
				{
					ep.InUse = true;
				}
			}
		}

		public void Release( string alias )
		{
			if ( IsInUse( alias ) )
			{
				NetworkEndPoint ep = GetEndPoint( alias );
				if ( ep != null )
				{
					ep.InUse = false;
				}
			}
		}

		public NetworkEndPoint GetEndPoint( string alias )
		{
			return Endpoints.Find( delegate( NetworkEndPoint ep ) { return ep.Alias == alias; } );
		}

		public bool Loaded
		{
			get { return loaded; }
			private set { loaded = value; }
		}

		public bool Load( string definition )
		{
			Loaded = true;
			char[] split = { ';' };
			string[] parts = definition.Split( split, StringSplitOptions.RemoveEmptyEntries );
			if ( ( parts.Length % 3 ) == 0 )
			{
				for ( int i = 0; i < parts.Length; i += 3 )
				{
					string alias = parts[ i ];
					string address = parts[ i + 1 ];
					string port = parts[ i + 2 ];

					Endpoints.Add( new NetworkEndPoint( alias, IPAddress.Parse( address ), Convert.ToUInt16( port ) ) );
				}
			}
			else
			{
				Loaded = false;
			}
			return Loaded;
		}
	}
}
