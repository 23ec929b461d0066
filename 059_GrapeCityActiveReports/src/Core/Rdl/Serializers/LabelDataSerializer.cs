/*
 * Reads and writes a LabelData element made of three plain text children: Key, Label and
 * DataSetName. Reading passes null as the attribute callback, so no attributes are read. Writing
 * emits all three children unconditionally.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal sealed class LabelDataSerializer : ElementSerializer<LabelData>
	{
		public LabelDataSerializer(SerializationContext manager) : base(manager, "LabelData") {}

		protected override void ReadContent(RdlXmlReader reader, LabelData obj)
		{
			ReadChildren(reader, obj, ReadChild, null);
		}

		private static bool ReadChild(LabelData obj, RdlXmlReader node, ElementSerializer<LabelData> caller)
		{
			switch (node.LocalName)
			{
				case "Key":
					obj.Key = node.ReadString();
					break;
				case "Label":
					obj.Label = node.ReadString();
					break;
				case "DataSetName":
					obj.DataSetName = node.ReadString();
					break;
				default:
					// Any other child name is reported as not handled.
					return false;
			}
			return true;
		}

		protected override void WriteContent(XmlWriter w, LabelData obj)
		{
			w.WriteStartElement("LabelData");
			// No values are skipped, so each written LabelData has all three children.
			w.WriteElementString("Key", obj.Key);
			w.WriteElementString("Label", obj.Label);
			w.WriteElementString("DataSetName", obj.DataSetName);
			w.WriteEndElement();
		}
	}
}
