/*
 * Collects PsPage objects and writes them as the body of a PDF file. Page objects are first
 * rendered into a temporary writer so that their object IDs can follow the fixed objects and font
 * descriptors. The outlines, page tree, font descriptors, buffered pages, bookmarks, document
 * info, print action, structure tree, catalog, xref table and trailer are then emitted into the
 * main writer. When memory optimization is on, each page's PDF items are stored back to back in
 * one temp stream, either in isolated storage or in a given directory. They are reloaded before
 * the page is written and saved back afterwards. Temp file naming is serialized across all
 * instances through a static event and counter, and Dispose closes the stream and deletes the
 * files it created.
 */
using GrapeCity.ActiveReports.Export.Pdf.Section;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
using GrapeCity.ActiveReports;

namespace CalroRenamics.JaldaFen.PdfEngine
{
    internal sealed class PsPages
    {
        #region fields

        /// <summary>
        /// Starts true. It is switched off when a temp file cannot be created, after which pages
        /// keep their items in memory.
        /// </summary>
        internal bool _optimize = true;

        /// <summary>
        /// Created signaled, so the first WaitOne passes. Every WaitOne in CreateTempFile is paired
        /// with a Set in a finally block, so only one instance at a time picks a temp file name.
        /// </summary>
        private static readonly AutoResetEvent __fileCountEvent = new AutoResetEvent(true);
        /// <summary>
        /// -1 means the counter has not been seeded yet. It is shared by all instances and only
        /// grows, so names chosen by different exports do not collide.
        /// </summary>
        private static int __tempFileCount = -1;
        private static readonly object __lock = new object();

        private const string DocumentName = "PdfExport";

        private readonly PdfRender _pdfRender;
        private MemoryTributary _tempStream;
        private IsolatedStorageFile _isolatedStorageFile;
        private string _tempFileName;
        private bool _disposed = false;

        /// <summary>
        /// Offset where the next page's records are appended. After each append it equals the
        /// stream length.
        /// </summary>
        private long _lastPosition;
        private Stream _storageStream;

        internal string _optimizeLocation;
        /// <summary>
        /// Temp files created in OptimizeMemoryLocation, which Dispose deletes one by one.
        /// </summary>
        private StringCollection _tmpFileCollection;
        /// <summary>
        /// Set only when CreateTempFile had to create the directory, so Dispose removes only a
        /// directory this instance made.
        /// </summary>
        private bool _isDirectoryCreatedForTmpFile;

        #endregion // fields

        #region ctor

        public PsPages(PdfRender render)
        {
            if (render == null)
            {
                throw new ArgumentNullException("render");
            }

            _pdfRender = render;
        }

        #endregion // ctor

        private readonly List<PsPage> _pages = new List<PsPage>();

        public int Count
        {
            get { return _pages.Count; }
        }

        public PsPage this[int index]
        {
            get { return _pages[index]; }
        }

        // Verify whether OptimizeMemory Option is enabled or not
        internal bool OptimizeMemory
        {
            get { return _optimize; }
            set { _optimize = value; }
        }

        // Returns the set Optimize Memory Location
        internal string OptimizeMemoryLocation
        {
            get { return _optimizeLocation; }
            set { _optimizeLocation = value; }
        }

        /// <summary>
        /// When true, Write takes the two-pass path so page content can refer to other pages by
        /// index.
        /// </summary>
        internal bool HasTocHyperlinks { get; set; }
        #region methods

        public void Add(PsPage page)
        {
            _pages.Add(page);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes every page, then closes the temp stream before deleting its file. The stream
        /// was opened with FileShare.None, so the file cannot be deleted while it is still open.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    foreach (PsPage page in _pages)
                    {
                        page.Dispose();
                    }
                    _pages.Clear();
                    if (_storageStream != null)
                    {
                        _storageStream.Close();
                        _storageStream = null;
                    }
                    if (_isolatedStorageFile != null)
                    {
                        _isolatedStorageFile.DeleteFile(_tempFileName);
                        _tempFileName = null;
                        _isolatedStorageFile.Dispose();
                        _isolatedStorageFile = null;
                    }
                    if (!string.IsNullOrEmpty(_optimizeLocation))
                    {
                        if ((_tmpFileCollection != null) && (_tmpFileCollection.Count != 0))
                        {
                            foreach (string str in _tmpFileCollection)
                            {
                                try
                                {
                                    // Errors are swallowed so that one locked or missing file does
                                    // not stop the rest from being deleted.
                                    File.Delete(str);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            _tmpFileCollection.Clear();
                            _tmpFileCollection = null;
                        }
                        if (_isDirectoryCreatedForTmpFile)
                        {
                            // This overload removes only an empty directory, so any other files
                            // placed there make it throw.
                            Directory.Delete(_optimizeLocation);
                        }
                    }
                    _disposed = true;
                }
            }
        }

        public void Write(PdfRender root, PdfStreamWriter writer, IPdfDocumentOptions documentOptions, int headerOffset)
        {
            // Always -1 here, so the offsets below come out as 2 for fonts, 3 for output intents
            // and 4 for annotations.
            int cryptPid = -1;

            int fontObjectIdOffset = (cryptPid == -1 ? 1 : 2) + 1;
            int outputIntentObjectIdOffset = fontObjectIdOffset + 1;
            int annotationObjectIdOffset = outputIntentObjectIdOffset + 1;

            root.Fonts.PreBuildFontDescriptors();

            var renderContext = new PdfRenderContext(root);

            // calculate fonts count
            int fontDescriptorCount = root.Fonts.GetFontDescriptorObjectCount(renderContext.WithCIDset);

            // Adding Output intent to pdf
            int outputIntentCount = root.OutputIntents.Count;

            // Page objects go into this buffer first, numbered from just after the output intents
            // and font descriptors. For example, with one output intent firstPageObjectId is 4,
            // and with 5 font descriptors the first buffered object gets ID 10.
            var tmpWriter = new PdfStreamWriter(new MemoryTributary(), _pdfRender.Version);
            int firstPageObjectId = outputIntentObjectIdOffset + outputIntentCount;
            tmpWriter.SetStartingObjectID(firstPageObjectId + fontDescriptorCount + 1);
            int pageCount = Count;
            // The 1×1 bitmap exists only to supply a Graphics object for the render context. Both
            // are disposed once all pages are written.
            Bitmap bmp = new Bitmap(1, 1);
            renderContext.PdfWriter = tmpWriter;
            renderContext.Graphics = Graphics.FromImage(bmp);
            renderContext.FontPool = root.Fonts;
            renderContext.ImageCache = _pdfRender.ImageCache;
            renderContext.PatternCache = _pdfRender.GetPatternCache();
            int[] pages = new int[pageCount];
            int firstPageID = tmpWriter.GetCurrentObjectID();

            // Two-pass path. Page IDs are reserved as a consecutive block first, so links to any
            // page index can be resolved before that page's content is written.
            if (HasTocHyperlinks || root.IsPdfA || root.IsPdfUA)
            {
                // Other objects are numbered after the reserved page block. For example, with
                // firstPageID 10 and 3 pages, pages get IDs 10 to 12 and the counter starts at 13.
                int objIdCounter = firstPageID + pageCount;
                var pageIDs = new int[pageCount];
                var writeStates = new PsPage.WriteState[pageCount];
                for (int i = 0; i < pageCount; i++)
                {
                    PsPage psPage = _pages[i];
                    if (OptimizeMemory)
                    {
                        // Reloads the page's items from the shared temp stream, since they were
                        // cleared after being stored.
                        psPage.CreatePdfRecords(_storageStream);
                    }
                    renderContext.PageHeight = psPage.Size.Height;

                    pages[i] = firstPageID + i;
                    int extraObjectsCount = 0;
                    writeStates[i] = psPage.WritePageInfo(tmpWriter, firstPageObjectId, fontObjectIdOffset + outputIntentCount, annotationObjectIdOffset + outputIntentCount,
                        firstPageID, objIdCounter, i, pageIndex => firstPageID + pageIndex, renderContext, ref extraObjectsCount);

                    pageIDs[i] = renderContext.CurrentPageId;

                    if (OptimizeMemory)
                    {
                        // Writing the page info may change the items, so they are written back to
                        // the page's slot. The serialized size must still match, which
                        // ResavePageToTempFile checks.
                        ResavePageToTempFile(psPage);
                        psPage.ClearPdfItems();
                    }

                    renderContext.Reset();
                    // Each page uses two objects of its own plus any extra objects it reported,
                    // which keeps the counter in step with the IDs WritePageInfo assigned.
                    objIdCounter += 2 + extraObjectsCount;
                }

                // must done after pages objects as it can create new objects
                for (int i = 0; i < pageCount; i++)
                {
                    PsPage psPage = _pages[i];
                    if (OptimizeMemory)
                    {
                        psPage.CreatePdfRecords(_storageStream);
                    }
                    renderContext.PageHeight = psPage.Size.Height;
                    // Restores the page ID captured in the first pass, because Reset cleared the
                    // context after each page.
                    renderContext.CurrentPageId = pageIDs[i];
                    renderContext.CurrentPageIndex = i;
                    psPage.WriteContent(tmpWriter, writeStates[i], i == 0,
                        fontObjectIdOffset + outputIntentCount, annotationObjectIdOffset + outputIntentCount, pageIndex => firstPageID + pageIndex, renderContext);
                    if (OptimizeMemory)
                    {
                        psPage.ClearPdfItems();
                    }
                    renderContext.Reset();
                    psPage.Dispose();
                }
            }
            else
            {
                // Single pass. Each page takes the writer's next object ID, and its content
                // objects are numbered from the ID after it.
                for (int i = 0; i < pageCount; i++)
                {
                    PsPage psPage = _pages[i];
                    if (OptimizeMemory)
                    {
                        psPage.CreatePdfRecords(_storageStream);
                    }
                    renderContext.PageHeight = psPage.Size.Height;
                    var currentPageID = tmpWriter.GetCurrentObjectID();
                    pages[i] = currentPageID;
                    int extraObjectsCount = 0;
                    var writeState = psPage.WritePageInfo(tmpWriter, firstPageObjectId, fontObjectIdOffset + outputIntentCount, annotationObjectIdOffset + outputIntentCount,
                        firstPageID, currentPageID + 1, i, a => { throw new PdfExportException("Internal error: try to export document with TOC hyperlinks"); }, renderContext, ref extraObjectsCount);
                    psPage.WriteContent(tmpWriter, writeState, i == 0, fontObjectIdOffset + outputIntentCount, annotationObjectIdOffset + outputIntentCount, a => { throw new PdfExportException("Internal error: try to export document with TOC hyperlinks"); }, renderContext);
                    if (OptimizeMemory)
                    {
                        psPage.ClearPdfItems();
                    }
                    renderContext.Reset();
                    psPage.Dispose();
                }
            }
            renderContext.Graphics.Dispose();
            renderContext.Graphics = null;
            bmp.Dispose();
            // Outlines are numbered after every object in the temporary buffer, because those
            // objects are appended to the main writer later.
            int outlinesObjectID = root.Outlines.Write(writer, firstPageObjectId + fontDescriptorCount + 1 + tmpWriter.GetObjectCount());

            // Unreferenced object holding the procedure set array.
            writer.StartObj();
            writer.WriteLine();
            writer.WriteLine("[/PDF /Text /ImageC]");
            writer.EndObj();

            //-------------------------------------------------------------------------
            // collect pages
            writer.StartObj();
            // Page tree root. Kids lists each page's object ID in page order.
            writer.WriteLine("<<");
            writer.WriteLine("/Type /Pages");
            writer.WriteLine("/Count {0}", pages.Length);
            writer.Write("/Kids [");
            {
                var n = pages.Length;
                for (int i = 0; i < n; ++i)
                {
                    writer.Write("{0} 0 R ", pages[i]);
                }
            }
            writer.WriteLine("]");
            writer.WriteLine(">>");
            writer.EndObj();

            root.Fonts.WriteFontDescriptors(writer, renderContext.WithCIDset);

            // Appends the buffered page objects after the font descriptors, matching the IDs
            // reserved for them above.
            writer.Append(tmpWriter);

            //-------------------------------------------------------------------------
            _pdfRender.Bookmarks.Write(writer, outlinesObjectID, this, pages, root.Version);

            //-------------------------------------------------------------------------
            // write document info
            int docInfoID = -1;
            if (root.DocumentOptions != null)
            {
                docInfoID = PdfStreamWriterHelper.WriteDocInfoDictionary(writer, root.DocumentOptions);
                //ID array is stored in the trailer
            }

            int actionID = -1;
            // The named Print action's ID is passed to the catalog only when the output is for
            // printing. Otherwise it stays -1.
            if (documentOptions.OnlyForPrint)
            {
                WritePrintScript(writer, out actionID);
            }
            int structTreeRootID = root.StructureTreeRoot == null ? -1 : root.StructureTreeRoot.Write(writer, pageCount, root.IsPdfUA);

            // PDF specification: 6 Common features of all PDF documents
            // write document catalog
            int rootID = root.WriteCatalog(writer, firstPageObjectId, outlinesObjectID, cryptPid, actionID, structTreeRootID);

            // write xref & trailer
            long posXref = writer.GetStreamPosition(); // pos for startxref
            writer.WriteLine("xref");
            // The count is one more than the object count because entry 0 is the free-list head
            // written on the next line.
            writer.WriteLine("0 {0}", writer.GetObjectCount() + 1);
            writer.WriteLine("0000000000 65535 f");
            // M - PDF/A 4.1, 6: 
            // M - Common features: A.5 - Watch linearization.
            // M - PDF structure: A.5.3 - Never put whitespace after the xref offset numbers in the xref table. 
            int offset = headerOffset;
            // Offsets are accumulated from the header offset plus each object's size in ID order.
            // For example, with headerOffset 15 and a first object of 120 bytes, the first two
            // entries are 0000000015 and 0000000135.
            for (int i = 0; i < writer.GetObjectCount(); ++i)
            {
                System.Text.StringBuilder str = new System.Text.StringBuilder();
                // The invariant culture keeps the ten-digit, zero-padded offset free of locale
                // digits or separators.
                str.AppendFormat(CultureInfo.InvariantCulture, "{0:0000000000}", offset).Append(" 00000 n");
                writer.WriteLine(str.ToString());
                offset += writer.GetObjectSize(i);
            }

            writer.WriteLine("trailer");
            writer.WriteLine("<<");
            writer.WriteLine("/Size {0}", writer.GetObjectCount() + 1);
            writer.WriteLine("/Root {0} 0 R", rootID);

            // PDF/A 4.1, 7: 
            // M - PDF structure: I.2 - Insert the document ID in the trailer dictionary.
            writer.Write("/ID [<");
            // Each GUID is formatted with "N", which gives 32 hex digits and no hyphens, as a hex
            // string in the ID array needs.
            writer.Write(Guid.NewGuid().ToString("N"));
            writer.Write("><");
            writer.Write(Guid.NewGuid().ToString("N"));
            writer.Write(">]");
            writer.WriteLine();

            writer.WriteLine("/Info {0} 0 R", docInfoID);
            writer.WriteLine(">>");
            writer.WriteLine("startxref");
            // Byte offset of the xref keyword, recorded before the table was written.
            writer.WriteLine("{0}", posXref);
            writer.WriteLine("%%EOF");
        }

        /// <summary>
        /// Writes an action dictonary that can be used to automatically show the
        /// Print dialog.
        /// </summary>
        /// <param name="writer">PDF render writer object</param>
        /// <param name="objectID">Object Index for the print action dictionary</param>
        private static void WritePrintScript(PdfStreamWriter writer, out int objectID)
        {
            // The returned object ID is what the catalog uses as the document's open action.
            objectID = writer.StartObj();
            writer.WriteLine("<<");
            writer.WriteLine("/S/Named");
            writer.WriteLine("/Type /Action");
            writer.WriteLine("/N /Print");
            writer.WriteLine(">>");
            writer.EndObj();
        }

        // Writes the records in the file which is created
        internal void ResavePageToTempFile(PsPage psPage)
        {
            // Serializes the page's current items and overwrites its existing slot in the temp
            // stream.
            Stream ms = psPage.CreatePdfItemsStream();
            ms.Position = 0;
            int dataAmount = (int)ms.Length;
            // Pages are packed back to back, so a record of a different size would overrun or
            // leave a gap before the next page's data.
            if (psPage.TempFileSize != dataAmount)
            {
                throw new InvalidOperationException("Something is wrong with temp file!");
            }

            _storageStream.Position = psPage.TempFilePosition;
            ms.CopyTo(_storageStream);
        }

        // Stores the file to temporary folder in the storageStream 
        internal void AddPageToTempFile(PsPage psPage)
        {
            // Appends the page's serialized items at the end of the temp stream and records where
            // and how long they are, so CreatePdfRecords and ResavePageToTempFile can find them.
            Stream ms = psPage.CreatePdfItemsStream();
            ms.Position = 0;
            int dataAmount = (int)ms.Length;
            psPage.TempFilePosition = _lastPosition;
            psPage.TempFileSize = dataAmount;

            // The temp stream is created lazily on the first page that is stored.
            if (_storageStream == null)
            {
                CreateTempFile();
                if (_storageStream == null)
                {
                    // Creation failed and OptimizeMemory is now false. The page keeps its items in
                    // memory because ClearPdfItems is skipped.
                    return;
                }
            }

            _storageStream.Position = _lastPosition;
            ms.CopyTo(_storageStream);
            _lastPosition = _storageStream.Length;
            // Frees the in-memory items now that they live in the temp stream.
            psPage.ClearPdfItems();
        }

        // Creating a Stream object based on the path set, otherwise it uses IsolatedStorage
        private void CreateTempFile()
        {
            // If OptimizeMemoryLocation is not set, then generate file in IsolatedStorage
            if (string.IsNullOrEmpty(OptimizeMemoryLocation))
            {
                // One isolated storage store is opened per instance. Later calls with the store
                // already open do nothing.
                if (_isolatedStorageFile == null)
                {
                    try
                    {
                        __fileCountEvent.WaitOne();
                        lock (__lock)
                        {
                            // User and assembly scope gives a store private to the current user
                            // and this assembly.
                            _isolatedStorageFile = IsolatedStorageFile.GetStore(
                                IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
                            string pattern = string.Format("{0}*.tmp", DocumentName);
                            string[] fileNames = _isolatedStorageFile.GetFileNames(pattern);
                            int len = fileNames.Length;

                            // On first use the counter is seeded one past the number of existing
                            // matching files. For example, with two files present the first name
                            // tried is PdfExport3.tmp.
                            if (__tempFileCount == -1)
                            {
                                __tempFileCount = len + 1;
                            }

                            _tempFileName = string.Format("{0}{1}.tmp", DocumentName, __tempFileCount);
                            for (int i = 0; i < len; i++)
                            {
                                // When the name is already taken, the counter moves up and the scan
                                // restarts from the first entry so every entry is checked against
                                // the new name. The loop ends only when the chosen name matches no
                                // existing file.
                                if (fileNames[i].CompareTo(_tempFileName) == 0)
                                {
                                    i = -1;
                                    __tempFileCount++;
                                    _tempFileName = string.Format("{0}{1}.tmp", DocumentName, __tempFileCount);
                                }
                            }

                        }

                        try
                        {
                            // CreateNew fails if the name was taken meanwhile. The failure is
                            // absorbed by turning optimization off.
                            _storageStream = new IsolatedStorageFileStream(_tempFileName, FileMode.CreateNew,
                                                                       FileAccess.ReadWrite, FileShare.None,
                                                                       _isolatedStorageFile);
                            _lastPosition = 0;
                        }
                        catch (Exception)
                        {
                            // Disable all Optimize memory options when error occurs in generating temp file
                            OptimizeMemory = false;
                        }
                    }
                    catch
                    {
                        // Any other failure while opening the store or listing files also turns
                        // optimization off instead of failing the export.
                        OptimizeMemory = false;
                        return;
                    }
                    finally
                    {
                        // Released in every case so other instances waiting on the event are not
                        // blocked.
                        __fileCountEvent.Set();
                    }
                }
            }
            else
            {
                // Generate file in given path.
                try
                {
                    __fileCountEvent.WaitOne();
                    if (__tempFileCount == -1)
                    {
                        // In directory mode the counter starts at 1 and the loop below skips names
                        // that already exist.
                        __tempFileCount = 1;
                    }
                    var dir = OptimizeMemoryLocation;
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                        _isDirectoryCreatedForTmpFile = true;
                    }

                    // The path is built with a backslash separator rather than Path.Combine.
                    _tempFileName = string.Format(@"{0}\{1}{2}.tmp", dir, DocumentName, __tempFileCount);
                    while (File.Exists(_tempFileName))
                    {
                        __tempFileCount++;
                        _tempFileName = string.Format(@"{0}\{1}{2}.tmp", dir, DocumentName, __tempFileCount);
                    }
                    if (_tmpFileCollection == null)
                    {
                        _tmpFileCollection = new StringCollection();
                    }
                    // Recorded so Dispose deletes the file, and never listed twice.
                    if (!_tmpFileCollection.Contains(_tempFileName))
                    {
                        _tmpFileCollection.Add(_tempFileName);
                    }

                    _storageStream = new FileStream(_tempFileName, FileMode.CreateNew, FileAccess.ReadWrite);
                    _lastPosition = 0;
                }
                catch
                {
                    // Unlike the isolated storage branch, this turns optimization off but still
                    // rethrows the error to the caller.
                    OptimizeMemory = false;
                    throw;
                }
                finally
                {
                    __fileCountEvent.Set();
                }
            }
        }
        #endregion // methods
    }
}
