/*
 * Maps a page break between the model and a PageBreak element: its location, its new-page mode and
 * two flags that may hold a boolean or an expression, Disabled and ResetPageNumber. Reading sets
 * each property from its child element and parses the enums with ReadEnum, passing in the current
 * value. Writing drops the whole element when every field is at its default and otherwise writes
 * only the fields that differ from it.
 */
using System;
using System.Globalization;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	/// <summary>
	///    Class instance parser for the 'PageBreak' tag. Implements <see cref="ElementReader{T}"/>
	/// </summary>
	internal sealed class PageBreakSerializer : ElementReader<PageBreak>
	{
		/// <summary>
		/// Creates a Tag parser for the &lt;PageBreak&gt; element. 
		/// </summary>
		/// <param name="manager">The parse context manager.</param>
		public PageBreakSerializer(ImportManager manager) : base(manager, "PageBreak")
		{
		}

		protected override void ReadCore(RdlXmlReader reader, PageBreak pageBreak)
		{
            FillObject(reader, pageBreak, (pb, r, m) =>
                {
                    // Names outside these four return false and are reported as unhandled.
                    switch (reader.LocalName)
                    {
                        case "BreakLocation":
                            pageBreak.BreakLocation = ReaderExtensions.ReadEnum<BreakLocation>(reader, pageBreak.BreakLocation, false);
                            break;
                        case "Disabled":
                            pageBreak.Disabled = GetBoolString(reader);
                            break;
                        case "ResetPageNumber":
                            pageBreak.ResetPageNumber = GetBoolString(reader);
                            break;
                        case "NewPage":
                            pageBreak.NewPage = ReaderExtensions.ReadEnum<StartNewPage>(reader, pageBreak.NewPage, false);
                            break;
                        default:
                            return false;
                    }

                    return true;
                }, null);
        }

		protected override void WriteCore(XmlWriter writer, PageBreak pageBreak)
		{
			// When all four fields are at their default (None location, default NewPage, and both
			// flags "False" in any casing), nothing is written, so a default PageBreak round-trips
			// as an absent element.
			if (pageBreak.BreakLocation == PageReportModel.BreakLocation.None && pageBreak.NewPage == default(StartNewPage) && Boolean.FalseString.Equals(pageBreak.Disabled.Expression, StringComparison.OrdinalIgnoreCase) 
				&& Boolean.FalseString.Equals(pageBreak.ResetPageNumber.Expression, StringComparison.OrdinalIgnoreCase) )
					return;

			// RDL 2008 output uses a plain start element, while other formats go through
			// WriteDDStartElement with the serialization context.
			if(IsRdl2008)
				writer.WriteStartElement("PageBreak");
			else
				WriterExtensions.WriteDDStartElement(writer, "PageBreak", SerializationContext);

			if (pageBreak.BreakLocation != PageReportModel.BreakLocation.None)
			{
				writer.WriteElementString("BreakLocation", pageBreak.BreakLocation.ToString());
			}

			if (pageBreak.NewPage != default(StartNewPage))
			{
				WriterExtensions.WriteDDElementString(writer, "NewPage", pageBreak.NewPage.ToString(), SerializationContext);
			}

			// Disabled is written only when its text is not "False", ignoring case. Text such as
			// "true" or "TRUE" is normalized to "True", and any other text, such as an expression,
			// is written as the expression string.
			var dataString = pageBreak.Disabled.ToString();
			var compareResult = String.Compare(dataString, Boolean.FalseString, true, CultureInfo.InvariantCulture);
			if (compareResult != 0)
			{
				if (String.Compare(dataString, Boolean.TrueString, true, CultureInfo.InvariantCulture) == 0)
				{
					writer.WriteElementString("Disabled", Boolean.TrueString);
				}
				else
				{
					writer.WriteElementString("Disabled", (string) pageBreak.Disabled);
				}
			}

			// ResetPageNumber gets the same normalization, so for example "TRUE" is written as
			// "True" and "false" is skipped.
			dataString = pageBreak.ResetPageNumber.ToString();
			compareResult = String.Compare(dataString, Boolean.FalseString, true, CultureInfo.InvariantCulture);
			if (compareResult != 0)
			{
				if (String.Compare(dataString, Boolean.TrueString, true, CultureInfo.InvariantCulture) == 0)
				{
					writer.WriteElementString("ResetPageNumber", Boolean.TrueString);
				}
				else
				{
					writer.WriteElementString("ResetPageNumber", (string) pageBreak.ResetPageNumber);
				}
			}

			writer.WriteEndElement();
		}
	}
}
