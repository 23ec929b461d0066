/*
 * Reads and writes a report's localization resources as a LocalizationResources element. It holds
 * one LocalizationResource per language, each made of Data entries with a Name and a Value.
 * ReadElement takes a collection from the top of the manager's context stack when one is there, or
 * else creates a new one. Nested read loops then each consume child nodes until they reach the end
 * tag of the element they started on, skipping unknown elements. Writing skips an empty collection
 * entirely, and a language with no entries gets no element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal sealed class LocalizationResourcesSerializer : SerializerBase
	{
	
		public LocalizationResourcesSerializer(ImportManager manager) : base(manager)
		{
		}
	
		public override Type ObjectType
		{
			get
			{
				return typeof(LocalizationResourceCollection);
			}
		}

		public override string ElementName
		{
			get
			{
				return "LocalizationResources";
			}
		}

		private void WriteResources(LocalizationResourceCollection resources, XmlWriter writer)
		{
			WriterExtensions.WriteDDStartElement(writer, "LocalizationResources", Manager);
			foreach (KeyValuePair<string, LocalizationResource> item in resources)
			{
				// A language whose resource has no values produces no LocalizationResource
				// element.
				if (item.Value.Count > 0)
				{
					this.WriteResource(item.Key, item.Value, writer);
				}
			}
			writer.WriteEndElement();
		}

		private void WriteResource(string language, LocalizationResource resource, XmlWriter writer)
		{
			writer.WriteStartElement("LocalizationResource");
			writer.WriteAttributeString("Language", language);
			foreach (KeyValuePair<string, string> item in resource.Data)
			{
				this.WriteData(item.Key, item.Value, writer);
			}
			writer.WriteEndElement();
		}

		private void WriteData(string scope, string value, XmlWriter writer)
		{
			writer.WriteStartElement("Data");
			writer.WriteElementString("Name", scope);
			writer.WriteElementString("Value", value);
			writer.WriteEndElement();
		}

		private void ReadResources(RdlXmlReader reader, LocalizationResourceCollection resources)
		{
			// The loop stops at the end tag with this name, which keeps reading inside the
			// LocalizationResources element.
			string localName = reader.LocalName;
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.LocalName == "LocalizationResource")
					{
						string attribute = reader.GetAttribute("Language");
						// A resource with a missing or empty Language attribute is skipped along
						// with all its Data children.
						if (string.IsNullOrEmpty(attribute))
						{
							reader.Skip();
						}
						else
						{
							// Values are added to the collection's entry for that language.
							this.ReadResource(reader, resources[attribute]);
						}
					}
					else
					{
						reader.Skip();
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
				{
					break;
				}
			}
		}

		private void ReadResource(RdlXmlReader reader, LocalizationResource resource)
		{
			string localName = reader.LocalName;
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.LocalName == "Data")
					{
						this.ReadData(reader, resource);
					}
					else
					{
						reader.Skip();
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
				{
					break;
				}
			}
		}

		private void ReadData(RdlXmlReader reader, LocalizationResource resource)
		{
			string localName = reader.LocalName;
			// A Data element without a Name is dropped, because scope stays null. One without a
			// Value stores an empty string.
			string scope = null;
			string value = string.Empty;
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.LocalName)
					{
						case "Name":
							// If Name or Value appears more than once, the last one read is kept.
							scope = reader.ReadString();
							break;
							case "Value":
							value = reader.ReadString();
							break;
							default:
							reader.Skip();
							break;
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
				{
					break;
				}
			}
			if (!string.IsNullOrEmpty(scope))
			{
				resource.AddResourceValue(scope, value);
			}
		}

		protected override object ReadElement(RdlXmlReader reader)
		{
			LocalizationResourceCollection resCollection = null;
			// Pop removes the collection from the context, so it fills only this one element.
			if (Manager.Context.Count != 0 && (Manager.Context.Peek() is LocalizationResourceCollection))
			{
				resCollection = (LocalizationResourceCollection)Manager.Context.Pop();
			}
			else
			{
				resCollection = new LocalizationResourceCollection();
			}
			// A self-closing element has no end tag. Without this check, ReadResources would read
			// past it into the following nodes.
			if (reader.IsEmptyElement)
			{
				return resCollection;
			}
			ReadResources(reader, resCollection);
			return resCollection;
		}
		
		protected override void WriteElement(object obj, XmlWriter writer)
		{
			LocalizationResourceCollection resources = obj as LocalizationResourceCollection;
			// A null, non-matching or empty object writes nothing, so no empty
			// LocalizationResources element is produced.
			if (resources == null || resources.Count == 0)
			{
				return;
			}
			this.WriteResources(resources, writer);
		}
	}
}
