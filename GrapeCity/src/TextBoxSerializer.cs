/*
 * Reads and writes the RDL Textbox element. Reading walks the child elements and stores simple
 * properties directly. It holds the Style element, the paragraph and text-run styles, and the
 * Angle, ShrinkToFit and HeadingLevel values until the element closes; it then merges the styles
 * and applies the held values on top. ReadParagraphs folds the paragraph text runs into one Value
 * and returns their style elements. Writing skips most properties that are empty or equal to their
 * defaults, and renames DataElementStyle values for some namespaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.
Core.Rdl.Serialization
{
	internal class TextBoxSerializer : ReportItemSerializerBase<PageReportModel.TextBox>
	{
/// <summary>
/// Set by ReadParagraphs to the Paragraph children of the most recently read Paragraphs element.
/// </summary>
protected IEnumerable<XElement> paragraphElements;
/// <summary>
/// Default namespace of the last loaded Paragraphs subtree; it qualifies the Paragraph, TextRuns,
/// TextRun and Value names.
/// </summary>
protected XNamespace defaultNamespace;

public TextBoxSerializer(RdlSerializationContext manager) : base(manager, "Textbox")
{
}

/// <summary>
/// The Style element must be built before the held style values can override it, so those values
/// are applied after the loop.
/// </summary>
protected override void ReadProperties2(RdlXmlReader by, PageReportModel.TextBox cb)
{
			float? cc = default(float?);
			bool? cd = default(bool?);
			string ce = null;
			XElement cg = null;
			IEnumerable<XElement> ch = Enumerable.Empty<XElement>();

			// For schemas newer than 2005 both values start false, so a missing KeepTogether
			// element reads as false, and WriteProperties2 omits it again because it compares
			// against KeepTogetherDefault.
			if (by.RdlVersion() > 2005)
			{
				cb.KeepTogether = false;
				cb.KeepTogetherDefault = false;
			}

			// The Name attribute also becomes DataElementName, matching the writer, which emits
			// DataElementName only when it differs from Name. MoveToElement returns the reader
			// from the attribute to the element, so Read can advance into the children.
			if (by.AttributeCount > 0)
			{
				cb.Name = by.GetAttribute("Name");
				cb.DataElementName = cb.Name;
				by.MoveToElement();
			}

			// Stops at the end tag whose local name equals ElementName, or at the end of input.
			while (by.Read())
			{
				if (by.NodeType == System.Xml.XmlNodeType.Element)
				{
					switch (by.LocalName)
					{
					case "Angle":
						// Parsed with the invariant culture; text that cannot be parsed is
						// ignored, so cc stays null and Style.Angle is left alone.
						if (float.TryParse(by.ReadString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var cp)) cc = cp;
						break;
					case "ShrinkToFit":
						// The position is captured before reading, so an error report points at
						// the start of the element.
						var cr = by.LineNumber;
						var cs = by.LinePosition;
						try { cd = by.ReadBool(); } catch (FormatException) { ValueValidator.ProcessInvalidDataTypeError("ShrinkToFit", cr, cs); }
						break;
					case ElementNames.HeadingLevel:
						ce = by.ReadString();
						break;
					case "LayerName":
						cb.LayerName = by.ReadString();
						break;
					case "Action":
						// With no Action surrogate registered, continue skips
						// ReadReportItemAttribute for this element.
						var cx = Manager2.Surrogates.GetSurrogate("Action", Manager2.NamespaceUri, true);
						if (cx == null)
							continue;
						cb.Action = cx.Read(by) as GrapeCity.ActiveReports.PageReportModel.Action;
						break;
					case "CanGrow":
						cb.CanGrow = ReaderExtensions.Read(by, cb.CanGrow);
						break;
					case "CanShrink":
						cb.CanShrink = ReaderExtensions.Read(by, cb.CanShrink);
						break;
					case "DataElementStyle":
						var cy = by.LineNumber;
						var dc = by.LinePosition;
						try
						{
							var dx = by.ReadString();
							GrapeCity.ActiveReports.PageReportModel.DataElementStyle dy;
							switch (dx)
							{
							case "Element":
								dy = GrapeCity.ActiveReports.PageReportModel.DataElementStyle.ElementNormal;
								break;
							case "Attribute":
								dy = GrapeCity.ActiveReports.PageReportModel.DataElementStyle.AttributeNormal;
								break;
							default:
								// Names other than Element and Attribute must be enum member
								// names. Enum.Parse throws ArgumentException for any other name,
								// and the catch reports it as an invalid data type, leaving
								// DataElementStyle unchanged.
								dy = (GrapeCity.ActiveReports.PageReportModel.DataElementStyle)Enum.Parse(typeof(GrapeCity.ActiveReports.PageReportModel.DataElementStyle), dx);
								break;
							}
							cb.DataElementStyle = dy;
						}
						catch (ArgumentException)
						{
							ValueValidator.ProcessInvalidDataTypeError(by.LocalName, cy, dc);
						}
						break;
					case "HideDuplicates":
						cb.HideDuplicates = by.ReadString();
						break;
					case "KeepTogether":
						cb.KeepTogether = ReaderExtensions.Read(by, cb.KeepTogether);
						break;
					case "LinkToChild":
						cb.LinkToChild = by.ReadString();
						break;
					case "Style":
						// ReadSubtree consumes the whole Style element. The continue bypasses
						// ReadReportItemAttribute for it.
						cg = XDocument.Load(by.ReadSubtree()).Root;
						continue;
					case "ToggleImage":
						cb.ToggleImage = ReadToggleImage(by);
						break;
					case "Value":
						cb.Value = ExpressionInfo.Parse(by.ReadString());
						break;
					case "UserSort":
						cb.UserSort = ReadUserSort(by);
						break;
					case "Paragraphs":
						ch = ReadParagraphs(by, cb);
						break;
					}
					// Each element, including those handled above, is also passed to
					// ReadReportItemAttribute for the properties shared by report items.
					ReadReportItemAttribute(by, cb, this);
				}
				else
				{
					if (by.NodeType == System.Xml.XmlNodeType.EndElement && this.ElementName == by.LocalName) { break; }
				}
			}
			// The order is the Textbox Style, then the paragraph styles, then the text-run styles.
			// SkipWhile drops the leading null when there was no Style element.
			var ci = new[] { cg }.Concat(ch).SkipWhile(cj => cj == null);
			ApplyStyles(ci, cb);
			if (cc != null) cb.Style.Angle = (ExpressionInfo)XmlConvert.ToString(cc.Value);
			if (cd != null) cb.Style.ShrinkToFit = (ExpressionInfo)XmlConvert.ToString(cd.Value);
			if (ce != null) cb.Style.HeadingLevel = (ExpressionInfo)ce;
}

private void ApplyStyles(IEnumerable<XElement> by, PageReportModel.TextItem cb)
{
			var cc = by as XElement[] ?? by.ToArray();

			if (cc.Length == 0)
				return;

			// The left fold lets later elements override earlier ones child by child. For example,
			// Textbox Color Red merged with TextRun Color Blue gives Blue.
			var cd = cc.First(); var cp = cc.Skip(1).Aggregate(cd, MergeStyleElements);
			using (var ce = cp.CreateReader())
			using (var cg = new RdlXmlReader(ce, Manager2))
			{
				// Moves the reader onto the merged Style root before StyleSerializer reads it.
				cg.Read();
				cb.Style = new StyleSerializer(Manager2, cb.Style).Read(cg) as GrapeCity.ActiveReports.PageReportModel.Style;
			}
}

/// <summary>
/// Union keeps the elements of by first and then those of cb. Grouping by name and taking Last
/// keeps the child from cb when both have one with the same name.
/// </summary>
private XElement MergeStyleElements(XElement by, XElement cb)
{
			IEnumerable<XElement> cc =
				from cp in @by.Elements().Union(cb.Elements())
				group cp by cp.Name into cg
				select cg.Last();
			return new XElement("Style", cc);
}

/// <summary>
/// Collects the Style children of every Paragraph, then of every TextRun, anywhere in the document,
/// so run styles come later and win the merge.
/// </summary>
private static IEnumerable<XElement> GetStyleElements(XDocument by)
{
			IEnumerable<XElement> cb = from cc in @by.Descendants().Where(cp => cp.Name.LocalName == "TextRun")
									   from cp in cc.Elements()
									   where cp.Name.LocalName == "Style"
									   select cp;
			return (from cc in @by.Descendants().Where(cp => cp.Name.LocalName == "Paragraph")
					from cp in cc.Elements()
					where cp.Name.LocalName == "Style"
					select cp).Concat(cb);
}

private IEnumerable<XElement> ReadParagraphs(XmlReader by, PageReportModel.TextItem cb)
{
			var cc = XDocument.Load(by.ReadSubtree());
			defaultNamespace = cc.Root.GetDefaultNamespace();
			paragraphElements = cc.Root.Elements(defaultNamespace + "Paragraph").Select(cd => cd);

			// Builds one array of TextRun Value strings per paragraph. Paragraphs with no TextRuns
			// are dropped and runs with no Value are skipped.
			var cp = (from cd in cc.Root.Elements(defaultNamespace + "Paragraph").Select(ce => new { paragraph = ce, runs = ce.Element(defaultNamespace + "TextRuns") })
					  where cd.runs != null
					  select (from cg in cd.runs.Elements(defaultNamespace + "TextRun").Select(ci => new { run = ci, value = ci.Element(defaultNamespace + "Value") })
							  where cg.value != null
							  select cg.value.Value).ToArray()).ToArray();

			// If any run starts with "=", the result is an expression. For example,
			// [["=A","=B"],["=C"]] becomes =A & B & "\n" & C. Otherwise the text is joined
			// plainly, so [["a","b"],["c"]] becomes "ab\r\nc". With no paragraphs the result is
			// empty.
			if (cp.Length == 0) { cb.Value = (ExpressionInfo)""; }
			else if (cp.Any(cd => cd.Any(ce => ce.StartsWith("=")))) { cb.Value = (ExpressionInfo)("=" + string.Join(" & \"\n\" & ", cp.Select(cd => string.Join(" & ", Array.ConvertAll(cd, ce => ce.TrimStart('=')))).ToArray())); }
			else { cb.Value = (ExpressionInfo)string.Join("\r\n", cp.Select(cd => string.Join("", cd)).ToArray()); }

			// The Value set above overwrites any earlier Value element, and a later Value element
			// overwrites it in turn.
			return GetStyleElements(cc);
}
private GrapeCity.ActiveReports.PageReportModel.ToggleImage ReadToggleImage(RdlXmlReader by)
{
			return ReadItemProperties<GrapeCity.ActiveReports.PageReportModel.ToggleImage>(by, new GrapeCity.ActiveReports.PageReportModel.ToggleImage(), ReadToggleImageProperty, null);
}

/// <summary>
/// Returns true only for InitialState; any other child name returns false.
/// </summary>
private static bool ReadToggleImageProperty(GrapeCity.ActiveReports.PageReportModel.ToggleImage by, RdlXmlReader cb, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.TextBox> cc)
{
			switch (cb.LocalName)
			{
			case "InitialState":
				by.InitialState = ReadBooleanExpression(cb);
				return true;
			default:
				return false;
			}
}

private GrapeCity.ActiveReports.PageReportModel.UserSort ReadUserSort(RdlXmlReader by)
{
			return ReadItemProperties<GrapeCity.ActiveReports.PageReportModel.UserSort>(by, new GrapeCity.ActiveReports.PageReportModel.UserSort(), ReadUserSortProperty, null);
}

private static bool ReadUserSortProperty(GrapeCity.ActiveReports.PageReportModel.UserSort by, RdlXmlReader cb, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.TextBox> cc)
{
			switch (cb.LocalName)
			{
			case "SortExpression":
				by.SortExpression = ReadExpression(cb);
				return true;
			case "SortExpressionScope":
				by.SortExpressionScope = cb.ReadString();
				return true;
			case "SortTarget":
				by.SortTarget = cb.ReadString();
				return true;
			default:
				return false;
			}
}

/// <summary>
/// Name and Value are always written; Value is written as an empty string when it is null or empty.
/// The other children are conditional, in a fixed order.
/// </summary>
protected override void WriteProperties2(System.Xml.XmlWriter by, PageReportModel.TextBox cb)
{
			by.WriteStartElement("Textbox");
			by.WriteAttributeString("Name", cb.Name);
			WriteReportItemAttributes(by, cb);

			WriteSurrogateNamed(cb.Action, "Action", by);
			if (cb.CanGrow != Manager2.Defaults.CanGrowDefault) by.WriteElementString("CanGrow", XmlConvert.ToString(cb.CanGrow));
			if (cb.CanShrink != Manager2.Defaults.CanShrinkDefault) by.WriteElementString("CanShrink", XmlConvert.ToString(cb.CanShrink));
			if (cb.Custom.InnerXML.Length > 0) WriteSurrogateNamed(cb.Custom, "Custom", by);
			// Mirrors the reader, which defaults DataElementName to Name.
			if (cb.DataElementName.Length > 0 && cb.DataElementName != cb.Name) by.WriteElementString("DataElementName", cb.DataElementName);
			if (cb.DataElementOutput != Manager2.Defaults.DataElementOutputDefault) by.WriteElementString("DataElementOutput", cb.DataElementOutput.ToString());
			if (cb.DataElementStyle != Manager2.Defaults.DataElementStyleDefault)
			{
				var cc = cb.DataElementStyle.ToString();
				// For the Rdl2008 and Default namespace URIs, Element and Attribute become
				// ElementNormal and AttributeNormal; any other name is written as it is.
				if ((NamespaceURI == ReportSchemas.GetRdlNamespaceUri(NamespaceUriIdentifier.Rdl2008) || NamespaceURI == ReportSchemas.GetRdlNamespaceUri(NamespaceUriIdentifier.Default)))
				{
					switch (cc)
					{
					case "Element":
						cc = "ElementNormal";
						break;
					case "Attribute":
						cc = "AttributeNormal";
						break;
					}
				}
				by.WriteElementString("DataElementStyle", cc);
			}
			if (cb.HideDuplicates.Length > 0) by.WriteElementString("HideDuplicates", cb.HideDuplicates);
			// Compared with the per-instance default, which the reader sets to false for schemas
			// after 2005.
			if (cb.KeepTogether != cb.KeepTogetherDefault) by.WriteElementString("KeepTogether", XmlConvert.ToString(cb.KeepTogether));
			if (cb.Label != null && cb.Label != ExpressionInfo.EmptyString) by.WriteElementString("Label", (string)cb.Label);
			if (cb.LinkToChild.Length > 0) by.WriteElementString("LinkToChild", cb.LinkToChild);
			by.WriteElementString("Value", ExpressionExtensions.IsNullOrEmpty(cb.Value) ? string.Empty : (string)cb.Value);
			if (cb.ToggleImage.InitialState != null) WriteToggleImage(cb.ToggleImage, by);
			if (cb.ToolTip != null && cb.ToolTip != ExpressionInfo.EmptyString) by.WriteElementString("ToolTip", (string)cb.ToolTip);
			if (cb.UserSort != null) WriteUserSort(cb.UserSort, by);
			by.WriteEndElement();
}

private void WriteToggleImage(GrapeCity.ActiveReports.PageReportModel.ToggleImage by, System.Xml.XmlWriter cb)
{
			// An InitialState whose expression is exactly "false" writes no ToggleImage. An empty
			// one writes an empty ToggleImage element.
			if (by.InitialState.Expression == "false") return;
			cb.WriteStartElement("ToggleImage");
			if (((string)by.InitialState).Length > 0) cb.WriteElementString("InitialState", (string)by.InitialState);
			cb.WriteEndElement();
}

private void WriteUserSort(GrapeCity.ActiveReports.PageReportModel.UserSort by, System.Xml.XmlWriter cb)
{
			// UserSort is omitted when all three parts are null or empty; otherwise only the
			// non-empty parts are written.
			if (by == null || ((by.SortExpression == null || by.SortExpression.IsEmptyString) && ((by.SortExpressionScope == null || by.SortExpressionScope.Length == 0) && (by.SortTarget == null || by.SortTarget.Length == 0))))
				return;
			cb.WriteStartElement("UserSort");
			if (by.SortExpression != null && !by.SortExpression.IsEmptyString) cb.WriteElementString("SortExpression", (string)by.SortExpression);
			if (by.SortExpressionScope != null && by.SortExpressionScope.Length > 0) cb.WriteElementString("SortExpressionScope", by.SortExpressionScope);
			if (by.SortTarget != null && by.SortTarget.Length > 0) cb.WriteElementString("SortTarget", by.SortTarget);
			cb.WriteEndElement();
}
	private static class ElementNames
	{
public const string HeadingLevel = "HeadingLevel";
	}
	}
}
