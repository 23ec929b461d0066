using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Core.Document.Utilities;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Core.Document
{
	/// <summary>
	/// Collection of Page objects
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1039:ListsAreStronglyTyped", Justification =
		"Strongly typed collection is exposed as typed property in Document, other usages are internal.")]
	public class PagesCollection<T> : IPagesCollection<T>, IList, IDisposable, ICloneable, IDocumentContext where T : Page, new()
	{
		internal static readonly Guid GuidSnapShot = new Guid(0xB89FC5C0, 0x9E3B, 0x11D1, 0x8B, 0x9A, 0x32, 0xA7, 0x46, 0x00, 0x00, 0x00);

		internal static readonly Guid GuidSnapShot2 = new Guid(0x351F8704U, 0xA6DD, 0x41DA, 0xB6, 0xEB, 0xC7, 0x29, 0x2D, 0x2E, 0x25, 0xC2);

		private static readonly short[] KeyPattern = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

		private readonly object _lock = new object();
		private readonly IList<Guid> _pages;
		private PageCache<T> _pagePool;
		private FontsCollection _fonts;
		private short? _fileVersion;
		private Guid _aGuid;
		private uint _asyncPagesCount;
		private uint _asyncPageIndex;
		private uint _asyncPageSize;
		private short _asyncTocFlag;

		internal DocumentBase<T> _document;

		private bool _disposing;
		private bool _disposed;
		private ResourceManager _resources;
		private string _cacheLocation = string.Empty;

		protected object SyncObj
		{
			get
			{
				return _lock;
			}
		}

		public IDocument<T> Document { get { return _document; } }
		public short? FileVersion { get { return _fileVersion; } internal set { _fileVersion = value; } }

		/// <summary>
		/// Determines whether data is truncated for pages from trial distributions of Active Reports products.
		/// Must be Full for PROFESSIONAL edition or for contracted user.
		/// </summary>
		private Page.EvaluationLevel _eval;
		internal Page.EvaluationLevel Eval { get { return _eval; } set { _eval = value; } }
		Page.EvaluationLevel IDocumentContext.Eval { get { return Eval; } set { Eval = value; } }

		/// <summary>
		/// True if data is truncated for a trial distribution.
		/// </summary>
		internal bool IsEval { get { return _eval > Page.EvaluationLevel.Full; } }
		/// <summary>
		/// True if for archived as PROFESSIONAL edition.
		/// </summary>
		internal bool IsPro { get { return _eval == Page.EvaluationLevel.ProfessionalEditionRequired; } }

		public PagesCollection()
		{
			_pages = new List<Guid>();
			_pagePool = new PageCache<T>(null);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public PagesCollection(DocumentBase<T> document)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			_document = document;
			_pages = new List<Guid>();
			_pagePool = new PageCache<T>(null);
		}

		protected void Add(Guid k, T v)
		{
			_pages.Add(k);
			_pagePool.Add(k, v);
		}

		private void InitializePagePool(DocumentBase<T> document)
		{
			if (_disposing || _disposed || (document != null && document.IsDisposed))
				return;

			if (_pagePool != null && _pagePool.Policy.ItemCount > 0)
				throw new InvalidOperationException("Page pool is expected to be clean");

			if (_diskCache != null)
				_diskCache.Dispose();

			if (document == null || !document.CacheToDiskEnabled)
			{
				_cacheLocation = string.Empty;
				_diskCache = null;
			}
			else
			{
				var persister = Page.CreatePersister<T>(this, document.ImgConverterService, document.DocumentVersion);
				_cacheLocation = document.CacheToDiskLocation;
				_diskCache = new DiskCache<Guid, T>(_cacheLocation, persister);
			}

			_pagePool = new PageCache<T>(_diskCache);
		}

		internal void CheckReinitializePagePool()
		{
			if (_document == null)
				return;

			bool shouldReinit = _document.CacheToDiskEnabled != (_diskCache != null);
			if (!shouldReinit && _diskCache != null)
				shouldReinit = _document.CacheToDiskLocation != _cacheLocation;

			if (!shouldReinit)
				return;

			T[] pages = new T[Count];
			for (int i = 0; i < Count; i++)
			{
				pages[i] = this[i];
			}

			_pagePool.Clear();

			InitializePagePool(_document);

			foreach (var p in pages)
				_pagePool.Add(p.Identifier, p);
		}

		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Called by Dispose.
		/// </summary>
		/// <param name="disposing">
		/// Indicates whether managed objects should be disposed (I.E. called from Dispose) 
		/// or now (I.E. called from the finalizer).
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					_disposing = true;
					foreach (T page in this)
					{
						page.Dispose();
					}

					Clear();

					if (_diskCache != null)
					{
						_diskCache.Dispose();
						_diskCache = null;
					}

					if (_resources != null)
						_resources.Dispose();

					if (_fonts != null)
					{
						_fonts.Dispose();
						_fonts = null;
					}

					_disposed = true;
				}
			}
		}

		/// <summary>
		/// Allow the use of iterator
		/// </summary>
		/// <returns>
		/// IEnumerator.
		/// </returns>
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}

		/// <summary>
		/// Get the shared document resources
		/// </summary>
		internal ResourceManager Resources { get { return _resources ?? (_resources = new ResourceManager()); } }
		ResourceManager IDocumentContext.Resources { get { return Resources; } }

		/// <summary>
		/// Get the Shared document fonts
		/// </summary>
		public FontsCollection Fonts { get { return _fonts ?? (_fonts = new FontsCollection()); } }

		/// <summary>
		/// Load Pages Object
		/// </summary>
		/// <param name="reader">BinaryReader with the data</param>
		internal void Load(BinaryReader reader, IImageConverterService imageConverterService)
		{
			// Ignore document resources when page data is cached to disk
			if (_document != null && _document.CacheToDiskEnabled)
				_resources = null;

			// Read Header GUID
			_aGuid = FileHeader.Load(reader);
			// Check that file has a valid GUID
			if (GuidSnapShot2.CompareTo(_aGuid) != 0 && GuidSnapShot.CompareTo(_aGuid) != 0)
				throw new ApplicationException("Invalid file format, the guids do not match");

			// Read version
			var fileVersion = reader.ReadInt16();

			if (fileVersion > 13)
				throw new ApplicationException(string.Format("Incorrect version number, the version number is greater than version {0}", 13));

			// Read rendering information
			if (fileVersion > 12)
			{
				var renderingInformation = reader.ReadInt32();
				if (_document != null)
					_document.RenderingInformation = renderingInformation;
			}

			// Read the number of pages
			var count = reader.ReadUInt32();

			// Read shared fonts
			if (count != 0)
				Fonts.Load(reader);

			if (GuidSnapShot2 == _aGuid)
			{
				bool passwordSet = reader.ReadBoolean();
				if (passwordSet)
				{
					if (_document == null)
						throw new ApplicationException("Document object is null, cannot get the password property from it");

					short pswrdSize = reader.ReadInt16();
					char[] pswrd = reader.ReadChars(pswrdSize / 2);
					int i = 0, j = 0;
					while (pswrd[i] != 0)
					{
						pswrd[i] = (char)(KeyPattern[j] ^ (pswrd[i] - 1));
						i++;
						j++;
						if (8 == j)
							j = 0;
					}

					var pswrdStr = new string(pswrd);
					if (string.Compare(pswrdStr, _document.Password, false, CultureInfo.InvariantCulture) != 0)
						throw new ApplicationException(global::GrapeCity.ActiveReports.Core.Document.Resources.UD_Message_InvalidPassword);
				}
			}

			// Build pages collection
			Clear();
			_fileVersion = fileVersion;
			for (uint i = 0; i < count; i++)
			{
				// Read size, not really required, but let's keep the file structure for the future
				var pageSize = reader.ReadUInt32();
				var page = new T();
				page.Fonts = Fonts;
				page.Resources = Resources;
				page.Load(reader, fileVersion, imageConverterService);
				this.Add(page);
			}

			// Read the bookmark flag
			var tocFlag = reader.ReadInt16();

			// Load the bookmark collection
			if (1 == tocFlag)
				_document?.Bookmarks.Load(reader, this);
			else if (2 == tocFlag)
			{
				uint type;
				do
				{
					TaggedItemReader.ReadTaggedItemType(reader, out type, out var len);
					switch (type)
					{
						case 0: // Terminator: nothing to do
							break;
						case 1:
							_document?.Bookmarks.Load(reader, this);
							break;
						default: // Unknown tag
							if (len < 0) // Unknown length, let's rethrow..
								throw new System.Exception("Unknown record with unknown length");

							// Skip data which length is known
							if (len > 0)
								reader.ReadBytes(len);
							break;
					}
				} while (type != 0);
			}
		}

		internal void SetFonts(FontsCollection fonts)
		{
			_fonts = fonts;
		}

		/// <summary>
		/// Load pages a few buffer at a time.
		/// Return false if no further processing possible without more buffer.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="finished"></param>
		/// <param name="theLoadState"></param>
		internal bool AsynchronousLoad(BinaryReader reader, bool finished, ref AsynchronousLoadStates theLoadState, IImageConverterService imageConverterService)
		{
			var bContinue = true;
			while (bContinue && AsynchronousLoadStates.Finish != theLoadState)
			{
				try
				{
					switch (theLoadState)
					{
						// Read Header GUID
						case AsynchronousLoadStates.PagesGuid:
							_aGuid = FileHeader.Load(reader);
							theLoadState = AsynchronousLoadStates.PagesFileVersion;
							break;
						// Read version
						case AsynchronousLoadStates.PagesFileVersion:
							_fileVersion = reader.ReadInt16();
							if (_fileVersion > 13)
								return false;
							// Read rendering information
							if (_fileVersion > 12)
							{
								var renderingInformation = reader.ReadInt32();
								if (_document != null)
									_document.RenderingInformation = renderingInformation;
							}
							theLoadState = AsynchronousLoadStates.PagesCount;
							break;
						// Read the number of pages
						case AsynchronousLoadStates.PagesCount:
							_asyncPagesCount = reader.ReadUInt32();
							_asyncPageIndex = 0;
							theLoadState = AsynchronousLoadStates.PagesFontPool;
							break;
						// Read shared fonts
						case AsynchronousLoadStates.PagesFontPool:
							Fonts.Load(reader);
							theLoadState = AsynchronousLoadStates.PagesPassword;
							break;
						case AsynchronousLoadStates.PagesPassword:
							// Read encrypted password
							if (GuidSnapShot2 == _aGuid)
							{
								bool passwordSet = reader.ReadBoolean();
								if (passwordSet)
								{
									if (_document == null)
										throw new ApplicationException("The document object is null, cannot get the password property from it");
									short pswrdSize = reader.ReadInt16();
									char[] pswrd = reader.ReadChars(pswrdSize / 2);
									int i = 0, j = 0;
									while (pswrd[i] != 0)
									{
										pswrd[i] = (char)(KeyPattern[j] ^ (pswrd[i] - 1));
										i++;
										j++;
										if (8 == j)
											j = 0;
									}

									var pswrdStr = new string(pswrd);
									if (string.Compare(pswrdStr, _document.Password, false, CultureInfo.InvariantCulture) != 0)
										throw new ApplicationException(global::GrapeCity.ActiveReports.Core.Document.Resources.UD_Message_InvalidPassword);
								}
							}

							theLoadState = AsynchronousLoadStates.PageSize;
							break;
						// Read page size
						case AsynchronousLoadStates.PageSize:
							if (reader.BaseStream.Length - reader.BaseStream.Position < 4 && !finished)
							{
								bContinue = false;
								break;
							}
							_asyncPageSize = reader.ReadUInt32() + 128;
							theLoadState = AsynchronousLoadStates.Page;
							break;
						// Read page
						case AsynchronousLoadStates.Page:
							if (reader.BaseStream.Length - reader.BaseStream.Position < _asyncPageSize && !finished)
							{
								bContinue = false;
								break;
							}
							var page = new T();
							page.Resources = Resources;
							page.Load(reader, _fileVersion ?? 13, imageConverterService);
							this.Add(page);
							_asyncPageIndex++;
							theLoadState = _asyncPageIndex < _asyncPagesCount
												? AsynchronousLoadStates.PageSize
												: AsynchronousLoadStates.TocFlag;
							break;
						// Read the bookmark flag
						case AsynchronousLoadStates.TocFlag:
							_asyncTocFlag = reader.ReadInt16();
							theLoadState = AsynchronousLoadStates.TocEntry;
							break;
						// Read the bookmark collection
						case AsynchronousLoadStates.TocEntry:
							if (finished)
							{
								if (1 == _asyncTocFlag)
									_document?.Bookmarks.Load(reader, this);

								theLoadState = AsynchronousLoadStates.Finish;
								bContinue = false;
							}
							else
							{
								bContinue = false;
							}
							break;
					} // end of switch
				}
				catch (EndOfStreamException)
				{
					bContinue = false;
				}
			} // end of while
			return bContinue;
		}

		/// <summary>
		/// Save pages to a stream which will be later saved to actreport file
		/// </summary>
		/// <param name="writer">
		/// BinaryWriter to save info
		/// </param>
		internal void Save20Format(BinaryWriter writer)
		{
			Save(writer, 2, SaveOptions.Normal);
		}

		internal MemoryStream Save20Format()
		{
			MemoryStream result = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(result, Encoding.Unicode);
			Save20Format(writer);
			return result;
		}

		/// <summary>
		/// Save pages to a stream which will be later saved to actreport file
		/// </summary>
		/// <param name="writer">
		/// BinaryWriter to save info
		/// </param>
		internal void Save(BinaryWriter writer, short fileVersion, SaveOptions options)
		{
			// Write header guid
			_aGuid = GuidSnapShot2;
			FileHeader.Save(writer, _aGuid);

			// Write version
			writer.Write(fileVersion);
			if (fileVersion > 12)
				writer.Write(_document?.RenderingInformation ?? -1);

			// Write the number of pages
			uint pagesCount = (uint)Count;
			writer.Write(pagesCount);

			// Add font in trial version
			// This code cannot be moved to the caller, because
			// we have to write shared font pool here(prior the page records)
			if (IsEval && fileVersion < 3)
			{
				var expiredText = global::GrapeCity.ActiveReports.Core.Document.Resources.LE_Message_TrialPeriodEnded;
				Fonts.Add(new Font(expiredText, 9f));
			}

			// Write shared fonts
			if (pagesCount != 0)
				Fonts.Save(writer, fileVersion);

			// Save Password
			bool passwordSet = _document != null && _document.Password != null;
			writer.Write(passwordSet);
			if (passwordSet)
			{
				int i = 0, j = 0;
				char[] pswrd = _document.Password.ToCharArray();
				char[] pswrdBuff = new char[pswrd.Length + 1];
				pswrd.CopyTo(pswrdBuff, 0);
				pswrdBuff[pswrd.Length] = '\0';

				while (pswrdBuff[i] != 0)
				{
					pswrdBuff[i] = (char)((KeyPattern[j] ^ pswrdBuff[i]) + 1);
					i++;
					j++;
					if (8 == j)
						j = 0;
				}
				writer.Write((short)(pswrdBuff.Length * 2));
				writer.Write(pswrdBuff);
			}

			// Write pages
			Dictionary<int, int> imagesPool = new Dictionary<int, int>();

			bool isCompressed = (options == SaveOptions.Compressed);
			foreach (T page in this)
			{
				page.Compress = isCompressed;
				page.Save(writer, fileVersion, imagesPool);
			}

			// No bookmarks, no entry
			short bookmarksIndicator = 0;

			if (fileVersion < 3)
			{
				if (_document != null && _document.Bookmarks.Count > 0)
				{
					bookmarksIndicator = 1;
					writer.Write(bookmarksIndicator);
					_document.Bookmarks.Save20Format(writer);
				}
				else
				{
					writer.Write(bookmarksIndicator);
				}
			}
			else
			{
				writer.Write(bookmarksIndicator);
			}
		}

		#region Implements IPagesCollection
		public void RemoveAt(int index)
		{
			Remove(this[index]);
		}

		#region IList members

		object IList.this[int index]
		{
			get
			{
				var result = GetPage(index);
				_document?.OnNewPage(result);
				return result;
			}
			set { throw new NotSupportedException(); }
		}

		public T this[int index]
		{
			get
			{
				var result = GetPage(index);
				_document?.OnNewPage(result);
				return result;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}

		private T GetPage(int index)
		{
			lock (_lock)
			{
				if (index < 0 || index >= Count)
					throw new ArgumentOutOfRangeException("index");

				Guid pageId = _pages[index];
				return _pagePool[pageId];
			}
		}

		internal void AddToPagePool(T page)
		{
			lock (_lock)
			{
				if (!_pagePool.ContainsKey(page.Identifier))
					_pagePool.Add(page.Identifier, page);
			}
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public Guid GetIdentifierByIndexInternal(int pageIndex)
		{
			lock (_lock)
				return _pages[pageIndex];
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public T GetPageByIdentifier(Guid pageIdentifier)
		{
			lock (_lock)
				return _pagePool[pageIdentifier];
		}

		public int Add(object value)
		{
			return this.Add((T)value);
		}

		public bool Contains(object value)
		{
			return Contains((T)value);
		}

		public void Clear()
		{
			lock (_lock)
			{
				_pages.Clear();
				_pagePool.Clear();
				_fileVersion = null;

				if (_resources != null)
					_resources.Clear();

				InitializePagePool(this._document);

				OnChanged();
				OnPagesChanged(null, PagesAction.Clear);
			}
		}

		public int IndexOf(object value)
		{
			return this.IndexOf((T)value);
		}

		public void Insert(int index, object value)
		{
			this.Insert(index, (T)value);
		}

		public void Remove(object value)
		{
			this.Remove((T)value);
		}
		#endregion
		#endregion

		#region Implements IPagesCollection<T>
		public bool Contains(T value)
		{
			lock (_lock)
			{
				return value != null
					&& _pages.Contains(value.Identifier);
			}
		}

		/// <summary>
		/// Get the index of this object
		/// </summary>
		/// <param name="value">
		/// Page
		/// </param>
		/// <returns>
		/// Current index, or -1 if object not found
		/// </returns>
		public int IndexOf(T value)
		{
			if (value == null)
				return -1;

			lock (_lock)
			{
				return _pages.IndexOf(value.Identifier);
			}
		}

		public int Add(T value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			int id;

			lock (_lock)
			{
				Guid gid = value.Identifier;
				id = _pages.Count;
				_pages.Add(gid);
				if (!_pagePool.ContainsKey(gid))
					_pagePool.Add(gid, value);
				value.MergeInto(this);
			}

			OnChanged();
			OnPagesChanged(value, PagesAction.Add);

			return id;
		}

		/// <summary>
		/// Add array of objects
		/// </summary>
		/// <param name="pages">
		/// Array
		/// </param>
		public void AddRange(T[] pages)
		{
			foreach (T page in pages)
				Add(page);
		}

		/// <summary>
		/// Add another collection of objects
		/// </summary>
		/// <param name="pages">
		/// Another collection
		/// </param>
		public void AddRange(PagesCollection<T> pages)
		{
			foreach (T page in pages)
				Add(page);
		}

		/// <summary>
		/// Insert object
		/// </summary>
		/// <param name="index">
		/// Position to insert object
		/// </param>
		/// <param name="value">
		/// Page
		/// </param>
		public void Insert(int index, T value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			lock (_lock)
			{
				Guid gid = value.Identifier;
				_pages.Insert(index, gid);
				if (!_pagePool.ContainsKey(gid))
					_pagePool.Add(gid, value);
				value.MergeInto(this);
			}

			OnChanged();
			OnPagesChanged(value, PagesAction.Insert);
		}

		/// <summary>
		/// Insert a collection of objects
		/// </summary>
		/// <param name="index">
		/// Position to insert objects
		/// </param>
		/// <param name="pages">
		/// Collection
		/// </param>
		public void InsertRange(int index, PagesCollection<T> pages)
		{
			lock (_lock)
			{
				foreach (T obj in pages)
				{
					Insert(index, obj);
					index++;
				}
			}
		}

		/// <summary>
		/// Insert an array of objects
		/// </summary>
		/// <param name="index">
		/// Position to insert objects
		/// </param>
		/// <param name="pages">
		/// Array
		/// </param>
		public void InsertRange(int index, T[] pages)
		{
			lock (_lock)
			{
				foreach (T obj in pages)
				{
					Insert(index, obj);
					index++;
				}
			}
		}

		/// <summary>
		/// Add new shape at position
		/// </summary>
		/// <param name="index">
		/// Position
		/// </param>
		/// <returns>
		/// New shape
		/// </returns>
		public T InsertNew(int index)
		{
			T page = new T();
			Insert(index, page);
			return page;
		}

		public void Remove(T page)
		{
			if (page == null)
				return;

			lock (_lock)
			{
				var gid = page.Identifier;
				var index = IndexOf(page);
				if (index < 0)
					return;

				_pages.RemoveAt(index);
				if (!_pages.Contains(gid))
				{
					page.RemoveResources();
					_pagePool.Remove(gid);
				}

				OnChanged();
				OnPagesChanged(page, PagesAction.Remove);
			}
		}

		/// <summary>
		/// Occurs when Add, Insert, Remove or Clear is invoked
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification =
			"EventHandler types are checked inside the OnChanged.")]
		public event ChangedEventHandler Changed;

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public event EventHandler FetchItem
		{
			add { _pagePool.FetchItem += (sender, e) => value(sender, e); }
			remove { }
		}

		/// <summary>
		/// Occurs when Add, Insert, Remove or Clear is invoked
		/// </summary>
		internal event EventHandler<PagesChangedEventArgs> PagesChanged;
		event EventHandler<PagesChangedEventArgs> IDocumentContext.PagesChanged
		{
			add { PagesChanged += value; }
			remove { PagesChanged -= value; }
		}

		/// <summary>
		/// Fire event
		/// </summary>
		protected virtual void OnChanged()
		{
			var h = Changed;
			if (h != null)
				h(this, EventArgs.Empty);
		}

		private void OnPagesChanged(T page, PagesAction action)
		{
			PagesChanged?.Invoke(this, new PagesChangedEventArgs(page, action));
		}
		#endregion

		#region Implements ICloneable

		protected void FillCloneCore(PagesCollection<T> clone)
		{
			// Clone collection
			foreach (T page in this)
				clone.Add(page.Clone() as Page);

			// Clone fonts
			if (_fonts != null)
			{
				// Clone the fonts collection
				clone._fonts = new FontsCollection();
				foreach (Font font in _fonts)
				{
					clone._fonts.Add(font.Clone() as Font);
				}
			}

			clone._eval = _eval;
			clone._aGuid = _aGuid;
			clone._asyncPageIndex = _asyncPageIndex;
			clone._asyncPagesCount = _asyncPagesCount;
			clone._asyncTocFlag = _asyncTocFlag;
			clone._asyncPageSize = _asyncPageSize;
			clone._fileVersion = _fileVersion;
		}

		public virtual object Clone()
		{
			var clone = new PagesCollection<T>();
			FillCloneCore(clone);
			return clone;
		}
		#endregion

		#region ICollection members
		public void CopyTo(System.Array array, int index)
		{
			lock (_lock)
			{
				for (int i = 0; i < Count; i++)
					array.SetValue(this[i], index + i);
			}
		}

		public void CopyTo(T[] values, int index)
		{
			lock (_lock)
			{
				for (int i = 0; i < Count; i++)
					values[index + i] = this[i];
			}
		}

		public int Count
		{
			get
			{
				return _pages.Count;
			}
		}

		public object SyncRoot
		{
			get
			{
				return _lock;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region Disk cache support

		private DiskCache<Guid, T> _diskCache;
		internal DiskCache<Guid, T> DiskCacheInternal { get { return _diskCache; } }
		internal string DiskCacheLocationInternal { get { return _cacheLocation; } }

		internal void TriggerBookmarkEvent(Page value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			OnChanged();
			OnPagesChanged((T)value, PagesAction.Insert);
		}
		void IDocumentContext.TriggerBookmarkEvent(Page value)
		{
			TriggerBookmarkEvent(value);
		}

		#endregion
	}
}
