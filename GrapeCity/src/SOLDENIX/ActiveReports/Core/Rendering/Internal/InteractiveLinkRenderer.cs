/*
 * Passes link, action, toggle, sorting, bookmark and outline requests from page rendering on to an
 * export generator. Each logical page number is first mapped to an output page through the page
 * layout and the booklet page count, and a request is dropped when the mapped page is not
 * positive. Every method checks the generator's interactivity level first: without interactivity
 * nothing is sent, and drillthrough, toggle, sorting, slice and bookmark-target requests also need
 * interactivity areas. Bookmark links are sent at once and also recorded, together with the first
 * transform seen for their source page. RenderBookmarks later matches those records against the
 * ".Bookmarks" metadata, emits outline entries from ".TOC", and clears the records.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class InteractiveLinkRenderer : ILinkCollector, IBookmarkRenderer
	{
		private readonly IGenerator generator;

		private readonly PageLayout pageLayout;

		/// <summary>
		/// Stays 0 until SetBookletPagesCount runs; each page mapping reads whatever value is
		/// current at the time of the call.
		/// </summary>
		private int bookletPagesCount;

		/// <summary>
		/// Maps each bookmark link text to every place it was added from, stored with output page
		/// numbers. RenderBookmarks uses this to pair each source with its destination.
		/// </summary>
		private readonly IDictionary<string, IList<BookmarkTarget>> bookmarkTargets = new Dictionary<string, IList<BookmarkTarget>>();

		/// <summary>
		/// Keyed by logical page number, before mapping. Only the first transform added for a page
		/// is kept, and it is later applied to bookmark destination rectangles on that page.
		/// </summary>
		private readonly IDictionary<int, Matrix3x2> pageTransforms = new Dictionary<int, Matrix3x2>();

		private struct BookmarkTarget
		{
			public readonly int PageNumber;

			public readonly RectangleF Area;

			public BookmarkTarget(int pageNumber, RectangleF area)
			{
				PageNumber = pageNumber;
				Area = area;
			}
		}

		public InteractiveLinkRenderer(IGenerator generator, PageLayout pageLayout)
		{
			this.generator = generator;
			this.pageLayout = pageLayout;
		}

		public void SetBookletPagesCount(int bookletPagesCount)
		{
			this.bookletPagesCount = bookletPagesCount;
		}

		public void AddBookmarkLink(string link, int pageNumber, RectangleF area, Matrix3x2 transform)
		{
			if (generator.InteractivitySupport == InteractivityType.NoInteractivity)
			{
				return;
			}
			// The transform is stored before mapping and even if the page is later dropped,
			// because RenderBookmarks looks it up by the logical page number that the metadata
			// gives.
			if (!pageTransforms.ContainsKey(pageNumber))
			{
				pageTransforms.Add(pageNumber, transform);
			}
			pageNumber = GetActualPageNumber(pageNumber);
			if (pageNumber > 0)
			{
				// The link is sent now and also recorded; repeated links add more targets under
				// the same key.
				generator.BookmarkGoTo(link, pageNumber, area);
				if (!bookmarkTargets.TryGetValue(link, out var value))
				{
					value = new List<BookmarkTarget>();
					bookmarkTargets[link] = value;
				}
				value.Add(new BookmarkTarget(pageNumber, area));
			}
		}

		private int GetActualPageNumber(int pageNumber)
		{
			return pageLayout.GetActualPageNumber(pageNumber, bookletPagesCount);
		}

		public void AddHyperLink(string link, int pageNumber, RectangleF area)
		{
			if (generator.InteractivitySupport != InteractivityType.NoInteractivity)
			{
				pageNumber = GetActualPageNumber(pageNumber);
				if (pageNumber > 0)
				{
					generator.UrlGoTo(link, pageNumber, area);
				}
			}
		}

		public void AddInteractiveLink(int pageNumber, RectangleF area, string[] keys)
		{
			// Both conditions are needed: the areas level alone is not enough unless the generator
			// also implements IInteractiveSupported.
			if (generator.InteractivitySupport == InteractivityType.InteractivityAreas && generator is IInteractiveSupported interactiveSupported)
			{
				pageNumber = GetActualPageNumber(pageNumber);
				if (pageNumber > 0)
				{
					interactiveSupported.AddInteractiveGoTo(pageNumber, area, keys);
				}
			}
		}

		public void AddDrillThroughLink(string reportName, IDictionary<string, object> parameters, int pageNumber, RectangleF area)
		{
			if (generator.InteractivitySupport == InteractivityType.InteractivityAreas)
			{
				pageNumber = GetActualPageNumber(pageNumber);
				if (pageNumber > 0)
				{
					generator.DrillthroughGoTo(reportName, parameters, pageNumber, area);
				}
			}
		}

		public void AddAction(ActionBase action, RectangleF area, int pageNumber, Matrix3x2 transform)
		{
			// When the generator accepts the action itself, nothing more happens. Otherwise, or
			// when it lacks support, the action falls through to handling by type, and the helper
			// methods check interactivity again.
			if (generator is IActionRenderingSupported actionRenderingSupported && generator.InteractivitySupport == InteractivityType.InteractivityAreas && actionRenderingSupported.AddAction(pageNumber, area, action))
			{
				return;
			}
			if (action is BookmarkLinkAction bookmarkLinkAction)
			{
				if (string.IsNullOrEmpty(bookmarkLinkAction.Link))
				{
					return;
				}
				AddBookmarkLink(bookmarkLinkAction.Link, pageNumber, area, transform);
			}
			else if (action is HyperLinkAction hyperLinkAction)
			{
				if (string.IsNullOrEmpty(hyperLinkAction.Link))
				{
					return;
				}
				AddHyperLink(hyperLinkAction.Link, pageNumber, area);
			}
			else if (action is DrillthroughAction drillthroughAction)
			{
				if (string.IsNullOrEmpty(drillthroughAction.ReportName))
				{
					return;
				}
				// Parameters that are omitted or have no name are skipped; when names repeat, the
				// last value wins.
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				DrillthroughParameter[] parameters = drillthroughAction.Parameters;
				foreach (DrillthroughParameter drillthroughParameter in parameters)
				{
					if (!drillthroughParameter.Omit && !string.IsNullOrEmpty(drillthroughParameter.Name))
					{
						dictionary[drillthroughParameter.Name] = drillthroughParameter.Value;
					}
				}
				AddDrillThroughLink(drillthroughAction.ReportName, dictionary, pageNumber, area);
			}
			else if (action is SliceAction sliceAction && sliceAction.Slicers.Length != 0)
			{
				// Builds one key per slicer, in slicer order.
				string[] keys = sliceAction.Slicers.Select((SlicerActionValue slicer) => slicer.GenerateActionKey().ToString()).ToArray();
				AddInteractiveLink(pageNumber, area, keys);
			}
		}

		public void FinishLinks()
		{
			if (generator.InteractivitySupport != InteractivityType.NoInteractivity)
			{
				generator.FinishLinks();
			}
		}

		public void AddToggle(string toggle, int pageNumber, RectangleF area)
		{
			if (generator.InteractivitySupport == InteractivityType.InteractivityAreas)
			{
				pageNumber = GetActualPageNumber(pageNumber);
				if (pageNumber > 0)
				{
					generator.AddToggle(toggle, pageNumber, area);
				}
			}
		}

		public void AddSorting(string sorting, int pageNumber, RectangleF area)
		{
			if (generator.InteractivitySupport == InteractivityType.InteractivityAreas)
			{
				pageNumber = GetActualPageNumber(pageNumber);
				if (pageNumber > 0)
				{
					generator.AddSorting(sorting, pageNumber, area);
				}
			}
		}

		public void RenderBookmarks(IMetadataDictionary metadata)
		{
			if (generator.InteractivitySupport == InteractivityType.NoInteractivity)
			{
				return;
			}
			if (metadata == null)
			{
				// Recorded targets are discarded on every exit path, so the next call starts
				// empty.
				bookmarkTargets.Clear();
				return;
			}
			// The outline is rendered even when no ".Bookmarks" entry exists.
			if (metadata[".TOC"] is IMetadataDictionary toc)
			{
				RenderOutline(toc);
			}
			IMetadataDictionary metadataDictionary = metadata[".Bookmarks"] as IMetadataDictionary;
			if (metadataDictionary == null)
			{
				bookmarkTargets.Clear();
				return;
			}
			foreach (KeyValuePair<string, IList<BookmarkTarget>> item in bookmarkTargets)
			{
				IMetadataDictionaryEntry metadataDictionaryEntry = metadataDictionary[item.Key];
				if (metadataDictionaryEntry == null)
				{
					// Links with no matching metadata entry produce no bookmark, but they are
					// still cleared at the end.
					continue;
				}
				// The destination's logical page selects the transform, and its mapped page is the
				// output page. For example, a destination on logical page 3 uses the transform
				// recorded for page 3, if there is one.
				int pageNumber = metadataDictionaryEntry.LayoutArea.Page.PageNumber;
				int num = GetActualPageNumber(pageNumber);
				if (num > 0)
				{
					RectangleF c = new RectangleF(metadataDictionaryEntry.LayoutArea.Left, metadataDictionaryEntry.LayoutArea.Top, metadataDictionaryEntry.LayoutArea.Width, metadataDictionaryEntry.LayoutArea.Height);
					// If no bookmark link was added from that logical page, the rectangle is used
					// untransformed.
					if (pageTransforms.TryGetValue(pageNumber, out var value))
					{
						c = MatrixEx.Apply(value, c);
					}
					foreach (BookmarkTarget item2 in item.Value)
					{
						generator.AddBookmark(item.Key, item2.PageNumber, item2.Area, num, c);
					}
				}
			}
			bookmarkTargets.Clear();
		}

		/// <summary>
		/// Walks the TOC depth first, passing the containing dictionary's ID as the parent, and
		/// brackets each entry's children between StartOutline and EndOutline. An entry with no
		/// layout area, or with a page that maps to a non-positive number, is skipped together with
		/// its whole subtree.
		/// </summary>
		private void RenderOutline(IMetadataDictionary dictionary)
		{
			foreach (IMetadataDictionaryEntry item in dictionary)
			{
				if (item == null || item.LayoutArea == null)
				{
					continue;
				}
				int num = GetActualPageNumber(item.LayoutArea.Page.PageNumber);
				if (num > 0)
				{
					RectangleF c = new RectangleF(item.LayoutArea.Left, item.LayoutArea.Top, item.LayoutArea.Width, item.LayoutArea.Height);
					generator.StartOutline(item.ID, dictionary.ID, num, c, item.Name);
					if (item is IMetadataDictionary child)
					{
						RenderOutline(child);
					}
					generator.EndOutline(item.ID);
				}
			}
		}

		public void AddBookmark(string bookmark, int pageNumber, RectangleF area)
		{
			// Forwards only when the generator implements IBookmarkRenderer and supports
			// interactivity areas.
			if (generator is IBookmarkRenderer bookmarkRenderer && generator.InteractivitySupport == InteractivityType.InteractivityAreas)
			{
				pageNumber = GetActualPageNumber(pageNumber);
				if (pageNumber > 0)
				{
					bookmarkRenderer.AddBookmark(bookmark, pageNumber, area);
				}
			}
		}
	}
}
