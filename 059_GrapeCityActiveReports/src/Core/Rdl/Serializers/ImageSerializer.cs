/*
 * Reads and writes an RDL Image report item as XML. ReadContent takes the Name attribute from the
 * element and passes each child element to ReadChild. ReadChild sends the child first to the
 * shared report-item handler CommonInMethod, then to the image-specific cases. WriteContent writes
 * optional elements only when they differ from empty or default values, but always writes Sizing,
 * Source and Value.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal sealed class ImageSerializer : ReportItemSerializerBase<Image>
	{
		public ImageSerializer(SerializationContext manager) : base(manager, "Image") {}

		protected override void ReadContent(RdlXmlReader reader, Image obj)
		{
			// The lambda copies the Name attribute onto the item, and ReadChild handles each child
			// element.
			ReadChildren(reader, obj, ReadChild, (item, r) => item.Name = r.GetAttribute("Name"));
		}

		private static bool ReadChild(Image obj, RdlXmlReader node, ElementSerializer<Image> caller)
		{
			// Shared report-item elements are tried first, so an image-specific case below only
			// sees names that CommonInMethod did not handle.
			if(CommonInMethod(node, obj, caller))
				return true;
			
			switch(node.LocalName)
			{
				case "Action":
					obj.Action = caller.ReadElement<Action>(node);
					return true;
				case "MIMEType":
					obj.MIMEType = ExpressionInfo.FromString(node.ReadString());
					return true;
				case "Source":
					// The current Source is passed to ReadEnum as the fallback value.
					obj.Source = node.ReadEnum<ImageSource>(obj.Source, false);
					return true;
				case "Value":
					obj.Value = ExpressionInfo.FromString(node.ReadString());
					return true;
				case "HorizontalAlignment":
					obj.HorizontalAlignment = ExpressionInfo.FromString(node.ReadString());
					return true;
				case "VerticalAlignment":
					obj.VerticalAlignment = ExpressionInfo.FromString(node.ReadString());
					return true;
				case "Sizing":
					obj.Sizing = node.ReadEnum<ImageSizing>(obj.Sizing, false);
					return true;
				case "LinkToChild":
					obj.LinkToChild = node.ReadString();
					return true;
				case "LayerName":
					obj.LayerName = node.ReadString();
					return true;
                case "AccessibleDescription":
                    obj.AccessibleDescription = ReadExpressionInfo(node);
                    // These two cases leave the switch with break and reach the final return true,
                    // which gives the same result as returning directly.
                    break;
				case "ApplyExifOrientation":
					obj.ApplyExifOrientation = node.ReadEnum<ApplyExifOrientation>(obj.ApplyExifOrientation, false);
					break;
				default:
					// Returning false reports the element as not handled by this serializer.
					return false;
			}
			return true;
		}

		protected override void WriteContent(XmlWriter w, Image obj)
		{
			w.WriteStartElement("Image");
			w.WriteAttributeString("Name", obj.Name);

			// W3C local element (CT_Image) for Action
			WriteChild(obj.Action, "Action", w);

			// element Custom
			if (obj.Custom.InnerXML.Length > 0)
				WriteChild(obj.Custom, "Custom", w);
			// element DataElementName
			WriteElementUnless(w, "DataElementName", obj.DataElementName, new Predicate<string>[] { IsEmptyString });

			// element DataElementOutput
			if (obj.DataElementOutput != ReportDefaults.Defaults.DataElementOutputDefault)
				w.WriteElementString(
					"DataElementOutput", obj.DataElementOutput.ToString());

			// The common report-item elements are written here, between DataElementOutput and
			// Label.
			WriteReportItemElements(w, obj);

			// element Label
			if (obj.Label != null && obj.Label != ExpressionInfo.EmptyString)
				w.WriteElementString("Label", (string)obj.Label);

			// element LinkToChild
			WriteElementUnless(w, "LinkToChild", obj.LinkToChild, new Predicate<string>[] { IsEmptyString });

			// element MIMEType
			WriteElementUnless(w, "MIMEType", obj.MIMEType, new Predicate<ExpressionInfo>[] { IsEmptyExpression });

			// element Sizing
			w.WriteElementString("Sizing", obj.Sizing.ToString());

			// element* Source
			w.WriteElementString("Source", obj.Source.ToString());

			// element ToolTip
			WriteElementUnless(w, "ToolTip", obj.ToolTip, new Predicate<ExpressionInfo>[] { IsEmptyExpression });

			// element* Value
			ExpressionInfo value = obj.Value;
			// Value is always written; an empty expression still produces an empty Value element.
			if (value != ExpressionInfo.EmptyString)
				w.WriteElementString("Value", (string)value);
			else
				w.WriteElementString("Value", ""); 
			// element VerticalAlignment
			if (obj.VerticalAlignment.ToString() != "Top")
				w.WriteDDElementString(
					"VerticalAlignment", (string)obj.VerticalAlignment, ReportDefaults.Defaults);

			// element HorizontalAlignment
			if (obj.HorizontalAlignment.ToString() != "Left")
				w.WriteDDElementString(
					"HorizontalAlignment", (string)obj.HorizontalAlignment, ReportDefaults.Defaults);

			// element AccessibleDescription
			WriteElementUnless(w, "AccessibleDescription", obj.AccessibleDescription, new Predicate<ExpressionInfo>[] { IsEmptyExpression });
			
			// element ApplyExifOrientation
			if (obj.ApplyExifOrientation != default)
				w.WriteElementString("ApplyExifOrientation", obj.ApplyExifOrientation.ToString());

			w.WriteEndElement();
		}
	}
}
