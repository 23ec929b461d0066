using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	/// <summary>
	///    Class instance parser for the 'PageHeader' tag. Implements <see cref="ElementReader{T}"/>
	/// </summary>
	internal sealed class PageHeaderFooterSerializer : ElementReader<PageHeaderFooter>
	{
		/// <summary>
		/// Creates a Tag parser for the &lt;PageHeader&gt; and &lt;PageFooter&gt; element. 
		/// </summary>
		/// <param name="manager">The parse context manager.</param>
		public PageHeaderFooterSerializer(ImportManager manager) : base(manager, "PageHeaderFooter")
		{
		}

		/// <summary>
		/// Parses &lt;page header or page footer&gt;.
		/// </summary>
		/// <param name="pageHeaderFooter">The PageHeader / PageFooter that is currently being parsed.</param>
		protected override void ReadCore(RdlXmlReader reader, PageHeaderFooter pageHeaderFooter)
		{
            FillObject(reader, pageHeaderFooter, (phf, r, model) =>
            {
                switch (r.LocalName)
                {
                    case "PrintOnFirstPage":
                        pageHeaderFooter.PrintOnFirstPage = ReaderExtensions.Read(r, pageHeaderFooter.PrintOnFirstPage);
                        break;
                    case "PrintOnLastPage":
                        pageHeaderFooter.PrintOnLastPage = ReaderExtensions.Read(r, pageHeaderFooter.PrintOnLastPage);
                        break;
                    case "Style":
                        phf.Style = model.ReadRdl<Style>(r);
                        break;
                    case "ReportItems":
                        phf.ReportItems.AddRange(model.ReadRdl<ICollection<ReportItem>>("ReportItems", r));
                        break;
                    case "Height":
                        pageHeaderFooter.Height = ReadLength(r, 0, 160);
                        break;
                    default:
                        return false;
                }

                return true;
            }, null);
        }

		/// <summary>
		/// Serializes the Xml for the &lt;PageHeader&gt; or &lt;PageFooter&gt; element.
		/// </summary>
		/// <param name="pageHeaderFooter">
		/// The page header or footer to serialize as Xml.
		/// </param>
		protected override void WriteCore(System.Xml.XmlWriter writer, PageHeaderFooter pageHeaderFooter)
		{
			var elementName = string.Empty;
			// A string on top of the context stack gives the element name (PageHeader or
			// PageFooter) and is popped here, so the caller has to push it once before each write.
			// Without it the generic "PageHeaderFooter" name is written.
			if (SerializationContext.Context.Count > 0 && SerializationContext.Context.Peek() is string)
			{
				elementName = SerializationContext.Context.Pop().ToString();
			}
			else
			{
				elementName = ElementName;
			}

			writer.WriteStartElement(elementName);

			// Height is always written, even when it equals the default.
			writer.WriteElementString("Height", (string)pageHeaderFooter.Height);
			WriteElement(writer, "PrintOnFirstPage", pageHeaderFooter.PrintOnFirstPage
				, SkipIfEqual(SerializationContext.Defaults.PrintOnFirstPageDefault));

			WriteElement(writer, "PrintOnLastPage", pageHeaderFooter.PrintOnLastPage
				, SkipIfEqual(SerializationContext.Defaults.PrintOnLastPageDefault));

			WriteCollection(pageHeaderFooter.ReportItems, "ReportItems", writer);
			WriteCollection(pageHeaderFooter.Style, "Style", writer);

			writer.WriteEndElement();
		}

	}
}
