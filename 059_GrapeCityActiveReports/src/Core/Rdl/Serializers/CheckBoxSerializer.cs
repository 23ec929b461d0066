/*
 * Reads and writes the RDL CheckBox report item. ParseReportItemElements calls ReadProperty for
 * each child element and passes an element to ReadUnknownElement when ReadProperty returns false.
 * Writing emits a CheckBox element with a Name attribute, followed by only those child elements
 * whose values differ from the defaults in Manager.Defaults or are otherwise non-empty.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal sealed class CheckBoxSerializer : ReportItemSerializerBase<CheckBox>
	{
		public CheckBoxSerializer(SerializationContext manager) : base(manager, "CheckBox")
		{
		}

		protected override void ReadProperties(RdlXmlReader reader, CheckBox item)
		{
			ParseReportItemElements(reader, item, ReadProperty, ElementSerializer<CheckBox>.ReadUnknownElement);
		}

		/// <summary>
		/// Elements shared by all report items are tried first, so a shared name never reaches the
		/// switch. A false return hands the element to the unknown-element handler.
		/// </summary>
		private static bool ReadProperty(CheckBox checkBox, RdlXmlReader reader, ElementSerializer<CheckBox> serializer)
		{
			if (ReportItemSerializerBase<CheckBox>.ReadReportItemElement(reader, checkBox, serializer))
				return true;

			switch (reader.LocalName)
			{
				case "LayerName":
					checkBox.LayerName = reader.ReadString();
					break;
				case "DataElementStyle":
					checkBox.DataElementStyle = reader.ReadEnum(checkBox.DataElementStyle);
					break;
				case "Checked":
					// Checked, Text and CustomCSSClasses are kept as expressions built from the
					// raw element text, not parsed into plain values.
					checkBox.Checked = ExpressionInfo.FromString(reader.ReadString());
					break;
				case "CheckAlignment":
					checkBox.CheckAlignment = reader.ReadEnum(checkBox.CheckAlignment);
					break;
				case "Text":
					checkBox.Text = ExpressionInfo.FromString(reader.ReadString());
					break;
				case "Action":
					checkBox.Action = serializer.ReadChildByType<Action>(reader);
					break;
				case "CustomCSSClasses":
					checkBox.CustomCSSClasses = ExpressionInfo.FromString(reader.ReadString());
					break;
				default:
					return false;
			}

			return true;
		}

		protected override void WriteContent(System.Xml.XmlWriter writer, CheckBox reportObject)
		{
			// An item without a name produces no output at all, not even an empty CheckBox
			// element.
			if (string.IsNullOrEmpty(reportObject.Name))
				return;
			writer.WriteStartElement("CheckBox");
			writer.WriteAttributeString("Name", reportObject.Name);
			if (reportObject.Custom.InnerXML.Length > 0)
				WriteChild(reportObject.Custom, "Custom", writer);
			// DataElementName is written only when it is non-empty and differs from Name.
			if (reportObject.DataElementName.Length > 0 && reportObject.DataElementName != reportObject.Name)
				writer.WriteElementString("DataElementName", reportObject.DataElementName);
			if (reportObject.DataElementOutput != Manager.Defaults.DataElementOutputDefault)
				writer.WriteElementString("DataElementOutput", reportObject.DataElementOutput.ToString());
			if (reportObject.DataElementStyle != Manager.Defaults.DataElementStyleDefault)
				writer.WriteElementString("DataElementStyle", reportObject.DataElementStyle.ToString());
			WriteReportItemElements(writer, reportObject);
			WriteChild(reportObject.Action, "Action", writer);
			ElementSerializer<CheckBox>.WriteElement(writer, "Label", reportObject.Label, v => !v.IsNullOrEmpty());
			ElementSerializer<CheckBox>.WriteElement(writer, "ToolTip", reportObject.ToolTip, v => !v.IsNullOrEmpty());
			// Checked is omitted when empty or when its text equals False in any letter case:
			// FALSE or false is skipped, while True or an expression is written.
			if (reportObject.Checked != ExpressionInfo.EmptyString && !string.Equals((string) reportObject.Checked, bool.FalseString, System.StringComparison.InvariantCultureIgnoreCase))
				writer.WriteElementString("Checked", (string) reportObject.Checked);
			if (reportObject.CheckAlignment != Manager.Defaults.CheckAlignment)
				writer.WriteElementString("CheckAlignment", reportObject.CheckAlignment.ToString());
			// Text is always written, as an empty element when the expression is empty.
			if (reportObject.Text != ExpressionInfo.EmptyString)
				writer.WriteElementString("Text", (string) reportObject.Text);
			else
				writer.WriteElementString("Text", string.Empty);
			if (!reportObject.CustomCSSClasses.IsNullOrEmpty())
				writer.WriteElementString("CustomCSSClasses", (string) reportObject.CustomCSSClasses);
			writer.WriteEndElement();
		}
	}
}
