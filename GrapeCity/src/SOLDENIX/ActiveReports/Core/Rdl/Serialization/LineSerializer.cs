/*
 * Reads and writes a Line report item as RDL XML. On reading, ReadItemProperties gets ReadElement
 * plus a lambda that takes the Name attribute from the start tag. Any child name the switch does
 * not know falls through to ReadReportItemAttribute. Writing emits the Name attribute and then the
 * children in a fixed order, skipping most that are empty or equal to the values in
 * Manager2.Defaults.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class LineSerializer : ReportItemSerializerBase<global::GrapeCity.ActiveReports.PageReportModel.Line>
	{
		public LineSerializer(RdlSerializationContext manager) : base(manager, @"Line")
		{
		}

		protected override void ReadProperties2(RdlXmlReader sourceReader, global::GrapeCity.ActiveReports.PageReportModel.Line target)
		{
			ReadItemProperties<global::GrapeCity.ActiveReports.PageReportModel.Line>(sourceReader, target, ReadElement, (obj, reader) =>
			{
				obj.Name = reader.GetAttribute(@"Name");
			});
		}

		private static bool ReadElement(global::GrapeCity.ActiveReports.PageReportModel.Line item, RdlXmlReader reader, ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Line> serializer)
		{
			string elementName = reader.LocalName;
			switch (elementName)
			{
				case "Action":
				{
					item.Action = serializer.ReadSurrogate<global::GrapeCity.ActiveReports.PageReportModel.Action>(reader);
					break;
				}
				case "LayerName":
				{
					item.LayerName = reader.ReadString();
					break;
				}
				case "Height":
				{
					// Height and Width are parsed as lengths with -160 and 160 passed as lower and
					// upper bounds. Because the lower bound is negative, negative extents are
					// accepted here, unlike List's FixedHeight, which starts at 0.
					item.Height = ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Line>.ReadLength(reader, -160, 160);
					break;
				}
				case "Width":
				{
					item.Width = ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Line>.ReadLength(reader, -160, 160);
					break;
				}
				case "LinkToChild":
				{
					item.LinkToChild = reader.ReadString();
					break;
				}
				case "AccessibleDescription":
				{
					item.AccessibleDescription = ReportElementSerializer<global::GrapeCity.ActiveReports.PageReportModel.Line>.ReadExpression(reader);
					break;
				}
				default:
				{
					// The shared report-item reader handles the remaining names, and its boolean
					// becomes this method's result, so an unknown name is reported back as not
					// consumed.
					return ReportItemSerializerBase<global::GrapeCity.ActiveReports.PageReportModel.Line>.ReadReportItemAttribute(reader, item, serializer);
				}
			}

			return true;
		}

		protected override void WriteProperties2(global::System.Xml.XmlWriter destination, global::GrapeCity.ActiveReports.PageReportModel.Line source)
		{
			destination.WriteStartElement(@"Line");
			destination.WriteAttributeString("Name", source.Name);; 
			WriteSurrogateNamed(source.Action, @"Action", destination);

			// Expression-valued members go through WriteValue with IsNotNullOrEmptyExpression as
			// the gate, so each is written only when that predicate holds for it.
			WriteValue<global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>(destination, @"Bookmark", source.Bookmark, IsNotNullOrEmptyExpression);
			WriteSurrogateNamed(source.Custom, @"Custom", destination);
			// DataElementName is written only when it is non-empty and differs from Name. For
			// example, Name "Line1" with DataElementName "Line1" writes nothing.
			if (source.DataElementName.Length > 0 && source.DataElementName != source.Name)
			{
			destination.WriteElementString(@"DataElementName", source.DataElementName);
			}

			if (source.DataElementOutput != Manager2.Defaults.DataElementOutputDefault)
			{
			destination.WriteElementString(@"DataElementOutput", source.DataElementOutput.ToString());
			}

			// A length is written only when it is both defined and valid. An undefined or invalid
			// Height is left out of the output rather than emitted.
			if(!source.Height.IsUndefined)
			{
				if(source.Height.IsValid)
				{
					destination.WriteElementString(@"Height", (global::System.String)source.Height);
				}
			}

			WriteValue<global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>(destination, @"Label", source.Label, IsNotNullOrEmptyExpression);
			WriteLengthAttribute(destination, source.Left, @"Left", Condition.SkipDefault);
			if(source.LinkToChild.Length > 0)
			{
			destination.WriteElementString(@"LinkToChild", source.LinkToChild);
			}

			WriteSurrogateNamed(source.Style, @"Style", destination);
			WriteValue<global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>(destination, @"ToolTip", source.ToolTip, IsNotNullOrEmptyExpression);
			WriteLengthAttribute(destination, source.Top, @"Top", Condition.SkipDefault);
			WriteSurrogateNamed(source.Visibility, @"Visibility", destination);
			if(!source.Width.IsUndefined)
			{
				if(source.Width.IsValid)
				{
					destination.WriteElementString(@"Width", (global::System.String)source.Width);
				}
			}

			// ZIndex is written only when it differs from the default, and it goes through
			// XmlConvert so the number text does not depend on culture.
			if (source.ZIndex != Manager2.Defaults.ZIndexDefault)
			{
			destination.WriteElementString(@"ZIndex", global::System.Xml.XmlConvert.ToString(source.ZIndex));
			}

			if(source.CustomProperties.Count > 0)  WriteSurrogateNamed(source.CustomProperties, @"CustomProperties", destination);
			// LayerName is omitted when it is null, empty or equal to "default" ignoring case, so
			// "Default" and "DEFAULT" are also left out.
			if(!string.IsNullOrEmpty(source.LayerName) && !string.Equals(source.LayerName, "default", global::System.StringComparison.InvariantCultureIgnoreCase))
			{
				WriterExtensions.WriteDDElementString(destination, @"LayerName", source.LayerName, Manager2);
			}

			WriteValue<global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>(destination, @"AccessibleDescription", source.AccessibleDescription, IsNotNullOrEmptyExpression);
			destination.WriteEndElement();
		}
	}
}
