/*
 * Converts a LocalizationResourceCollection, keyed by language, to and from a
 * LocalizationResources element. That element holds LocalizationResource children, each with a
 * Language attribute and Data entries made of a Name and a Value. Writing walks collection,
 * resource and data pair in nested methods. Reading mirrors this with three loops, each running
 * until the end tag of the element it started on. ReadCore fills a collection left on top of the
 * Manager2.Context stack when one is there, and otherwise creates a new one.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class LocalizationResourcesSerializer : ObjectSerializer
	{
		public LocalizationResourcesSerializer(RdlSerializationContext manager) : base(manager)
		{
		}

		private void SerializeLocalizationResourceCollection(global::GrapeCity.ActiveReports.PageReportModel.LocalizationResourceCollection resources, global::System.Xml.XmlWriter writer)
		{
			WriterExtensions.WriteDDStartElement(writer, @"LocalizationResources", Manager2);
			foreach (global::System.Collections.Generic.KeyValuePair<string, global::GrapeCity.ActiveReports.PageReportModel.LocalizationResource> res in resources)
			{
				// Languages with no entries are skipped, so an empty resource never appears in the
				// output.
				if (res.Value.Count > 0)
				SerializeLocalizationResource(res.Key, res.Value, writer);
			}

			writer.WriteEndElement();
		}

		private void SerializeLocalizationResource(string language, global::GrapeCity.ActiveReports.PageReportModel.LocalizationResource resource, global::System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement(@"LocalizationResource");
			writer.WriteAttributeString(@"Language", language);
			foreach (global::System.Collections.Generic.KeyValuePair<string, string> dta in resource.Data)
			{
				SerializeStringResourceData(dta.Key, dta.Value, writer);
			}

			writer.WriteEndElement();
		}

		private void SerializeStringResourceData(string name, string value, global::System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement(@"Data");
			writer.WriteElementString(@"Name", name);
			writer.WriteElementString(@"Value", value);
			writer.WriteEndElement();			
		}

		private void DeserializeLocalizationResourceCollection(RdlXmlReader reader, global::GrapeCity.ActiveReports.PageReportModel.LocalizationResourceCollection collection)
		{
			string basename = reader.LocalName;
			// The loop stops at the end tag that carries the remembered start name. It passes over
			// non-element nodes and skips unknown elements together with their content.
			while(reader.Read()) 
			{
				if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName == basename)
				{
					break;
				}
				else if (reader.NodeType != System.Xml.XmlNodeType.Element)
				{
					continue;
				}

				if(reader.LocalName == @"LocalizationResource")
				{
					// A resource without a Language attribute, or with an empty one, is skipped
					// whole. Otherwise collection[lang] supplies the resource to fill.
					string lang = reader.GetAttribute("Language");
					if (!string.IsNullOrEmpty(lang))
					DeserializeLocalizationResource(reader, collection[lang]);
					else
					reader.Skip();
				}
				else
				{
					reader.Skip();
				}
			}
		}

		private void DeserializeLocalizationResource(RdlXmlReader reader, global::GrapeCity.ActiveReports.PageReportModel.LocalizationResource toFill)
		{
			string basename = reader.LocalName;
			while(reader.Read()) 
			{
				if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName == basename)
				{
					break;
				}
				else if (reader.NodeType != System.Xml.XmlNodeType.Element)
				{
					continue;
				}

				if(reader.LocalName == @"Data")
				{
					DeserializeStringResourceData(reader, toFill);
				}
				else
				{
					reader.Skip();
				}
			}
		}

		private void DeserializeStringResourceData(RdlXmlReader reader, global::GrapeCity.ActiveReports.PageReportModel.LocalizationResource toFill)
		{
			string basename = reader.LocalName;
			// name starts as null and value as empty. A Data entry without a Value therefore adds
			// an empty string, and one without a Name, or with an empty Name, adds nothing.
			string name = null;
			string value = string.Empty;
			while (reader.Read())
			{
				if (reader.NodeType != System.Xml.XmlNodeType.Element)
				{
					// Non-element nodes are passed over unless they are the closing tag of this
					// Data element, which ends the loop.
					if (reader.NodeType != System.Xml.XmlNodeType.EndElement || reader.LocalName != basename)
						continue;
					
					break;
				}

				switch (reader.LocalName)
				{
					case "Name":
						name = reader.ReadString();
						break;
					case "Value":
						value = reader.ReadString();
						break;
					default:
						reader.Skip();
						break;
				}
			}

			if (!string.IsNullOrEmpty(name))
			toFill.AddResourceValue(name, value);
		}

		protected override object ReadCore(RdlXmlReader source)
		{
			global::GrapeCity.ActiveReports.PageReportModel.LocalizationResourceCollection res = null;
			// A collection the caller pushed onto Manager2.Context is popped and filled in place;
			// otherwise a new one is created. The pop happens even when the element turns out to
			// be empty.
			if(Manager2.Context.Count != 0 && Manager2.Context.Peek() is global::GrapeCity.ActiveReports.PageReportModel.LocalizationResourceCollection)
				res = (global::GrapeCity.ActiveReports.PageReportModel.LocalizationResourceCollection)Manager2.Context.Pop();
			else
				res = new global::GrapeCity.ActiveReports.PageReportModel.LocalizationResourceCollection();

			// A self-closing element has no end tag. The read loop stops only at an end tag, so it
			// is not started here.
			if(source.IsEmptyElement)
				return res;

			DeserializeLocalizationResourceCollection(source, res);

			return res;
		}

		public override global::System.Type ObjectType => typeof(global::GrapeCity.ActiveReports.PageReportModel.LocalizationResourceCollection);

		public override string ElementName => @"LocalizationResources";

		protected override void WriteCore(object obj, global::System.Xml.XmlWriter writer)
		{
			var src = obj as global::GrapeCity.ActiveReports.PageReportModel.LocalizationResourceCollection;
			// A null or empty collection writes nothing, so no empty LocalizationResources element
			// is produced.
			if (src == null || src.Count == 0) return;
			SerializeLocalizationResourceCollection(src, writer);
		}
	}
}
