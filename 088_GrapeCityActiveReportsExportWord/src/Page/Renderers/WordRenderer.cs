/*
 * Turns a report's computed layout into an HTML document that Word can open, using Office XML
 * islands and VML shapes. The constructor picks a target device, fixes its DPI, builds the layout
 * tree and creates the renderer context shared by every item renderer. Render first renumbers
 * z-indexes for every page into the context. It then writes the head, which holds the document
 * properties and one @page rule per page. Next it writes the body, where each page becomes a div
 * whose SectionN class ties it to its @page rule. The writer is flushed and closed even when
 * rendering throws, and Dispose releases the layout and context only once.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using GrapeCity.ActiveReports.Core.Export.Word.Settings;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Export.Word.Page.Tools;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Tools;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Export.Word.Page.Renderers
{
	#region WordRenderer

	/// <summary>
	/// Renders ActiveReports objects into Microsoft Office Word documents.
	/// </summary>
	internal sealed class WordRenderer : IDisposable
	{
		private readonly ILayoutTree _layout;
		/// <summary>
		/// Shared with every item renderer: it holds the writer, the settings, the z-index map, the
		/// image manager and the items deferred until after a page.
		/// </summary>
		private readonly WordRendererContext _context;

		#region Constructor

		public WordRenderer(
			IReport report,
			StreamProvider streams,
			Settings wordSettings,
			IRenderersFactory renderersFactory,
			ITextMetricsProvider metricsProvider)
		{
			TargetDevice target;
			// An explicit paper size or orientation in the settings overrides the report's own
			// page size; if only the orientation is set, the paper comes from the default
			// PaperSize value.
			if (wordSettings.PageSettings.PaperSize != default
				|| wordSettings.PageSettings.Orientation != default)
			{
				var paper = PaperSizesProvider.GetActualPaperSize(wordSettings.PageSettings.PaperSize);
				var (width, height) = (paper.Width, paper.Height);
				// Landscape swaps the dimensions, so a paper of 8.5in x 11in becomes 11in x 8.5in
				// before it is converted.
				if (wordSettings.PageSettings.Orientation == WordPageSettings.PageOrientation.Landscape)
				{
					(width, height) = (height, width);
				}

				// Page dimensions are passed as whole twips (the cast truncates any fraction), and
				// margins are applied at page level.
				target = new TargetDevice(wordSettings.Target, InteractivityType.None, new SupportedPageInfo((int) width.ToTwips(), (int) height.ToTwips())
				{
					MarginsApplyMode = MarginsApplyMode.Page
				}, true, false);
			}
			else
			{
				// With no paper overrides, the device takes its page information from the report
				// itself.
				target = new TargetDevice(report, wordSettings.Target, InteractivityType.None, true, true, false);
			}

			// DPI is fixed from the settings before the layout is built, since the layout tree is
			// computed against this device (this engine's device has no auto page, leftover column or
			// drill-through features to switch off).
			target.AddFeature(Features.FeatureResoluton, new DeviceCapabilities(true, new SizeF(wordSettings.DpiX, wordSettings.DpiY)));

			_layout = Utils.ObtainLayoutTree(report, target, metricsProvider);

			if (_layout == null)
			{
				// A null layout aborts construction with a localized message, so no context is
				// ever created without a layout.
				throw new InvalidOperationException(AssemblyResources.Resources.GetString(AssemblyResources.ResourceKey.LayoutNullMessage));
			}


			// The bookmark service is given the layout metadata and the report's start page
			// number.
			_context = new WordRendererContext(
				streams,
				wordSettings,
				_layout,
				renderersFactory,
				metricsProvider)
						   {
							   BookmarkService = new BookmarkService(_layout.MetadataDictionary, report.StartPageNumber)
						   };
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Exports an ActiveReports layout into a word stream.
		/// </summary>
		public void Render() => Render(CancellationToken.None);

		/// <summary>
		/// Exports an ActiveReports layout into a word stream.
		/// </summary>
		public void Render(CancellationToken cancel)
		{
			// Runs before anything is written, so the z-index map is complete before any renderer
			// receives the context.
			RebaseAllZIndexes();

			var htmlWriter = _context.WordHtmlWriter;
			// The finally block flushes and closes the writer even on failure or cancellation.
			try
			{
				htmlWriter.StartHtmlDocument();
				RenderHead(htmlWriter);
				RenderBody(htmlWriter, cancel);
				htmlWriter.EndHtmlDocument();
			}
			finally
			{
				if (htmlWriter != null)
				{
					htmlWriter.Flush();
					htmlWriter.Close();
				}
			}
		}

		#endregion

		// This routine sets and/or rewrites ZIndexes
		private void RebaseAllZIndexes()
		{
			// Clearing first means a second Render call starts from an empty map instead of mixing
			// in old values.
			_context.ZIndexes.Clear();

			for (var pageIndex = 0; pageIndex < _layout.PageCount; pageIndex++)
			{
				var page = _layout[pageIndex];

				// Each page's body area gets 0 and its counter restarts at 1, so numbers are
				// unique within a page but repeat across pages; headers and footers are not
				// numbered here.
				_context.ZIndexes[page.BodyArea] = 0;
				var acc = 1;

				Rebase(page.BodyArea, ref acc);
			}
		}

		// This routine sets and/or rewrites ZIndexes
		private void Rebase(ILayoutArea area, ref int acc)
		{
			// Zero-size children are skipped, and the rest are ordered by their owner's ZIndex,
			// with ownerless ones sorting as 0. The walk is depth-first, so a child's descendants
			// are numbered before its next sibling: owned siblings A (ZIndex 5) and B (ZIndex 2)
			// give B 1, then B's owned descendants, then A.
			foreach (var child in
				area.Children.Where(x => !x.IsZeroSize())
					.OrderBy(child => child.ContentRange?.Owner != null ? child.ContentRange.Owner.ZIndex : 0))
			{
				// This filters out only the items rendered in this area. Items
				// that belong to a different area shouldn't increment the ZIndex
				// or create a new entry in the dictionary.
				if (child.ContentRange?.Owner != null)
				{
					_context.ZIndexes[child] = acc++;
				}

				// Recursion also happens for children without an owner, so their owned descendants
				// are still numbered.
				Rebase(child, ref acc);
			}
		}

		private void RenderHead(WordHtmlWriter htmlWriter)
		{
			htmlWriter.StartHead();
			// The base tag is written only when BaseUrl is non-empty; the title below follows the
			// same rule.
			if (!string.IsNullOrEmpty(_context.WordSettings.BaseUrl))
			{
				htmlWriter.WriteBeginTag("base");
				htmlWriter.WriteAttribute("href", _context.WordSettings.BaseUrl);
				htmlWriter.EndTag();
			}

			if (!string.IsNullOrEmpty(_context.WordSettings.Title))
			{
				htmlWriter.WriteBeginTag("title");
				htmlWriter.Write(_context.WordSettings.Title);
				htmlWriter.WriteEndTag("title");
				htmlWriter.WriteLine();
			}

			RenderDocumentProperties(htmlWriter);
			RenderStyle(htmlWriter);

			htmlWriter.WriteEndTag("head");
			htmlWriter.WriteLine();
		}

		private void RenderDocumentProperties(WordHtmlWriter htmlWriter)
		{
			// Two XML islands are written: the first holds the document properties, and the second
			// sets the Word view to Print.
			htmlWriter.WriteBeginTag("xml");
			htmlWriter.CloseTag();

			htmlWriter.WriteBeginTag("o:DocumentProperties");
			htmlWriter.CloseTag();

			WriteDocumentProperty(htmlWriter, _context.WordSettings.Author, DocumentProperties.Author);
			WriteDocumentProperty(htmlWriter, _context.WordSettings.Author, DocumentProperties.LastAuthor);
			WriteDocumentProperty(htmlWriter, _context.WordSettings.Categories, DocumentProperties.Category);
			// Revision is always 1, Pages is the layout page count, and LastAuthor repeats the
			// Author setting.
			WriteDocumentProperty(htmlWriter, 1, DocumentProperties.Revision);
			WriteDocumentProperty(htmlWriter, _layout.PageCount, DocumentProperties.Pages);
			WriteDocumentProperty(htmlWriter, _context.WordSettings.Generator, DocumentProperties.Generator);
			htmlWriter.WriteEndTag("o:DocumentProperties");
			htmlWriter.WriteLine();
			htmlWriter.WriteEndTag("xml");
			htmlWriter.WriteLine();

			htmlWriter.WriteBeginTag("xml");
			htmlWriter.CloseTag();

			htmlWriter.WriteBeginTag("w:WordDocument");
			htmlWriter.CloseTag();

			htmlWriter.WriteBeginTag("w:View");
			htmlWriter.Write("Print");
			htmlWriter.WriteEndTag("w:View");
			htmlWriter.WriteLine();

			htmlWriter.WriteEndTag("w:WordDocument");
			htmlWriter.WriteLine();
			htmlWriter.WriteEndTag("xml");
			htmlWriter.WriteLine();
		}

		private static void WriteDocumentProperty(WordHtmlWriter htmlWriter, object value, DocumentProperties property)
		{
			// Null values write nothing at all; otherwise the tag is "o:" plus the enum name, so
			// DocumentProperties.Author becomes an o:Author element.
			if (value == null)
			{
				return;
			}

			htmlWriter.WriteBeginTag("o:" + property);
			htmlWriter.Write(value.ToString());
			htmlWriter.WriteEndTag("o:" + property);
			htmlWriter.WriteLine();
		}

		private void RenderStyle(WordHtmlWriter htmlWriter)
		{
			htmlWriter.StartStyle();
			// Numbering is 1-based so that each rule matches the "SectionN" class that RenderBody
			// gives to page N.
			for (var i = 1; i <= _layout.PageCount; i++)
			{
				RenderPageSettings(htmlWriter, i);
			}
			htmlWriter.WriteEndTag("style");
			htmlWriter.WriteLine();
		}

		/// <summary>
		/// Renders VML styles defining section page settings for given section number.
		/// </summary>
		private void RenderPageSettings(WordHtmlWriter htmlWriter, int sectionNumber)
		{
			// Section numbers are 1-based, but layout pages are indexed from 0.
			var layoutPage = (ILayoutPrintPage)_layout[sectionNumber - 1];

			var styles = string.Format(CultureInfo.InvariantCulture, "@{0}{1}", "page Section", sectionNumber);
			htmlWriter.WriteLine(styles);
			htmlWriter.WriteLine("{");
			htmlWriter.WriteLine($"mso-page-orientation:{layoutPage.PaperOrientation};");
			// Layout sizes are in twips, at 1440 per inch, so 12240 twips is written as 8.5in; the
			// invariant culture keeps a dot as the decimal separator.
			htmlWriter.WriteLine("size:" + ((layoutPage.PaperWidth / 1440f)).ToString(CultureInfo.InvariantCulture) + "in " +
								((layoutPage.PaperHeight / 1440f)).ToString(CultureInfo.InvariantCulture) + "in" + ";");

			// Margins follow the CSS shorthand order: top, right, bottom, left.
			htmlWriter.WriteLine("margin:" + (layoutPage.PaperTopMargin / 1440f).ToString(CultureInfo.InvariantCulture) + "in " +
								(layoutPage.PaperRightMargin / 1440f).ToString(CultureInfo.InvariantCulture) + "in " +
								(layoutPage.PaperBottomMargin / 1440f).ToString(CultureInfo.InvariantCulture) + "in " +
								(layoutPage.PaperLeftMargin / 1440f).ToString(CultureInfo.InvariantCulture) + "in;");
			htmlWriter.WriteLine("}");

			// This writes, for example, div.Section3{page:Section3;}, which binds the div class to
			// the @page rule written above.
			styles = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "div.Section", sectionNumber);
			htmlWriter.Write(styles);
			htmlWriter.Write("{");
			styles = string.Format(CultureInfo.InvariantCulture, "{0}{1};", "page:Section", sectionNumber);
			htmlWriter.Write(styles);
			htmlWriter.Write("}");
			htmlWriter.WriteLine();
		}

		private void RenderBody(WordHtmlWriter htmlWriter, CancellationToken cancel)
		{
			htmlWriter.WriteBeginTag("body");
			htmlWriter.CloseTag();

			for (var i = 0; i < _layout.PageCount; i++)
			{
				// Cancellation is checked only between pages; the finally block in Render still
				// closes the writer.
				cancel.ThrowIfCancellationRequested();

				var page = _layout[i];

				var divId = string.Format(CultureInfo.InvariantCulture, "Section{0}", i + 1);

				htmlWriter.WriteBeginTag("div");
				htmlWriter.WriteAttribute("class", divId);
				htmlWriter.CloseTag();

				var report = _layout.MasterReport;
				// Header, body and footer are written in that order inside the page's div.
				RenderHeaderFooterSection(page.Header);
				RenderBodySection(page.BodyArea);
				RenderHeaderFooterSection(page.Footer);

				htmlWriter.WriteEndTag("div");
				htmlWriter.WriteLine();

				// The evaluation message goes after the section div, at a position computed from
				// the report's EvaluationPosition.
				var evalBounds = page.CalculateEvaluationBounds(report.EvaluationPosition, true);
				RenderEval(evalBounds.Left, evalBounds.Top, _layout.EvaluationMessage, htmlWriter);
				// Items that renderers deferred while the page was drawn are written here, after
				// the div. Their renderer must be a TextBoxRenderer, or the cast throws.
				foreach (var delayedItem in _context.RenderAfterPage)
				{
					((TextBoxRenderer)_context.GetRenderer(delayedItem.Key, _context.Target))
						.RenderWithId(delayedItem.Key, _context, delayedItem.Value);
				}
				// Cleared so the next page does not write the same deferred items again.
				_context.RenderAfterPage.Clear();

				// A section break is written between pages but not after the last one.
				if (i != _layout.PageCount - 1)
				{
					htmlWriter.WriteLine("<br clear=\"all\" style='page-break-before:always;mso-break-type:section-break' />");
				}
			}

			htmlWriter.WriteEndTag("body");
			htmlWriter.WriteLine();
		}

		private static void RenderEval(float left, float top, string text, WordHtmlWriter writer)
		{
			// An empty or null message writes nothing.
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			writer.WriteBeginTag("div");

			var styles = new StringBuilder();
			styles.Append($"{"font-family"}:{"Arial,sans-serif"};");
			styles.Append($"{"color"}:{"red"};");
			styles.Append($"{"font-size"}:{"9pt"};");
			styles.Append(ReportItemRenderer.GetLocationStyle(null, null, left, top));
			// The message is absolutely positioned, with a z-index of 9999 that lies above
			// ordinary page z-index values.
			styles.Append($"{"z-index"}:{"9999"};");

			writer.WriteAttribute("style", styles.ToString());
			writer.WriteLine(text);
			writer.WriteEndTag("div");
		}

		private void RenderHeaderFooterSection(ILayoutArea section)
		{
			// A page without a header or footer simply skips it.
			if (section == null)
			{
				return;
			}

			RenderSection(section, section.GetStyle());
		}

		private void RenderBodySection(ILayoutArea section)
		{
			if (section == null)
			{
				return;
			}

			RenderSection(section, section.GetStyle());
		}

		private void RenderSection(ILayoutArea section, IStyle style)
		{
			if (section == null)
			{
				return;
			}

			if (section.Children == null)
			{
				return;
			}

			if (style != null)
			{
				RenderSectionStyle(section, style);
			}

			// Zero-size children are dropped and the rest are ordered by report item ZIndex, with
			// 0 when there is no item. Hidden children are skipped, and so is any child with no
			// renderer.
			foreach (var child in section.Children.Where(x => !x.IsZeroSize()).OrderBy(x => x.ReportItem?.ZIndex ?? 0))
			{
				if (child.IsHidden())
				{
					continue;
				}

				var childRenderer = _context.GetRenderer(child, _context.Target);
				childRenderer?.Render(child, _context);
			}
		}

		/// <summary>
		/// Renders VML styles that paint border and background of section.
		/// </summary>
		private void RenderSectionStyle(ILayoutArea layoutArea, IStyle style)
		{
			var useDefaultBorder = ReportItemRenderer.UseDefaultBorder(style);
			var imageKey = _context.ImageManager.GetBackgroundImageKey(layoutArea, _context);
			// The rect is skipped only when there is no background color, the default border is
			// used with a none or empty style, and there is no background image.
			if (!StyleHasBackgroundColor(style))
			{
				if (useDefaultBorder && style.DefaultBorderStyle.IsNoneOrEmpty() && string.IsNullOrEmpty(imageKey))
				{
					return;
				}
			}

			_context.WordHtmlWriter.WriteBeginTag("v:rect");
			var sb = new StringBuilder();
			//mso-position-horizontal-relative:page;mso-position-vertical-relative:page are Needed fields for having  Absolute Positioned VML
			sb.Append(
				"mso-position-horizontal:absolute;mso-position-horizontal-relative:page;mso-position-vertical:absolute;mso-position-vertical-relative:page;position:absolute;");
			// Layout values are in twips and are written as inches, the same unit used by the
			// @page rules.
			Length valLength = Length.FromTwips(layoutArea.Left, Length.Unit.Inches);
			var valInc = valLength.ToInches();
			sb.AppendFormat(CultureInfo.InvariantCulture, "margin-left:{0}in;", valInc);
			valLength = Length.FromTwips(layoutArea.Top, Length.Unit.Inches);
			var valTop = valLength.ToInches();
			sb.AppendFormat(CultureInfo.InvariantCulture, "margin-top:{0}in;", valTop);
			valLength = Length.FromTwips(layoutArea.Width, Length.Unit.Inches);
			sb.AppendFormat(CultureInfo.InvariantCulture, "width:{0}in;", valLength.ToInches());
			valLength = Length.FromTwips(layoutArea.Height, Length.Unit.Inches);
			sb.AppendFormat(CultureInfo.InvariantCulture, "height:{0}in;", valLength.ToInches());
			var zIdx = layoutArea.GetZIndex(_context);
			sb.AppendFormat(CultureInfo.InvariantCulture, "z-index:{0};", zIdx);
			_context.WordHtmlWriter.WriteStyle(sb.ToString());

			if (StyleHasBackgroundColor(style))
			{
				_context.WordHtmlWriter.WriteAttribute("fillcolor", StyleBackGroundColor(style));
			}

			// A default border is drawn on the rect itself. Otherwise the rect gets no stroke, and
			// the group border is drawn after the rect closes, reusing the same position style
			// string.
			if (useDefaultBorder)
			{
				ReportItemRenderer.RenderBorder(_context.WordHtmlWriter, style, true);
			}
			else
			{
				_context.WordHtmlWriter.WriteAttribute("stroked", "f");
			}

			if (!string.IsNullOrEmpty(imageKey))
			{
				// The background image is given the section type name and the area width in
				// millimeters.
				ReportItemRenderer.RenderBackgroundImage(
					imageKey,
					layoutArea,
					_context,
					(layoutArea as ILayoutSection).SectionType.ToString(),
					Length.FromTwips(layoutArea.Width, Length.Unit.Millimeters),
					style);
			}

			_context.WordHtmlWriter.WriteEndTag("v:rect");

			if (!useDefaultBorder)
			{
				ReportItemRenderer.RenderGroupBorder(layoutArea, _context.WordHtmlWriter, style, sb.ToString());
			}
		}

		/// <summary>
		/// A style counts as having a background only when its CSS color string is neither none nor
		/// empty.
		/// </summary>
		private static string StyleBackGroundColor(IStyle style) => style.BackgroundColor.GetCSSColor();
		private static bool StyleHasBackgroundColor(IStyle style) => !StyleBackGroundColor(style).IsNoneOrEmpty();

		public void Dispose()
		{
			// Repeated calls do nothing, so the layout and context are released only once.
			if (_isDisposed)
			{
				return;
			}

			_layout?.Dispose();
			_context?.Dispose();
			_isDisposed = true;
		}

		private bool _isDisposed;
	}

	#endregion
}
