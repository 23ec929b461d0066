/*
 * Turns the element name, attribute and property descriptors, and namespace collected by a
 * TypeBuilder into an XML serializer for T. Reading creates a new T, fills it from attributes,
 * then hands each recognised child element to its property's Read delegate and finally reads every
 * unseen property with a null reader. Writing emits the start tag, non-null attributes, then each
 * property in collection order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;

namespace GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml
{
	public static class SerializerBuilderExtensions
	{
		public static IXmlItemSerializer BuildXmlSerializer<T>(this SerializerBuilder.TypeBuilder<T> builder) where T : new()
		{
			return new Serializer<T>(
				builder.ElementName,
				builder.Attributes,
				builder.Properties,
				builder.NamespaceUri);
		}

		private class Serializer<T> : IXmlItemSerializer where T : new()
		{
			private readonly IReadOnlyCollection<SerializerBuilder.TypeBuilder<T>.ComplexPropertyDescriptor<T>> _properties;
			private readonly Dictionary<string, Action<XmlReader, T>> _objectReader;
			private readonly IReadOnlyCollection<SerializerBuilder.TypeBuilder<T>.PropertyDescriptor<T>> _attributes;

			public Serializer(string name,
				IReadOnlyCollection<SerializerBuilder.TypeBuilder<T>.PropertyDescriptor<T>> attributes,
				IReadOnlyCollection<SerializerBuilder.TypeBuilder<T>.ComplexPropertyDescriptor<T>> properties, string namespaceUriIdentifier)
			{
				_attributes = attributes;
				_properties = properties;
				// ToDictionary throws if two property descriptors share a Name, so names must be
				// unique per type.
				_objectReader = properties.ToDictionary(x => x.Name, x => x.Read);
				ElementName = name;
				Namespace = namespaceUriIdentifier;
				ObjectType = typeof(T);
			}

			public object Read(XmlReader reader)
			{
				var specifiedProperties = new HashSet<string>();
				var model = new T();
				// With no attributes present no setter runs at all; otherwise every descriptor is
				// set, missing ones with null from GetAttribute.
				if (reader.HasAttributes)
				{
					ReadAttributes(model, reader);
				}
				ReadNode(reader, model, (item, rdr) =>
				{
					var propertyName = rdr.LocalName;

					if (!_objectReader.TryGetValue(propertyName, out var action))
					{
						return false;
					}
					action(reader, item);
					specifiedProperties.Add(propertyName);
					return true;
				});
				// Every property whose element was absent or empty is read with a null reader, so
				// each descriptor's Read must accept null.
				foreach (var name in _properties)
				{
					if(!specifiedProperties.Contains(name.Name))
					{
						name.Read(null, model);
					}
				}
				return model;
			}

			private void ReadNode(XmlReader reader, T item, Func<T, XmlReader, bool> readNodeHandler)
			{
				if (reader.IsEmptyElement)
				{
					return;
				}
				var parent = reader.LocalName;
				// After Skip the reader already rests on the next node; this flag stops the loop
				// from calling Read again and stepping over it.
				bool readOnStart = false;
				while (readOnStart || reader.Read())
				{
					readOnStart = false;
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == parent)
					{
						break;
					}
					// Text, whitespace and empty child elements are ignored, so an empty child
					// such as <Left/> never reaches the handler.
					if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
					{
						continue;
					}
					if (readNodeHandler(item, reader))
					{
						continue;
					}
					reader.Skip();
					readOnStart = true;
				}
			}

			private void ReadAttributes(T element, XmlReader xmlReader)
			{
				foreach (var l in _attributes)
				{
					l.Set(element, xmlReader.GetAttribute(l.Name));
				}
			}

			public void Write(XmlWriter writer, object item)
			{
				// A null item writes nothing, and the writer is checked only after that, so a null
				// writer with a null item does not throw.
				if (item == null)
				{
					return;
				}
				if (writer == null)
				{
					throw new ArgumentNullException(nameof(writer));
				}
				writer.WriteStartElement(ElementName, this.Namespace);
				WriteElementContent(writer, (T)item);
				writer.WriteEndElement();
			}

			private void WriteElementContent(XmlWriter writer, T item)
			{
				// Attributes come before any child element because XmlWriter accepts them only
				// right after the start tag; null values are omitted.
				foreach (var attribute in _attributes)
				{
					var str = attribute.Get(item);
					if (str == null)
					{
						continue;
					}
					writer.WriteAttributeString(attribute.Name, str);
				}
				foreach (var element in _properties)
				{
					element.Write(writer, item);
				}
			}

			#region Implementation of IXmlItemSerializer
			public Type ObjectType { get; }
			public string ElementName { get; }
			public string Namespace { get; }
			public bool IsLegacySerializer => false;
			#endregion
		}
	}
}
