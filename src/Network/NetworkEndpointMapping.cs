/*
 * Pairs an identifier with one endpoint. ToString gives "identifier : endpoint", and a null
 * endpoint leaves the text after the colon empty.
 */
namespace Common.Network
{
	public class NetworkEndpointMapping
	{
		private string identifier;
		private NetworkEndPoint endpoint;

		public string Identifier
		{
			get
			{
				return identifier;
			}
			set
			{
				identifier = value;
			}
		}

		public NetworkEndPoint Endpoint
		{
			get
			{
				return endpoint;
			}
			set
			{
				endpoint = value;
			}
		}

		public NetworkEndpointMapping( string identifier,
			NetworkEndPoint endpoint )
		{
			this.identifier = identifier;
			this.endpoint = endpoint;
		}

		public override string ToString()
		{
			return identifier + " : " + endpoint;
		}
	}
}
