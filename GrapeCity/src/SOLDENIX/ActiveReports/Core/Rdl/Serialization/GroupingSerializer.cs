/*
 * Converts report groupings between RDL XML and Grouping objects, in both directions. On read,
 * ReadProperties2 passes ReadElement to ReadItemProperties, which sets the Name attribute and
 * offers each child element to ReadElement. ReadElement sends nested lists to ReadGroupExpressions
 * and ReadVariables and merges the PageBreakAtStart and PageBreakAtEnd flags into the grouping's
 * existing PageBreak.BreakLocation. On write, WriteProperties2 emits a "Group" or "Grouping"
 * element depending on IsRdl2008 and leaves out values that are empty or equal to
 * Manager2.Defaults.
 */
using System.Collections.Generic;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal class GroupingSerializer
		: ReportElementSerializer<Grouping>
	{
		public GroupingSerializer(RdlSerializationContext manager, string name = nameof(Grouping))
			: base(manager, name)
		{
			
		}

		protected override void ReadProperties2(RdlXmlReader reader, Grouping obj)
		{
			// The lambda copies the Name attribute onto the grouping; child elements go to
			// ReadElement one at a time.
			this.ReadItemProperties<Grouping>(reader, obj, ReadElement, (c, r) => c.Name = r.GetAttribute(nameof(Grouping.Name)));
		}

		/// <summary>
		/// Returns true when the child element was consumed here and false for any name not listed,
		/// so the caller can deal with it.
		/// </summary>
		private bool ReadElement(Grouping grouping, RdlXmlReader reader, ReportElementSerializer<Grouping> serializer)
		{
			switch (reader.LocalName)
			{
				case "Custom":
					grouping.Custom = serializer.ReadSurrogate<Custom>(reader);
					return true;
				case "Parent":
					grouping.Parent = ReadExpression(reader);
					return true;
				case "GroupExpressions":
					// The callback only receives the base serializer type, so it is cast to reach
					// the private list readers; a serializer of another type would throw
					// InvalidCastException here.
					grouping.GroupExpressions.AddRange(((GroupingSerializer)serializer).ReadGroupExpressions(reader));
					return true;
				case "DocumentMapLabel":
				// Both element names fill Label; the writer emits "DocumentMapLabel" for RDL 2008
				// and "Label" otherwise.
				case "Label":
					grouping.Label = ReadExpression(reader);
					return true;
				case "PageBreakAtStart":
					ReadPageBreakAtStart(grouping, reader);
					return true;
				case "PageBreak":
					// This assigns a new PageBreak object, so a BreakLocation set earlier by
					// PageBreakAtStart or PageBreakAtEnd is lost if this element comes after them.
					grouping.PageBreak = serializer.ReadSurrogateNamed<PageBreak>("PageBreak", reader);
					return true;
				case "Variables":
					grouping.Variables.AddRange(((GroupingSerializer)serializer).ReadVariables(reader));
					return true;
				case "NewSection":
					grouping.NewSection = ReaderExtensions.Read(reader, grouping.NewSection);
					return true;
				case "PrintFooterAtBottom":
					grouping.PrintFooterAtBottom = ReaderExtensions.Read(reader, grouping.PrintFooterAtBottom);
					return true;
				case "Filters":
					// Filters are appended to the existing list rather than replacing it.
					CollectionExtensions.AddRange<IList<Filter>, Filter>(grouping.Filters, serializer.ReadSurrogateNamed<IList<Filter>>("Filters", reader));
					return true;
				case "PageBreakAtEnd":
					ReadPageBreakAtEnd(grouping, reader);
					return true;
				case "DataElementName":
					grouping.DataElementName = reader.ReadString();
					return true;
				case "DataCollectionName":
					grouping.DataCollectionName = reader.ReadString();
					return true;
				case "DataElementOutput":
					grouping.DataElementOutput = ReaderExtensions.ReadEnum(reader, grouping.DataElementOutput, false);
					return true;
				case "DomainScope":
					grouping.DomainScope = reader.ReadString();
					return true;
				case "PageName":
					grouping.PageName = ExpressionInfo.Parse(reader.ReadString());
					return true;
				default:
					return false;
			}
		}

		protected virtual void ReadPageBreakAtEnd(Grouping grouping, RdlXmlReader reader)
		{
			if (ReaderExtensions.Read(reader, false))
			{
				// PageBreakAtEnd merges with any earlier PageBreakAtStart instead of overwriting
				// it, so either element order yields StartAndEnd when both are true. A false value
				// removes only the end part: StartAndEnd drops to Start, End to None, and a start
				// break is kept.
				grouping.PageBreak.BreakLocation = (grouping.PageBreak.BreakLocation == BreakLocation.Start) ? BreakLocation.StartAndEnd : BreakLocation.End;
			}
			else
			{
				grouping.PageBreak.BreakLocation = (grouping.PageBreak.BreakLocation == BreakLocation.StartAndEnd) ? BreakLocation.Start : (grouping.PageBreak.BreakLocation == BreakLocation.End) ? BreakLocation.None : grouping.PageBreak.BreakLocation;
			}
		}

		protected virtual void ReadPageBreakAtStart(Grouping grouping, RdlXmlReader reader)
		{
			if (ReaderExtensions.Read(reader, false))
			{
				// Example: when End was set first, a true start flag gives StartAndEnd; from None
				// or Start it gives Start.
				grouping.PageBreak.BreakLocation = (grouping.PageBreak.BreakLocation == BreakLocation.End) ? BreakLocation.StartAndEnd : BreakLocation.Start;
			}
			else
			{
				// A false start flag removes only the start part: StartAndEnd becomes End, Start
				// becomes None, and None or End stay unchanged.
				grouping.PageBreak.BreakLocation = (grouping.PageBreak.BreakLocation == BreakLocation.StartAndEnd) ? BreakLocation.End : (grouping.PageBreak.BreakLocation == BreakLocation.Start) ? BreakLocation.None : grouping.PageBreak.BreakLocation;
			}
		}

		private ExpressionInfoCollection ReadGroupExpressions(RdlXmlReader value)
		{
			// The opening element's name is kept so the loop can stop at its matching end tag.
			string text = value.LocalName;
			ExpressionInfoCollection expressions = new ExpressionInfoCollection();

			// A self-closing element has no children and no end tag, so reading on would run past
			// it.
			if (value.IsEmptyElement)
			{
				return expressions;
			}
			while (value.Read())
			{
				switch (value.NodeType)
				{
					case XmlNodeType.Element:
						// Every child element is parsed as an expression whatever its name, and is
						// added in document order.
						expressions.Add(ExpressionInfo.Parse(value.ReadString()));
						break;
					case XmlNodeType.EndElement:
						// End tags with other names do not stop the loop; only the closing tag of
						// the opening element returns.
						if (value.LocalName == text)
							return expressions;
						break;
				}
			}

			// Reached only if the reader runs out of nodes before the closing tag; whatever was
			// parsed so far is returned.
			return expressions;
		}

		/// <summary>
		/// This is an iterator, so nothing is read until AddRange enumerates it, and it must be
		/// enumerated fully while the reader is still positioned here.
		/// </summary>
		private IEnumerable<Variable> ReadVariables(RdlXmlReader reader)
		{
			string parentName = reader.LocalName;
			while (IsAtNamedElementEnd(reader, parentName))
			{
				if (nameof(Variable) == reader.LocalName)
				{
					yield return ReadItemProperties<Variable>(reader, new Variable(), (variable, elementReader, serializer) =>
					{
						switch (elementReader.LocalName)
						{
							case "Value":
								variable.Value = ReadExpression(elementReader);
								break;
							case "Writable":
								variable.Writable = ReaderExtensions.Read(reader, variable.Writable);
								break;
							default:
								return false;
						}

						return true;
					}, (v, attributeReader) => v.Name = attributeReader.GetAttribute(nameof(Variable.Name)));
				}
				else
				{
					// Children other than Variable are skipped whole, including their subtrees.
					reader.Skip();
				}
			}
		}

		protected override void WriteProperties2(XmlWriter writer, Grouping obj)
		{
			// A grouping with no name produces no XML at all, not even an empty element.
			if (string.IsNullOrEmpty(obj.Name))
				return;

			string groupingName = IsRdl2008 ? "Group" : "Grouping";
			writer.WriteStartElement(groupingName);
			writer.WriteAttributeString(nameof(Grouping.Name), obj.Name);

			if (obj.Custom != null)
			{
				// Custom content is written only when a surrogate is registered for the "Custom"
				// name in this namespace.
				ObjectSerializer custom = Manager2.Surrogates.GetSurrogate(nameof(Grouping.Custom), NamespaceURI, true);
				if (custom != null)
					custom.Write(obj.Custom, writer);
			}

			if (obj.Filters != null && obj.Filters.Count > 0)
			{
				ObjectSerializer filter = Manager2.Surrogates.GetSurrogate(nameof(Grouping.Filters), NamespaceURI, true);
				if (filter != null)
					filter.Write(obj.Filters, writer);
			}

			WriteGroupExpressions(obj.GroupExpressions, writer);

			if (obj.Label != ExpressionInfo.EmptyString)
				writer.WriteElementString(IsRdl2008 ? "DocumentMapLabel" : nameof(Grouping.Label), (string)obj.Label);

			if (obj.Parent != ExpressionInfo.EmptyString)
				writer.WriteElementString(nameof(Grouping.Parent), obj.Parent.ToString());

			if (obj.DataElementOutput != Manager2.Defaults.GroupingDataElementOutputDefault)
				writer.WriteElementString(nameof(Grouping.DataElementOutput), obj.DataElementOutput.ToString());

			// DataElementName is left out when it matches Name as well as when it is empty.
			if (obj.DataElementName.Length > 0 && obj.DataElementName != obj.Name)
				writer.WriteElementString(nameof(Grouping.DataElementName), obj.DataElementName);

			if (obj.DataCollectionName.Length > 0)
				writer.WriteElementString(nameof(Grouping.DataCollectionName), obj.DataCollectionName);

			if (!string.IsNullOrEmpty(obj.DomainScope))
				writer.WriteElementString(nameof(Grouping.DomainScope), obj.DomainScope);

			// PageName is checked for null before the comparison, unlike Label and Parent above.
			if (null != obj.PageName && ExpressionInfo.EmptyString != obj.PageName)
				writer.WriteElementString(nameof(Grouping.PageName), obj.PageName.ToString());

			if (obj.PageBreak != null)
				WriteSurrogateNamed(obj.PageBreak, nameof(Grouping.PageBreak), writer);

			if (obj.Variables.Count > 0)
				WriteVariables(obj.Variables, writer);

			// Boolean flags are written only when they differ from the context's defaults;
			// XmlConvert gives lowercase "true" or "false".
			if (obj.NewSection != Manager2.Defaults.NewSectionDefault)
				WriterExtensions.WriteDDElementString(writer, nameof(Grouping.NewSection), XmlConvert.ToString(obj.NewSection), Manager2);

			if (obj.PrintFooterAtBottom != Manager2.Defaults.PrintAtBottomDefault)
				WriterExtensions.WriteDDElementString(writer, nameof(Grouping.PrintFooterAtBottom), XmlConvert.ToString(obj.PrintFooterAtBottom), Manager2);

			writer.WriteEndElement();
		}


		private static void WriteGroupExpressions(ExpressionInfoCollection groupExpressions, XmlWriter writer)
		{
			// Nothing is written for a null or empty collection, so an empty GroupExpressions
			// element is never produced.
			if (groupExpressions == null || groupExpressions.Count == 0)
				return;

			writer.WriteStartElement("GroupExpressions");
			foreach (ExpressionInfo groupExpression in groupExpressions)
			{
				if (groupExpression != null)
				{
					if (groupExpression != ExpressionInfo.EmptyString)
					{
						writer.WriteElementString("GroupExpression", (string)groupExpression);
					}
					else
					{
						// Null entries are dropped, but an empty expression still yields an empty
						// GroupExpression element.
						writer.WriteElementString("GroupExpression", "");
					}
				}
			}
			writer.WriteEndElement();
		}

		private static void WriteVariables(IEnumerable<Variable> variables, XmlWriter writer)
		{
			writer.WriteStartElement("Variables");
			foreach (var var in variables)
			{
				// Null entries are skipped; a Variable with no name is still written, just without
				// a Name attribute.
				if (var is null)
					continue;

				writer.WriteStartElement("Variable");
				if (!string.IsNullOrEmpty(var.Name))
				{
					writer.WriteAttributeString(nameof(Variable.Name), var.Name);
				}
				if (null != var.Value && ExpressionInfo.EmptyString != var.Value)
				{
					writer.WriteElementString("Value", var.Value.ToString());
				}

				// Writable is emitted only when true, so false is never written.
				if (var.Writable)
				{
					writer.WriteElementString("Writable", XmlConvert.ToString(var.Writable));
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
	}
}
