namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using DOW = DocumentFormat.OpenXml.Wordprocessing;

	static partial class DocumentWriter
	{
		/// <summary>
		/// A Word section for a report page: its paper size and orientation, its header and footer (by relationship id,
		/// empty for none) and margins. The body starts below the page header and ends above the page footer, which sit
		/// at the page's top and bottom margins. A start page number of -1 continues the numbering.
		/// </summary>
		static DOW.SectionProperties GetSectionProperties(PageBase page, PageSetup pageSetup, int startPageNumber, string header, string footer)
		{
			var properties = new DOW.SectionProperties();
			if (!string.IsNullOrEmpty(header))
				properties.AppendChild(new DOW.HeaderReference { Type = DOW.HeaderFooterValues.Default, Id = header });
			if (!string.IsNullOrEmpty(footer))
				properties.AppendChild(new DOW.FooterReference { Type = DOW.HeaderFooterValues.Default, Id = footer });
			properties.AppendChild(new DOW.SectionType { Val = DOW.SectionMarkValues.NextPage });
			properties.AppendChild(new DOW.PageSize
			{
				Width = Twips(pageSetup.Width),
				Height = Twips(pageSetup.Height),
				Orient = pageSetup.OrientationHint,
			});
			var headerHeight = page.PageHeader != null ? page.PageHeader.Height.ToTwips() : 0f;
			var footerHeight = page.PageFooter != null ? page.PageFooter.Height.ToTwips() : 0f;
			properties.AppendChild(new DOW.PageMargin
			{
				Top = (int)Math.Round(page.TopMargin.ToTwips() + headerHeight),
				Bottom = (int)Math.Round(page.BottomMargin.ToTwips() + footerHeight),
				Left = Twips(pageSetup.LeftMargin),
				Right = Twips(pageSetup.RightMargin),
				Header = Twips(page.TopMargin),
				Footer = Twips(page.BottomMargin),
				Gutter = 0,
			});
			if (startPageNumber >= 0)
				properties.AppendChild(new DOW.PageNumberType { Start = startPageNumber });
			return properties;
		}

		static uint Twips(PageReportModel.Length length) => (uint)Math.Max(0, Math.Round(length.ToTwips()));
	}
}
