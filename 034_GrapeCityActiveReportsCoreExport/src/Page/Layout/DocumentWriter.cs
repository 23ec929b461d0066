/*
 * Builds the Word document body from a page report, giving each visible report page its own Word
 * section with its own header and footer parts, then sets a document-wide background. Write
 * appends a bookmarked reference paragraph and maps section labels to table-of-contents bookmark
 * links. It then creates a PageRenderContext for each report section, and WriteSection and
 * WritePage walk the pages in order, appending content to the shared main document body. Each
 * page's section properties close that page's content, so pages must be written in document order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using GrapeCity.ActiveReports.Core.Export.Word.Settings;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using DOW = DocumentFormat.OpenXml.Wordprocessing;
using DOV = DocumentFormat.OpenXml.Vml;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using PaperOrientation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation;
	static partial class DocumentWriter
	{
		/// <summary>
		/// Passed to BookmarkWriter.AssignId together with FirstPageRefBookmarkId for the empty
		/// paragraph that Write places at the top of the body.
		/// </summary>
		public const string FirstPageRefId = "A4077B1411954AA08F418DC4532AB007";

		public const string FirstPageRefBookmarkId = "1ef217ec3478435d962ece5bff3d16ef";

		public static void Write(WordprocessingDocument wordDocument, ReportBase report,
			WordExportSettings wordSettings, IRenderersFactory rendersFactory, CancellationToken cancel,
			ActiveReports.Drawing.IFontNameResolver fontNameResolver = null, IFontTracker fontsTracker = null)
		{
			var body = wordDocument.MainDocumentPart.Document.AppendChild(new DOW.Body());
			// The reference paragraph is appended before any page content, so it precedes
			// everything rendered for the first page.
			var refParagraph = ParagraphFactory.EmptyParagraph("1");
			BookmarkWriter.AssignId(FirstPageRefId, refParagraph, FirstPageRefBookmarkId);
			body.AppendChild(refParagraph);
			// The map is empty when no visible section has a label or no TOC entry text matches a
			// label; then every section gets a null bookmark id.
			var bookmarkMap = GetBookmarkMap(report);

			var sections = report.VisibleReportSections.ToList();

			for (int secInd = 0; secInd < sections.Count; ++secInd)
			{
				ReportSectionBase section = sections[secInd];

				string sectionId = null;
				// TryGetValue leaves sectionId null when the label has no TOC match.
				if (bookmarkMap.Count > 0)
				{
					if (section.Label != null)
						bookmarkMap.TryGetValue(section.Label, out sectionId);
				}

				// The same message is computed again for every section; it is null for
				// Professional licenses, which makes both license flags in WritePage false.
				string licenseMessage = report.LicenseLevel != LicenseLevel.Professional ? report.GetEvaluationMessage(true) : null;
				var writeOffContext = new PageRenderContext(wordSettings, wordDocument.MainDocumentPart, licenseMessage, rendersFactory, cancel,
					section.Label, string.IsNullOrEmpty(section.Label) ? null : sectionId, fontNameResolver, fontsTracker);
				if (bookmarkMap.Count > 0)
					writeOffContext.IsFirstItemRendered = false;

				// Only the first section receives the report's start page number and the others
				// get -1; WriteSection in turn passes it to its first page only.
				var startPageNumber = secInd == 0 ? report.StartPageNumber : -1;
				// isLastSection is true only for the final section, so only a page of that section
				// can be marked last and end the body.
				writeOffContext.WriteSection(section, secInd == sections.Count - 1, startPageNumber, cancel, report.EvaluationPosition);
			}

			// The background is set once, after all sections, and GetDocumentBackground derives it
			// from the first visible section only.
			wordDocument.MainDocumentPart.Document.DocumentBackground = GetDocumentBackground(wordDocument, report);
		}

		static void WriteSection(this PageRenderContext context, ReportSectionBase section, bool isLastSection, int startPageNumber, CancellationToken cancel, EvalPosition evaluationPosition)
		{
			var pages = section.VisiblePages.ToList();

			for (int pageInd = 0; pageInd < pages.Count; ++pageInd)
			{
				var p = pages[pageInd];
				// For a section named "Sec", pages get "Sec", "Sec_1", "Sec_2", which keeps the
				// header and footer part ids distinct per page.
				var baseName = pageInd == 0 ? section.Name : section.Name + "_" + pageInd;
				context.WritePage(p, baseName, isLastSection && pageInd == pages.Count - 1,
					pageInd == 0 ? startPageNumber : -1, cancel, evaluationPosition);
			}
		}


		static void WritePage(this PageRenderContext context, PageBase page, string baseName, bool isLastInSection,
			int startPageNumber, CancellationToken cancel, EvalPosition evaluationPosition)
		{
			var pageProps = CreatePageSize(page, context.WordSettings.PageSettings);
			var mainPart = (MainDocumentPart)context.CurrentPart;
			var body = mainPart.Document.Body;
			var header = string.Empty;
			var footer = string.Empty;
			// The license banner goes into the header for EvalPosition.Top and into the footer for
			// EvalPosition.Bottom, and appears only when a message exists.
			bool hasLicenseStart = !string.IsNullOrEmpty(context.LicenseMessage) && evaluationPosition == EvalPosition.Top;
			bool hasLicenseEnd = !string.IsNullOrEmpty(context.LicenseMessage) && evaluationPosition == EvalPosition.Bottom;
			var bodyStyle = GetPageEffectiveStyle(page.Body);
			// A no-repeat background image becomes a per-page watermark in the header; a repeating
			// one is left to GetDocumentBackground.
			bool hasWatermark = bodyStyle.BackgroundImage != null && IsNoRepeat(bodyStyle.BackgroundRepeat);

			// header and footer stay empty strings when no part is created, and
			// GetSectionProperties receives them as they are.
			if (page.PageHeader != null || hasLicenseStart || hasWatermark)
			{
				header = PartNames.HeaderId + baseName;
				var headerPart = mainPart.AddNewPart<HeaderPart>(header);
				headerPart.Header = new DOW.Header();

				// Inside the header, the watermark is appended first, then the rendered header
				// items, then the license banner.
				if (hasWatermark)
				{
					PageWatermark.AppendWatermark(headerPart, bodyStyle.BackgroundImage, pageProps);
				}
				if (page.PageHeader != null)
				{
					headerPart.Header.Append(
						SectionRenderer.RenderSection(page.PageHeader.ReportItems, context.Fork(headerPart), page, pageProps));
				}
				if (hasLicenseStart)
				{
					headerPart.Header.AppendChild(ParagraphFactory.LicenseBanner(context.LicenseMessage));
				}
			}

			if (page.PageFooter != null || hasLicenseEnd)
			{
				footer = PartNames.FooterId + baseName;
				var footerPart = mainPart.AddNewPart<FooterPart>(footer);
				footerPart.Footer = new DOW.Footer();

				if (page.PageFooter != null)
				{
					footerPart.Footer.Append(
						SectionRenderer.RenderSection(page.PageFooter.ReportItems, context.Fork(footerPart), page, pageProps));
				}
				if (hasLicenseEnd)
				{
					footerPart.Footer.AppendChild(ParagraphFactory.LicenseBanner(context.LicenseMessage));
				}
			}

			body.Append(SectionRenderer.RenderBody(page.Body, context, pageProps).WithCancellation(cancel));

			var sectionProperties = GetSectionProperties(page, pageProps, startPageNumber, header, footer);

			// Word takes a section break from section properties inside a paragraph's properties,
			// while the document's final section properties are a direct child of the body.
			if (!isLastInSection)
			{
				var lastPar = body.LastOrDefault() as DOW.Paragraph;

				// A new empty paragraph is added when the body does not end in a paragraph, or
				// when its last paragraph already closes an earlier section.
				if (lastPar == null || lastPar.ParagraphProperties?.SectionProperties != null)
				{
					lastPar = ParagraphFactory.EmptyParagraph("1");
					body.AppendChild(lastPar);
				}

				(lastPar.ParagraphProperties ?? (lastPar.ParagraphProperties = new DOW.ParagraphProperties())).SectionProperties = sectionProperties;
			}
			else
			{
				body.AppendChild(sectionProperties);
			}
		}

		static DOW.DocumentBackground GetDocumentBackground(WordprocessingDocument wordDocument, ReportBase report)
		{
			// Returns null when the report has no visible sections.
			if (!report.VisibleReportSections.Any()) return null;
			var style = GetPageEffectiveStyle(report.VisibleReportSections.First().Body);

			// A repeating background image becomes a frame-type VML fill over a white color;
			// without an image, a non-empty background color is used instead.
			if (style.BackgroundImage != null && !IsNoRepeat(style.BackgroundRepeat))
			{
				return new DOW.DocumentBackground(
					new DOV.Background(
						new DOV.Fill()
						{
							Type = DOV.FillTypeValues.Frame,
							RelationshipId = ImagePartWriter.AddImagePart(wordDocument.MainDocumentPart, style.BackgroundImage)
						}))
				{ Color = "FFFFFF" };
			}

			if (!string.IsNullOrEmpty(style.BackgroundColor))
			{
				return new DOW.DocumentBackground() { Color = ColorFormatter.HexColor(style.BackgroundColor) };
			}

			return null;
		}

		/// <summary>
		/// The comparison ignores case, and a null value gives false.
		/// </summary>
		static bool IsNoRepeat(string bgRepeat) =>
			string.Equals(bgRepeat, "NoRepeat", StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// Uses the style of the first non-hidden page of the first fixed page's first content. For
		/// pages [hidden, visible] it uses index 1. It falls back to body.Style when there is no
		/// fixed page or content, or when every page is hidden and FindIndex returns -1.
		/// </summary>
		static IStyle GetPageEffectiveStyle(IBody body)
		{
			int pageInd = 0;
			var fixedPage = body.ReportItems.OfType<IFixedPage>().FirstOrDefault();
			var fixedPageContent = fixedPage?.Contents.FirstOrDefault();

			if (fixedPageContent != null)
			{
				pageInd = fixedPageContent.Pages.ToList().FindIndex(i => !i.Hidden);
			}

			return fixedPageContent != null && pageInd != -1 ? fixedPage.GetStyle(pageInd) : body.Style;
		}

		/// <summary>
		/// Starts from the report's page size and margins, then applies a configured paper size
		/// when its dimensions are valid. With orientation FromReport, only the hint follows the
		/// report and the size is never swapped. For example, a portrait 8.5x11 report exported as
		/// Landscape with paper FromReport flips to 11x8.5. With a fixed paper size, the size is
		/// swapped whenever Landscape is chosen.
		/// </summary>
		internal static PageSetup CreatePageSize(PageBase page, WordPageSettings s)
		{
			var prop = new PageSetup
			{
				Width = page.PageWidth,
				Height = page.PageHeight,
				LeftMargin = page.LeftMargin,
				RightMargin = page.RightMargin,
			};

			if (s.PaperSize != PageSize.FromReport)
			{
				var descriptor = PaperSizesProvider.GetActualPaperSize(s.PaperSize);
				if (descriptor.Width.IsValid && descriptor.Height.IsValid)
				{
					prop.Width = descriptor.Width;
					prop.Height = descriptor.Height;
				}
			}

			if (s.Orientation == WordPageSettings.PageOrientation.FromReport)
			{
				prop.OrientationHint = page.PaperOrientation == PaperOrientation.Landscape
					? DOW.PageOrientationValues.Landscape
					: DOW.PageOrientationValues.Portrait;
			}
			else
			{
				prop.OrientationHint = s.Orientation == WordPageSettings.PageOrientation.Portrait
					? DOW.PageOrientationValues.Portrait
					: DOW.PageOrientationValues.Landscape;

				if (s.PaperSize == PageSize.FromReport)
				{
					if (prop.OrientationHint == DOW.PageOrientationValues.Landscape && page.PaperOrientation == PaperOrientation.Portrait)
					{
						Flip(ref prop);
					}

					if (prop.OrientationHint == DOW.PageOrientationValues.Portrait && page.PaperOrientation == PaperOrientation.Landscape)
					{
						Flip(ref prop);
					}
				}
				else if (prop.OrientationHint == DOW.PageOrientationValues.Landscape)
				{
					Flip(ref prop);
				}
			}

			return prop;
		}

		static void Flip(ref PageSetup prop)
		{
			(prop.Width, prop.Height) = (prop.Height, prop.Width);
		}

		/// <summary>
		/// Depth-first search that returns the first ITocList found in the item or its nested
		/// containers, or null.
		/// </summary>
		private static ITocList FindTocList(IReportItem item)
		{
			ITocList result = null;
			if (item is ITocList listItem)
			{
				return listItem;
			}
			if (item is IReportItemContainer container)
			{
				foreach (var i in container.ReportItems)
				{
					var found = FindTocList(i);
					if (found != null)
						return found;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns a dictionary which maps sections with bookmarks, which are in the TOC, to their assigned bookmarks.
		/// </summary>
		private static Dictionary<string, string> GetBookmarkMap(ReportBase r)
		{
			var bookmarkMap = new Dictionary<string, string>();
			var sectionsLabels = r.VisibleReportSections.Where(i => !string.IsNullOrEmpty(i.Label)).Select(i => i.Label).ToList();

			if (sectionsLabels.Count > 0)
			{
				// Every top-level item of every visible page body is searched, so several TOC
				// lists can contribute entries.
				foreach (var item in
					r.VisibleReportSections.SelectMany(i => i.VisiblePages).SelectMany(i => i.Body.ReportItems))
				{
					var tocList = FindTocList(item);
					if (tocList == null) continue;
					var textItems = tocList.Contents.SelectMany(i => i.ReportItems).Select(i => i as ITextBox).ToList();

					for (int itemInd = 0; itemInd < textItems.Count; itemInd++)
					{
						var toc = textItems[itemInd];
						// Only entries whose text equals a section label are kept; for a repeated
						// label, the first entry's bookmark link wins.
						if (sectionsLabels.Contains(toc.ContentValue) && !bookmarkMap.ContainsKey(toc.ContentValue))
						{
							bookmarkMap.Add(toc.ContentValue, toc.Action.BookmarkLink);
						}
					}
				}
			}

			return bookmarkMap;
		}
	}
}
