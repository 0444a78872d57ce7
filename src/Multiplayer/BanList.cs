/*
 * Keeps a list of banned name and address pairs and answers whether a name or an address appears
 * in it. The list is loaded from and saved as UTF-8 text with one name:address line per entry.
 * Read adds to whatever the list already holds and Write emits every entry, so a list can be
 * round-tripped through a stream.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Common.Multiplayer
{
    #region ====== CLASS ======

    public class BanList
    {
        #region ----- Constructor -----        

        public BanList()
        {
            this.list = new List<BanItem>();            
        }
                      
        #endregion        
        #region ----- Public Methods -----        

        /// <summary>
        /// Reads lines until the end of the stream and appends each parsed entry, keeping existing
        /// ones. The reader is not disposed, so the stream is left with the caller.
        /// </summary>
        public void Read(Stream stream)
        {
            StreamReader reader = new StreamReader(stream);
            while(reader.EndOfStream == false)
            {                
                this.Parse(reader.ReadLine());
            }
        }
        
        /// <summary>
        /// Skips blank lines and any line without exactly one colon: "bob:host" is added, while
        /// "bob" and "a:b:c" are not.
        /// </summary>
        private void Parse(string text)
        {
            if (!String.IsNullOrEmpty(text))
            {
                string[] values = text.Split(new string[] { ":" }, StringSplitOptions.None);
                if (values.Length == 2) { Add(values[0], values[1]); }
            }
        }

        public void Write(Stream stream)
        {            
            foreach (BanItem item in this.list)
            {
                // Each entry ends with Environment.NewLine, which ReadLine in Read splits on.
                byte[] buffer = Encoding.UTF8.GetBytes(item.ToString() + Environment.NewLine);
                stream.Write(buffer, 0, buffer.Length);
            }            
        }                     

        /// <summary>
        /// Does no duplicate check, so the same pair can be added more than once and Write then
        /// emits it each time.
        /// </summary>
        public void Add(string name, string address)
        {
            this.list.Add(new BanItem(name, address));
        }
        /// <summary>
        /// Uses an exact, case-sensitive comparison and stops at the first match; ContainsAddress
        /// works the same way on addresses.
        /// </summary>
        public bool ContainsName(string name)
        {
            bool found = false;
            foreach (BanItem item in this.list)
            {
                if (item.name == name)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }
        public bool ContainsAddress(string address)
        {
            bool found = false;
            foreach (BanItem item in this.list)
            {
                if (item.address == address)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        #endregion        
        #region ----- Private Fields ------        

        private struct BanItem
        {
            public string name;
            public string address;

            public BanItem(string name, string address)
            {
                this.address = address;
                this.name = name;
            }

            public override string ToString()
            {
                return name + ":" + address;
            }
        }

        private List<BanItem> list;

        #endregion        
    }

    #endregion
}
