/*
 * Holds a paged document and runs loading, saving, searching and bookmarks over a pages collection
 * that a subclass supplies through PagesInternal. Every load path (from a stream, a file, or a URL
 * whose downloaded chunks are fed to AsynchronousLoad) is wrapped by ReportStart and
 * ReportComplete. Those clear pages and bookmarks, flip InProgress, and raise StateChanged and
 * then LoadCompleted. Find keeps the query, the current page index and the last result between
 * calls, so repeated calls continue from the previous hit and wrap after reaching either end.
 * GenericDocument creates its pages collection on first access and forwards each PagesChanged
 * notification that carries a page to OnNewPage.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Core.Document
{
	/// <summary>
	/// Holder for the search flags; DocumentBase copies a caller's values into its own instance on
	/// each Find, which is how it notices a change of direction between calls.
	/// </summary>
	public class FindOptions
	{
		private bool matchCase;

		private bool matchWholeWord;

		private bool reverse;

		public bool MatchWholeWord
		{
			get
			{
				return this.matchWholeWord;
			}
			set
			{
				this.matchWholeWord = value;
			}
		}

		public bool MatchCase
		{
			get
			{
				return this.matchCase;
			}
			set
			{
				this.matchCase = value;
			}
		}

		public bool Reverse
		{
			get
			{
				return this.reverse;
			}
			set
			{
				this.reverse = value;
			}
		}
	}

	/// <summary>
	/// Base document over a pages collection of PageType; PageType needs a parameterless
	/// constructor because CreatePage builds pages through Activator.
	/// </summary>
	public abstract class DocumentBase<PageType> : IDocument<PageType>, IDisposable where PageType : Page, new()
	{
		/// <summary>
		/// Reader over a downloaded stream. It is created in the Start state of AsynchronousLoad
		/// and kept across chunks until the Finish state closes and clears it; Dispose also closes
		/// it.
		/// </summary>
		private BinaryReader asynchronousReader;

		private BookmarksCollection bookmarks;

		/// <summary>
		/// Changed only by ReportStart and ReportComplete; the InProgress setter routes through
		/// them instead of writing this field.
		/// </summary>
		private bool inProgress;

		private string password;

		/// <summary>
		/// Downloader from the latest LoadFromUrl; the synchronous Load overloads abort it while
		/// the asynchronous state is anything but Finish.
		/// </summary>
		private UrlDownloader request;

		/// <summary>
		/// Null until the first Find, which is how Find tells a fresh search from a continued one.
		/// </summary>
		private string search;

		/// <summary>
		/// Page on which the search currently stands; ClearFindTextSelection sets it to -1 and then
		/// skips its work until Find assigns an index again.
		/// </summary>
		private int searchCurrentPageIndex;

		private UserPreferences userPreferences;

		private StateChangedHandler stateChanged;

		private EventHandler searchResultChanged;

		private LoadCompletedEventHandler loadCompleted;

		/// <summary>
		/// Supplied by the subclass; the cache-location, cache-toggle and Dispose paths accept a
		/// null collection here.
		/// </summary>
		protected abstract PagesCollection<PageType> PagesInternal { get; }

		[Browsable(false)]
		[DataMember]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual byte[] PrinterSettings { get; set; }

		[XmlIgnore]
		[Browsable(false)]
		public IPagesCollection<PageType> Pages
		{
			get
			{
				return this.PagesInternal;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public string CacheToDiskLocation
		{
			get
			{
				return this.cacheToDiskLocation;
			}
			set
			{
				// After the location changes, the pages collection is asked to re-check its page
				// pool; with no collection there is nothing to update.
				this.cacheToDiskLocation = value;
				PagesCollection<PageType> pagesInternal = this.PagesInternal;
				if (pagesInternal == null)
				{
					return;
				}
				pagesInternal.CheckReinitializePagePool();
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public bool CacheToDiskEnabled { get; private set; }

		[Browsable(false)]
		[XmlIgnore]
		[Description("Gets a reference to the document's bookmarks.")]
		[ReadOnly(false)]
		public BookmarksCollection Bookmarks
		{
			get
			{
				// The collection is built on first read and regenerated whenever it is marked
				// dirty, so every read sees bookmarks rebuilt from the current pages.
				if (this.bookmarks == null)
				{
					this.bookmarks = new BookmarksCollection((IPagesCollection<Page>)this.PagesInternal);
				}
				if (this.bookmarks.IsDirty)
				{
					this.bookmarks.GenerateBookmarks();
				}
				return this.bookmarks;
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public string Password
		{
			get
			{
				return this.password;
			}
			set
			{
				this.password = value;
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public bool InProgress
		{
			get
			{
				return this.inProgress;
			}
			set
			{
				// Only a real change acts: true runs ReportStart, which clears pages and
				// bookmarks, and false runs ReportComplete, which raises Finished and
				// LoadCompleted; assigning the current value again does nothing.
				if (this.inProgress != value)
				{
					if (value)
					{
						this.ReportStart();
						return;
					}
					this.ReportComplete();
				}
			}
		}

		[XmlIgnore]
		public UserPreferences UserPreferences
		{
			get
			{
				// Created on first read, so this getter never returns null, even after null has
				// been assigned.
				return this.userPreferences ?? (this.userPreferences = new UserPreferences());
			}
			set
			{
				this.userPreferences = value;
			}
		}

		/// <summary>
		/// LoadFromUrl sets this to Start before downloading, so the first chunk handed to
		/// AsynchronousLoad begins a fresh load.
		/// </summary>
		internal AsynchronousLoadStates AsynchronousLoadState
		{
			get
			{
				return this.loadState;
			}
			set
			{
				this.loadState = value;
			}
		}

		internal bool IsDisposed { get; private set; }

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		public event StateChangedHandler StateChanged
		{
			add
			{
				// Lock-free subscription: a handler list is built from a snapshot and published
				// with CompareExchange, and the loop retries when another thread changed the field
				// in between; the other event accessors use the same pattern.
				StateChangedHandler stateChangedHandler = this.stateChanged;
				StateChangedHandler stateChangedHandler2;
				do
				{
					stateChangedHandler2 = stateChangedHandler;
					StateChangedHandler value2 = (StateChangedHandler)Delegate.Combine(stateChangedHandler2, value);
					stateChangedHandler = Interlocked.CompareExchange<StateChangedHandler>(ref this.stateChanged, value2, stateChangedHandler2);
				}
				while (stateChangedHandler != stateChangedHandler2);
			}
			remove
			{
				StateChangedHandler stateChangedHandler = this.stateChanged;
				StateChangedHandler stateChangedHandler2;
				do
				{
					stateChangedHandler2 = stateChangedHandler;
					StateChangedHandler value2 = (StateChangedHandler)Delegate.Remove(stateChangedHandler2, value);
					stateChangedHandler = Interlocked.CompareExchange<StateChangedHandler>(ref this.stateChanged, value2, stateChangedHandler2);
				}
				while (stateChangedHandler != stateChangedHandler2);
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("This event will be removed in future versions")]
		public event EventHandler SearchResultChanged
		{
			add
			{
				EventHandler eventHandler = this.searchResultChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.searchResultChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = this.searchResultChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.searchResultChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		private void OnSearchResultChanged()
		{
			// The handler is copied to a local first, so an unsubscribe on another thread between
			// the null check and the call cannot null it.
			EventHandler eventHandler = this.searchResultChanged;
			if (eventHandler != null)
			{
				eventHandler(this, new EventArgs());
			}
		}

		/// <summary>
		/// Only the disposing path does work and sets IsDisposed, so a call with false leaves the
		/// object open and a later Dispose(true) still releases it. Bookmarks are set to null after
		/// disposal, so a later Bookmarks read would build a new collection.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (this.IsDisposed)
			{
				return;
			}
			if (disposing)
			{
				if (this.PagesInternal != null)
				{
					this.PagesInternal.Dispose();
				}
				if (this.bookmarks != null)
				{
					this.bookmarks.Dispose();
					this.bookmarks = null;
				}
				if (this.asynchronousReader != null)
				{
					this.asynchronousReader.Close();
				}
				this.options = null;
				this.userPreferences = null;
				this.IsDisposed = true;
			}
		}

		/// <summary>
		/// Passes the document's own stored options as the requested ones, so Find copies them onto
		/// themselves, detects no change of direction, and keeps the flags from the last search;
		/// the offset starts at 0 and is discarded.
		/// </summary>
		public bool Find(string searchString, ref int currentIndex)
		{
			float num = 0f;
			FindResult findResult = this.Find(searchString, this.options, ref currentIndex, ref num);
			return findResult == FindResult.Found;
		}

		/// <summary>
		/// Returns true only for Found; EndOfPages and BeginningOfPages both read as false.
		/// </summary>
		internal bool Find(string searchString, FindOptions options, ref int currentIndex)
		{
			float num = 0f;
			FindResult findResult = this.Find(searchString, options, ref currentIndex, ref num);
			return findResult == FindResult.Found;
		}

		public void ClearFindTextSelection()
		{
			// The page's highlight is cleared only when the index falls inside the page range, but
			// whenever an index was set it is reset to -1 and SearchResultChanged is raised.
			if (-1 != this.searchCurrentPageIndex)
			{
				if (this.PagesInternal != null && this.PagesInternal.Count > 0 && this.searchCurrentPageIndex < this.PagesInternal.Count)
				{
					this.PagesInternal[this.searchCurrentPageIndex].ClearTextSelection();
				}
				this.searchCurrentPageIndex = -1;
				this.OnSearchResultChanged();
			}
		}

		public FindResult Find(string searchString, FindOptions options, ref int currentIndex, ref float currentOffset)
		{
			// The flag records whether the search direction flipped since the last call; it
			// matters only when the search continues on the same page.
			bool flag = false;
			if (this.options.Reverse != options.Reverse)
			{
				this.options.Reverse = options.Reverse;
				flag = true;
			}
			this.options.MatchWholeWord = options.MatchWholeWord;
			this.options.MatchCase = options.MatchCase;
			Page page;
			// On the first search, the search starts from the caller's page. When the caller
			// passes a page other than the stored one, the search restarts from that page without
			// calling SearchInit. When the page matches, the search continues from the previous
			// state.
			if (this.search == null)
			{
				this.searchCurrentPageIndex = currentIndex;
				this.search = searchString;
			}
			else
			{
				this.search = searchString;
				if (this.searchCurrentPageIndex != currentIndex)
				{
					this.searchCurrentPageIndex = currentIndex;
					this.search = searchString;
				}
				else
				{
					// After a change of direction on the same page, the page's item cursor moves
					// one step: back when the search now runs forward, ahead when it now runs in
					// reverse.
					if (flag)
					{
						page = (Page)this.PagesInternal[this.searchCurrentPageIndex];
						if (!this.options.Reverse)
						{
							page.SearchCanvasItemsIndex--;
						}
						else
						{
							page.SearchCanvasItemsIndex++;
						}
					}
					// Wraps after the last result. EndOfPages becomes BeginningOfPages, and a
					// forward search restarts at page 0. After BeginningOfPages, a reverse search
					// jumps to the last page. For example, with 5 pages a forward search that
					// ended at page 4 resumes at page 0, with SearchInit called on that page.
					FindResult findResult = this.results;
					if (findResult != FindResult.Found)
					{
						if (findResult != FindResult.BeginningOfPages)
						{
							if (findResult == FindResult.EndOfPages)
							{
								this.results = FindResult.BeginningOfPages;
								if (!this.options.Reverse)
								{
									this.searchCurrentPageIndex = 0;
								}
								page = (Page)this.PagesInternal[this.searchCurrentPageIndex];
								page.SearchInit(this.options.Reverse);
							}
						}
						else
						{
							if (this.options.Reverse)
							{
								this.searchCurrentPageIndex = this.PagesInternal.Count - 1;
							}
							page = (Page)this.PagesInternal[this.searchCurrentPageIndex];
							page.SearchInit(this.options.Reverse);
						}
					}
				}
			}
			// Walks pages in the chosen direction, searching each with the stored flags;
			// currentOffset is passed by reference to the page, and the first hit returns Found
			// with currentIndex set to that page.
			int count = this.PagesInternal.Count;
			while ((!this.options.Reverse) ? (this.searchCurrentPageIndex < count) : (this.searchCurrentPageIndex > -1))
			{
				page = (Page)this.PagesInternal[this.searchCurrentPageIndex];
				if (page.SearchText(this.search, this.options.MatchWholeWord, this.options.MatchCase, this.options.Reverse, ref currentOffset))
				{
					this.results = FindResult.Found;
					currentIndex = this.searchCurrentPageIndex;
					this.OnSearchResultChanged();
					return this.results;
				}
				// Stepping past either end clamps the index back to the last valid page and
				// reports that end. For example, with 3 pages a forward search without a hit on
				// page 2 moves to 3, is clamped to 2, and returns EndOfPages. Each newly entered
				// page is prepared with SearchInit for the current direction.
				if (!this.options.Reverse)
				{
					this.searchCurrentPageIndex++;
					if (this.searchCurrentPageIndex >= count)
					{
						this.searchCurrentPageIndex = count - 1;
						this.results = FindResult.EndOfPages;
						currentIndex = this.searchCurrentPageIndex;
						this.OnSearchResultChanged();
						return this.results;
					}
					page = (Page)this.PagesInternal[this.searchCurrentPageIndex];
					page.SearchInit(this.options.Reverse);
				}
				else
				{
					this.searchCurrentPageIndex--;
					if (this.searchCurrentPageIndex < 0)
					{
						this.searchCurrentPageIndex = 0;
						this.results = FindResult.BeginningOfPages;
						currentIndex = this.searchCurrentPageIndex;
						this.OnSearchResultChanged();
						return this.results;
					}
					page = (Page)this.PagesInternal[this.searchCurrentPageIndex];
					page.SearchInit(this.options.Reverse);
				}
			}
			// Reached only when the loop condition fails on entry, for example when the index is
			// already outside the page range; the previous result is returned unchanged.
			this.OnSearchResultChanged();
			return this.results;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PageType CreatePage()
		{
			// The OnNewPage hook sees the page before it is merged into the collection and added
			// to the page pool.
			PageType pageType = Activator.CreateInstance<PageType>();
			this.OnNewPage(pageType);
			pageType.MergeInto(this.PagesInternal);
			this.PagesInternal.AddToPagePool(pageType);
			return pageType;
		}

		private void ReportStart()
		{
			// Reading Bookmarks here creates the collection if none exists yet, so there is always
			// a collection to clear; pages are cleared before InProgress is raised.
			this.Bookmarks.Clear();
			this.PagesInternal.Clear();
			this.inProgress = true;
			this.RaiseInProgressChanged(State.InProgress);
		}

		private void ReportComplete()
		{
			// Finished is raised while inProgress is still true, so StateChanged handlers still
			// see InProgress as true; the flag is cleared before LoadCompleted is raised.
			this.RaiseInProgressChanged(State.Finished);
			this.inProgress = false;
			this.RaiseLoadCompleted();
		}

		public void Load(Stream stream, IImageConverterService imageConverterService)
		{
			// A URL download still in progress is aborted first, so its chunks do not mix with
			// this load.
			if (this.loadState != AsynchronousLoadStates.Finish && this.request != null)
			{
				this.request.Abort();
			}
			try
			{
				this.ReportStart();
				BinaryReader binaryReader = new BinaryReader(stream, Encoding.Unicode);
				this.PagesInternal.Load(binaryReader, imageConverterService);
				// The document version is taken from the file when the pages collection reports
				// one; otherwise the previous value is kept.
				this._documentVersion = ((this.PagesInternal.FileVersion != null) ? this.PagesInternal.FileVersion.GetValueOrDefault() : this._documentVersion);
				// Closing the BinaryReader also closes the caller's stream.
				binaryReader.Close();
			}
			finally
			{
				// Runs even when loading throws, so listeners always receive Finished and
				// LoadCompleted while the exception still propagates.
				this.ReportComplete();
			}
		}

		[FileIOPermission(SecurityAction.Demand)]
		public void Load(string fileName, IImageConverterService imageConverterService)
		{
			FileInfo fileInfo = new FileInfo(fileName);
			// Read permission is demanded on the full path before any file access.
			new FileIOPermission(FileIOPermissionAccess.Read, fileInfo.FullName).Demand();
			if (this.loadState != AsynchronousLoadStates.Finish)
			{
				UrlDownloader urlDownloader = this.request;
				if (urlDownloader != null)
				{
					urlDownloader.Abort();
				}
			}
			try
			{
				this.ReportStart();
				// FileShare.Read lets other readers open the file during the load; both the stream
				// and the reader are disposed when the block ends.
				using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					using (BinaryReader binaryReader = new BinaryReader(fileStream, Encoding.Unicode))
					{
						this.PagesInternal.Load(binaryReader, imageConverterService);
						this._documentVersion = ((this.PagesInternal.FileVersion != null) ? this.PagesInternal.FileVersion.GetValueOrDefault() : this._documentVersion);
					}
				}
			}
			finally
			{
				this.ReportComplete();
			}
		}

		public void LoadFromUrl(string dataPath, IImageConverterService imageConverterService, UrlErrorEventHandler downloadError)
		{
			try
			{
				// Connect and accept access to the URL are demanded before any request object is
				// created.
				WebPermission webPermission = new WebPermission(PermissionState.Unrestricted);
				webPermission.AddPermission(NetworkAccess.Connect, dataPath);
				webPermission.AddPermission(NetworkAccess.Accept, dataPath);
				webPermission.Demand();
				this.request = new UrlDownloader();
				// Each downloaded chunk is pushed into AsynchronousLoad, and the shared load state
				// carries progress from one chunk to the next.
				this.request.DataAvailable += delegate(object s, StreamEventArgs e)
				{
					this.AsynchronousLoad(e.Stream, e.Finished, imageConverterService);
				};
				this.request.DownloadError += delegate(object s, UrlErrorEventArgs e)
				{
					if (downloadError != null)
					{
						downloadError(this, e);
					}
				};
				// Start makes the first chunk run ReportStart and wrap its stream in a reader.
				this.AsynchronousLoadState = AsynchronousLoadStates.Start;
				this.request.StartDownload(dataPath);
			}
			catch (SecurityException ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// State machine driven by loadState, which the pages collection advances by reference as
		/// it reads. When the collection returns false, the loop ends and the call returns; a later
		/// call resumes from the stored state. Any exception ends the load through ReportComplete
		/// and is not rethrown.
		/// </summary>
		internal bool AsynchronousLoad(Stream stream, bool finished, IImageConverterService imageConverterService)
		{
			bool result = false;
			try
			{
				bool flag = true;
				while (flag)
				{
					switch (this.loadState)
					{
					case AsynchronousLoadStates.Start:
						this.ReportStart();
						if (stream != null)
						{
							this.asynchronousReader = new BinaryReader(stream, Encoding.Unicode);
							// The state moves to PagesGuid before the first read, so later chunks
							// enter the reading branch instead of restarting.
							this.loadState = AsynchronousLoadStates.PagesGuid;
							flag = this.PagesInternal.AsynchronousLoad(this.asynchronousReader, finished, ref this.loadState, imageConverterService);
						}
						else
						{
							// With no stream there is nothing to read, and the state goes straight
							// to Finish.
							this.loadState = AsynchronousLoadStates.Finish;
						}
						break;
					case AsynchronousLoadStates.PagesGuid:
					case AsynchronousLoadStates.PagesFileVersion:
					case AsynchronousLoadStates.PagesCount:
					case AsynchronousLoadStates.PagesFontPool:
					case AsynchronousLoadStates.PagesPassword:
					case AsynchronousLoadStates.PageSize:
					case AsynchronousLoadStates.Page:
					case AsynchronousLoadStates.TocFlag:
						flag = this.PagesInternal.AsynchronousLoad(this.asynchronousReader, finished, ref this.loadState, imageConverterService);
						// Reaching Finish forces the loop to run once more, so the Finish branch
						// closes the reader and completes within this same call.
						if (AsynchronousLoadStates.Finish == this.loadState)
						{
							flag = true;
						}
						break;
					case AsynchronousLoadStates.TocEntry:
						flag = this.PagesInternal.AsynchronousLoad(this.asynchronousReader, finished, ref this.loadState, imageConverterService);
						if (AsynchronousLoadStates.Finish == this.loadState)
						{
							flag = true;
						}
						break;
					case AsynchronousLoadStates.Finish:
						this.asynchronousReader.Close();
						this.asynchronousReader = null;
						this.ReportComplete();
						flag = false;
						break;
					}
				}
			}
			catch
			{
				this.ReportComplete();
			}
			return result;
		}

		public void Save(string fileName, RdfFormat fmt)
		{
			this.Save(fileName, fmt, SaveOptions.Normal);
		}

		public void Save(string fileName, RdfFormat fmt, SaveOptions options)
		{
			try
			{
				// An existing file is truncated rather than appended to. For a format that is
				// neither AR20 nor ARNet, nothing is written, but the file is still created or
				// emptied.
				FileStream fileStream = new FileStream(fileName, File.Exists(fileName) ? FileMode.Truncate : FileMode.Create, FileAccess.Write, FileShare.Read);
				BinaryWriter binaryWriter = new BinaryWriter(fileStream, Encoding.Unicode);
				// AR20 uses the older writer and ignores the options; ARNet writes with the
				// current DocumentVersion and the given options.
				switch (fmt)
				{
				case RdfFormat.AR20:
					this.PagesInternal.Save20Format(binaryWriter);
					break;
				case RdfFormat.ARNet:
					this.PagesInternal.Save(binaryWriter, this.DocumentVersion, options);
					break;
				}
				fileStream.Close();
			}
			catch (SecurityException)
			{
			}
		}

		public void Save(string fileName)
		{
			// Always writes the ARNet layout with Normal options.
			FileStream fileStream = new FileStream(fileName, File.Exists(fileName) ? FileMode.Truncate : FileMode.Create, FileAccess.Write, FileShare.Read);
			BinaryWriter binaryWriter = new BinaryWriter(fileStream, Encoding.Unicode);
			this.PagesInternal.Save(binaryWriter, this.DocumentVersion, SaveOptions.Normal);
			fileStream.Close();
		}

		/// <summary>
		/// The BinaryWriter is not closed, so the caller's stream stays open and positioned after
		/// the written data. An unknown format writes nothing.
		/// </summary>
		public void Save(Stream stream, RdfFormat fmt)
		{
			if (stream == null)
			{
				stream = new MemoryStream();
			}
			BinaryWriter binaryWriter = new BinaryWriter(stream, Encoding.Unicode);
			if (fmt != RdfFormat.AR20)
			{
				if (fmt != RdfFormat.ARNet)
				{
					return;
				}
				this.PagesInternal.Save(binaryWriter, this.DocumentVersion, SaveOptions.Normal);
				return;
			}
			else
			{
				this.PagesInternal.Save20Format(binaryWriter);
			}
		}

		/// <summary>
		/// Same as the two-argument overload, except that ARNet output uses the given options.
		/// </summary>
		public void Save(Stream stream, RdfFormat fmt, SaveOptions options)
		{
			if (stream == null)
			{
				stream = new MemoryStream();
			}
			BinaryWriter binaryWriter = new BinaryWriter(stream, Encoding.Unicode);
			if (fmt != RdfFormat.AR20)
			{
				if (fmt != RdfFormat.ARNet)
				{
					return;
				}
				this.PagesInternal.Save(binaryWriter, this.DocumentVersion, options);
				return;
			}
			else
			{
				this.PagesInternal.Save20Format(binaryWriter);
			}
		}

		public void Save(Stream stream)
		{
			// Always writes the ARNet layout with Normal options and leaves the stream open.
			this.PagesInternal.Save(new BinaryWriter(stream, Encoding.Unicode), this.DocumentVersion, SaveOptions.Normal);
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RaiseInProgressChanged(State state)
		{
			StateChangedHandler stateChangedHandler = this.stateChanged;
			if (stateChangedHandler != null)
			{
				stateChangedHandler(this, new StateChangedArgs(state));
			}
		}

		public event LoadCompletedEventHandler LoadCompleted
		{
			add
			{
				LoadCompletedEventHandler loadCompletedEventHandler = this.loadCompleted;
				LoadCompletedEventHandler loadCompletedEventHandler2;
				do
				{
					loadCompletedEventHandler2 = loadCompletedEventHandler;
					LoadCompletedEventHandler value2 = (LoadCompletedEventHandler)Delegate.Combine(loadCompletedEventHandler2, value);
					loadCompletedEventHandler = Interlocked.CompareExchange<LoadCompletedEventHandler>(ref this.loadCompleted, value2, loadCompletedEventHandler2);
				}
				while (loadCompletedEventHandler != loadCompletedEventHandler2);
			}
			remove
			{
				LoadCompletedEventHandler loadCompletedEventHandler = this.loadCompleted;
				LoadCompletedEventHandler loadCompletedEventHandler2;
				do
				{
					loadCompletedEventHandler2 = loadCompletedEventHandler;
					LoadCompletedEventHandler value2 = (LoadCompletedEventHandler)Delegate.Remove(loadCompletedEventHandler2, value);
					loadCompletedEventHandler = Interlocked.CompareExchange<LoadCompletedEventHandler>(ref this.loadCompleted, value2, loadCompletedEventHandler2);
				}
				while (loadCompletedEventHandler != loadCompletedEventHandler2);
			}
		}

		private void RaiseLoadCompleted()
		{
			if (this.loadCompleted != null)
			{
				this.loadCompleted(this, EventArgs.Empty);
			}
		}

		public void EnableCacheToDisk(IImageConverterService imageConverterService)
		{
			// Enabling requires a converter, which is kept in ImgConverterService; the pages
			// collection, if present, then re-checks its page pool.
			this.CacheToDiskEnabled = true;
			this.ImgConverterService = (imageConverterService ?? throw new ArgumentNullException("imageConverterService"));
			PagesCollection<PageType> pagesInternal = this.PagesInternal;
			if (pagesInternal == null)
			{
				return;
			}
			pagesInternal.CheckReinitializePagePool();
		}

		internal IImageConverterService ImgConverterService { get; private set; }

		public void DisableCacheToDisk()
		{
			// Disabling drops the converter and has the pages collection re-check its page pool.
			this.CacheToDiskEnabled = false;
			this.ImgConverterService = null;
			PagesCollection<PageType> pagesInternal = this.PagesInternal;
			if (pagesInternal == null)
			{
				return;
			}
			pagesInternal.CheckReinitializePagePool();
		}

		/// <summary>
		/// Forwards to the virtual property, so a subclass override also applies to callers that
		/// use the interface.
		/// </summary>
		short IDocument<PageType>.DocumentVersion
		{
			get
			{
				return this.DocumentVersion;
			}
		}

		/// <summary>
		/// Returns the version from the last loaded file, or the initial default when nothing was
		/// loaded or the file gave no version.
		/// </summary>
		protected internal virtual short DocumentVersion
		{
			get
			{
				return this._documentVersion;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		protected internal virtual int RenderingInformation { get; set; }

		protected virtual void OnNewPage(PageType page)
		{
		}

		internal void OnNewPage(object page)
		{
			// The as-cast gives null for a page of another type, and that null is what the typed
			// hook receives.
			this.OnNewPage(page as PageType);
		}

		protected string cacheToDiskLocation = string.Empty;

		/// <summary>
		/// Starts at Finish, so a synchronous load on a new document does not try to abort a
		/// download.
		/// </summary>
		private AsynchronousLoadStates loadState = AsynchronousLoadStates.Finish;

		private FindOptions options = new FindOptions();

		/// <summary>
		/// Starts at BeginningOfPages, which is also the value Find reports when its loop never
		/// runs.
		/// </summary>
		private FindResult results = FindResult.BeginningOfPages;

		private short _documentVersion = 12;

		public virtual string Name { get; set; } = "ActiveReports Document";

		protected DocumentBase()
		{
		}

		/// <summary>
		/// Static in a generic class, so each closed DocumentBase type has its own instance shared
		/// by all of its documents.
		/// </summary>
		public static readonly object MetafileLockObject = new object();
	}

	/// <summary>
	/// Concrete document whose pages collection type is fixed by a type parameter.
	/// </summary>
	public class GenericDocument<PageType, PagesCollectionType> : DocumentBase<PageType> where PageType : Page, new() where PagesCollectionType : PagesCollection<PageType>, new()
	{
		protected override PagesCollection<PageType> PagesInternal
		{
			get
			{
				// Reads the lazily created Pages, so any base-class access to PagesInternal also
				// creates the collection.
				return this.Pages;
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public PagesCollectionType Pages
		{
			get
			{
				if (this.pages != null)
				{
					return this.pages;
				}
				this.pages = Activator.CreateInstance<PagesCollectionType>();
				// The collection is linked back to this document before the handler is attached,
				// and notifications without a page are ignored.
				this.pages._document = this;
				this.pages.PagesChanged += delegate(object s, PagesChangedEventArgs e)
				{
					if (e.Page == null)
					{
						return;
					}
					this.OnNewPage((PageType)((object)e.Page));
				};
				return this.pages;
			}
		}

		public GenericDocument()
		{
		}

		private PagesCollectionType pages;
	}
}
