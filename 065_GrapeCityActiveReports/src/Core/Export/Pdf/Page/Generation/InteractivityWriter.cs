using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.Actions;
using GrapeCity.Documents.Pdf.Annotations;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Generation
{
	/// <summary>
	/// Written from its caller (<see cref="PdfGenerator"/>): writes the report's interactivity into the PDF.
	/// Document map entries become outlines, bookmark jumps and hyperlinks become link annotations on the source
	/// page (tagged through the form writer when one tags the document). Areas arrive in twips with one-based
	/// page numbers. Drill-through, toggles and sorting need a live report and have no PDF form: they are left out.
	/// </summary>
	internal sealed class InteractivityWriter : IInteractivityRenderer, IDisposable
	{
		private const float TwipsPerPoint = 20f;
		private readonly GcPdfDocument _doc;
		private readonly TagTreeBuilder _tags;
		private readonly Dictionary<string, OutlineNode> _outlines = new Dictionary<string, OutlineNode>();

		public InteractivityWriter(GcPdfDocument doc, TagTreeBuilder tags)
		{
			_doc = doc;
			_tags = tags;
		}

		public void AddOutline(string key, string parentKey, int targetPage, RectangleF targetArea, string name)
		{
			var node = new OutlineNode(name, Destination(targetPage, targetArea));
			// A parent not seen yet (or none) puts the entry at the top level.
			if (parentKey != null && _outlines.TryGetValue(parentKey, out var parent))
				parent.Children.Add(node);
			else
				_doc.Outlines.Add(node);
			if (key != null)
				_outlines[key] = node;
		}

		public void AddBookmark(string key, int sourcePage, RectangleF sourceArea, int targetPage, RectangleF targetArea)
		{
			var name = "bm" + _doc.NamedDestinations.Count;
			_doc.NamedDestinations[name] = Destination(targetPage, targetArea);
			AddLink(sourcePage, new LinkAnnotation(ToPoints(sourceArea), new DestinationRef(name)), key);
		}

		public void UrlGoTo(string link, int sourcePage, RectangleF sourceArea)
		{
			AddLink(sourcePage, new LinkAnnotation(ToPoints(sourceArea), new ActionURI(link)), link);
		}

		public void DrillthroughGoTo(string reportName, IDictionary<string, object> parameters, int sourcePage, RectangleF sourceArea) { }

		public void AddToggle(string key, int sourcePage, RectangleF sourceArea) { }

		public void AddSorting(string key, int sourcePage, RectangleF sourceArea) { }

		public void Dispose() => _outlines.Clear();

		private void AddLink(int sourcePage, LinkAnnotation link, string title)
		{
			var page = _doc.Pages[sourcePage - 1];
			page.Annotations.Add(link);
			_tags?.AddLink(page, link, title);
		}

		/// <summary> The target's top, in points from the page bottom as PDF counts. </summary>
		private DestinationXYZ Destination(int targetPage, RectangleF targetArea)
		{
			var page = _doc.Pages[targetPage - 1];
			return new DestinationXYZ(targetPage - 1, page.Size.Height - targetArea.Top / TwipsPerPoint);
		}

		private static RectangleF ToPoints(RectangleF r) =>
			new RectangleF(r.X / TwipsPerPoint, r.Y / TwipsPerPoint, r.Width / TwipsPerPoint, r.Height / TwipsPerPoint);
	}
}
