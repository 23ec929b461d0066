/*
 * Reads and writes a Page element: report items, size, margins, style, visibility, orientation and
 * custom properties. ReadCore routes each child through FillPropertiesFromElements and tracks
 * whether a PaperOrientation element was accepted. When none was, it infers the orientation from
 * width and height after all children are read, so that step relies on both sizes being parsed
 * first. WriteCore writes the collections and flags first, then the orientation, then the lengths.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;


namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	/// <summary>
	///    Class instance parser for the 'Page' tag. Implements <see cref="ElementReader{T}"/>
	/// </summary>
	internal sealed class PageSerializer : ElementReader<Page>
	{
		/// <summary>
		/// Creates a Tag parser for the &lt;Page&gt; element. 
		/// </summary>
		/// <param name="manager">The parse context manager.</param>
		public PageSerializer(ImportManager manager) : base(manager, "Page")
		{
		}

		/// <summary>
		/// Parses &lt;Page&gt; 
		/// </summary>
		protected override void ReadCore(RdlXmlReader reader, Page page)
		{
		    // This one-element flag is cleared by the callback once a PaperOrientation element is
		    // parsed successfully. It stays true if that element is missing or its value fails to
		    // parse.
		    bool[] postFixOrientation = { true };

			FillObject(reader, page,
				(p, r, model) =>
				{
					// The name is captured before the element is consumed, so the check below
					// compares the name of the element just handled.
					var localName = r.LocalName;
					var result = FillPropertiesFromElements(p, r, model);

					if (localName == "PaperOrientation" && result) postFixOrientation[0] = false;

					return result;
				}, null
			);

		    if (postFixOrientation[0])
		    {
		        // Inference needs both sizes to be positive. For example, Width 11in and Height
		        // 8.5in give Landscape, while equal sizes give Portrait because only a strictly
		        // wider page counts as Landscape. If either size is zero, the orientation is left
		        // unchanged.
		        if (page.Width.ToTwips() > 0 && page.Height.ToTwips() > 0)
		        {
		            page.PaperOrientation = page.Width > page.Height ? PaperOrientation.Landscape : PaperOrientation.Portrait;
		        }
		    }
		}

		private static bool FillPropertiesFromElements(Page page, RdlXmlReader reader, ElementReader<Page> model)
		{
			switch (reader.LocalName)
			{
				case "ReportItems":
					page.ReportItems.AddRange(model.ReadRdl<IList<ReportItem>>("ReportItems", reader));
					break;
				case "Width":
					page.Width = ReadLength(reader, 0, 160);
					break;
				case "Height":
					page.Height = ReadLength(reader, 0, 160);
					break;
				case "LeftMargin":
					page.LeftMargin = ReadLength(reader, 0, 160);
					break;
				case "TopMargin":
					page.TopMargin = ReadLength(reader, 0, 160);
					break;
				case "RightMargin":
					page.RightMargin = ReadLength(reader, 0, 160);
					break;
				case "BottomMargin":
					page.BottomMargin = ReadLength(reader, 0, 160);
					break;
				case "Style":
					page.Style = model.ReadRdl<Style>(reader);
					break;
				case "ThrowIfPlaceHoldersEmpty":
					page.ThrowIfPlaceHoldersEmpty = reader.ReadBool();
					break;
				case "Visibility":
					page.Visibility = model.ReadRdl<Visibility>(reader);
					break;
				case "PaperOrientation":
					var expression = ReadExpression(reader);
					// The expression is evaluated as a constant and its text is parsed
					// case-insensitively, so "landscape" is accepted. A failed parse returns false
					// and leaves the orientation to the size-based inference.
					if (!Enum.TryParse(expression?.EvalConst(false)?.ToString(), true, out PaperOrientation orientation))
						return false;
					page.PaperOrientation = orientation;
					break;
				case "CustomProperties":
					page.CustomProperties.AddRange(model.ReadRdl<CustomPropertyDefinitionCollection>("CustomProperties", reader));
					break;
				default:
					return false;
			}
			return true;
		}
		
		protected override void WriteCore(System.Xml.XmlWriter writer, Page page)
		{
		    WriteObject(
		        writer, (XName)ElementName, page,
		        (w, p, model) =>
		        {
		            // ReportItems is written only when the page has items. Style and Visibility
		            // are always written, with an empty Visibility substituted when none is set.
		            if (p.ReportItems.Count > 0)
		            {
		                model.WriteCollection(p.ReportItems, "ReportItems", w);
		            }

		            model.WriteCollection(p.Style, "Style", w);

		            if (p.ThrowIfPlaceHoldersEmpty)
		            {
		                w.WriteElementString("ThrowIfPlaceHoldersEmpty", "True");
		            }

		            model.WriteCollection(p.Visibility ?? new Visibility(), "Visibility", w);
		            writer.WriteElementString("PaperOrientation", page.PaperOrientation.ToString());
		            // Width and Height are skipped when they are at their default, while the four
		            // margins are always written.
		            WriteLengthProperty(writer, p.Width, "Width", Condition.SkipDefault);
		            WriteLengthProperty(writer, p.Height, "Height", Condition.SkipDefault);
		            WriteLengthProperty(writer, p.LeftMargin, "LeftMargin");
		            WriteLengthProperty(writer, p.TopMargin, "TopMargin");
		            WriteLengthProperty(writer, p.RightMargin, "RightMargin");
		            WriteLengthProperty(writer, p.BottomMargin, "BottomMargin");

		            if (p.CustomProperties.Count > 0)
		                model.WriteCollection(p.CustomProperties, "CustomProperties", w);
		        }
		    );
		}
	}
}
