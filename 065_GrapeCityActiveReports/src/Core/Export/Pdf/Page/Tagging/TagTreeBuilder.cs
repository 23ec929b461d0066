/*
 * Builds the tagged-PDF structure tree for one document while its pages are drawn. The constructor
 * marks the document as tagged and adds a Document root. Each page keeps a TaggingState whose
 * stack tracks the open structure element and whose counter supplies marked-content ids. PreRender
 * and PostRender push and pop taggers per layout area, and StartTag or BeginArtifact must each be
 * closed by EndTag on the same page.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Export.Pdf.GcPdf.Tags;
using GrapeCity.ActiveReports.Export.Pdf.Settings;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.Annotations;
using GrapeCity.Documents.Pdf.MarkedContent;
using GrapeCity.Documents.Pdf.Spec;
using GrapeCity.Documents.Pdf.Structure;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging
{
	internal sealed class TagTreeBuilder
	{
		private readonly GrapeCity.Documents.Pdf.GcPdfDocument _document;

		private PdfVersion _pdfVersion;

		/// <summary>
		/// _delayContents maps a patch target and page to the element that was open when
		/// AddDelayContent ran.
		/// </summary>
		private readonly ConcurrentDictionary<GrapeCity.Documents.Pdf.Page, TaggingState> _pageStates = new ConcurrentDictionary<GrapeCity.Documents.Pdf.Page, TaggingState>();
		private readonly ConcurrentDictionary<Tuple<PatchTargetId, GrapeCity.Documents.Pdf.Page>, StructElement> _delayContents = new ConcurrentDictionary<Tuple<PatchTargetId, GrapeCity.Documents.Pdf.Page>, StructElement>();

		/// <summary>
		/// Holds one entry per PreRender that passed its filters, including null placeholders, so
		/// PostRender pops in matching order.
		/// </summary>
		private Stack<LayoutTagger> _taggers = new Stack<LayoutTagger>();

		public TagTreeBuilder(GrapeCity.Documents.Pdf.GcPdfDocument doc, PdfVersion pdfVersion)
		{
			_document = doc;
			_document.MarkInfo.Marked = true;
			// FigureTagRenderer reads StructTreeRoot.Children[0], so this element must stay the
			// root's first child.
			_document.StructTreeRoot.Children.Add(new StructElement("Document"));
			_pdfVersion = pdfVersion;

		}

		public void PreRender(ILayoutArea layoutArea, GrapeCity.Documents.Pdf.Page page)
		{
			var owner = layoutArea.ContentRange.Owner;
			// PostRender applies the same filter, which keeps pushes and pops on _taggers
			// balanced.
			if (owner is IListContent || owner is IFixedPage || page.Doc != _document)
			{
				return;
			}
			var pageContent = GetPageState(page);
			// When the area on top of the page stack has the same owner, this area continues it: a
			// null placeholder is pushed and no new element is created.
			if (pageContent.Contents.Count > 0)
			{
				var previousArea = pageContent.Contents.Peek().LayoutArea;
				if (Equals(previousArea?.ContentRange.Owner, layoutArea.ContentRange.Owner))
				{
					_taggers.Push(null!);
					return;
				}
			}

			var tag = TagFactory.Create(layoutArea, pageContent);
			_taggers.Push(tag);
			tag.PreRender(layoutArea, page);
		}

		public void PostRender(ILayoutArea layoutArea, GrapeCity.Documents.Pdf.Page page)
		{
			var owner = layoutArea.ContentRange.Owner;
			if (owner is IListContent || owner is IFixedPage || page.Doc != _document) 
			{
				return;
			}
			// PostRender expects the matching tagger on top of the stack; a PreRender that
			// returned early for the same owner pushed an empty placeholder, which is only popped.
			_taggers.Peek()?.PostRender(layoutArea, page);
			_taggers.Pop();
		}

		private void SetStructTabsOrder(GrapeCity.Documents.Pdf.Page page)
		{
			if (Generation.PdfGenerator.IsModernPdf(_pdfVersion))
			{
                page.AnnotationsTabsOrder = AnnotationsTabsOrder.StructTreeOrder;
			}
		}

		/// <summary>
		/// Only runs when an element with a parent is open. A null title takes the open element's
		/// title, and an annotation without Contents gets that title.
		/// </summary>
		public void AddLink(GrapeCity.Documents.Pdf.Page page, LinkAnnotation linkAnnotation, string? title)
		{
			if (page.Doc != _document)
			{
				return;
			}
			var pageContent = GetPageState(page);
			if (pageContent.Contents.Count == 0)
			{
				return;
			}
			var topLevel = pageContent.Contents.Peek();
			if (topLevel.StructElement?.Parent == null)
			{
				return;
			}
			if (title == null)
			{
				title = topLevel.StructElement.Title;
			}
			var el = new StructElement(TagType.Link.ToString()) { Title = title, DefaultPage = page, };
			if (string.IsNullOrEmpty(linkAnnotation.Contents))
			{
				linkAnnotation.Contents = title;
			}
			el.ContentItems.Add(new ObjrContentItemLink(linkAnnotation));
			topLevel.StructElement.Children.Add(el);
			SetStructTabsOrder(page);
		}

		public void AddInputField(GrapeCity.Documents.Pdf.Page page, WidgetAnnotation widgetAnnotation, string name, RectangleF rect)
		{
			if (page.Doc != _document)
			{
				return;
			}
			var pageContent = GetPageState(page);
			if (pageContent.Contents.Count == 0)
			{
				return;
			}
			var topLevel = pageContent.Contents.Peek();
			if (topLevel.StructElement?.Parent == null)
			{
				return;
			}
			
			var el = new StructElement(TagType.Form.ToString()) { Title = name, DefaultPage = page };
			el.ContentItems.Add(new ObjrContentItemLink(widgetAnnotation));
			// Unlike a link, the Form element goes under the open element's parent, as its
			// sibling.
			topLevel.StructElement.Parent.Children.Add(el);
			SetStructTabsOrder(page);
		}

		public void AddDelayContent(GrapeCity.Documents.Pdf.Page page, PatchTargetId id)
		{
			if (page.Doc != _document)
			{
				return ;
			}
			var pageContent = GetPageState(page);
			if (pageContent.Contents.Count == 0)
			{
				return;
			}
			var topLevel = pageContent.Contents.Peek();
			_delayContents[new Tuple<PatchTargetId, GrapeCity.Documents.Pdf.Page>(id, page)] = topLevel.StructElement;
		}

		/// <summary>
		/// The page stack must not be empty, since Peek throws on an empty stack. L and LI open no
		/// marked content and consume no id: with the counter at 3, StartTag(P) records 3 and moves
		/// it to 4, then StartTag(L) records 4 and leaves it there.
		/// </summary>
		public void StartTag(TagType type, GrapeCity.Documents.Pdf.Page page, RectangleF rect = default(RectangleF), string? alt = null)
		{
			var pageContent = GetPageState(page);
			var parent = pageContent.Contents.Peek().StructElement;
			var current = CreateStructElement(page, type, rect, alt);
			parent.Children.Add(current);
			var isMarked = type != TagType.L && type != TagType.LI;
			if (isMarked)
			{
				page.Graphics.BeginMarkedContent(new TagMcid(current.Type, pageContent.PageMarkedContentId));
			}
			pageContent.Contents.Push(new ContentEntry 
			{ 
				Id = isMarked ? pageContent.PageMarkedContentId++ : pageContent.PageMarkedContentId,
				IsMarked = isMarked,
				StructElement = current
			});
		}

		/// <summary>
		/// A marked entry ends its marked content and links its id to its element, an artifact only
		/// ends its marked content, and any other entry is just popped.
		/// </summary>
		public void EndTag(GrapeCity.Documents.Pdf.Page page)
		{
			var topLevel = GetPageState(page).Contents.Pop();
			if (topLevel.IsMarked)
			{
				page.Graphics.EndMarkedContent();
				topLevel.StructElement.ContentItems.Add(new McidContentItemLink(topLevel.Id));
			}
			else if (topLevel.IsArtifact)
			{
                page.Graphics.EndMarkedContent();
			}
		}

		/// <summary>
		/// Inside marked content no artifact starts; instead an unmarked entry sharing the open
		/// element is pushed, so the matching EndTag only pops it.
		/// </summary>
		public void BeginArtifact(GrapeCity.Documents.Pdf.Page page)
		{
			var pageContent = GetPageState(page);
			if (pageContent.Contents.Peek().IsMarked)
			{
				pageContent.Contents.Push(new ContentEntry() { IsArtifact = false, IsMarked = false, StructElement = pageContent.Contents.Peek().StructElement });
				return;
			}

			var artifact = new TagArtifact();
			pageContent.Contents.Push(new ContentEntry() { IsArtifact = true, IsMarked = false });
			page.Graphics.BeginMarkedContent(artifact);
		}

		/// <summary>
		/// The element recorded by AddDelayContent takes the next id, and content drawn until the
		/// scope is disposed is marked as P with that id. Returns null for another document or an
		/// unregistered id and page.
		/// </summary>
		public IDisposable? DrawDelayContent(GrapeCity.Documents.Pdf.Page page, PatchTargetId id)
		{
			if (page.Doc != _document)
			{
				return null;
			}
			var pageContent = GetPageState(page);
			if (_delayContents.TryGetValue(new Tuple<PatchTargetId, GrapeCity.Documents.Pdf.Page>(id, page), out var el))
			{
				el.ContentItems.Add(new McidContentItemLink(pageContent.PageMarkedContentId));
				page.Graphics.BeginMarkedContent(
					new TagMcid(TagType.P.ToString(), pageContent.PageMarkedContentId++));
				return new DelayContentScope(page);
			}
			return null;
		}

		internal TaggingState GetPageState(GrapeCity.Documents.Pdf.Page page)
		{
            // Stores a new empty state on the first request for a page.
            return !_pageStates.TryGetValue(page, out var content) ? _pageStates[page] = new TaggingState() : content;
		}

		private StructElement CreateStructElement(GrapeCity.Documents.Pdf.Page page, TagType type, RectangleF rect, string? alt = null)
		{
			var elem = new StructElement(type.ToString()) { DefaultPage = page, };
			if (type == TagType.Figure)
			{
				var bbox = elem.Attrs.Add();
				bbox.Attr.Set(new PdfName("O"), new PdfName("Layout"));
				bbox.Attr.Set(new PdfName("Placement"), new PdfName("Block"));
				// Only Figure elements get these attributes and alt text. The bounds are divided
				// by 20, with left and top rounded down and right and bottom rounded up: (30, 45,
				// 100, 50) gives left 1, top 2, right 7, bottom 5.
				bbox.Attr.Set(new PdfName("BBox"),
					new PdfArray(RectangleF.FromLTRB(
						(float) System.Math.Floor(rect.Left / 20), (float) System.Math.Floor(rect.Top / 20),
						(float) System.Math.Ceiling(rect.Right / 20), (float) System.Math.Ceiling(rect.Bottom / 20))));
				if (!string.IsNullOrEmpty(alt))
				{
					elem.AlternateDescription = alt;
				}
			}
			return elem;
		}

		/// <summary>
		/// Disposing ends the marked content that DrawDelayContent began.
		/// </summary>
		private class DelayContentScope : IDisposable
		{
			private readonly GrapeCity.Documents.Pdf.Page _page;
			public DelayContentScope(GrapeCity.Documents.Pdf.Page page)
			{
				_page = page;
			}
			public void Dispose() { _page.Graphics.EndMarkedContent(); }
		}
	}
}
