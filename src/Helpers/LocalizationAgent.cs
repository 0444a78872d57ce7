/*
 * Loads the translations for one language from an XML document into a map from numeric id to text,
 * then answers lookups from that map. The constructor turns the language string into a
 * LanguageCode and picks the first Language element whose code attribute matches it. LoadLanguage
 * then walks everything beneath that element and collects the Item elements. The Get overloads
 * differ only when an id is missing: one returns a marked default and the others throw. One of
 * them also runs StringHelper.MacroReplace on the text it finds.
 */
using System;
using System.Text;
using System.Xml;
using System.IO.Compression;
using System.Collections.Generic;

namespace Common.Helpers
{
    public class LocalizationAgent
    {
        Dictionary<uint, string> dictionary;
        LanguageCode code;
        /// <summary>
        /// Cache for List, filled on first read and never cleared; this holds because the
        /// dictionary is only filled in the constructor.
        /// </summary>
        string list;

        public Dictionary<uint, string> Dictionary
        {
            get { return dictionary; }
        }

        public string Language
        {
            get { return code.ToString(); }
        }

        public Dictionary<uint, string>.Enumerator GetEnumerator()
        {
            return dictionary.GetEnumerator();
        }

        public enum LanguageCode
        {
            en,de,nl,fr
        }

        public LocalizationAgent(string xmlData, string language)
        {
            dictionary = new Dictionary<uint, string>();
            // A language other than these four leaves code at its default, en, so for example "es"
            // searches for the English block.
            if (language == "en") { code = LanguageCode.en; }
            if (language == "nl") { code = LanguageCode.nl; }
            if (language == "de") { code = LanguageCode.de; }
            if (language == "fr") { code = LanguageCode.fr; }
            // Any exception while loading lands in the empty catch below, so the agent keeps
            // whatever items were added before the failure. Causes include bad XML, no matching
            // Language element, a missing attribute or a repeated id.
            try
            {
                XmlDataDocument document = new XmlDataDocument();
                document.LoadXml(xmlData);
                XmlNodeList languages = document.GetElementsByTagName("Language");
                XmlNode correctLanguage = null;
                foreach (XmlNode language_item in languages)
                {
                    if (language_item.Attributes["code"].Value == code.ToString())
                    {
                        correctLanguage = language_item;
                        break;
                    }
                }
                if (correctLanguage == null)
                    throw new Exception("Unable to locate language '" + language + "'.  Verify language data.");
                LoadLanguage(correctLanguage);
            }
            catch (Exception) { }
        }

        public string List
        {
            get
            {
                if (list == null)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (KeyValuePair<uint, string> pair in dictionary)
                    {
                        sb.Append(pair.Key.ToString());
                        sb.Append("\t");
                        sb.AppendLine(pair.Value);
                    }
                    list = sb.ToString();
                }
                return list;
            }
        }

        public int Count
        {
            get { return dictionary.Count; }
        }

        private void LoadLanguage(XmlNode correctLanguage)
        {
            foreach (XmlNode item in correctLanguage.ChildNodes)
            {
                // Nodes that are not Item, such as wrapper elements, are searched recursively, so
                // Items may sit at any depth under the Language element.
                if (item.Name == "Item")
                {
                    // The id attribute must hold an unsigned number; anything else throws and
                    // stops loading.
                    uint index = Convert.ToUInt32(item.Attributes["id"].Value);
                    if (dictionary.ContainsKey(index))
                        throw new Exception("Language ID #" + index + " defined more than once!");
                    // Text is trimmed, and a literal backslash-r-backslash-n written in the XML
                    // text becomes a real line break.
                    dictionary.Add(index, item.InnerText.Trim().Replace("\\r\\n","\r\n"));
                }
                else
                    LoadLanguage(item);
            }
        }

        public string Get(uint index, string defaultString)
        {
            if (dictionary.ContainsKey(index))
                return dictionary[index];
            // A missing id gives a visible marker: default "Save" returns "???Save???".
            return "???" + defaultString + "???";
        }
        
        public string Get(uint index)
        {
            if (dictionary.ContainsKey(index))
                return dictionary[index];
            throw new Exception("Cannot locate translation.  \r\n\r\nLanguage: " + code + "\r\nIndex: " + index);
        }

        public string Get(uint index, Dictionary<string, string> macros)
        {
            if (dictionary.ContainsKey(index))
                return StringHelper.MacroReplace(dictionary[index], macros);
            throw new Exception("Cannot locate translation.  \r\n\r\nLanguage: " + code + "\r\nIndex: " + index);
        }

        public override string ToString()
        {
            return "Language: " + code + "   Items: " + Count;
        }
    }
}
