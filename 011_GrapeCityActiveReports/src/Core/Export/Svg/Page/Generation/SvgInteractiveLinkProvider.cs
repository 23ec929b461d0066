/*
 * Turns laid-out report content into SVG pages with clickable regions on top. SvgDrawingCanvas
 * draws through a GraphicsCanvas onto an SvgPage's GcSvgGraphics and wraps each group in
 * attributes from GroupAttributeBuilder. SvgInteractivity2 converts actions, toggles, sorts,
 * bookmarks and regions into transparent hotspot elements built by InteractiveElementFactory and
 * SvgShapeFactory, and collects them in SvgPage.InteractivityElements. SvgPage.Save then writes
 * the drawn content, then those hotspots, then an optional comment. Each save stamps its IDs with
 * a suffix from an IdCounter that the pages share.
 */
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Svg;
using GrapeCity.Documents.Text;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Core.Canvas;
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.Rendering.Tools;
using IImage = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IImage;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
	static class SvgShapeFactory
	{
		/// <summary>
		/// Builds a &lt;view&gt; element whose viewBox is "x y width height". Each number is
		/// formatted invariantly with at most two decimals, so 10.456 is written as "10.46" and 3
		/// as "3". The id is XML-escaped, unlike the other factory methods.
		/// </summary>
		internal static SvgCustomElement CreateViewElement(string id, RectangleF viewBox, string namespaceUri = "http://www.w3.org/2000/svg")
		{
			SvgCustomElement element = new SvgCustomElement("view", namespaceUri);
			((SvgElement)element).ID = System.Security.SecurityElement.Escape(id);
			System.Collections.Generic.List<SvgCustomAttribute> attributes = new System.Collections.Generic.List<SvgCustomAttribute>();
			attributes.Add(new SvgCustomAttribute("viewBox", viewBox.X.ToString("0.##", CultureInfo.InvariantCulture) + " " + viewBox.Y.ToString("0.##", CultureInfo.InvariantCulture) + " " + viewBox.Width.ToString("0.##", CultureInfo.InvariantCulture) + " " + viewBox.Height.ToString("0.##", CultureInfo.InvariantCulture), null));
			((SvgElement)element).CustomAttributes = attributes;
			return element;
		}

		internal static SvgRectElement CreateRectElement(string id, float x = 0.0f, float y = 0.0f, float width = 0.0f, float height = 0.0f)
		{
			SvgRectElement rect = new SvgRectElement();
			((SvgElement)rect).ID = id;
			rect.X = new SvgLength?(new SvgLength(x));
			rect.Y = new SvgLength?(new SvgLength(y));
			rect.Width = new SvgLength?(new SvgLength(width));
			rect.Height = new SvgLength?(new SvgLength(height));
			return rect;
		}

		internal static SvgCustomElement CreatePathElement(string id, PathEx path, string namespaceUri = "http://www.w3.org/2000/svg")
		{
			SvgCustomElement element = new SvgCustomElement("path", namespaceUri);
			((SvgElement)element).ID = id;
			// The SVG path data is whatever PathEx.ToString produces. A transparent fill with
			// even-odd filling keeps the interior clickable and leaves holes open.
			SvgElementExtensions.SetAttribute(element, "d", path.ToString(), null);
			SvgElementExtensions.SetAttribute(element, "fill", "transparent", null);
			SvgElementExtensions.SetAttribute(element, "fill-rule", "evenodd", null);
			return element;
		}

		internal static SvgCustomElement CreatePolygonElement(string id, PointF[] points, string namespaceUri = "http://www.w3.org/2000/svg")
		{
			SvgCustomElement element = new SvgCustomElement("polygon", namespaceUri);
			((SvgElement)element).ID = id;
			StringBuilder builder = new StringBuilder();
			// Writes the points as "x,y x,y ..." with two-decimal invariant numbers. For example,
			// (1.5, 2) and (3.333, 4) become "1.5,2 3.33,4".
			for (int i = 0; i < points.Length; i++)
			{
				if (i > 0)
					builder.Append(' ');
				PointF point = points[i];
				builder.Append(point.X.ToString("0.##", CultureInfo.InvariantCulture));
				builder.Append(',');
				builder.Append(point.Y.ToString("0.##", CultureInfo.InvariantCulture));
			}
			SvgElementExtensions.SetAttribute(element, "points", builder.ToString(), null);
			SvgElementExtensions.SetAttribute(element, "fill", "transparent", null);
			SvgElementExtensions.SetAttribute(element, "fill-rule", "evenodd", null);
			return element;
		}

		internal static SvgAnchorElement CreateAnchorElement(string id, string href, string target = null)
		{
			SvgAnchorElement anchor = new SvgAnchorElement();
			((SvgElement)anchor).ID = id;
			// Blank href or target values are left off entirely instead of being written as empty
			// attributes.
			if (!string.IsNullOrWhiteSpace(href))
				SvgElementExtensions.SetAttribute(anchor, "href", href, null);
			if (!string.IsNullOrWhiteSpace(target))
				SvgElementExtensions.SetAttribute(anchor, "target", target, null);
			return anchor;
		}
	}

	static class SvgElementExtensions
	{
		/// <summary>
		/// Sets a custom attribute by name. If the name or value is null or whitespace, the element
		/// is left unchanged, so callers can pass optional links straight through.
		/// </summary>
		internal static void SetAttribute(this SvgElement element, string name, string value, string attributeNamespace = null)
		{
			if (element == null || string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value))
				return;
			int index;
			if (element.CustomAttributes == null)
				element.CustomAttributes = new System.Collections.Generic.List<SvgCustomAttribute>();
			index = -1;
			// The loop scans the whole list, so if a name appears more than once, the last match
			// is the one overwritten. The namespace argument is only used when a new attribute is
			// appended.
			for (int i = 0; i < element.CustomAttributes.Count; i++)
				if (((SvgAttribute)element.CustomAttributes[i]).AttributeName == name)
					index = i;
			if (index != -1)
			{
				element.CustomAttributes[index].Value = value;
				return;
			}
			element.CustomAttributes.Add(new SvgCustomAttribute(name, value, attributeNamespace));
		}
	}

	/// <summary>
	/// A drawing canvas that forwards the actual drawing to a GraphicsCanvas over the page's
	/// graphics. It adds per-item shape-rendering hints and SVG group scopes, and leaves links and
	/// delayed text to other code.
	/// </summary>
	sealed class SvgDrawingCanvas : DrawingCanvasBase, IReportDrawingCanvas, IDrawingCanvas, ISvgGroupScope
	{
		private readonly GcSvgGraphics graphics;
		private readonly GroupAttributeBuilder attributeBuilder;

		public static SvgDrawingCanvas Create(SvgPage page, IFontsFactory fonts, ILinkProvider linkProvider, GraphicsCanvas.CanvasSettings settings)
		{
			return new SvgDrawingCanvas(page, new GraphicsCanvas(page.Graphics, fonts, settings), linkProvider);
		}

		private SvgDrawingCanvas(SvgPage page, IDrawingCanvas canvas, ILinkProvider linkProvider)
			: base(canvas)
		{
			this.graphics = page.Graphics ?? throw new ArgumentNullException("Graphics");
			this.attributeBuilder = new GroupAttributeBuilder(linkProvider);
		}

		/// <summary>
		/// Called before each layout area is drawn. It only switches the anti-aliasing hint and
		/// always lets drawing go ahead.
		/// </summary>
		public bool PreRender(ILayoutArea layoutArea)
		{
			this.graphics.ShapeRendering = GetShapeRendering(layoutArea);
			return true;
		}

		private static SvgShapeRendering GetShapeRendering(ILayoutArea layoutArea)
		{
			SvgShapeRendering rendering;
			IReportItem owner = layoutArea.ContentRange.Owner;
			// Text, lines and barcodes get crisp edges to keep strokes sharp. Images, shapes,
			// charts, data regions, maps and custom items get geometric precision. Anything else,
			// including an owner that matches none of these, uses auto.
			if (owner is ITextItem || owner is ILine || owner is IBarcodeReportItem)
				rendering = SvgShapeRendering.CrispEdges;
			else if (owner is IImage || owner is IShape || owner is IChart || owner is IDataRegion || owner is IMap || owner is ICustomReportItem)
				rendering = SvgShapeRendering.GeometricPrecision;
			else
				rendering = SvgShapeRendering.Auto;
			return rendering;
		}

		public void PostRender(ILayoutArea layoutArea)
		{
		}

		// Links and delayed text are not drawn by this canvas (the interactivity renderer adds the links).
		public void RenderAction(IAction action, RectangleF area, int pageNumber)
		{
		}

		public void DrawStringWithDelayedContent(FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, ITextItem textBox)
		{
		}

		public void DrawDelayedString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, ITextItem textBox)
		{
		}

		public bool IsDrawStringWithDelayedContentSupported => false;

		/// <summary>
		/// Opens a &lt;g&gt; with attributes built from the group data. Every StartGroup must be
		/// matched by an EndGroup, because EndGroup just pops the innermost group.
		/// </summary>
		public void StartGroup(GrapeCity.ActiveReports.Core.Export.Svg.Internal.SvgMetaCanvas.SvgGroup groupData)
		{
			System.Collections.Generic.List<SvgCustomAttribute> attributes = this.attributeBuilder.GetSvgCustomAttributes(groupData);
			this.graphics.PushGroup(attributes);
		}

		public void EndGroup()
		{
			this.graphics.PopGroup();
		}
	}

	/// <summary>
	/// Translates group metadata into SVG attributes. These are an action link, a bookmark id, CSS
	/// classes, and a pointer-events setting.
	/// </summary>
	class GroupAttributeBuilder
	{
		private readonly ILinkProvider linkProvider;

		public GroupAttributeBuilder(ILinkProvider linkProvider)
		{
			this.linkProvider = linkProvider;
		}

		public System.Collections.Generic.List<SvgCustomAttribute> GetSvgCustomAttributes(GrapeCity.ActiveReports.Core.Export.Svg.Internal.SvgMetaCanvas.SvgGroup groupData)
		{
			System.Collections.Generic.List<SvgCustomAttribute> attributes = new System.Collections.Generic.List<SvgCustomAttribute>();
			// The data-action attribute and pointer cursor are added together, and only when the
			// provider yields a non-empty link.
			if (groupData.Action != null)
			{
				string actionLink = this.GetActionLink((object)groupData.Action as ActionBase);
				if (!string.IsNullOrEmpty(actionLink))
				{
					attributes.Add(new SvgCustomAttribute("data-action", actionLink, null));
					attributes.Add(new SvgCustomAttribute("cursor", "pointer", null));
				}
			}
			if (!string.IsNullOrEmpty(groupData.BookmarkTarget))
			{
				// The bookmark name is turned into an element id by the link provider, so it
				// matches the anchors produced by the same provider.
				string bookmarkTarget = linkProvider.BookmarkLinkTarget(groupData.BookmarkTarget);
				if (!string.IsNullOrEmpty(bookmarkTarget))
					attributes.Add(new SvgCustomAttribute("id", bookmarkTarget, null));
			}
			if (!string.IsNullOrEmpty(groupData.CustomCSSClasses))
				attributes.Add(new SvgCustomAttribute("class", groupData.CustomCSSClasses, null));
			// Added to every group whatever else is present, so pointer events are always enabled
			// for the group's content.
			attributes.Add(new SvgCustomAttribute("pointer-events", "all", null));
			return attributes;
		}

		private string GetActionLink(ActionBase action)
		{
			// Providers that do not implement IActionLinkProvider produce no link, so the group
			// gets no data-action.
			IActionLinkProvider actionLinkProvider = (object)this.linkProvider as IActionLinkProvider;
			if (actionLinkProvider != null)
			{
				string link = actionLinkProvider.GetActionLink(action);
				if (link != null)
					return link;
			}
			return null;
		}
	}

	/// <summary>
	/// Wraps the shape factory so that every hotspot is fully transparent (opacity 0) but shows a
	/// pointer cursor.
	/// </summary>
	static class InteractiveElementFactory
	{
		internal static SvgElement CreateViewportElement(string id, RectangleF viewBox)
		{
			return SvgShapeFactory.CreateViewElement(id, viewBox, "http://www.w3.org/2000/svg");
		}

		internal static SvgElement CreatePolygonHotspot(string id, PointF[] points)
		{
			SvgCustomElement element = SvgShapeFactory.CreatePolygonElement(id, points, "http://www.w3.org/2000/svg");
			SvgElementExtensions.SetAttribute(element, "opacity", "0", null);
			SvgElementExtensions.SetAttribute(element, "cursor", "pointer", null);
			return element;
		}

		internal static SvgElement CreatePathHotspot(string id, PathEx path)
		{
			SvgCustomElement element = SvgShapeFactory.CreatePathElement(id, path, "http://www.w3.org/2000/svg");
			SvgElementExtensions.SetAttribute(element, "opacity", "0", null);
			SvgElementExtensions.SetAttribute(element, "cursor", "pointer", null);
			return element;
		}

		internal static SvgElement CreateRectHotspot(string id, RectangleF area)
		{
			SvgRectElement element = SvgShapeFactory.CreateRectElement(id, area.X, area.Y, area.Width, area.Height);
			SvgElementExtensions.SetAttribute(element, "opacity", "0", null);
			SvgElementExtensions.SetAttribute(element, "cursor", "pointer", null);
			return element;
		}

		internal static SvgElement CreateAnchorHotspot(string id, string href, string target = null)
		{
			SvgAnchorElement element = SvgShapeFactory.CreateAnchorElement(id, href, target);
			SvgElementExtensions.SetAttribute(element, "opacity", "0", null);
			SvgElementExtensions.SetAttribute(element, "cursor", "pointer", null);
			return element;
		}
	}

	/// <summary>
	/// Adds invisible hotspot elements to a page, each carrying its link in a data-action
	/// attribute. Links come from the ILinkProvider. When the provider also implements
	/// IInteractiveLinkProvider, toggles and sorts use interactive keys instead.
	/// </summary>
	class SvgInteractivity2
	{
		private readonly ILinkProvider linkProvider;
		private const int PixelsPerInch = 96;
		/// <summary>
		/// Equals 96 pixels per inch divided by 1440 twips per inch, so 1440 twips scale to 96
		/// pixels.
		/// </summary>
		private const float PixelsPerTwip = 0.06666667f;
		private const string DataActionKey = "data-action";
		private readonly IInteractiveLinkProvider interactiveLinkProvider;

		public SvgInteractivity2(ILinkProvider linkProvider)
		{
			this.linkProvider = linkProvider ?? throw new ArgumentNullException("linkProvider");
			this.interactiveLinkProvider = linkProvider as IInteractiveLinkProvider;
		}

		public void AddInteractivity(SvgPage page, string key, RectangleF area)
		{
			// Without an interactive provider the link is null. SetAttribute then skips it, and
			// the rectangle is still added but has no data-action.
			string link = interactiveLinkProvider?.GetInteractiveLink(new string[] { key });
			AddRectangle(page, area, link);
		}

		/// <summary>
		/// Returns false and adds nothing if the provider cannot build action links or the link is
		/// empty. It returns true once a hotspot is queued.
		/// </summary>
		public bool AddAction(SvgPage page, ActionBase action, RectangleF area, string title = null)
		{
			IActionLinkProvider actionLinkProvider = this.linkProvider as IActionLinkProvider;
			if (actionLinkProvider == null)
				return false;
			string link = actionLinkProvider.GetActionLink(action);
			if (string.IsNullOrEmpty(link))
				return false;
			AddRectangle(page, area, link, title);
			return true;
		}

		private static void AddRectangle(SvgPage page, RectangleF area, string link, string title = null)
		{
			// Area coordinates go through Converter.ToRect at 96 DPI before the rectangle is
			// built. Every rectangle hotspot in this class is converted this way, except bookmark
			// targets, which apply the graphics transform first.
			RectangleF bounds = Converter.ToRect(area, 96f);
			SvgElement element = InteractiveElementFactory.CreateRectHotspot(null, bounds);
			SvgElementExtensions.SetAttribute(element, "data-action", link, null);
			AddToPage(page, element, title);
		}

		private static void AddPath(SvgPage page, PathEx path, string link, string title = null)
		{
			// The twip-to-pixel scaling is applied to the clone returned by Clone, not to the path
			// that was passed in.
			path = path.Clone();
			path.Transform(System.Numerics.Matrix3x2.CreateScale(PixelsPerTwip, PixelsPerTwip));
			SvgElement element = InteractiveElementFactory.CreatePathHotspot(null, path);
			AddElement(page, link, title, element);
		}

		private static void AddPolygon(SvgPage page, PointF[] points, string link, string title = null)
		{
			SvgElement element = InteractiveElementFactory.CreatePolygonHotspot(null, points.Select(p => Converter.ToPoint(p, 96f)).ToArray());
			AddElement(page, link, title, element);
		}

		private static void AddElement(SvgPage page, string link, string title, SvgElement element)
		{
			SvgElementExtensions.SetAttribute(element, "data-action", link, null);
			AddToPage(page, element, title);
		}

		/// <summary>
		/// A non-empty title becomes a child &lt;title&gt;, which browsers typically show as a
		/// tooltip. Elements are only queued here and are written to the document when the page is
		/// saved.
		/// </summary>
		private static void AddToPage(SvgPage page, SvgElement element, string title)
		{
			if (!string.IsNullOrEmpty(title))
			{
				SvgTitleElement titleElement = new SvgTitleElement();
				((SvgElement)titleElement).Children.Add((SvgElement)new SvgContentElement(XmlNodeType.Text) { Content = title });
				element.Children.Add((SvgElement)titleElement);
			}
			page.InteractivityElements.Add(element);
		}

		private void AddPathAction(SvgPage page, ActionBase action, PathEx path, string title)
		{
			IActionLinkProvider actionLinkProvider = this.linkProvider as IActionLinkProvider;
			if (actionLinkProvider == null)
				return;
			string link = actionLinkProvider.GetActionLink(action);
			if (string.IsNullOrEmpty(link))
				return;
			AddPath(page, path, link, title);
		}

		public bool AddAction(SvgPage page, ActionBase action, PointF[] path, string title)
		{
			IActionLinkProvider actionLinkProvider = this.linkProvider as IActionLinkProvider;
			if (actionLinkProvider == null)
				return false;
			string link = actionLinkProvider.GetActionLink(action);
			if (string.IsNullOrEmpty(link))
				return false;
			AddPolygon(page, path, link, title);
			return true;
		}

		/// <summary>
		/// An interactive provider takes precedence and receives the key as a single-element array.
		/// Otherwise the key goes through VisibilityToggleLink.
		/// </summary>
		public void AddToggle(SvgPage page, string key, RectangleF sourceArea)
		{
			if (this.interactiveLinkProvider != null)
			{
				this.AddInteractivity(page, key, sourceArea);
				return;
			}
			AddRectangle(page, sourceArea, linkProvider.VisibilityToggleLink(key));
		}

		public void AddSorting(SvgPage page, string key, RectangleF sourceArea)
		{
			if (this.interactiveLinkProvider != null)
			{
				this.AddInteractivity(page, key, sourceArea);
				return;
			}
			AddRectangle(page, sourceArea, linkProvider.SortingToggleLink(key));
		}

		public void AddInteractiveGoTo(SvgPage page, RectangleF area, string[] keys)
		{
			IInteractiveLinkProvider provider = this.linkProvider as IInteractiveLinkProvider;
			if (provider == null)
				return;
			AddRectangle(page, area, provider.GetInteractiveLink(keys));
		}

		/// <summary>
		/// Unlike AddRectangle, no title is attached and the URL goes through Hyperlink.
		/// </summary>
		public void UrlGoTo(SvgPage page, string link, RectangleF sourceArea)
		{
			RectangleF bounds = Converter.ToRect(sourceArea, 96f);
			SvgElement element = InteractiveElementFactory.CreateRectHotspot(null, bounds);
			SvgElementExtensions.SetAttribute(element, "data-action", linkProvider.Hyperlink(link), null);
			page.InteractivityElements.Add(element);
		}

		public void DrillthroughGoTo(SvgPage page, string reportName, IDictionary<string, object> parameters, RectangleF area)
		{
			// A null parameter set is treated as empty. Each entry becomes a DrillthroughParameter
			// with its third argument set to false.
			if (parameters == null)
				parameters = new Dictionary<string, object>();
			DrillthroughParameter[] drillthroughParameters = parameters.Select((System.Collections.Generic.KeyValuePair<string, object> parameter) => new DrillthroughParameter(parameter.Key, parameter.Value, false)).ToArray();
			AddRectangle(page, area, linkProvider.DrillthroughLink(reportName, drillthroughParameters));
		}

		/// <summary>
		/// An empty bookmark key adds nothing. The link is built from the key and target page, and
		/// the hotspot goes on the page passed as documentInfo.
		/// </summary>
		public void AddGoToBookmark(SvgPage documentInfo, string key, RectangleF sourceArea, int targetPage)
		{
			if (string.IsNullOrEmpty(key))
				return;
			RectangleF bounds = Converter.ToRect(sourceArea, 96f);
			SvgElement element = InteractiveElementFactory.CreateRectHotspot(null, bounds);
			SvgElementExtensions.SetAttribute(element, "data-action", linkProvider.BookmarkLink(key, targetPage), null);
			documentInfo.InteractivityElements.Add(element);
		}

		public void AddBookmarkTarget(SvgPage documentInfo, string key, RectangleF targetArea)
		{
			if (string.IsNullOrEmpty(key))
				return;
			string id = linkProvider.BookmarkLinkTarget(key);
			// Targets are deduplicated by element id, ignoring case, so the same bookmark name on
			// one page yields a single target rectangle.
			if (documentInfo.InteractivityElements.Any((SvgElement existing) => string.Equals(existing.ID, id, StringComparison.InvariantCultureIgnoreCase)))
				return;
			// The current graphics transform is applied before converting, so the target sits
			// where the content was actually drawn. The rectangle is invisible and has no pointer
			// cursor, because it only serves as a jump destination.
			RectangleF bounds = Converter.ToRect(MatrixEx.Apply(documentInfo.Graphics.Transform, targetArea), 96f);
			SvgElement element = SvgShapeFactory.CreateRectElement(id, bounds.X, bounds.Y, bounds.Width, bounds.Height);
			SvgElementExtensions.SetAttribute(element, "opacity", "0", null);
			documentInfo.InteractivityElements.Add(element);
		}

		/// <summary>
		/// Turns a possibly complex region into hotspots that all share the area's action and
		/// tooltip. Null inputs or a region with no entities add nothing.
		/// </summary>
		internal void AddRegion(RegionEx region, GrapeCity.ActiveReports.Rendering.Components.InteractiveArea area, SvgPage page)
		{
			if ((object)region == null || page == null || (object)area == null || region.Entities.Count == 0)
				return;
			// A region with exactly one Include entity that is a rectangle or a path is emitted
			// directly as one shape. For example, a single included rectangle becomes one rect
			// hotspot.
			if (region.Entities.Count == 1)
			{
				RegionEx.RegionEntity entity = region.Entities.First<RegionEx.RegionEntity>();
				if ((object)entity != null && entity.Action == RegionEx.EntityAction.Include)
				{
					RegionEx.EntityType type = entity.Type;
					if (type != RegionEx.EntityType.Rectangle)
					{
						if (type == RegionEx.EntityType.Path)
						{
							AddPathAction(page, (GrapeCity.ActiveReports.Extensibility.Rendering.Components.ActionBase)(object)area.Action, entity.Path, area.Tooltip?.Value);
							return;
						}
					}
					else
					{
						AddAction(page, (GrapeCity.ActiveReports.Extensibility.Rendering.Components.ActionBase)(object)area.Action, entity.Rectangle, area.Tooltip?.Value);
						return;
					}
				}
			}
			// Every other case, such as several entities, an Exclude entity or another entity
			// type, is compiled first. Each compiled piece then becomes its own rectangle or
			// polygon hotspot with the same link.
			foreach (CompiledRegion.Entity compiled in region.Compile().Entities)
			{
				if (compiled.IsRect)
					AddRectangleEntity(area, compiled.Rectangle, page);
				else
					AddPolygonEntity(area, compiled.Points, page);
			}
		}

		private void AddRectangleEntity(GrapeCity.ActiveReports.Rendering.Components.InteractiveArea area, RectangleF rectangle, SvgPage page)
		{
			AddAction(page, (GrapeCity.ActiveReports.Extensibility.Rendering.Components.ActionBase)(object)area.Action, rectangle, area.Tooltip?.Value);
		}

		private void AddPolygonEntity(GrapeCity.ActiveReports.Rendering.Components.InteractiveArea area, PointF[] points, SvgPage page)
		{
			// Compiled pieces without points are skipped, so no empty polygon is emitted.
			if (points == null || points.Length == 0)
				return;
			AddAction(page, (GrapeCity.ActiveReports.Extensibility.Rendering.Components.ActionBase)(object)area.Action, points, area.Tooltip?.Value);
		}
	}

	/// <summary>
	/// Holds a running counter that starts at zero, so the first New returns 1, then 2, and so on.
	/// Pages that share one instance draw distinct numbers from it.
	/// </summary>
	class IdCounter
	{
		private int lastId;

		public int New()
		{
			int next = this.lastId + 1;
			this.lastId = next;
			return next;
		}
	}

	/// <summary>
	/// One SVG output page: a GcSvgGraphics surface to draw on, the hotspots queued for it, and an
	/// optional comment written when it is saved.
	/// </summary>
	class SvgPage : IDisposable
	{
		private readonly IdCounter idCounter;
		public readonly GcSvgGraphics Graphics;
		public SizeF Size;
		private string comment;

		private const string LicenseKey = "YOUR_LICENSE_KEY";

		public string Comment
		{
			get
			{
				return this.comment;
			}
			set
			{
				this.comment = value;
			}
		}

		public readonly System.Collections.Generic.List<SvgElement> InteractivityElements = new System.Collections.Generic.List<SvgElement>();

		public SvgPage(bool drawTextAsPath, SizeF size, FontCollection fonts, IdCounter counter, bool embedFonts = false)
		{
			// The surface starts at 1x1. Save replaces this with Size, so Size can change at any
			// time before saving.
			GcSvgGraphics graphics = new GcSvgGraphics(1f, 1f);
			((GcGraphics)graphics).DrawTextAsPath = drawTextAsPath;
			graphics.PreciseCharPositions = true;
			graphics.EmbedFonts = embedFonts;
			this.Graphics = graphics;
			// The font collection is only assigned when it has fonts, so a null or empty
			// collection keeps the graphics' default.
			if (fonts != null && fonts.Count > 0)
				((GcGraphics)this.Graphics).FontCollection = fonts;
			this.Graphics.ApplyLicenseKey(SvgPage.LicenseKey);
			this.Size = size;
			this.idCounter = counter;
		}

		public void Dispose()
		{
			((GcGraphics)this.Graphics).Dispose();
		}

		public void Save(System.IO.Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			this.Graphics.Width = this.Size.Width;
			this.Graphics.Height = this.Size.Height;
			// Every Save draws a fresh counter value, giving suffixes such as "_1", then "_2".
			// Saving the same page twice therefore yields different IDs.
			this.Graphics.IDSuffix = "_" + this.idCounter.New().ToString();
			GcSvgDocument document = this.Graphics.ToSvgDocument();
			((SvgElement)document.RootSvg).Children.AddRange((IEnumerable<SvgElement>)this.InteractivityElements);
			if (this.Comment != null)
				((SvgElement)document.RootSvg).Children.Add((SvgElement)new SvgCommentElement() { Comment = this.Comment });
			document.Save(stream, CreateWriterSettings());
		}

		/// <summary>
		/// Output is UTF-8 without indentation.
		/// </summary>
		private static XmlWriterSettings CreateWriterSettings()
		{
			bool indent = false;
			return new XmlWriterSettings() { Encoding = Encoding.UTF8, Indent = indent };
		}
	}
}
