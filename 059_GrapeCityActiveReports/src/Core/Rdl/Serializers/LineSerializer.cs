/*
 * Reads and writes an RDL Line report item as XML. ReadContent takes the Name attribute and passes
 * each child to ReadChild. ReadChild handles Line-specific names first and falls back to the
 * shared CommonInMethod for everything else, which is the reverse of the order used for Image.
 * WriteContent writes elements in a fixed order and omits most of them when they are empty,
 * undefined, invalid or equal to a default.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal sealed class LineSerializer : ReportItemSerializerBase<Line>
	{
		public LineSerializer(SerializationContext manager) : base(manager, "Line") {}

		protected override void ReadContent(RdlXmlReader reader, Line obj)
		{
			ReadChildren(reader, obj, ReadChild, (item, r) => item.Name = r.GetAttribute("Name"));
		}

		private static bool ReadChild(Line obj, RdlXmlReader node, ElementSerializer<Line> caller)
		{
			switch(node.LocalName)
			{
				case "LayerName":
					obj.LayerName = node.ReadString();
					return true;
				case "Height":
					// Height and Width are read through ReadLength with the limits -160 and 160,
					// which include negative values.
					obj.Height = ReadLength(node, -160, 160);
					return true;
				case "Width":
					obj.Width = ReadLength(node, -160, 160);
					return true;
				case "Action":
					obj.Action = caller.ReadElement<Action>(node);
					return true;
				case "LinkToChild":
					obj.LinkToChild = node.ReadString();
					return true;
				case "AccessibleDescription":
					obj.AccessibleDescription = ReadExpressionInfo(node);
					// This case leaves the switch with break and reaches the final return true.
					break;
				default:
					// Names not matched above go to the shared report-item handler, and its result
					// decides whether the element counts as handled.
					return CommonInMethod(node, obj, caller);
			}
			return true;
		}

		protected override void WriteContent(XmlWriter w, Line obj)
		{
			w.WriteStartElement("Line");
			w.WriteAttributeString("Name", obj.Name);

			WriteChild(obj.Action, "Action", w);
			WriteElementUnless(w, "Bookmark", obj.Bookmark, new Predicate<ExpressionInfo>[] { IsEmptyExpression });
			// Unlike Image, Custom is passed to WriteChild here with no check for empty content.
			WriteChild(obj.Custom, "Custom", w);

			// DataElementName is omitted when it is empty or equal to the Name attribute.
			if(obj.DataElementName.Length > 0 && obj.DataElementName != obj.Name)
				w.WriteElementString("DataElementName", obj.DataElementName);

			if(obj.DataElementOutput != ReportDefaults.Defaults.DataElementOutputDefault)
				w.WriteElementString("DataElementOutput", obj.DataElementOutput.ToString());
			
			// Height and Width are only written when they are defined and valid.
			if(!obj.Height.IsUndefined && obj.Height.IsValid)
				w.WriteElementString("Height", (string)obj.Height);

			WriteElementUnless(w, "Label", obj.Label, new Predicate<ExpressionInfo>[] { IsEmptyExpression });

			// Left and Top use Condition.SkipDefault, so default positions produce no element.
			WriteLength(w, obj.Left, "Left", new Predicate<Length>[] { Condition.SkipDefault });

			if (obj.LinkToChild.Length > 0)
				w.WriteElementString("LinkToChild", obj.LinkToChild);

			WriteChild(obj.Style, "Style", w);
			WriteElementUnless(w, "ToolTip", obj.ToolTip, new Predicate<ExpressionInfo>[] { IsEmptyExpression });
			WriteLength(w, obj.Top, "Top", new Predicate<Length>[] { Condition.SkipDefault });

			WriteChild(obj.Visibility, "Visibility", w);

			if(!obj.Width.IsUndefined && obj.Width.IsValid)
				w.WriteElementString("Width", (string)obj.Width);

			if (obj.ZIndex != ReportDefaults.Defaults.ZIndexDefault)
				w.WriteElementString("ZIndex", XmlConvert.ToString(obj.ZIndex));

			// CustomProperties is written only when the collection has at least one entry.
			if (obj.CustomProperties.Count > 0)
				WriteChild(obj.CustomProperties, "CustomProperties", w);
			// element LayerName
			if (!string.IsNullOrEmpty(obj.LayerName) &&
			    !string.Equals(obj.LayerName, "default", StringComparison.InvariantCultureIgnoreCase))
				w.WriteDDElementString("LayerName", obj.LayerName, ReportDefaults.Defaults);

            // element AccessibleDescription
            WriteElementUnless(w, "AccessibleDescription", obj.AccessibleDescription, new Predicate<ExpressionInfo>[] { IsEmptyExpression });
            			
			// This closes the Line element opened at the start of the method.
			w.WriteEndElement();
		}
	}
}
