/*
 * Carries an image as an LZMA-compressed PNG byte array so it can be serialized as a plain field.
 * Setting Image saves the value as PNG and compresses it through IxrefenSevenZip.Encode. Getting
 * it decompresses with IxrefenSevenZip.Decode and builds a new Bitmap, or returns null while
 * nothing has been set.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Common.Network.Broadcast
{
	[Serializable]
	internal class BitmapTransferClass
	{
		/// <summary>
		/// Compressed bytes in the IxrefenSevenZip.Encode layout; null until Image is set.
		/// </summary>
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
					MemoryStream msEncoded = new MemoryStream(this.byBuffer);
					MemoryStream msDecoded = new MemoryStream();
					msDecoded.Seek(0, SeekOrigin.Begin);
					try
					{
						//Decompress data:
						IxrefenSevenZip.Decode(msEncoded, msDecoded);
						msDecoded.Seek(0, SeekOrigin.Begin);
						using (Image decoded = Image.FromStream(msDecoded))
						{
							// Copying into a new Bitmap lets the decoded image and its stream be
							// released, since an image read with Image.FromStream needs its stream
							// to stay open.
							bitmap = new Bitmap(decoded);
						}
					}
					finally
					{
						msEncoded.Close();
						msDecoded.Close();
					}
				}
				return bitmap;
			}
			set
			{
				using (MemoryStream streamImage = new MemoryStream())
				{
					using (MemoryStream streamEncoded = new MemoryStream())
					{
						// PNG keeps the pixels lossless before they are compressed.
						value.Save(streamImage, ImageFormat.Png);
						streamImage.Seek(0, SeekOrigin.Begin);
						//Compress Data:
						IxrefenSevenZip.Encode(streamImage, streamEncoded);
						this.byBuffer = streamEncoded.ToArray();
						streamEncoded.Close();
						streamImage.Close();
					}
				}
			}
		}
	}
}
