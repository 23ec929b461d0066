/*
 * Maps a LabelData object to and from a LabelData XML element with three child strings: Key, Label
 * and DataSetName. Reading hands each child element to ReadElement through ReadItemProperties, and
 * writing emits all three children in a fixed order.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class LabelDataSerializer : ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.LabelData>
	{
		public LabelDataSerializer(RdlSerializationContext manager) : base(manager, @"LabelData")
		{
		}

		protected override void ReadProperties2(RdlXmlReader sourceReader, global::GrapeCity.ActiveReports.PageReportModel.LabelData target)
		{
			ReadItemProperties<global::GrapeCity.ActiveReports.PageReportModel.LabelData>(sourceReader, target, ReadElement, null);
		}

		/// <summary>
		/// Called once per child element. It returns true when it has consumed Key, Label or
		/// DataSetName, and false for any other name, which it leaves unread.
		/// </summary>
		private static bool ReadElement(global::GrapeCity.ActiveReports.PageReportModel.LabelData item, RdlXmlReader reader, ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.LabelData> serializer)
		{
			string elementName = reader.LocalName;
			switch (elementName)
			{
				case "Key":
				{
					item.Key = reader.ReadString();
					break;
				}
				case "Label":
				{
					item.Label = reader.ReadString();
					break;
				}
				case "DataSetName":
				{
					item.DataSetName = reader.ReadString();
					break;
				}
				default:
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Every field is written even when empty, with no default check, unlike the Line and List
		/// writers below.
		/// </summary>
		protected override void WriteProperties2(global::System.Xml.XmlWriter destination, global::GrapeCity.ActiveReports.PageReportModel.LabelData source)
		{
			destination.WriteStartElement(@"LabelData");
			destination.WriteElementString(@"Key", source.Key);
			destination.WriteElementString(@"Label", source.Label);
			destination.WriteElementString(@"DataSetName", source.DataSetName);
			destination.WriteEndElement();
		}
	}
}
