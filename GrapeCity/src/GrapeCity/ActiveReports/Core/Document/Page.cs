/*
 * A report page: an ordered list of canvas drawing items plus the page size, margins, bookmarks,
 * fonts, annotations and evaluation-banner state. It reads and writes itself in a per-page binary
 * layout through Save and Load, and through the nested BinaryPersister used by a pages collection.
 * MergeInto attaches a page to a collection: it moves the page's resources into the collection's
 * shared manager, rewrites font indexes against the shared font table, and then sets Pages. After
 * that, Dispose and Clear leave the shared resources and fonts alone. Text search keeps a cursor
 * index on the page that SearchInit, SearchText and ClearTextSelection all use. Render replays the
 * items in order, then the evaluation items when the page is flagged.
 */
using GrapeCity.Documents.Imaging;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.ZLib;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Annotations;
using GrapeCity.ActiveReports.Core.Document.Support;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Core.Document
{
    public class Page : IDisposable, ICloneable, ICanvasItemsModifier
    {
        private bool _disposed;
        /// <summary>
        /// Stored in inches whatever Units is set to. Width and Height convert through DeviceInfo,
        /// and the constructor sets 8.5 by 11.
        /// </summary>
        private SizeF _sizePage = SizeF.Empty;
        private Margins _margins;
        private CanvasItemCollection _canvasItems;
        private ArrayList _bookmarks;
        private ObjectTag _objTag;
        private Guid _aGuid;
        private short _fileVersion;
        private bool _compress;
        private bool _compressed;
        /// <summary>
        /// Search cursor into _canvasItems. -1 means no search is running, so SearchText calls
        /// SearchInit first. The field starts at 0, not -1, on a new page.
        /// </summary>
        private int _searchCanvasItemsIndex;
        /// <summary>
        /// These four sizes are added to the record stream length to form the DWORD page size that
        /// Save writes first. A 1000-byte stream gives 1000 + 16 + 16 + 4 + 128 = 1164.
        /// </summary>
        private const short NGuidSize = 16;
        private const short NVersionSize = 16;
        private const short NPageDimensionSize = 4;
        private const short NFudgeSize = 128;// for storing an extra ptr to the next page
        private ResourceManager _resources;
        private IPagesCollection<Page> _pages;
        private EvaluationMessageInfo _evalMessageInfo;
        /// <summary>
        /// Load accepts either signature GUID and throws on anything else. Save always writes
        /// AGuidV2.
        /// </summary>
        private static readonly Guid AGuidV1 = new Guid(0x92182370, 0x531, 0x11d1, 0xa9, 0x2f, 0x0, 0x60, 0x8, 0x1c, 0x43, 0xd9);
        private static readonly Guid AGuidV2 = new Guid(0x14f800, 0x74b1, 0x46a7,
            0x90, 0x60, 0xdd, 0xd9, 0x65, 0x33, 0x06, 0xf9);

        /// <summary>
        /// Record format version that Save writes. Save and Load use bit 0x8000 of the written
        /// value as the zlib-compression flag.
        /// </summary>
        private const short NVersion = 0xC;

        private PageOrientation _orientation = PageOrientation.Default;
        private AnnotationCollection _annotations;
        private FontsCollection _fonts;
        /// <summary>
        /// Used only as the third format argument of the evaluation message template in
        /// BuildEvalMessage.
        /// </summary>
        private string SalesEmail = "sales@vendor.example"; // For evaluation message only

        //evaluation message
        private CanvasItemCollection _evaluationItems;
        private UserPreferences _userPreferences;
        private RenderState _state;

        /// <summary>
        /// A new Guid per constructor, exposed as Identifier. BinaryPersister writes and restores
        /// it, and RefreshPageInTheCache looks the page up by it.
        /// </summary>
        private Guid _innerIndex = Guid.Empty;

        /// <summary>
        /// Every unit conversion on the page (Width, Height, the annotation rectangle) goes through
        /// this, so an override changes all of them together.
        /// </summary>
        protected internal virtual DeviceInfo DeviceInfo { get; } = DeviceInfo.Default;

        public AnnotationCollection Annotations
        {
            // Created on first access with a page rectangle in pixels computed from the inch size.
            // Both Load paths read annotations through this getter, so loaded annotations land in
            // this lazily created collection.
            get
            {
                if (_annotations == null)
                {
                    _annotations = new AnnotationCollection
                                       {
                                           PageRect =
                                               new RectangleF(0, 0,
                                                              this.DeviceInfo.ConvertInchesToUnitsY(Units.Pixels, this._sizePage.Width),
                                                              this.DeviceInfo.ConvertInchesToUnitsY(Units.Pixels, this._sizePage.Height))
                                       };
                }
                return _annotations;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets a collection of fonts available on the page
        /// </summary>
        public FontsCollection Fonts
        {
            get
            {
                // Never returns null, because the getter creates an empty collection on demand.
                // SelectFont items hold indexes into this collection, which is why
                // RemapFontIndexes rewrites them when the collection is swapped for a shared one.
                if (_fonts == null)
                {
                    _fonts = new FontsCollection();
                }
                return _fonts;
            }
            set
            {
                _fonts = value;
            }
        }
        /// <summary>
        /// Assembles collection of the evaluation watermark non-removable CanvasItems
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public CanvasItemCollection EvalItems
        {
            // Returns null on a non-evaluation page that never built the collection. On an
            // evaluation page the first read builds it.
            get
            {
                if (IsEval)
                {
                    if (_evaluationItems == null)
                        SetEvalItemsCollection();
                }
                return _evaluationItems;
            }
        }

        /// <summary>
        /// Builds the watermark sequence: reset, red colour, a 9-point watermark font appended to
        /// Fonts, left alignment, the message text at EvaluationBounds, and reset. Surrounding the
        /// sequence with ResetContext matches what Overlay does to keep later items' font settings
        /// intact. Each call replaces the collection and adds the font to Fonts again.
        /// </summary>
        internal void SetEvalItemsCollection()
        {
            if (!IsEval) return;
            var FontName = global::GrapeCity.ActiveReports.Core.Document.Resources.WatermarkFont;
            _evaluationItems = new CanvasItemCollection(this);
            _evaluationItems.Add(new ResetContext());
            _evaluationItems.Add(new ForeColor(System.Drawing.Color.Red));
            // The index returned by Fonts.Add is narrowed to short because SelectFont stores a
            // short index.
            var fontIndex = (short)Fonts.Add(new Font(FontName, 9F));
            _evaluationItems.Add(new SelectFont(fontIndex));
            _evaluationItems.Add(new Align(TextAlignment.Left));

            _evaluationItems.Add(new DrawText2(EvaluationMessage,
                                              EvaluationBounds.Left,
                                              EvaluationBounds.Top,
                                              EvaluationBounds.Width,
                                              EvaluationBounds.Height));
            _evaluationItems.Add(new ResetContext());
        }

        /// <summary>
        /// Holds the version last read from or written to a page record, including the compression
        /// bit. Save reuses it when writing annotations, and Load does the same when reading them.
        /// </summary>
        private short _nVersion = NVersion;

        /// <summary>
        /// Height of one message line in inches. Save multiplies it by the line count, so a
        /// three-line message gets 1.5 inches.
        /// </summary>
        private const float EvaluationStringHeight = 0.5F; //in UI in inches

        #region Public methods

        /// <summary>
        /// Default page: Letter size in inches, 1-inch margins, an empty item list, and Units set
        /// to Inches. The default EvaluationMessageInfo has Level None, so IsEval starts false.
        /// </summary>
        public Page()
        {
            _innerIndex = Guid.NewGuid();
            _sizePage.Width = 8.5F;
            _sizePage.Height = 11.0F;

            _margins = new Margins(1.0F, 1.0F, 1.0F, 1.0F);

            _canvasItems = new CanvasItemCollection(this);
            _bookmarks = new ArrayList();
            _orientation = PageOrientation.Default;
            _objTag = new ObjectTag();
            Units = Units.Inches;

            _evalMessageInfo = new EvaluationMessageInfo();
        }

        /// <summary>
        /// Standard dispose pattern. The finalizer call is suppressed because Dispose(true) has
        /// already released the managed members.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FillCloneCore(Page clone)
        {
            var count = 0;
            foreach (var item in _canvasItems)
            {
                if (item is ResourcedCanvasItem)
                    count++;
            }
            clone._resources = new ResourceManager();

            if (_evaluationItems != null)
            {
                clone._evaluationItems = new CanvasItemCollection(clone);
                foreach (CanvasItem item in _evaluationItems)
                {
                    clone._evaluationItems.Add(item.Clone());
                }
            }

            // The clone's item collection comes from its constructor, so the cloned items are
            // appended to whatever it already holds.
            if (_canvasItems != null)
            {
                foreach (CanvasItem item in _canvasItems)
                {
                    var resourced = item as ResourcedCanvasItem;
                    if (resourced != null)
                    {
                        clone._canvasItems.Add((CanvasItem)resourced.Clone(clone.Resources));
                    }
                    else
                    {
                        clone._canvasItems.Add(item.Clone());
                    }
                }
            }

            // Only the list is new. Source and clone share the same Bookmark objects.
            clone._bookmarks = new ArrayList(_bookmarks);
            clone._compress = _compress;
            // EvaluationMessageInfo is a struct, so Level and Bounds are copied by value. The
            // Message array reference is shared.
            clone._evalMessageInfo = this._evalMessageInfo;
            clone._fileVersion = this._fileVersion;
            clone._aGuid = this._aGuid;
            clone._margins = _margins.Clone() as Margins;
            clone._searchCanvasItemsIndex = this._searchCanvasItemsIndex;
            clone._nVersion = this._nVersion;
            clone._objTag = _objTag.Clone() as ObjectTag;
            clone._orientation = this._orientation;
            // The new collection receives the same font objects through IList.Add. It is a new
            // list, not new fonts.
            if (this._fonts != null)
            {
                clone._fonts = new FontsCollection();
                foreach (object item in _fonts)
                {
                    ((IList)clone._fonts).Add(item);
                }
            }
            clone._sizePage = new SizeF(this._sizePage.Width, this._sizePage.Height);
        }

        /// <summary>
        /// Creates a default Page and overwrites its state with FillCloneCore, so the result is
        /// always a plain Page, even when called on a subclass that does not override this method.
        /// </summary>
        public virtual object Clone()
        {
            var clone = new Page();

            FillCloneCore(clone);

            return clone;
        }
        #endregion

        /// <summary>
        /// An attached page shares the collection's ResourceManager, so the manager is disposed
        /// only when Pages is null. Fonts are not touched here. Calling this a second time does
        /// nothing because of _disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_canvasItems != null)
                    {
                        _canvasItems.Dispose();
                        _canvasItems = null;
                    }
                    if (_resources != null)
                    {//Collection always sharing one Resources
                        if (Pages == null)
                        {
                            _resources.Dispose();
                            _resources = null;
                        }
                    }
                    if (_bookmarks != null)
                    {
                        _bookmarks.Clear();
                        _bookmarks = null;
                    }
                    if (_margins != null)
                    {
                        _margins = null;
                    }
                    if (_objTag != null)
                    {
                        _objTag.ClearTag();
                        _objTag = null;
                    }
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Compares items pairwise by their ToString text, up to the shorter count, and returns the
        /// first index that differs. For items A,B,C against A,X the result is 1. A difference at
        /// index 0 and no difference at all both return 0.
        /// </summary>
        internal int GetDiffIndex(Page pageInput)
        {
            var diff = 0;
            var ourCount = _canvasItems.Count;
            var theirCount = pageInput._canvasItems.Count;

            for (int i = 0; i < ourCount && i < theirCount; i++)
            {
                var item1 = _canvasItems[i];
                var item2 = pageInput._canvasItems[i];

                var str1 = item1.ToString();
                var str2 = item2.ToString();
                if (str1.CompareTo(str2) != 0)
                {
                    diff = i;
                    break;
                }
            }

            return diff;
        }

        /// <summary>
        /// Folds this page's fonts into a shared collection and rewrites each SelectFont item
        /// through the index map returned by Merge. If the map is {2, 0}, index 0 becomes 2, index
        /// 1 becomes 0, and index 5 stays 5 because it lies outside the map. When Merge returns
        /// null, the page keeps its own Fonts.
        /// </summary>
        internal void RemapFontIndexes(FontsCollection fontsPages)
        {
            if (Fonts == fontsPages)
            {
                return;
            }
            if (Fonts == null)
            {
                Fonts = fontsPages;
                return;
            }
            if (fontsPages == null)
            {
                return;
            }
            short[] remapIndexes = fontsPages.Merge(Fonts);
            if (remapIndexes == null)
            {
                return;
            }
            foreach (CanvasItem item in _canvasItems)
            {
                if (CanvasType.SelectFont == item.Type)
                {
                    var fontItem = (SelectFont)item;
                    if (remapIndexes.Length > fontItem.FontIndex)
                    {
                        fontItem.FontIndex = remapIndexes[fontItem.FontIndex];
                    }
                }
            }
            //shared resources 
            Fonts = fontsPages;
        }

        /// <summary>
        /// Merge resources manager
        /// </summary>
        internal void MergeResourcesInto(ResourceManager pagesResources)
        {
            if (_resources == pagesResources)
            {
                return;
            }
            if (pagesResources == null)
            {
                return;
            }

            if (_resources == null)
            {
                _resources = pagesResources;
                return;
            }

            for (int i = 0; i < CanvasItemsInternal.Count; i++)
            {
                var resourced = CanvasItemsInternal[i] as ResourcedCanvasItem;
                if (resourced != null)
                {
                    // The clone is taken before the resource is removed from the old manager.
                    var newItem = resourced.Clone(pagesResources);
                    CanvasItemsInternal[i] = (CanvasItem)newItem;
                    _resources.Remove(resourced.Resource);
                }
            }

            _resources = pagesResources;
        }

        /// <summary>
        /// Add new bookmark.
        /// </summary>
        public int AddBookmark(Bookmark theBookmark)
        {
            return _bookmarks.Add(theBookmark);
        }

        /// <summary>
        /// Clears the highlight on the item under the cursor, if the cursor is in range. It then
        /// sets the cursor to -1 so the next SearchText restarts through SearchInit.
        /// </summary>
        internal void ClearTextSelection()
        {
            if (_searchCanvasItemsIndex > -1)
            {
                if (_searchCanvasItemsIndex < _canvasItems.Count)
                {
                    var item = _canvasItems[_searchCanvasItemsIndex];
                    if (item != null)
                        item.ClearTextSelection();
                }
            }
            _searchCanvasItemsIndex = -1;
        }

        /// <summary>
        /// Places the cursor on the first item, or on the last item for a reverse search, and
        /// resets that item's own search state. An empty or missing list leaves the cursor
        /// unchanged.
        /// </summary>
        internal void SearchInit(bool reverse)
        {
            if ((_canvasItems == null) || (_canvasItems.Count == 0))
            {
                return;
            }
            if (reverse == false)
            {
                _searchCanvasItemsIndex = 0;
            }
            else
            {
                _searchCanvasItemsIndex = _canvasItems.Count - 1;
            }
            var searchItem = _canvasItems[_searchCanvasItemsIndex];
            if (searchItem != null)
                searchItem.SearchInit(reverse);
        }

        /// <summary>
        /// Resumes from the cursor. It tests the current item, then on a miss steps one item
        /// forward or back and initializes the next searchable item. On a hit it sets offset from
        /// the item's PageOffset and leaves the cursor on that item, so the next call continues
        /// inside it. With three items, searching forward from 0 with a match in item 2, it returns
        /// true with the cursor at 2.
        /// </summary>
        internal bool SearchText(string strSearchString, bool matchWholeWord, bool matchCase, bool reverse, ref float offset)
        {
            if ((_canvasItems == null) || (_canvasItems.Count == 0))
            {
                return false;
            }
            if (-1 == _searchCanvasItemsIndex)
            {
                SearchInit(reverse);
            }
            var count = _canvasItems.Count;

            var searchItem = _canvasItems[_searchCanvasItemsIndex];
            // Forward search runs while the cursor is below count. Reverse search runs while it is
            // zero or above.
            while (((reverse == false) && (_searchCanvasItemsIndex < count)) ||
                   ((reverse == true) && (_searchCanvasItemsIndex >= 0)))
            {
                // A null item is skipped; the index advances on every pass.
                if (searchItem != null)
                {
                    if (searchItem.IsTextSearchable &&
                        searchItem.SearchText(strSearchString, matchWholeWord, matchCase, reverse))
                    {
                        offset = searchItem.PageOffset();
                        return true; //found and done
                    }
                }
                //keep looking no match
                if (reverse == false)
                {
                    _searchCanvasItemsIndex++;
                }
                else
                {
                    _searchCanvasItemsIndex--;
                }
                // After the last step the cursor is out of range. The bounds check avoids indexing
                // past the list, and the loop condition then ends the search.
                if ((-1 < _searchCanvasItemsIndex) && (_searchCanvasItemsIndex < count))
                {
                    searchItem = _canvasItems[_searchCanvasItemsIndex];
                    if ((searchItem != null) && (searchItem.IsTextSearchable))
                    {
                        searchItem.SearchInit(reverse);
                    }
                }
            }
            // Once the items are exhausted the cursor becomes 0, not -1, so a later call resumes
            // at item 0 without going through SearchInit.
            _searchCanvasItemsIndex = 0;
            return false;
        }

        /// <summary>
        /// Starts from the first item's bounds and unites each further item's bounds with it, so
        /// the result takes the smallest left and top and the largest right and bottom. Item types
        /// without bounds are skipped.
        /// </summary>
        internal RectangleF CalculateBounds()
        {
            var rect = RectangleF.Empty;
            var first = true;
            foreach (var item in _canvasItems)
            {
                RectangleF newRect;
                switch (item.Type)
                {
                    case CanvasType.DrawText:
                        newRect = ((DrawText)item).Bounds;
                        break;

                    case CanvasType.DrawText2:
                        newRect = ((DrawText2)item).Bounds;
                        break;

                    case CanvasType.DrawTextLink:
                        newRect = ((DrawTextLink)item).Bounds;
                        break;

                    case CanvasType.IntersectClip:
                        newRect = ((IntersectClip)item).Rectangle;
                        break;

                    case CanvasType.EnhMeta:
                        newRect = ((EnhMeta)item).Bounds;
                        break;

                    case CanvasType.EnhMetaLink:
                        newRect = ((EnhMetaLink)item).Bounds;
                        break;

                    case CanvasType.JPEG:
                        newRect = ((JPEGImage)item).Bounds;
                        break;

                    case CanvasType.JPEGLink:
                        newRect = ((JPEGLink)item).Bounds;
                        break;

                    case CanvasType.PING:
                        newRect = ((PngImage)item).Bounds;
                        break;

                    case CanvasType.PINGLink:
                        newRect = ((PngLink)item).Bounds;
                        break;

                    case CanvasType.GIF:
                        newRect = ((GifImage)item).Bounds;
                        break;

                    case CanvasType.GIFLink:
                        newRect = ((GifLink)item).Bounds;
                        break;

                    case CanvasType.Rect:
                        newRect = ((Rect)item).Bounds;
                        break;

                    case CanvasType.FillRect:
                        newRect = ((FillRect)item).Bounds;
                        break;

                    default:
                        continue;
                }
                // Two items at (0,0,1,1) and (2,3,1,1) give (0,0,3,4). A page with no bounded
                // items returns RectangleF.Empty. Clip rectangles from IntersectClip count like
                // drawn bounds.
                rect = first ? newRect : RectangleF.Union(rect, newRect);
                first = false;
            }
            return rect;
        }

        /// <summary>
        /// Passes the same shift to every item's own Offset. The page size and margins stay as they
        /// are.
        /// </summary>
        internal void Offset(float x, float y)
        {
            foreach (var item in _canvasItems)
            {
                item.Offset(x, y);
            }
        }

#pragma warning disable CA1859 // Use concrete types when possible for improved performance
        /// <summary>
        /// Writes resource data first, then every canvas item, all in the given version, and
        /// remembers that version in _fileVersion. Only resources not yet counted in savedResources
        /// get their data written. Unlike Save, it adds no header, evaluation filtering or
        /// compression. The stream is rewound so the caller can read it at once.
        /// </summary>
        internal MemoryStream CreateCanvasItemStream(short fileVersion, IDictionary<int, int> savedResources)
#pragma warning restore CA1859 // Use concrete types when possible for improved performance
        {
            //serialize the entire page except the size as a stream.
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream, Encoding.Unicode);

            _fileVersion = fileVersion;
            SaveResources2Stream(_fileVersion, writer, savedResources);
            for (var i = 0; i < _canvasItems.Count; i++)
                _canvasItems[i].Write(writer, _fileVersion);

            stream.Position = 0; //read from the start
            return stream;
        }

        /// <summary>
        /// Reads at most size bytes, clamped by ReadBytesBounded, and parses them as records.
        /// Whether they are decompressed depends on _compressed as set by the last Load.
        /// </summary>
        internal void ReadCanvasStream(BinaryReader reader, int size, IImageConverterService imageConverterService)
        {
            // the number of bytes to read is 'size'
            var raw = ReadBytesBounded(reader, size);

            //create the memory stream on whatever we just read
            CreateCanvasRecords(new MemoryStream(raw), imageConverterService);
        }

        /// <summary>
        /// Writes, in order: the page size DWORD, the owned and referenced resource id lists (only
        /// when the version is above 3), the GUID, the version short, the uncompressed length, the
        /// compressed length when compressing, the page size, the margins, the record bytes, the
        /// object tag, and the tagged records ending with a 0 type. Load reads the same order,
        /// except the size DWORD, which its callers handle.
        /// </summary>
        internal bool Save(BinaryWriter writer, short fileVersion, IDictionary<int, int> savedResources)
        {
            // Formats before 3 have no evaluation record, so the banner is baked in as canvas
            // items and removed again at the end of Save. On an 8.5 by 11 inch page this places it
            // at left 1, top 10, width 6.5.
            if (IsEval && (fileVersion < 3))
            {
                var msg = BuildEvalMessage();
                var height = msg.Length * EvaluationStringHeight;
                CopyrightOld(msg, 1.0F, _sizePage.Height - 1.0F,
                             _sizePage.Width - 2.0F, height);
            }
            var resourcesToLoadLater = new List<int>();
            var resourcesInUse = new List<int>();
            var stream = new MemoryStream();
            var recordWriter = new BinaryWriter(stream, Encoding.Unicode);
            // Resource data is embedded only when the version is above 3. savedResources is shared
            // across pages, so each resource's data is written once. Later pages list the id as
            // referenced instead.
            if (fileVersion > 3)
            {
                SaveResources2Stream(fileVersion, recordWriter, savedResources, resourcesToLoadLater, resourcesInUse);
            }
            var items = _canvasItems.AsEnumerable();
            if (fileVersion < 3)
            {
                items = FilterItemsForRdfFormat20(items);
            }
            foreach (var item in items)
            {
                item.Write(recordWriter, fileVersion);
            }
            // The size covers the record stream plus the fixed header sizes, even though
            // compression may shrink what is written later.
            uint pageSize = (uint)(stream.Length + NGuidSize + NVersionSize + NPageDimensionSize + NFudgeSize);
            //Write a DWORD as the page size
            writer.Write(pageSize);
            if (fileVersion > 3)
            {
                writer.Write(resourcesToLoadLater.Count);
                foreach (var id in resourcesToLoadLater)
                {
                    writer.Write(id);
                }
                writer.Write(resourcesInUse.Count);
                foreach (var id in resourcesInUse)
                {
                    writer.Write(id);
                }
            }
            //Write a guid secret signature
            GuidSerializer.Save(writer, AGuidV2);

            _nVersion = NVersion;
            var temp = (long)_nVersion;
            // With compression on, the written version is 0x0C with bit 0x8000 set, the bit that
            // Load tests to set _compressed.
            if (_compress)
            {
                const long Zlib = 0x8000;
                temp = temp | Zlib;
                _nVersion = (short)temp;
            }

            writer.Write(_nVersion);

            //write length of the stream
            writer.Write((uint)stream.Length);

            //ZLib compression
            if (_compress)
            {
                // Compress returns a new stream that holds the compressed records, and its length
                // is written so Load knows how many bytes to read.
                stream = stream.Compress();
                var x = (int)stream.Length;
                writer.Write(x);
            }

            // Formats before 3 store the size as integer twips. Later formats store float inches.
            if (fileVersion < 3)
            {
                writer.Write(Globals.InchesToTwipsX(_sizePage.Width));
                writer.Write(Globals.InchesToTwipsY(_sizePage.Height));
            }
            else
            {
                writer.Write(_sizePage.Width);
                writer.Write(_sizePage.Height);
            }
            _margins.Save(writer, fileVersion);
            writer.Write(stream.ToArray());

            stream.Close();
            recordWriter.Close();

            _objTag.Save(writer, fileVersion);

            // save the bookmarks
            const short BookmarksType = (short)2;
            short value;
            value = BookmarksType;
            // Bookmark records exist only for versions above 2. Each bookmark is written with the
            // fixed version 161, and that value is also written once so Load can pass it to
            // Bookmark.Load.
            if (fileVersion > 2)
            {
                writer.Write(value);
                int count = _bookmarks.Count;
                writer.Write(count);
                writer.Write((short)161);
                for (var i = 0; i < count; i++)
                {
                    ((Bookmark)_bookmarks[i]).Save(writer, 161);//Version
                }
            }
            // save the Orientation of the page
            const short orientationType = 1;
            value = orientationType;
            writer.Write(value);
            writer.Write((int)_orientation);
            if (_annotations != null)
            {
                const short annotationsType = 3;
                value = annotationsType;
                writer.Write(value);
                // Annotations use _nVersion, which may carry the compression bit. Load reads them
                // with the version short it read from the same record, so the two values match.
                _annotations.Save(writer, _nVersion);
            }
            // Only versions above 6 carry the evaluation record: a flag, the message lines joined
            // with ';', and the four bounds floats. Load splits the text on ';' again.
            if (IsEval && (fileVersion > 6))
            {
                const short evaltype = 4;
                value = evaltype;
                writer.Write(value);
                writer.Write(IsEval);
                writer.Write(String.Join(";", _evalMessageInfo.Message));
                writer.Write(_evalMessageInfo.Bounds.Left);
                writer.Write(_evalMessageInfo.Bounds.Top);
                writer.Write(_evalMessageInfo.Bounds.Width);
                writer.Write(_evalMessageInfo.Bounds.Height);
            }

            //store EndOfData
            const short endOfData = 0;
            value = endOfData;
            // A type of 0 ends the do/while loop in Load.
            writer.Write(value); //0 is the end of data marker

            //slice copytight items for version less than 3(Core.Document.Pages.Format20)
            if (IsEval && (fileVersion < 3))
            {
                var slice = false;
                for (var i = _canvasItems.Count - 1; i >= 0; --i)
                {
                    var ci = _canvasItems[i];
                    if (ci is EvaluationEnd)
                        slice = true;
                    if (slice)
                        _canvasItems.RemoveAt(i);
                    if (ci is EvaluationStart)
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Converts a WrapModeItem into the older WordWrap item (WordWrap maps to WordWrapOn,
        /// anything else to WordWrapOff) and drops every type ordered after Table, the last type
        /// that writes a version 2 form. This depends on CanvasType ordering older types first.
        /// </summary>
        internal IEnumerable<CanvasItem> FilterItemsForRdfFormat20(IEnumerable<CanvasItem> items)
        {
            foreach (var item in items)
            {
                if (item.Type == CanvasType.WrapMode)
                {
                    var wordWrap = (WrapModeItem)item;
                    var newMode = wordWrap.Mode == WrapMode.WordWrap
                        ? CanvasType.WordWrapOn
                        : CanvasType.WordWrapOff;
                    yield return new WordWrap(newMode);
                }
                else if (item.Type <= CanvasType.Table)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Reads one page record into this page, replacing its canvas items. Bookmarks are replaced
        /// only if a bookmark record is present. Returns false when the object tag fails to load,
        /// and throws on a bad signature or an unknown record without a length.
        /// </summary>
        internal bool Load(BinaryReader reader, short fileVersion, IImageConverterService imageConverterService)
        {
            _fileVersion = fileVersion;
            _canvasItems.Clear();

            if (fileVersion > 3)
            {
                var ns = reader.ReadInt32();
                // Versions above 3 carry two id lists of 4-byte entries that this path reads and
                // discards. Widening to long keeps the count from overflowing int. A count of
                // 600,000,000 gives 2.4e9 bytes, which ReadBytesBounded rejects.
                ReadBytesBounded(reader, (long)ns * 4);
                ns = reader.ReadInt32();
                ReadBytesBounded(reader, (long)ns * 4);
            }

            _aGuid = GuidSerializer.Load(reader);
            if ((_aGuid != AGuidV2) && (_aGuid != AGuidV1))
            {
                throw new ApplicationException("Invalid File Format, the guids do not match");
            }
            _nVersion = reader.ReadInt16();
            // Bit 0x8000 of the version short marks zlib-compressed records. CreateCanvasRecords
            // reads this flag.
            _compressed = (_nVersion & 0x8000) != 0; //Zlib
            var size = reader.ReadUInt32();
            uint compressedSize = 0;
            if (_compressed)
            {
                compressedSize = reader.ReadUInt32();
            }

            if (_fileVersion < 3)
            {
                _sizePage.Width = Globals.TwipsToInchesX(reader.ReadInt32());
                _sizePage.Height = Globals.TwipsToInchesY(reader.ReadInt32());
            }
            else
            {
                _sizePage.Width = reader.ReadSingle();
                _sizePage.Height = reader.ReadSingle();
            }
            _margins.Load(reader, _fileVersion);
            byte[] raw;
            // Compressed pages read the compressed byte count. Otherwise the uncompressed length
            // is used.
            if (_compressed)
            {
                raw = ReadBytesBounded(reader, compressedSize);
            }
            else
            {
                raw = ReadBytesBounded(reader, size);
            }


            //create the memory stream on whatever we just read
            CreateCanvasRecords(new MemoryStream(raw), imageConverterService);

            //by this point the current object is attached to pages
            //(must be attached to load)
            if (_pages != null)
            {
                MergeInto(_pages);
            }

            if (!_objTag.Load(reader, _fileVersion))//Handle is the last of the Canvas Items in the Page
            {
                return false;
            }

            //Load present tagged items in the file
            uint type;
            int recordLength;
            do
            {
                // The codec returns the record type and its declared length. Known types are read
                // field by field, and unknown types are skipped by their length.
                TaggedItemCodec.ReadTaggedItemType(reader, out type, out recordLength);
                switch (type)
                {
                    case 1: //PageORientation value
                        {
                            _orientation = (PageOrientation)reader.ReadInt32();
                        }
                        break;

                    case 2: // bookmarks
                        {
                            _bookmarks.Clear();
                            var count = reader.ReadInt32();
                            var version = reader.ReadInt16();
                            for (var j = 0; j < count; j++)
                            {
                                var bookmark = new Bookmark();
                                bookmark.Load(reader, version);
                                _bookmarks.Add(bookmark);
                            }
                        }
                        break;

                    case 3://Annotations
                        {
                            Annotations.Load(reader, _nVersion);
                        }
                        break;
                    case 4://Evaluation Message
                        {
                            // Only versions above 6 carry the payload that Save writes for this
                            // type.
                            if (fileVersion <= 6)
                            {
                                break;
                            }
                            // The stored flag only restores Evaluation.
                            // ProfessionalEditionRequired is not kept by this record.
                            _evalMessageInfo.Level = reader.ReadBoolean() ? EvaluationLevel.Evaluation : EvaluationLevel.None;
                            _evalMessageInfo.Message = reader.ReadString().Split(';');
                            _evalMessageInfo.Bounds = new RectangleF(reader.ReadSingle(), reader.ReadSingle(),
                                                                     reader.ReadSingle(), reader.ReadSingle());
                        }
                        break;

                    case 0:
                        break;

                    default:
                        // An unknown record with a negative length cannot be skipped, so loading
                        // stops with an exception. A zero length skips nothing.
                        if (recordLength < 0)
                        {
                            throw new Exception("Unknown record with unknown length");
                        }
                        if (recordLength > 0)
                        {
                            ReadBytesBounded(reader, recordLength);
                        }
                        break;
                }
            } while (type != 0);

            //slice copytight items for version less than 3(Core.Document.Pages.Format20)
            if (IsEval && (fileVersion < 3))
            {
                var slice = false;
                for (var i = _canvasItems.Count - 1; i >= 0; --i)
                {
                    var ci = _canvasItems[i];
                    if (ci is EvaluationEnd)
                        slice = true;
                    if (slice)
                        _canvasItems.RemoveAt(i);
                    if (ci is EvaluationStart)
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Rejects negative counts and counts over int.MaxValue. On a seekable stream it also
        /// clamps the count to the bytes left, so a declared 500 with 120 remaining reads 120.
        /// ReadBytes returns a shorter array at the end of a non-seekable stream.
        /// </summary>
        private static byte[] ReadBytesBounded(BinaryReader reader, long count)
        {
            if (count < 0 || count > int.MaxValue)
                throw new InvalidDataException("Invalid record size");
            var baseStream = reader.BaseStream;
            if (baseStream.CanSeek)
                count = Math.Min(count, Math.Max(0L, baseStream.Length - baseStream.Position));
            return reader.ReadBytes((int)count);
        }

        /// <summary>
        /// Read records one at a time and add them to the CanvasItem
        /// collection until the end of the stream is reached.
        /// </summary>
        private bool CreateCanvasRecords(MemoryStream stream, IImageConverterService imageConverterService)
        {
            if (_compressed)
            {
                stream = stream.DeCompress();
            }
            var reader = new BinaryReader(stream, Encoding.Unicode);
            var length = reader.BaseStream.Length;
            var baseStream = reader.BaseStream;
            while (baseStream.Position < length)
            {
                if (CanvasItemReader.ReadCanvasItem(_canvasItems, reader, _fileVersion, IsEval, imageConverterService) && (!IsEval))
                {
                    _evalMessageInfo.Level = EvaluationLevel.Evaluation;
                }
            }
            return true;
        }

        // remove the resource handles in the manager
        internal void RemoveResources()
        {
            foreach (var item in _canvasItems)
            {
                var resourcedCanvasItem = item as ResourcedCanvasItem;
                if (resourcedCanvasItem != null)
                    Resources.Remove(resourcedCanvasItem.Resource);
            }
        }

        /// <summary>
        /// Add a bookmark to the page given the text of the bookmark and the
        /// offset from the top of the page
        /// </summary>
        public int AddBookmark(String strBookmark, float offset)
        {
            var mark = new Bookmark(strBookmark, offset);
            var i = _bookmarks.Add(mark);
            if (_pages != null)
                PagesInternal.TriggerBookmarkEvent(this);
            return i;
        }

        private enum EvalBannerPositionType
        {
            Top,
            Bottom
        }

        /// <summary>
        /// Only the exact resource text "Top" gives Top. Any other value, including null, gives
        /// Bottom.
        /// </summary>
        private static EvalBannerPositionType EvalBannerPosition
        {
            get
            {
                if (global::GrapeCity.ActiveReports.Core.Document.Resources.EvalBannerPosition == "Top")
                {
                    return EvalBannerPositionType.Top;
                }
                return EvalBannerPositionType.Bottom;
            }
        }

        /// <summary>
        /// Appends the banner between EvaluationStart and EvaluationEnd markers so that the removal
        /// loops in Save and Load can find and strip it. With three fonts, a font appended at index
        /// 3 is replaced by index 2, and an index below 3 is kept.
        /// </summary>
        private void CopyrightOld(string[] strText, float left, float top, float width, float height)
        {
            var FontName = global::GrapeCity.ActiveReports.Core.Document.Resources.WatermarkFont;
            CanvasItemsInternal.Add(new EvaluationStart());
            CanvasItemsInternal.Add(new ResetContext());
            CanvasItemsInternal.Add(new ForeColor(System.Drawing.Color.Red));
            var countFonts = Fonts.Count;
            var fontIndex = (short)Fonts.Add(new Font(FontName, 9F));
            var countFontsNew = Fonts.Count;
            if (fontIndex >= countFonts)
            {
                fontIndex = (short)(countFonts - 1);//set existed font
            }
            CanvasItemsInternal.Add(new SelectFont(fontIndex));
            CanvasItemsInternal.Add(new DrawText2(strText, left, top, width, height));
            //restore 
            CanvasItemsInternal.Add(new ResetContext());
            CanvasItemsInternal.Add(new EvaluationEnd());
        }

        /// <summary>
        /// Collects the owned and referenced ids into throwaway lists, for callers that need only
        /// the resource data written.
        /// </summary>
        private void SaveResources2Stream(short version, BinaryWriter writer, IDictionary<int, int> hashtable)
        {
            SaveResources2Stream(version, writer, hashtable, new List<int>(), new List<int>());
        }

        /// <param name="fileVersion"></param>
        /// <param name="recordWriter"></param>
        /// <param name="savedResources"></param>
        /// <param name="ownedResourceIds">List of resources which  should be loaded from other source(shared resources).</param>
        /// <param name="referencedResourceIds">Array of resources should be loaded from disposition, which was in use when is saved.</param>
        private void SaveResources2Stream(short fileVersion, BinaryWriter recordWriter, IDictionary<int, int> savedResources, IList<int> ownedResourceIds, IList<int> referencedResourceIds)
        {
            if (savedResources == null) return;
            if (_canvasItems == null) return;

            foreach (var citem in _canvasItems)
            {
                if (!(citem is ResourcedCanvasItem resourcedCanvasItem))
                    continue;
                var innerKey = Resources.LocateInnerKey(resourcedCanvasItem.Resource);
                if (!innerKey.IsEmpty)
                {
                    int count;
                    if (!savedResources.TryGetValue(innerKey.Id, out count))
                    {
                        savedResources[innerKey.Id] = 1;

                        _resources.WriteResourceData(recordWriter, fileVersion, innerKey);

                        ownedResourceIds.Add(innerKey.Id);
                    }
                    else
                    {
                        count++;
                        savedResources[innerKey.Id] = count;
                        if (!referencedResourceIds.Contains(innerKey.Id))
                        {
                            referencedResourceIds.Add(innerKey.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One line per item, each ending with CRLF, using each item's own ToString.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            foreach (CanvasItem item in _canvasItems)
            {
                sb.AppendFormat("{0}\r\n", item);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Make a canvas page to string array, for debugging we need save
        /// this info in two list for comparing.And only for debuging.
        /// </summary>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] ToStrings()
        {
            var countFonts = Fonts.Count;
            var countCI = _canvasItems.Count;
            var count = countCI + countFonts;

            var ret = new string[count];
            for (var i = 0; i < countFonts; i++)
            {
                var item = Fonts[i];
                ret[i] = i + " Font: " + item;
            }
            for (var i = 0; i < countCI; i++)
            {
                var item = _canvasItems[i];
                ret[i + countFonts] = i + " " + item;
            }
            return ret;
        }

        /// <summary>
        /// Overlay the passed in page over our entire page.
        /// </summary>
        public void Overlay(Page page)
        {
            //dedups it if it exists already
            page.RemapFontIndexes(Fonts);
            // create a ResetContext so that the following
            // pages fonts will remain correctly applied
            _canvasItems.Add(new ResetContext());
            var roPage = page.CanvasItemsInternal;
            foreach (CanvasItem item in roPage)
            {
                var resourced = item as ResourcedCanvasItem;
                if (resourced != null)
                {
                    _canvasItems.Add((CanvasItem)resourced.Clone(Resources));
                }
                else
                {
                    _canvasItems.Add(item.Clone());
                }
            }

            //merge evaluation message
            if (_evalMessageInfo.Level < page._evalMessageInfo.Level)
                _evalMessageInfo = page._evalMessageInfo;
        }

        /// <summary>
        /// Wrapper for inserting CanvasTextInfo into current Page.Canvas Items
        /// </summary>
        /// <param name="textInfo"></param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void WriteTextInfo(TextInfoItem textInfo)
        {
            // The ControlInfo and SectionInfo begin and end methods below append marker items in
            // call order, so callers must pair each begin with an end.
            CanvasItemsInternal.Add(textInfo);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ControlInfoBegin(ControlType controlType, string controlName, RectangleF bounds)
        {
            CanvasItemsInternal.Add(new ControlInfo(controlType, controlName, bounds));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ControlInfoEnd()
        {
            CanvasItemsInternal.Add(new ControlInfoEnd());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SectionInfoBegin(SectionType sectionType, string name)
        {
            CanvasItemsInternal.Add(new SectionInfo(sectionType, name));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SectionInfoEnd()
        {
            CanvasItemsInternal.Add(new SectionInfoEnd());
        }

        /// <summary>
        /// Build collection of the evaluation messages based on document type which is specified by assembly name
        /// </summary>
        private string[] BuildEvalMessage()
        {
            string copyright;
            var assembly = typeof(Page).Assembly;
            copyright = GetCopyright(assembly);
            var template = IsPro
                               ? global::GrapeCity.ActiveReports.Core.Document.Resources.WatermarkProEdition
                               : global::GrapeCity.ActiveReports.Core.Document.Resources.WatermarkEvalEdition;
            var majorVersion = MajorVersion;
            var message =
                string.Format(template,
                              majorVersion == assembly?.GetName().Version.Major ? MajorVersion.ToString() : "Document",
                              copyright,
                              SalesEmail);
            return message.Split('\n');
        }

        private string GetCopyright(System.Reflection.Assembly assembly)
        {
            var path = assembly?.Location;
            return string.IsNullOrEmpty(path) ? null : System.Diagnostics.FileVersionInfo.GetVersionInfo(path)?.LegalCopyright;
        }

        /// <summary>
        /// Build collection of the evaluation messages based on document type which is specified by assembly name
        /// Please aware that resulted message should not be wider than passed parameter
        /// </summary>
        protected virtual string[] BuildEvalMessage(float docWidth)
        {
            return BuildEvalMessage();
        }

        /// <summary>
        /// Used by BuildEvalMessage. By defailt Page assembly version is used.
        /// </summary>
        protected virtual int MajorVersion
        {
            get { return typeof(Page).Assembly.GetName().Version.Major; }
        }

        /// <summary>
        /// Description of the enum value
        /// </summary>
        internal enum EvaluationLevel
        {
            /// <summary>
            /// No messages will be insepted into the report
            /// </summary>
            None,
            /// <summary>
            /// Redistribution kit referenced messages will be inspected into the report
            /// </summary>
            Evaluation,
            /// <summary>
            /// Redistribution kit and evaluation edition referenced messages will be inspected into the report
            /// </summary>
            ProfessionalEditionRequired
        }
        /// <summary>
        /// Runtime information about evaluation messages in the page
        /// </summary>
        private struct EvaluationMessageInfo
        {
            public string[] Message { get; set; }
            public RectangleF Bounds { get; set; }
            public EvaluationLevel Level { get; set; }
            public EvaluationMessageInfo(string[] message, RectangleF bounds, EvaluationLevel level)
                : this()
            {
                Message = message;
                Bounds = bounds;
                Level = level;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void PutCopyright(bool pro)
        {
            var level = pro ? EvaluationLevel.ProfessionalEditionRequired : EvaluationLevel.Evaluation;
            if (_evalMessageInfo.Level < level)
                _evalMessageInfo.Level = level;

            var top = EvalBannerPosition == EvalBannerPositionType.Bottom ? Height - 1.0F : 0.25F;
            if (top <= 0f)
                top = 0f;

            var height = EvaluationStringHeight;

            var width = Width - 2.0F;//total width By default
            if (width <= 0f)
                width = Width;

            var rect = new RectangleF(1.0F, top, width, height);
            _evalMessageInfo.Message = BuildEvalMessage(rect.Width);
            var localTop = rect.Top;
            var localLeft = rect.Left;
            if (Width - 2f < 0f)
                localLeft = 0f;
            _evalMessageInfo.Bounds = new RectangleF(localLeft, localTop, rect.Width, height);
        }

        /// <summary>
        /// Class rapresenting serialization-deserialisation for individual page
        /// </summary>
        private sealed class BinaryPersister<T> : IBinaryPersist<T> where T : Page, new()
        {
            private readonly PagesCollection<T> _pages;

            private readonly IImageConverterService _imageConverterService;

            public BinaryPersister(PagesCollection<T> pages, IImageConverterService imageConverterService, short version)
            {
                // Both dependencies are required at construction, so Load can always bind pages to
                // a collection and decode images.
                _pages = pages ?? throw new ArgumentNullException(nameof(pages));
                _imageConverterService = imageConverterService ?? throw new ArgumentNullException(nameof(imageConverterService));
                RecentVersion = version;
            }

            private short RecentVersion { get; }

            public void Save(T page, BinaryWriter writer)
            {
                writer.Write(page._innerIndex.ToByteArray());
                page.Fonts.Save(writer, RecentVersion);
                writer.Write(page._sizePage.Width);
                writer.Write(page._sizePage.Height);
                page._margins.Save(writer, RecentVersion);
                page._objTag.Save(writer, RecentVersion);
                writer.Write(page._bookmarks.Count);
                foreach (var bookmark in page._bookmarks.Cast<Bookmark>())
                {
                    // The bookmark version is fixed at 161 on both sides rather than
                    // RecentVersion.
                    bookmark.Save(writer, 161); //Version
                }
                writer.Write((int)page._orientation);
                writer.Write(page._annotations != null);
                page._annotations?.Save(writer, RecentVersion);
                writer.Write(page.IsEval);
                if (page.IsEval)
                {
                    writer.Write((int)page._evalMessageInfo.Level);
                    writer.Write(String.Join(";", page._evalMessageInfo.Message));
                    writer.Write(page._evalMessageInfo.Bounds.Left);
                    writer.Write(page._evalMessageInfo.Bounds.Top);
                    writer.Write(page._evalMessageInfo.Bounds.Width);
                    writer.Write(page._evalMessageInfo.Bounds.Height);
                }
                writer.Write(page.CanvasItems.Count);
                foreach (var ci in page.CanvasItems)
                    ci.Write(writer, RecentVersion);
            }

            public T Load(BinaryReader reader)
            {
                // Setting Pages runs its setter while the new page is still at level None, so a
                // collection already in evaluation mode triggers PutCopyright. The stored
                // evaluation values read below then overwrite Level, Message and Bounds. The page
                // also adopts the collection's shared Resources.
                var page = new T() { Pages = _pages, Resources = _pages.Resources };
                // A Guid's byte form is always 16 bytes, matching ToByteArray in Save.
                page._innerIndex = new Guid(reader.ReadBytes(16));
                page.Fonts.Load(reader);
                page._sizePage.Width = reader.ReadSingle();
                page._sizePage.Height = reader.ReadSingle();
                page._margins.Load(reader, RecentVersion);
                page._objTag.Load(reader, RecentVersion);
                var bmCount = reader.ReadInt32();
                page._bookmarks.Clear();
                for (var i = 0; i < bmCount; i++)
                {
                    var bookmark = new Bookmark();
                    bookmark.Load(reader, 161);
                    page._bookmarks.Add(bookmark);
                }
                page._orientation = (PageOrientation)reader.ReadInt32();
                if (reader.ReadBoolean())
                {
                    page.Annotations.Load(reader, RecentVersion);
                }
                if (reader.ReadBoolean())
                {
                    page._evalMessageInfo.Level = (EvaluationLevel)reader.ReadInt32();
                    page._evalMessageInfo.Message = reader.ReadString().Split(';');
                    page._evalMessageInfo.Bounds = new RectangleF(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                }
                var itemsCount = reader.ReadInt32();
                // Items are read directly against the shared resources. MergeInto is not called,
                // and the page keeps the font collection it just loaded.
                for (var i = 0; i < itemsCount; i++)
                    CanvasItemReader.ReadCanvasItem((CanvasItemCollection)page.CanvasItemsInternal, reader, RecentVersion, page.IsEval, _imageConverterService);
                return page;
            }
        }

        /// <summary>
        /// The lookup result is discarded. The page must be attached, because _pages is
        /// dereferenced directly.
        /// </summary>
        public void RefreshPageInTheCache()
        {
            _pages.GetPageByIdentifier(Identifier);
        }

        /// <summary>
        /// The pages collection must also implement IDocumentHost, or this cast throws.
        /// </summary>
        private IDocumentHost PagesInternal
        {
            get
            {
                return (IDocumentHost)_pages;
            }
        }

        public IPagesCollection<Page> Pages
        {
            get
            {
                return _pages;
            }
            // Keeps page and collection at the same evaluation level. A stronger page raises the
            // collection. A weaker page calls PutCopyright, which raises the page to the
            // collection's level and lays out its banner. Equal levels, or a null value, change
            // nothing.
            private set
            {
                _pages = value;
                if (_pages == null) return;
                if (_evalMessageInfo.Level > PagesInternal.Eval)
                    PagesInternal.Eval = _evalMessageInfo.Level;
                else
                    if (_evalMessageInfo.Level < PagesInternal.Eval)
                        PutCopyright(EvaluationLevel.ProfessionalEditionRequired == PagesInternal.Eval);
            }
        }

        public UserPreferences UserPreferences
        {
            // Cached from the owning document on the first read after attachment. While the page
            // is detached the getter returns null and tries again on the next read.
            get
            {
                if (_userPreferences == null)
                {
                    if (Pages != null && Pages.Document != null)
                        _userPreferences = Pages.Document.UserPreferences;
                }
                return _userPreferences;
            }
            set
            {
                _userPreferences = value;
            }
        }

        /// <summary>
        /// Moves the resources first, then remaps fonts, then sets Pages, whose setter syncs the
        /// evaluation level. Throws on null.
        /// </summary>
        internal void MergeInto(IPagesCollection<Page> pages)
        {
            if (pages == null)
                throw new ArgumentNullException(nameof(pages));
            MergeResourcesInto(((IDocumentHost)pages).Resources);
            RemapFontIndexes(pages.Fonts);
            Pages = pages;
        }

        [XmlIgnore]
        internal ResourceManager Resources
        {
            // Created empty on first read. Assigning a different manager clears the old one first.
            // MergeResourcesInto assigns the field directly and so skips that clearing.
            get
            {
                if (_resources == null)
                    _resources = new ResourceManager();
                return _resources;
            }
            set
            {
                if (!ReferenceEquals(_resources, value))
                {
                    _resources?.Clear();
                    _resources = value;
                }
            }
        }

        internal int SearchCanvasItemsIndex
        {
            get { return _searchCanvasItemsIndex; }
            set { _searchCanvasItemsIndex = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsEval
        {
            // Evaluation and ProfessionalEditionRequired both count as evaluation mode.
            get { return _evalMessageInfo.Level > EvaluationLevel.None; }
        }

        public bool IsPro
        {
            get { return _evalMessageInfo.Level == EvaluationLevel.ProfessionalEditionRequired; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] EvaluationMessage
        {
            get
            {
                // Returns a copy, so callers cannot change the stored lines. With no message set,
                // it returns an empty array.
                if (_evalMessageInfo.Message != null)
                    return (string[])_evalMessageInfo.Message.Clone();
                return new string[0];
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public RectangleF EvaluationBounds
        {
            get { return _evalMessageInfo.Bounds; }
        }

        public PageOrientation Orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        public SizeF Size
        {
            // Always in inches, unlike Width and Height, which follow Units.
            get { return _sizePage; }
        }

        public Margins Margins
        {
            // Recreated with 1-inch margins if Dispose has cleared the field.
            get { return _margins ?? (_margins = new Margins(1.0F, 1.0F, 1.0F, 1.0F)); }
        }

        public bool Compress
        {
            get { return _compress; }
            set { _compress = value; }
        }

        public Units Units { get; set; }

        public float Width
        {
            // Converts the stored inches into the current Units on read, and converts back from
            // Units on write.
            get { return this.DeviceInfo.ConvertInchesToUnitsX(Units, _sizePage.Width); }
            set { _sizePage.Width = this.DeviceInfo.ConvertUnitsToInchesX(Units, value); }
        }

        public float Height
        {
            get { return this.DeviceInfo.ConvertInchesToUnitsY(Units, _sizePage.Height); }
            set { _sizePage.Height = this.DeviceInfo.ConvertUnitsToInchesY(Units, value); }
        }

        public IList<CanvasItem> CanvasItems
        {
            // A read-only view. Changes go through CanvasItemsInternal or ICanvasItemsModifier.
            get { return _canvasItems.GetReadOnlyList(); }
        }

        protected internal IList<CanvasItem> CanvasItemsInternal
        {
            get { return _canvasItems; }
        }

        public IList Bookmarks
        {
            // The live list. Callers adding to it skip the bookmark event that AddBookmark raises.
            get { return _bookmarks; }
        }

        /// <summary>
        /// Clear contents of the canvasItems
        /// </summary>
        public void ClearCanvasItems()
        {
            if (_canvasItems != null)
            {
                foreach (var item in _canvasItems)
                {
                    if (item is ResourcedCanvasItem)
                        Resources.Remove((item as ResourcedCanvasItem).Resource);
                    item.Dispose();
                }
                _canvasItems.Clear();
            }
        }

        /// <summary>
        /// Clear whole report
        /// </summary>
        public void Clear()
        {
            // Annotations and the evaluation state are not reset here.
            ClearCanvasItems();
            _bookmarks?.Clear();
            if (Fonts != null)
                if (Pages == null)//first canvas normally load Fonts, and Pages is consumed Fonts, so they will be disposed by Pages
                    Fonts.Clear();
            _objTag?.ClearTag();
        }

        /// <summary>
        /// Delegates to Save(Stream) and closes the file afterwards.
        /// </summary>
        public bool Save(string strFileName)
        {
            var file = new FileStream(strFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
            var success = Save(file);
            file.Close();
            return success;
        }

        /// <summary>
        /// The version comes from the owning document, or 13 when the page is detached. The version
        /// short and the fonts are written before the page record, and a fresh dictionary means
        /// every resource is embedded when the version is above 3.
        /// </summary>
        public bool Save(Stream stm)
        {
            var writer = new BinaryWriter(stm, Encoding.Unicode);
            var version = _pages?.Document?.DocumentVersion ?? (short)13;
            writer.Write(version);
            Fonts.Save(writer, version);
            return Save(writer, version, new Dictionary<int, int>());
        }

        public bool Load(string strFileName, IImageConverterService imageConverterService)
        {
            bool success;
            using (var file = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                success = Load(file, imageConverterService);
            }
            return success;
        }

        /// <summary>
        /// Accepts versions 0 through 13. For versions above 2 it skips four bytes before the page
        /// record. The page's resources are dropped before loading. Closing the BinaryReader also
        /// closes the stream, on every exit path.
        /// </summary>
        public bool Load(Stream stm, IImageConverterService imageConverterService)
        {
            var reader = new BinaryReader(stm, Encoding.Unicode);
            _fileVersion = reader.ReadInt16();
            if ((_fileVersion > 13) || (_fileVersion < 0))
            {
                reader.Close();
                return false;
            }
            if (!Fonts.Load(reader))
            {
                reader.Close();
                return false;
            }
            if (_fileVersion > 2)
            {
                reader.ReadUInt32(); // Skip fudge.
            }
            RemoveResources();
            _resources = null;
            var success = Load(reader, _fileVersion, imageConverterService);
            reader.Close();
            return success;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        void ICanvasItemsModifier.InsertCanvasItem(int index, CanvasItem item)
        {
            _canvasItems.Insert(index, item);
        }

        /// <summary>
        /// Render Page using given renderer.
        /// </summary>
        /// <param name="renderer">ICanvasItemRenderer implementation</param>
        public void Render(ICanvasItemRenderer renderer)
        {
            if (renderer == null)
                throw new ArgumentNullException(nameof(renderer));

            renderer.BeginPage(this);
            foreach (var item in _canvasItems)
            {
                if (item is SVG svg)
                    svg.InnerKey = -1;
                renderer.Render(item);
            }
            if (IsEval)
                foreach (var item in EvalItems)
                    renderer.Render(item);
            renderer.EndPage();
        }

        public Guid Identifier
        {
            get { return _innerIndex; }
        }

        /// <summary>
        /// The item count, or -1 once the page is disposed or its item list is gone.
        /// </summary>
        internal int Generation
        {
            get
            {
                if (!_disposed && _canvasItems != null)
                    return _canvasItems.Count;
                return -1;
            }
        }

        //for layout
        protected internal RenderState State
        {
            // Created on first read for layout code, and replaceable through the setter.
            get { return _state ?? (_state = new RenderState()); }
            set { _state = value; }
        }

        /// <summary>
        /// The only way outside this class to get a BinaryPersister, since that class is private.
        /// </summary>
        internal static IBinaryPersist<T> CreatePersister<T>(PagesCollection<T> owner, IImageConverterService imageConverterService, short version) where T : Page, new()
        {
            return new BinaryPersister<T>(owner, imageConverterService, version);
        }
    }
}
