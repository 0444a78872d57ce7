/*
 * Reads the trimmed text of one node, found by walking down from the document's root element.
 * GetString treats each argument as one step. A string picks the first child with that name, and a
 * Wrappers.Int picks the first child whose numeric type attribute equals its Value. A step that
 * finds nothing leaves the position unchanged. A named child that has attributes also ends that
 * step without moving, so the text may come from a higher node.
 */
using System;
using System.Xml;

namespace Common.Helpers
{
    public class XMLTree
    {   
        private XmlDocument document;
        private XmlNode root;

        public string Name { get; set;}

        public XMLTree(XmlDocument document, string name)
        {
            Name = name;
            this.document = document;
            // The top-level element, whether or not a declaration comes before it.
            this.root = this.document.DocumentElement;
        }

        public string GetString(params object[] parameters)
        {
            XmlNode next = root;
            
            foreach(object param in parameters)
            {
                for (int i = 0; i < next.ChildNodes.Count; i++)
                {
                    var item = next.ChildNodes[i];
                    if (param is string)
                    {
                        if (item.Name.Equals(param))
                        {
                            if (item.Attributes.Count > 0)
                            {
                                break;
                            }
                            else
                            {
                                next = item;
                                break;
                            }
                        }
                    }
                    else if (param is Wrappers.Int)
                    {
                        // A type attribute that is not a number makes Convert.ToInt32 throw
                        // FormatException.
                        if (item.Attributes?["type"] != null && Convert.ToInt32(item.Attributes["type"].Value).Equals((param as Wrappers.Int).Value))
                        {
                            next = item;
                            break;
                        }
                    }
                }
            }
            return next.InnerText.Trim();
        }
    }
}
