/*
 * Adds XML serialization to a Dictionary: each entry becomes an item element holding key and value
 * elements, each serialized by an XmlSerializer for its own type, and ReadXml reads that layout
 * back.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;

namespace EvriLia.Shared.Helpers;

internal class SerializableDictionary<TKey, TValue>
						: Dictionary<TKey, TValue>, IXmlSerializable
{
	public XmlSchema GetSchema() { return null; }

	public void ReadXml(XmlReader reader)
	{
		var keySerializer = new XmlSerializer(typeof(TKey));
		var valueSerializer = new XmlSerializer(typeof(TValue));

		// A self-closing element has no end tag, so after Read there is nothing left to consume.
		var wasEmpty = reader.IsEmptyElement;
		reader.Read();

		if (wasEmpty)
			return;

		// Each pass consumes one whole item, end tag included; MoveToContent skips whitespace
		// before the next check.
		while (reader.NodeType != XmlNodeType.EndElement)
		{
			reader.ReadStartElement("item");

			reader.ReadStartElement("key");
			var key = (TKey)keySerializer.Deserialize(reader);
			reader.ReadEndElement();

			reader.ReadStartElement("value");
			var value = (TValue)valueSerializer.Deserialize(reader);
			reader.ReadEndElement();

			// Add throws on a duplicate key in the input.
			this.Add(key, value);

			reader.ReadEndElement();
			reader.MoveToContent();
		}
		// Consumes the wrapper's end tag, which WriteXml never writes itself.
		reader.ReadEndElement();
	}

	public void WriteXml(XmlWriter writer)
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
}
