/*
 * Converts a page definition to and from XML: its items, style, visibility, paper orientation,
 * size and margins. Reading sends each child to the static Read method through a wrapper that
 * notes whether PaperOrientation was parsed. If it was not, the orientation is derived from the
 * page size after all children are read. Writing emits the children inside the Page element
 * through the base object-element writer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal sealed class PageSerializer : ReportElementSerializer<Page>
	{
		public PageSerializer(RdlSerializationContext manager)
			: base(manager, "Page")
		{
		}

		protected override void ReadProperties2(RdlXmlReader reader, Page element)
		{
			// The lambda below sets this array's only element to false once a PaperOrientation
			// child is parsed; until then the size-based fallback stays enabled.
			var postFixOrientation = new[] {true};
			ReadItemProperties(reader, element,
				(page, read, serializer) =>
				{
					var localName = read.LocalName;
					var result = Read(page, read, serializer);
					// Only a successful parse clears the flag; an unparsable PaperOrientation
					// returns false, and the fallback still runs.
					if (localName == "PaperOrientation" && result)
						postFixOrientation[0] = false;
					return result;
				}, null);

			if(postFixOrientation[0])
			{
				// Both dimensions must be positive. For example, Width 11in and Height 8.5in give
				// Landscape, while 8.5in by 11in, or a square page, give Portrait because the
				// comparison is strict.
				if (element.Width.ToTwips() > 0 && element.Height.ToTwips() > 0)
					element.PaperOrientation = element.Width > element.Height ? 
						PaperOrientation.Landscape : 
						PaperOrientation.Portrait;
			}
		}

		private static bool Read(Page page, RdlXmlReader read, ReportElementSerializer<Page> serializer)
		{
			switch (read.LocalName)
			{
				case "ReportItems":
					page.ReportItems.AddRange(serializer.ReadSurrogateNamed<IList<ReportItem>>(read.LocalName, read));
					break;
				case "Style":
					page.Style = serializer.ReadSurrogate<Style>(read);
					break;
				case "ThrowIfPlaceHoldersEmpty":
					page.ThrowIfPlaceHoldersEmpty = read.ReadBool();
					break;
				case "Visibility":
					page.Visibility = serializer.ReadSurrogate<Visibility>(read);
					break;
				case "PaperOrientation":
					var expr = ReadExpression(read);
					// The expression is evaluated as a constant and its text is parsed ignoring
					// case, so "landscape" matches. A null expression or a value that names no
					// member makes TryParse fail, and the child is reported as not handled.
					if (Enum.TryParse<PaperOrientation>(expr?.EvalConst(false)?.ToString(), true, out var orientation))
						page.PaperOrientation = orientation;
					else
						return false;
					break;
				case "Width":
					page.Width = ReadLength(read, 0, 160);
					break;
				case "Height":
					page.Height = ReadLength(read, 0, 160);
					break;
				case "LeftMargin":
					page.LeftMargin = ReadLength(read, 0, 160);
					break;
				case "TopMargin":
					page.TopMargin = ReadLength(read, 0, 160);
					break;
				case "RightMargin":
					page.RightMargin = ReadLength(read, 0, 160);
					break;
				case "BottomMargin":
					page.BottomMargin = ReadLength(read, 0, 160);
					break;
				default:
					return false;
			}
			return true;
		}

		protected override void WriteProperties2(XmlWriter writer, Page element)
		{
			WriteObjectElement(writer, ElementName, element, (wri, page, serializer) =>
			{
				// ReportItems is written only when the page has at least one item.
				if (page.ReportItems.Count > 0)
					serializer.WriteSurrogateNamed(page.ReportItems, "ReportItems", wri);
				serializer.WriteSurrogateNamed(page.Style, "Style", wri);
				if (page.ThrowIfPlaceHoldersEmpty)
					wri.WriteElementString("ThrowIfPlaceHoldersEmpty", "True");
				// A missing Visibility is written as a new Visibility, so the Visibility element
				// is always present.
				serializer.WriteSurrogateNamed(page.Visibility ?? new Visibility(), "Visibility", wri);
				// Serialize always because ODP PaperOrientation property has default value
				writer.WriteElementString("PaperOrientation", element.PaperOrientation.ToString());
				// Width and Height pass SkipDefault; the four margins are passed without a
				// condition.
				WriteLengthAttribute(writer, element.Width, "Width", Condition.SkipDefault);
				WriteLengthAttribute(writer, element.Height, "Height", Condition.SkipDefault);
				WriteLengthAttribute(writer, element.LeftMargin, "LeftMargin");
				WriteLengthAttribute(writer, element.TopMargin, "TopMargin");
				WriteLengthAttribute(writer, element.RightMargin, "RightMargin");
				WriteLengthAttribute(writer, element.BottomMargin, "BottomMargin");
			});
		}
	}
}
