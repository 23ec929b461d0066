/*
 * Renders one HTML page of a report. The page's final output goes to a PageStream supplied by
 * HtmlRenderingContext.CreatePage. Unless header and footer writing is disabled, head and body
 * markup are first spooled into two separate in-memory PageStreams. FinalizePage then appends them
 * to the page stream, head first and body second. The expected order is: WritePageEnd for the
 * document start, then body and style writing, then FinalizePage, and finally ClosePageWriter,
 * ClosePrimaryStream or Dispose. All pages share style, image and settings state through the main
 * context.
 */
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
    using LengthConverter = GrapeCity.ActiveReports.Core.Export.Html.Page.HtmlFormatter;
	internal class HtmlPage : RenderContext, IDisposable
	{
		private readonly PageStream m_headWriter;
		private readonly PageStream m_bodyWriter;
		private PageStream m_pageStream;
		private readonly HtmlRenderingContext m_mainContext;
		/// <summary>
		/// When true, no spoolers are created, so HeadWriter and BodyWriter both return the page
		/// writer and CombineRenderedPage does nothing.
		/// </summary>
		private readonly bool m_doNotWriteHeaderFooter;
		private readonly int m_pageNumber;
		private readonly bool m_isPageLast;
		private readonly bool m_isSnapshotLimitedInteractivity;
		public EvaluationBannerInfo EvaluationBanner { get; set; } = new EvaluationBannerInfo();

		public HtmlMainContext MainContext => m_mainContext;

		public HtmlWriter PageWriter => m_pageStream.Writer;

		private Uri m_uri => m_pageStream.StreamUri;

		public int PageNumber => m_pageNumber;

		public bool IsPageLast => m_isPageLast;

		public HtmlWriter BodyWriter => m_doNotWriteHeaderFooter ? m_pageStream.Writer : m_bodyWriter.Writer;

		public bool IsSnapshotLimitedInteractivity => m_isSnapshotLimitedInteractivity;
		public HtmlWriter HeadWriter => m_doNotWriteHeaderFooter ? m_pageStream.Writer : m_headWriter.Writer;

		public HtmlPage(PageStream streamPage, HtmlRenderingContext context, bool doNotWriteHeaderFooter,
			int pageNumber, bool isLastInDocument, Encoding encoding, bool isSnapshotLimitedInteractivity)
		{
			m_pageStream = streamPage;
			m_mainContext = context;
			m_doNotWriteHeaderFooter = doNotWriteHeaderFooter;
			m_pageNumber = pageNumber;
			m_isPageLast = isLastInDocument;
			m_isSnapshotLimitedInteractivity = isSnapshotLimitedInteractivity;
			if (!m_doNotWriteHeaderFooter)
			{
				m_bodyWriter = new PageStream(encoding);
				m_headWriter = new PageStream(encoding);
			}
		}

		/// <summary>
		/// For an absolute page URI, returns the path from the page to the target, as computed by
		/// Uri.MakeRelativeUri. When the page URI is relative and the target is also relative, the
		/// target is returned as it stands.
		/// </summary>
		public string GetRelativeUri(Uri toUri)
		{
			if (m_uri.IsAbsoluteUri)
			{
				var relative = m_uri.MakeRelativeUri(toUri).ToString();
				return relative;
			}
			if (toUri.IsAbsoluteUri)
			{
				return m_uri.ToString();
			}
			return toUri.ToString();
		}

		internal void WriteStyleImport(Uri uri)
		{
			WriteStyleOpen();
			HeadWriter.WriteSourceLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "@import \"{0}\";", GetRelativeUri(uri)));
			HeadWriter.NewLine();
			WriteStyleClose();
		}
		/// <summary>
		/// WriteStyleClose must follow, because it closes the style element opened here. The CDATA
		/// markers sit inside CSS comments so the block reads the same to XML and HTML parsers.
		/// </summary>
		internal void WriteStyleOpen()
		{
			HeadWriter.BeginElement("style");
			HeadWriter.AddAttribute("type", "text/css");
			HeadWriter.NewLine();
			HeadWriter.AddSourceLine("/*<![CDATA[*/");
		}

		internal void WriteStyleClose()
		{
			HeadWriter.NewLine();
			HeadWriter.AddSourceLine("/*]]>*/");
			HeadWriter.EndElement();
			HeadWriter.NewLine();
		}

		/// <summary>
		/// A zero height writes nothing and returns false, so the caller should call
		/// CloseBodyElement only after a true result. Otherwise the element closed would be the
		/// wrong one.
		/// </summary>
		internal bool WriteSizedContainer(ILayoutArea area, float height, float width, IStyle style, bool inlineStyle)
		{
			if (height == 0f)
				return false;
			var styleName = m_mainContext.StyleManager.GetStyle(style, area, this, RenderOptions.HideOverflowStyle);
			var nameStyle = new System.Collections.Specialized.NameValueCollection();
			// A shared style is referenced through its page-aware class name, while an inline
			// style appends the value from GetStyle to the style attribute instead.
			if (!inlineStyle)
				nameStyle.Add("class", m_mainContext.StyleManager.GetStyleName(styleName, PageNumber));
			// Lengths are translated in the context's units, which are millimeters. For width 50
			// and height 20 this gives "position:relative;width:<50 translated>;height:<20
			// translated>;box-sizing:border-box;".
			var fontStyle = string.Format(System.Globalization.CultureInfo.InvariantCulture,
				"position:relative;width:{0};height:{1};", LengthConverter.GetTranslatedLength(width, m_mainContext.Units),
				LengthConverter.GetTranslatedLength(height, m_mainContext.Units))  + "box-sizing:border-box;";
			if (inlineStyle)
				fontStyle += styleName;
			nameStyle.Add("style", fontStyle);
			BodyWriter.BeginDiv(nameStyle);
			return true;
		}

		internal void CloseBodyElement()
		{
			BodyWriter.EndElement();
		}

		/// <summary>
		/// The caller's attribute collection, if given, is changed in place by adding "style" and
		/// "class". The element name comes from the styleName argument.
		/// </summary>
		internal void WritePageDiv(string styleName, string width, string height, System.Collections.Specialized.NameValueCollection attributes = null)
		{
			string style = "page-break-inside:avoid;page-break-after:always;position:relative;width:" + width + ";height:" + height + ";box-sizing:border-box;";
			attributes = attributes ?? new System.Collections.Specialized.NameValueCollection();
			bool frozen;
			// Content is clipped unless the "frozen" attribute parses to true. A missing, empty or
			// non-boolean value therefore adds overflow:hidden.
			if (!bool.TryParse(attributes["frozen"], out frozen) || !frozen)
			{
				style += "overflow:hidden;";
			}
			attributes.Add("style", style);
			attributes.Add("class", m_mainContext.StyleManager.GetStylesPrefix() + "page");
			BodyWriter.BeginElement(styleName, attributes);
		}

		/// <summary>
		/// Unlike WritePageDiv, this variant never adds overflow:hidden and ignores any "frozen"
		/// attribute.
		/// </summary>
		internal void WritePageDivWithMargins(string name, string width, string height, string marginTop, string marginRight, string marginBottom, string marginLeft, System.Collections.Specialized.NameValueCollection attributes = null)
		{
			attributes = attributes ?? new System.Collections.Specialized.NameValueCollection();
			attributes.Add("style", "page-break-inside:avoid;page-break-after:always;position:relative;width:" + width + ";height:" + height + ";margin:" + marginTop + " " + marginLeft + " " + marginBottom + " " + marginRight + ";" + "box-sizing:border-box;");
			attributes.Add("class", m_mainContext.StyleManager.GetStylesPrefix() + "page");
			BodyWriter.BeginElement(name, attributes);
		}

		internal void CloseBodyBlock()
		{
			BodyWriter.EndElement();
		}

		/// <summary>
		/// Writes the document start through PageFinalizer unless the settings mark the output as a
		/// fragment. With no settings, the start is written.
		/// </summary>
		internal void WritePageEnd()
		{
			if (!(m_mainContext.HtmlSettings?.Fragment ?? false))
				PageFinalizer.WriteDocumentStart(this);
		}

		/// <summary>
		/// Spooled head and body are combined before the document end is written, so the closing
		/// markup follows all content. Fragment output gets no document end.
		/// </summary>
		internal void FinalizePage()
		{
			CombineRenderedPage();
			if (m_mainContext.HtmlSettings != null && m_mainContext.HtmlSettings.Fragment)
				return;
			PageFinalizer.WriteDocumentEnd(this);
		}

		private void CombineRenderedPage()
		{
			if (m_doNotWriteHeaderFooter)
				return;
			// The head must be copied before the body so that styles precede the markup that uses
			// them.
			m_pageStream.CombineWith(m_headWriter);
			m_pageStream.CombineWith(m_bodyWriter);
		}

		public void ClosePageWriter()
		{
			m_pageStream.Writer?.Flush();
		}

		/// <summary>
		/// After this call, PageWriter and the page URI are no longer usable, because the stream
		/// reference is cleared.
		/// </summary>
		public void ClosePrimaryStream()
		{
			m_pageStream?.Close();
			m_pageStream = null;
		}

		/// <summary>
		/// Each PageStream.Close clears its own references, so closing the page stream again after
		/// ClosePrimaryStream does no harm.
		/// </summary>
		public void Dispose()
		{
			m_pageStream?.Close();
			m_bodyWriter?.Close();
			m_headWriter?.Close();
		}
	}

	/// <summary>
	/// Banner defaults are bottom position, 9-point Arial with a sans-serif fallback, and red text.
	/// Text stays null until it is set.
	/// </summary>
	internal class EvaluationBannerInfo
	{
		public string Text;
		public EvalPosition Position = EvalPosition.Bottom;
		public FontInfo Font = new FontInfo("Arial, sans-serif", 9);
		public System.Drawing.Color Color = System.Drawing.Color.Red;
	}
}
