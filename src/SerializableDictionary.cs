/*
 * Makes a Dictionary round-trip through XmlSerializer: WriteXml puts one item per pair inside the
 * element the serializer has already opened, each key and value written by an XmlSerializer of its
 * own type, and ReadXml reads that same layout back.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

/// <summary>
/// A dictionary that XmlSerializer writes and reads back, as
/// &lt;item&gt;&lt;key&gt;...&lt;/key&gt;&lt;value&gt;...&lt;/value&gt;&lt;/item&gt; elements.
/// </summary>
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
{
	public XmlSchema GetSchema()
	{
		return null;
	}

	public void ReadXml(XmlReader reader)
	{
		XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

		// With no pairs, WriteXml leaves the element self-closing; Read steps past it, and
		// returning here stops the loop from reading on into the siblings.
		bool wasEmpty = reader.IsEmptyElement;
		reader.Read();
		if (wasEmpty)
			return;

		reader.MoveToContent();
		while (reader.NodeType != XmlNodeType.EndElement)
		{
			reader.ReadStartElement("item");

			reader.ReadStartElement("key");
			TKey key = (TKey)keySerializer.Deserialize(reader);
			reader.ReadEndElement();

			reader.ReadStartElement("value");
			TValue value = (TValue)valueSerializer.Deserialize(reader);
			reader.ReadEndElement();

			// The indexer is used rather than Add, so a repeated key keeps its last value instead
			// of throwing.
			this[key] = value;

			reader.ReadEndElement();
			reader.MoveToContent();
		}
		reader.ReadEndElement();
	}

	public void WriteXml(XmlWriter writer)
	{
		XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
		// Mapping the empty prefix to no namespace keeps xsi and xsd declarations off every key
		// and value.
		XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces();
		noNamespaces.Add(string.Empty, string.Empty);

		foreach (KeyValuePair<TKey, TValue> pair in this)
		{
			writer.WriteStartElement("item");

			writer.WriteStartElement("key");
			keySerializer.Serialize(writer, pair.Key, noNamespaces);
			writer.WriteEndElement();

			writer.WriteStartElement("value");
			valueSerializer.Serialize(writer, pair.Value, noNamespaces);
			writer.WriteEndElement();

			writer.WriteEndElement();
		}
	}
}
