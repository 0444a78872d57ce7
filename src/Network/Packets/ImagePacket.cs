/*
 * Carries an image and a description as a network packet, writing the image first and then the
 * text through StreamHelper.
 */
using System.Drawing;
using Common.IO;

namespace Common.Network.Packets
{
	public class ImagePacket : INetworkPacket
	{
		
		internal ImagePacket()
		{
			this.Description = string.Empty;
			this.Image		 = null;
		}
		
		public ImagePacket( Image image )
		{
			this.Description = string.Empty;
			this.Image = image;
		}
		
		public ImagePacket( Image image, string description )
		{
			this.Description = description;
			this.Image = image;
		}

		public string Description
		{
			get; protected set;
		}
		
		public Image Image
		{
			get; protected set;
		}
		
		#region INetworkPacket Member

		void INetworkPacket.Deserialize( StreamHelper stream )
		{
			this.Image		 = stream.ReadBitmap();
			this.Description = stream.ReadString();
		}

		void INetworkPacket.Serialize( StreamHelper stream )
		{
			// The cast throws for any Image that is not a Bitmap. Deserialize reads back in this
			// same order.
			stream.Write( (Bitmap) this.Image );
			stream.Write( this.Description );
		}

		#endregion

	}
}
