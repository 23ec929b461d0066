/*
 * Serializer for report items whose model types derive from ShapeBase, generic over that type T0.
 * ReadReportItemElement tries the shared report item attributes first, then RoundingRadius,
 * LayerName, Action and LinkToChild. It returns false for any other name so a subclass reader,
 * such as ReadRectangleElement, can test its own names. WriteProperties2 opens the item's element,
 * writes the shared members, calls the overridable WriteExtraElements and closes the element, so
 * subclass output always lands inside the item. Apart from Name and Action, members are written
 * only when non-empty or different from a default.
 */
using System;
using System.Linq.Expressions;
using System.Xml;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal abstract class ReportItemSerializer<T0> : ReportItemSerializerBase<T0> where T0 : ShapeBase, new()
	{
		protected ReportItemSerializer(RdlSerializationContext manager, string elementName)
			: base(manager, elementName)
		{
		}

		protected static bool ReadReportItemElement(T0 item, RdlXmlReader reader, ReportElementSerializer<T0> serializer)
		{
			if (ReportItemSerializerBase<T0>.ReadReportItemAttribute(reader, item, serializer))
			{
				return true;
			}

			switch (reader.LocalName)
			{
				case "RoundingRadius":
					// The RoundingRadius element's children are read into the RoundingRadius
					// object the item already holds rather than into a new one.
					ReadRoundingRadius(reader, item.RoundingRadius, serializer);
					return true;
			}

			switch (reader.LocalName)
			{
				case "LayerName":
					item.LayerName = reader.ReadString();
					return true;
				case "Action":
					item.Action = serializer.ReadSurrogate<Action>(reader);
					return true;
				case "LinkToChild":
					item.LinkToChild = reader.ReadString();
					return true;
				default:
					return false;
			}
		}

		private static void ReadRoundingRadius(RdlXmlReader reader, RoundingRadius parent, ReportElementSerializer<T0> serializer)
		{
			// The delegate maps each corner name and Default to an expression on parent and
			// returns false for any other child name.
			serializer.ReadItemProperties(reader, parent, delegate (RoundingRadius radius, RdlXmlReader childReader, ReportElementSerializer<T0> childSerializer)
			{
				string localName = reader.LocalName;
				string text = localName;
				if (text != "TopLeft")
				{
					if (text != "TopRight")
					{
						if (text != "BottomLeft")
						{
							if (!(text == "BottomRight"))
							{
								if (!(text == "Default"))
								{
									return false;
								}

								parent.Default = ReportElementSerializer<T0>.ReadExpression(childReader);
							}
							else
							{
								parent.BottomRight = ReportElementSerializer<T0>.ReadExpression(childReader);
							}
						}
						else
						{
							parent.BottomLeft = ReportElementSerializer<T0>.ReadExpression(childReader);
						}
					}
					else
					{
						parent.TopRight = ReportElementSerializer<T0>.ReadExpression(childReader);
					}
				}
				else
				{
					parent.TopLeft = ReportElementSerializer<T0>.ReadExpression(childReader);
				}

				return true;
			}, null);
		}

		protected override void WriteProperties2(XmlWriter writer, T0 item)
		{
			writer.WriteStartElement(ElementName);
			// Name is written as an attribute before any child element, because XmlWriter needs
			// attributes ahead of element content.
			writer.WriteAttributeString("Name", item.Name);
			WriteReportItemAttributes(writer, item);
			WriteSurrogateNamed(item.Action, "Action", writer);
			if (item.Custom.InnerXML.Length > 0)
			{
				WriteSurrogateNamed(item.Custom, "Custom", writer);
			}

			// DataElementName is skipped when it is empty or equal to Name. For example, Name
			// "Box1" with DataElementName "Box1" writes nothing.
			if (item.DataElementName.Length > 0 && item.DataElementName != item.Name)
			{
				writer.WriteElementString("DataElementName", item.DataElementName);
			}

			if (item.DataElementOutput != Manager2.Defaults.DataElementOutputDefault)
			{
				writer.WriteElementString("DataElementOutput", item.DataElementOutput.ToString());
			}

			if (item.Label != null && item.Label != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
			{
				writer.WriteElementString("Label", item.Label);
			}

			if (item.LinkToChild.Length > 0)
			{
				writer.WriteElementString("LinkToChild", item.LinkToChild);
			}

			// RoundingRadius is written only if at least one of its five expressions differs from
			// ExpressionInfo.EmptyString, so an all-empty radius leaves no empty element behind.
			if (item.RoundingRadius.Default != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString || item.RoundingRadius.TopLeft != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString || item.RoundingRadius.TopRight != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString || item.RoundingRadius.BottomLeft != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString || item.RoundingRadius.BottomRight != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
			{
				WriteRoundingRadius(item.RoundingRadius, writer);
			}

			ReportElementSerializer<T0>.WriteValue(writer, "ToolTip", item.ToolTip, new Predicate<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>(ReportElementSerializer<T0>.IsNotNullOrEmptyExpression));
			// Subclass elements are written here, after ToolTip and before the end tag, so they
			// stay inside this item's element.
			WriteExtraElements(writer, item);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Empty hook; RectangleSerializer overrides it to add its own elements.
		/// </summary>
		protected virtual void WriteExtraElements(XmlWriter writer, T0 item)
		{
		}

		private void WriteRoundingRadius(RoundingRadius radius, XmlWriter writer)
		{
			// Opened through WriteDDStartElement with Manager2 and closed with the plain
			// WriteEndElement; each of the five children is written only when it is non-empty.
			WriterExtensions.WriteDDStartElement(writer, "RoundingRadius", Manager2);
			if (radius.Default != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
			{
				writer.WriteElementString("Default", radius.Default);
			}

			if (radius.TopLeft != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
			{
				writer.WriteElementString("TopLeft", radius.TopLeft);
			}

			if (radius.TopRight != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
			{
				writer.WriteElementString("TopRight", radius.TopRight);
			}

			if (radius.BottomLeft != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
			{
				writer.WriteElementString("BottomLeft", radius.BottomLeft);
			}

			if (radius.BottomRight != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString)
			{
				writer.WriteElementString("BottomRight", radius.BottomRight);
			}

			writer.WriteEndElement();
		}
	}
}
