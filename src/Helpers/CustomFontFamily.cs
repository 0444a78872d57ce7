using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;

namespace Common.Helpers
{
    /// <summary>
    /// A font family loaded from the bytes of a font file. Fonts made from Family stay usable after
    /// Dispose: the collection and the font's memory are kept for the life of the process.
    /// </summary>
    public class CustomFontFamily : IDisposable
    {
        private static readonly List<PrivateFontCollection> collections = new List<PrivateFontCollection>();

        public CustomFontFamily(byte[] font)
        {
            PrivateFontCollection collection = new PrivateFontCollection();
            IntPtr data = Marshal.AllocCoTaskMem(font.Length);
            Marshal.Copy(font, 0, data, font.Length);
            collection.AddMemoryFont(data, font.Length);
            lock (collections)
            {
                collections.Add(collection);
            }
            this.Family = collection.Families[0];
        }

        public FontFamily Family { get; private set; }

        public void Dispose()
        {
            this.Family = null;
        }
    }
}
