/*
 * Builds the PDF logical structure tree while report layout areas render onto a page. PreRender
 * creates a StructElement titled with the area's name. It finds the parent by matching the area's
 * chain of named ancestors against element titles, starting below the first child of the structure
 * root. It attaches the element and pushes a ContentEntry onto the shared TaggingState stack, and
 * every tag except Sect also opens marked content. PostRender pops the top entry, closing and
 * linking marked ones, so PreRender and PostRender calls must nest exactly like the areas.
 */
using GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging;
using GrapeCity.ActiveReports.Extensibility.Layout.Areas;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.Structure;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using ILayoutArea = GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea;
using ILayoutSection = GrapeCity.ActiveReports.Extensibility.Layout.ILayoutSection;
using GrapeCity.Documents.Pdf.Spec;
using GrapeCity.Documents.Pdf.MarkedContent;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging
{
    /// <summary>
    /// One open tag: Id is the counter value taken when it was pushed, IsMarked tells PostRender
    /// whether a marked-content sequence must be closed, and LayoutArea lets the factory find the
    /// area of an open table.
    /// </summary>
    struct ContentEntry
    {
        public StructElement StructElement;
        public int Id;
        public bool IsMarked;
        public bool IsArtifact;
        public ILayoutArea LayoutArea;
    }
    struct NamedArea
    {
        public ILayoutArea LayoutArea;
        public string Name;
    }

    /// <summary>
    /// Shared by every tagger built with it; the counter supplies marked-content ids and the stack
    /// holds one entry per PreRender not yet matched by a PostRender.
    /// </summary>
    class TaggingState
    {
        public  int PageMarkedContentId;
        public  readonly Stack<ContentEntry> Contents = new Stack<ContentEntry>();
    }
    class LayoutTagger
    {
        protected readonly TaggingState PageState;
        protected readonly GcPdf.Tags.TagType TagKind = GcPdf.Tags.TagType.Div;

        public LayoutTagger(TaggingState state, GcPdf.Tags.TagType type)
        {
            PageState = state;
            TagKind = type;
        }

        public GcPdf.Tags.TagType Type => TagKind;

        public virtual void PreRender(ILayoutArea area, Documents.Pdf.Page page, StructElement parent = null)
        {
            // The top of the returned stack is the outermost named ancestor, which the parent
            // lookup consumes first.
            var leafStack = BuildAreaStack(area);
            // Lookups start at the first child of the structure root, which must already exist.
            StructElement root = page.Doc.StructTreeRoot.Children[0];
            StructElement parentElem = parent ?? FindParentElement(root, leafStack);
            StructElement item = CreateTaggedElement(page, TagKind, GetAreaName(area), new RectangleF(area.Left, area.Top, area.Width, area.Height));
            // Sections only join the tree; every other tag also wraps the drawing that follows in
            // marked content.
            if (item.Type == "Sect")
                AddContent(parentElem, item, area);
            else
                AddMarkedContent(page, parentElem, item, area);
        }

        /// <summary>
        /// Still takes a value from the counter, so marked ids skip those given to unmarked
        /// entries: a section taking 0 leaves the next paragraph with 1.
        /// </summary>
        public void AddContent(StructElement parent, StructElement structElem, ILayoutArea area)
        {
            parent.Children.Add(structElem);
            PageState.Contents.Push(new ContentEntry()
            {
                Id = PageState.PageMarkedContentId++,
                IsMarked=false,
                StructElement = structElem,
                LayoutArea=area
            });

        }


        public void AddMarkedContent(Documents.Pdf.Page page, StructElement parent, StructElement structElem, ILayoutArea area)
        {
            parent.Children.Add(structElem);
            // The counter is read before the post-increment below, so the MCID written here equals
            // the stored Id: with the counter at 3, both are 3 and the counter becomes 4.
            page.Graphics.BeginMarkedContent(new TagMcid(structElem.Type, (PageState.PageMarkedContentId)));
            PageState.Contents.Push(new ContentEntry()
            {
                Id = PageState.PageMarkedContentId++,
                IsMarked= true,
                StructElement = structElem,
                LayoutArea = area
            });
        }

        /// <summary>
        /// Pops the top entry without checking it against layoutArea, relying on strict nesting;
        /// with an empty stack nothing happens.
        /// </summary>
        public virtual void PostRender(ILayoutArea layoutArea, Documents.Pdf.Page page)
        {
            if (PageState.Contents.Count > 0)
            {
                var content = PageState.Contents.Pop();
                if (content.IsMarked)
                {
                    page.Graphics.EndMarkedContent();

                    // The link is added once the sequence is closed, tying the element to the
                    // content drawn under that id.
                    content.StructElement.ContentItems.Add(new McidContentItemLink(content.Id));
                }
            }
        }

        protected static StructElement CreateElement(Documents.Pdf.Page page, GcPdf.Tags.TagType tag, string title)
        {
            return new StructElement(tag.ToString())
            {
                Title = title,
                DefaultPage = page
            };
        }

        protected static StructElement CreateTaggedElement(Documents.Pdf.Page page, GcPdf.Tags.TagType tag, string title, System.Drawing.RectangleF bbox, string altText = null)
        {
            StructElement structElement = new StructElement(tag.ToString())
            {
                Title = title,
                DefaultPage = page
            };
            // Only figures get a Layout attribute with block placement and a bounding box.
            if (tag == GcPdf.Tags.TagType.Figure)
            {
                AttrRevision attrRevision = structElement.Attrs.Add();
                attrRevision.Attr.Set(new PdfName("O"), new PdfName("Layout"));
                attrRevision.Attr.Set(new PdfName("Placement"), new PdfName("Block"));
                // Each edge is divided by 20, flooring left and top and taking the ceiling of
                // right and bottom so the box never shrinks: left 30 and right 95 become 1 and 5.
                attrRevision.Attr.Set(new PdfName("BBox"), new PdfArray(RectangleF.FromLTRB((float)Math.Floor(bbox.Left / 20f), (float)Math.Floor(bbox.Top / 20f), (float)Math.Ceiling(bbox.Right / 20f), (float)Math.Ceiling(bbox.Bottom / 20f))));
                if (!string.IsNullOrEmpty(altText))
                {
                    structElement.AlternateDescription = altText;
                }
            }
            return structElement;
        }

        /// <summary>
        /// Walks from the area up to the root, pushing each non-skipped area's name once; because
        /// the innermost area with a name is pushed first, higher duplicates are dropped and the
        /// outermost distinct name ends up on top.
        /// </summary>
        internal static Stack<NamedArea> BuildAreaStack(ILayoutArea area)
        {
            Stack<NamedArea> stack = new Stack<NamedArea>();
            while (area != null)
            {
                if (!SkipArea(area))
                {
                    string name = GetAreaName(area);
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (stack.All(la => la.Name != name))
                        {
                            stack.Push(new NamedArea()
                            {
                                Name = name,
                                LayoutArea = area
                            });
                        }
                    }
                }
                area = area.Parent;
            }
            return stack;
        }

        /// <summary>
        /// Climbs the parents until one yields a name: body, header and footer sections give Page
        /// plus the page number, with _Header or _Footer appended, so a page 3 header gives
        /// Page3_Header. A TOC item gives its text, and any non-skipped area returns its own Name
        /// even if empty. The result is null only when every area up the chain is skipped.
        /// </summary>
        internal static string GetAreaName(ILayoutArea area)
        {
            while (area != null)
            {
                ILayoutSection some = area as ILayoutSection;
                if (some != null)
                {
                    if (some.SectionType == LayoutPageSectionType.SectionHeader)
                    {
                        return "Page" + area.Page.PageNumber.ToString() + "_Header";
                    }
                    if (some.SectionType == LayoutPageSectionType.SectionFooter)
                    {
                        return "Page" + area.Page.PageNumber.ToString() + "_Footer";
                    }
                    if (some.SectionType == LayoutPageSectionType.SectionBody)
                    {
                        return "Page" + area.Page.PageNumber.ToString();
                    }
                }
                ITocItem tocItem = area.ContentRange?.Owner as ITocItem;
                if (tocItem != null)
                {
                    return tocItem.Text;
                }
                else if (!SkipArea(area))
                {
                    return area.Name;
                }
                area = area.Parent;
            }
            return null;
        }

        /// <summary>
        /// Consumes the stack outermost first, stepping into the child whose title matches each
        /// name, and returns the deepest match reached before the first miss: root itself if the
        /// first name misses, null for an empty stack.
        /// </summary>
        internal static StructElement FindParentElement(StructElement root, Stack<NamedArea> namedLayoutAreaStack)
        {
            if (namedLayoutAreaStack.Count == 0)
            {
                return null;
            }
            StructElement staEl = root;
            while (namedLayoutAreaStack.Count > 0)
            {
                var leaf = namedLayoutAreaStack.Pop();
                var result = staEl.Children.FirstOrDefault(ch => ch.Title == leaf.Name);
                if (result == null)
                {
                    // the second access for tables..
                    if (staEl.Type == GcPdf.Tags.TagType.Table.ToString())
                    {
                        // Table children are rows, so cells are searched one level down and the
                        // first row holding the title wins.
                        foreach (var iter in staEl.Children)
                        {
                            result = iter.Children.FirstOrDefault(ch => ch.Title == leaf.Name);
                            if (result != null)
                                break;
                        }
                    }
                }
                if (result == null)
                {
                    return staEl;
                }
                staEl = result;
            }
            return staEl;
        }

        /// <summary>
        /// Children of a grid are always skipped; otherwise an area with no content range is kept,
        /// while grid cells and areas owned by a fixed page are skipped.
        /// </summary>
        private static bool SkipArea(ILayoutArea area)
        {
            if (area.Parent is IGrid)
            {
                return true;
            }
            if (area.ContentRange == null)
            {
                return false;
            }
            return area is IGridCell || area.ContentRange.Owner is IFixedPage;
        }
    }
}
