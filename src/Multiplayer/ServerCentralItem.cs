/*
 * Holds one entry from the central server list, filled by Parse from the child elements of a
 * server XML node. A property is assigned only when its element is present and readable; otherwise
 * it keeps its default or earlier value. Full compares the reported user counts.
 */
using System;
using System.Xml;

namespace Common.Multiplayer
{
    /// <summary>
    /// Represents a single active server
    /// </summary>
    public class ServerCentralItem
    {
        #region Public Data
        public string ServerCode { get; set; }
        public string OperatorName { get; set; }
        public string ServerName { get; set; }
        public string Product { get; set; }
        public int MaxUsers { get; set; }
        public string Language { get; set; }
        public int CurrentUsers { get; set; }
        public DateTime UpSince { get; set; }
        public DateTime LastActive { get; set; }
        public int SecondsSinceActive { get; set; }
        public bool UsePassWord { get; set; }
        public int Rating { get; set; }
        #endregion
        #region Constructor
        public ServerCentralItem()
        {

        }
        #endregion
        #region ParseServerData
        public bool Full
        {
            // An entry without a usersmax element has MaxUsers 0, so with zero current users the
            // test 0 >= 0 makes it count as full.
            get { return CurrentUsers >= MaxUsers; }
        }

        public void Parse(XmlNode serverNode)
        {
            // Children are matched by exact name: unknown names are ignored, and a repeated
            // element overwrites the earlier value.
            foreach (XmlNode node in serverNode.ChildNodes)
            {
                if (node.Name == "code")
                    ServerCode = node.InnerText.Trim();
                else if (node.Name == "oname")
                    OperatorName = node.InnerText.Trim();
                else if (node.Name == "rating")
                {
                    int rt = 0;
                    // A rating that is not an integer leaves Rating unchanged.
                    if (int.TryParse(node.InnerXml.Trim(), out rt))
                        Rating = rt;
                }
                else if (node.Name == "sname")
                    ServerName = node.InnerText.Trim();
                else if (node.Name == "product")
                    Product = node.InnerText.Trim();
                else if (node.Name == "upsince")
                {
                    DateTime time;
                    // DateTime.TryParse follows the current culture, so the same date text can be
                    // read differently depending on the machine's settings.
                    if (DateTime.TryParse(node.InnerXml.Trim(), out time))
                        UpSince = time;
                }
                else if (node.Name == "lastactive")
                {
                    DateTime time;
                    if (DateTime.TryParse(node.InnerXml.Trim(), out time))
                        LastActive = time;
                }
                else if (node.Name == "usersmax")
                {
                    int val;
                    if (int.TryParse(node.InnerXml.Trim(), out val))
                        MaxUsers = val;
                }
                else if (node.Name == "password")
                {
                    // Only the text "1" sets the flag; any other value leaves it as it was rather
                    // than clearing it.
                    if (node.InnerXml.Trim() == "1")
                        UsePassWord = true;
                }
                else if (node.Name == "userscurrent")
                {
                    int val;
                    if (int.TryParse(node.InnerXml.Trim(), out val))
                        CurrentUsers = val;
                }
                else if (node.Name == "lastactiveseconds")
                {
                    int val;
                    if (int.TryParse(node.InnerXml.Trim(), out val))
                        SecondsSinceActive = val;
                }
                else if (node.Name == "language")
                {
                    // Lowercased with the invariant culture, so "EN" and "en" are stored the same
                    // way.
                    Language = node.InnerText.Trim().ToLowerInvariant();
                }
            }
        }
        #endregion
    }
}
