/*
 * Places each table-of-contents item as a TOCI structure element, nesting TOC sub-lists so that
 * the tree follows the item's Level. PreRender finds the enclosing TOC by walking the area names
 * and works out the level of the last placed item. It then either opens a deeper TOC carrying a
 * Level attribute, or pops stack entries until the level matches.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging
{
	using System.Collections.Generic;
	using System.Linq;
	using GrapeCity.ActiveReports.Core.Export.Pdf.GcPdf.Tags;
	using GrapeCity.ActiveReports.Extensibility.Layout;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.Documents.Pdf;
	using GrapeCity.Documents.Pdf.Spec;
	using GrapeCity.Documents.Pdf.Structure;

	internal class TocItemRenderer : LayoutTagger
	{
		public TocItemRenderer(TaggingState state) : base(state, TagType.TOCI)
		{
		}

		public override void PreRender(ILayoutArea area, Documents.Pdf.Page page, StructElement parentstr = null)
		{
			Stack<NamedArea> tags = BuildAreaStack(area);
			ITocItem toc = area.ContentRange.Owner as ITocItem;
			var root = GetParentTocRoot(page.Doc.StructTreeRoot.Children[0], tags);
			var currentLevel = GetCurrentLevel(root);
			var parent = GetParent(root, (ITocItem)area.ContentRange.Owner, out currentLevel);

			// Example: the last item sat at level 1 and this item is level 2. GetParent returned
			// the last TOCI, so a new Level 2 TOC is nested under it and becomes the parent.
			if (toc.Level > currentLevel)
			{
				var tocparent = SetTocText(page, parent.Title, toc.Level);
				AddContent(parent, tocparent, null);
				parent = tocparent;
			}

			// Each step up one level pops one open entry from PageState.Contents.
			while (currentLevel > toc.Level)
			{
				PopContent(page);
				currentLevel--;
			}

			var str = CreateElement(page, TagKind, GetAreaName(area));
			AddMarkedContent(page, parent, str, area);
		}

		public StructElement GetParent(StructElement tocRoot, ITocItem tocItem, out int currentLevel)
		{
			var parent = tocRoot;
			var level = GetCurrentLevel(tocRoot);
			currentLevel = level;
			// When no TOCI exists yet, one TOC per missing level is added directly under the root,
			// and the last of these becomes the parent.
			if (tocItem.Level > level)
			{
				var last = GetLastTocItem(tocRoot);
				if (last == null)
				{
					while (level != tocItem.Level)
					{
						level++;
						var p = SetTocText(tocRoot.DefaultPage, tocRoot.Title, level);
						AddContent(tocRoot, p, null);
						parent = p;
					}
					currentLevel = level;
				}
				else
				{
					parent = last;
				}
			}
			// Also reached after the loop above, since level then equals the item level. The
			// parent becomes the last nested TOC under the root, or the root itself.
			if (tocItem.Level == level)
			{
				parent = GetSection(tocRoot);
			}
			if (tocItem.Level < level)
			{
				// A shallower item goes under the last nested TOC whose Level equals the item's
				// level.
				parent = GetSection(tocRoot, tocItem.Level);
			}
			return parent;
		}

		private StructElement SetTocText(Documents.Pdf.Page page, string title, int level)
		{
			var toc = CreateElement(page, TagType.TOC, title);
			IPdfDictExt.SetInt(toc.Attrs.Add().Attr, new PdfName("Level"), level, 1);
			return toc;
		}

		private StructElement GetParentTocRoot(StructElement root, Stack<NamedArea> names)
		{
			// Matches one popped name per step against child titles and stops at the first TOC.
			// Returns null when no TOC is met.
			var curr = root;
			StructElement last = null;
			while (names.Count > 0)
			{
				var leaf = names.Pop();
				var str = curr.Children.FirstOrDefault(s => s.Title == leaf.Name);

				if (str?.Type == TagType.TOC.ToString())
				{
					last = str;
					break;
				}
				curr = str;
			}

			return last;
		}

		private StructElement GetSection(StructElement root)
		{
			var elements = GetLastDescendent(root);
			if (elements.Count() > 0)
			{
				return elements.Last();
			}
			return root;
		}

		private StructElement GetSection(StructElement root, int level)
		{
			// Reads Level from each nested TOC's first attribute, defaulting to 1.
			var elements = GetLastDescendent(root).Where(r => IPdfDictExt.GetInt(r.Attrs[0].Attr, new PdfName("Level"), 1) == level);
			if (elements.Count() > 0)
			{
				return elements.Last();
			}
			return root;
		}

		private StructElement GetLastTocItem(StructElement root)
		{
			var elements = GetDescendentTocItem(root);
			if (elements.Count() == 0)
			{
				return null;
			}
			return elements.Last();
		}

		/// <summary>
		/// Collects every nested TOC below root, depth first, descending through TOCI items as
		/// well. TOCI elements themselves are not returned.
		/// </summary>
		private IEnumerable<StructElement> GetLastDescendent(StructElement root)
		{
			var elements = root.Children.Where(r => r.Type == TagType.TOCI.ToString() || r.Type == TagType.TOC.ToString());
			var items = new List<StructElement>();
			foreach (var str in elements)
			{
				if (str.Type == TagType.TOC.ToString())
				{
					items.Add(str);
					items.AddRange(GetLastDescendent(str));
				}
				else if (str.Type == TagType.TOCI.ToString())
				{
					items.AddRange(GetLastDescendent(str));
				}
			}
			return items;
		}

		/// <summary>
		/// Collects every TOCI below root, depth first, descending through nested TOC lists.
		/// </summary>
		private IEnumerable<StructElement> GetDescendentTocItem(StructElement root)
		{
			var elements = root.Children.Where(r => r.Type == TagType.TOC.ToString() || r.Type == TagType.TOCI.ToString());
			var items = new List<StructElement>();
			foreach (var str in elements)
			{
				if (str.Type == TagType.TOC.ToString())
				{
					items.AddRange(GetDescendentTocItem(str));
				}
				else if (str.Type == TagType.TOCI.ToString())
				{
					items.Add(str);
					items.AddRange(GetDescendentTocItem(str));
				}
			}
			return items;
		}
	
		/// <summary>
		/// The level is the Level attribute of the list holding the last TOCI. Items directly under
		/// the root, or in lists without attributes, count as level 1.
		/// </summary>
		private int GetCurrentLevel(StructElement root)
		{
			var elements = GetDescendentTocItem(root);
			if (elements.Count() == 0)
			{
				return 1;
			}
			var last = elements.Last().Parent;
			if (root == last)
			{
				return 1;
			}
			if (last.Attrs.Count == 0)
			{
				return 1;
			}
			return IPdfDictExt.GetInt(last.Attrs[0].Attr, new PdfName("Level"), 1);
		}

		internal void PopContent(Documents.Pdf.Page page)
		{
			var content = PageState.Contents.Pop();
		}
	}
}
