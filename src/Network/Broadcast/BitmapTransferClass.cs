using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Common.Network.Broadcast
{
	[Serializable]
	internal class BitmapTransferClass
	{
		private byte[] byBuffer;

		public BitmapTransferClass()
		{
			this.byBuffer = null;
		}
		public Image Image
		{
			get
			{
				Image bitmap = null;
				if (this.byBuffer != null)
				{
					MemoryStream msTo = new MemoryStream(this.byBuffer);
					MemoryStream msDecoded = new MemoryStream();
					msDecoded.Seek(0, SeekOrigin.Begin);
					try
					{
						//Decompress data:
						IxrefenSevenZip.Decode(msTo, msDecoded);
						msDecoded.Seek(0, SeekOrigin.Begin);
						using (Image decoded = Image.FromStream(msDecoded))
						{
							bitmap = new Bitmap(decoded);
						}
					}
					finally
					{
						msTo.Close();
						msDecoded.Close();
					}
				}
				return bitmap;
			}
			set
			{
				using (MemoryStream streamTo = new MemoryStream())
				{
					using (MemoryStream streamDecoded = new MemoryStream())
					{
						value.Save(streamTo, ImageFormat.Png);
						streamTo.Seek(0, SeekOrigin.Begin);
						//Compress Data:
						IxrefenSevenZip.Encode(streamTo, streamDecoded);
						this.byBuffer = streamDecoded.ToArray();
						streamDecoded.Close();
						streamTo.Close();
					}
				}
			}
		}
	}
}
