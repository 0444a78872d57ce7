/*
 * A Dictionary that XmlSerializer can write and read, as a dictionary root holding one item
 * element per entry with key and value children, each serialized by an XmlSerializer for its own
 * type. Binary serialization passes straight through to Dictionary.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable, XmlRoot("dictionary")]
public class SerializableDictionary<TKey, TValue>
    : Dictionary<TKey, TValue>, IXmlSerializable, ISerializable
{
    public SerializableDictionary() : base() { }

    public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
        : base(dictionary) { }

    #region IXmlSerializable Members
    public System.Xml.Schema.XmlSchema GetSchema()
    {
        return null;
    }

    public void ReadXml(System.Xml.XmlReader reader)
    {
        var keySerializer = new XmlSerializer(typeof(TKey));
        var valueSerializer = new XmlSerializer(typeof(TValue));

        // An empty dictionary element has no end tag, so after reading its start tag the method
        // returns without looping.
        bool wasEmpty = reader.IsEmptyElement;

        reader.Read();

        if (wasEmpty)
            return;

        while (reader.NodeType != XmlNodeType.EndElement)
        {
            reader.ReadStartElement("item");

            reader.ReadStartElement("key");
            var key = (TKey)keySerializer.Deserialize(reader);
            reader.ReadEndElement();

            reader.ReadStartElement("value");
            var value = (TValue)valueSerializer.Deserialize(reader);
            reader.ReadEndElement();

            // Entries are added to whatever the dictionary already holds, and a repeated key makes
            // Add throw ArgumentException.
            this.Add(key, value);

            reader.ReadEndElement();
            // MoveToContent skips whitespace between items so the loop test sees the next item or
            // the closing tag.
            reader.MoveToContent();
        }
        // Consumes the dictionary's own end tag, leaving the reader after it as XmlSerializer
        // expects.
        reader.ReadEndElement();
    }

    public void WriteXml(System.Xml.XmlWriter writer)
    {
        var keySerializer = new XmlSerializer(typeof(TKey));
        var valueSerializer = new XmlSerializer(typeof(TValue));

        foreach (var key in this.Keys)
        {
            writer.WriteStartElement("item");

            writer.WriteStartElement("key");
            keySerializer.Serialize(writer, key);
            writer.WriteEndElement();

            writer.WriteStartElement("value");
            var value = this[key];
            valueSerializer.Serialize(writer, value);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Needed for ISerializable: binary deserialization calls this constructor, which lets
    /// Dictionary restore its entries.
    /// </summary>
    public SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
    }
    #endregion
}
