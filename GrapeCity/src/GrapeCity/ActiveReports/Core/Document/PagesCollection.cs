/*
 * Keeps an ordered list of page GUIDs and resolves each GUID to a page object through a PageCache,
 * which can be backed by a DiskCache so that not every page has to stay in memory. Pages are
 * added, inserted and removed by GUID; the same GUID may appear more than once in the order, but
 * the pool holds one entry for it. Load and AsynchronousLoad read the binary snapshot format
 * (header GUID, version, page count, fonts, optional password, pages, bookmark data) that Save
 * writes, and AsynchronousLoad can resume across calls as more bytes arrive. Changes raise Changed
 * and PagesChanged, and access to the GUID list and pool is serialized on _lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Core.Document.Support;
using Page = GrapeCity.ActiveReports.Core.Document.Page;

namespace GrapeCity.ActiveReports.Core.Document
{
	/// <summary>
	/// A collection of Page objects as a base class for a <see cref="T:GrapeCity.ActiveReports.PageDocument.RenderingResult" />.
	/// This object is not intended to be constructed by the user.
	/// </summary>
	public class PagesCollection<T> : IPagesCollection<T>, IList, ICollection, IEnumerable, IDisposable, ICloneable, IDocumentHost where  T:Page, new() 
	{
		#region Variables

		/// <summary>
		/// Load accepts either of these header identifiers; Save always writes the second, and only
		/// files with the second carry the password flag.
		/// </summary>
		internal static readonly Guid GuidSnapShot = new Guid(0xb89fc5c0, 0x9e3b, 0x11d1, 0x8b, 0x9a, 0x32, 0xa7, 0x46, 0, 0, 0);
		internal static readonly Guid GuidSnapShot2 = new Guid(0x351f8704, 0xa6dd, 0x41da, 0xb6, 0xeb, 0xc7, 0x29, 0x2d, 0x2e, 0x25, 0xc2);

		/// <summary>
		/// Cycled every eight characters when the stored password is encoded by Save and decoded by
		/// the two load methods.
		/// </summary>
		private static readonly short[] KeyPattern = new short[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
					 
		/// <summary>
		/// Also returned as SyncRoot; Monitor locks are re-entrant, so InsertRange can hold it
		/// while Insert takes it again.
		/// </summary>
		protected readonly object _lock = new object();

		/// <summary>
		/// Parent document.
		/// Note: Made internal so that it can be modified by <see cref="DocumentBase"/>
		/// when the Page collection is assigned to it.
		/// </summary>
		internal DocumentBase<T> _document;

		/// <summary>
		/// Location the current disk cache was built with, compared by CheckReinitializePagePool to
		/// detect a moved cache folder.
		/// </summary>
		private string _cacheLocation = string.Empty;
		/// <summary>
		/// Set at the start of Dispose so that the Clear call there does not build a new page pool.
		/// </summary>
		private bool _disposing;
		private bool _disposed;
		/// <summary>
		/// File version of the serialized document.
		/// </summary>
		private short? _fileVersion;
		/// <summary>
		/// List of GUIDs for the pages in this document.
		/// Note:  The GUID for each page is stored here so that we don't have to keep
		/// all of the pages in memory at the same time.
		/// </summary>
		private readonly IList<Guid> _pages;
		private FontsCollection _fonts;
		private ResourceManager _resources;
		private Page.EvaluationLevel _eval; //for evaluation purposes
		/// <summary>
		/// Maps a page GUID to its page; replaced whenever InitializePagePool runs.
		/// </summary>
		private PageCache<T> _pagePool;
		/// <summary>
		/// Null when disk caching is off for the document.
		/// </summary>
		private DiskCache<Guid, T> _diskCache;

		/// <summary>
		/// Header GUID of the last load or save; it decides whether the password flag is present.
		/// </summary>
		private Guid _aGuid;
		/// <summary>
		/// These four fields keep AsynchronousLoad's progress between calls, so a load can stop
		/// mid-stream and resume.
		/// </summary>
		private uint _asyncPagesCount;
		private uint _asyncPageIndex;
		private uint _asyncPageSize;
		private short _asyncTocFlag;

		#endregion

		#region Public Properties

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public event EventHandler FetchItem
		{
			// Each handler is wrapped in a new lambda on the current pool's event, so it is tied
			// to the pool that exists when it is added.
			add => _pagePool.FetchItem += (s, e) => value(s, e);
			remove
			{
				//do nothing
			}
		}

		/// <summary>
		/// Reference to the document that this collection belongs to.
		/// </summary>
		public IDocument<T> Document
		{
			get => _document;
		}

		/// <summary>
		/// Access the file version.
		/// </summary>
		public short? FileVersion
		{
			get => _fileVersion;
            internal set => _fileVersion = value;
        }

		internal Page.EvaluationLevel Eval
		{
			get => _eval;
			set => _eval = value;
		}

		Page.EvaluationLevel IDocumentHost.Eval
		{
			get { return Eval; }
			set { Eval = value; }
		}

		internal bool IsEval
		{
			// Any non-zero evaluation level counts as evaluation.
			get => _eval > 0;
		}

		internal bool IsPro
		{
			get => _eval == Page.EvaluationLevel.ProfessionalEditionRequired;
		}

        #endregion

        #region Public Events

        public event ChangedEventHandler Changed;
        internal event EventHandler<PagesChangedEventArgs> PagesChanged;

        event EventHandler<PagesChangedEventArgs> IDocumentHost.PagesChanged
        {
            add { PagesChanged += value; }
            remove { PagesChanged -= value; }
        }

		#endregion

		#region ~SW

		/// <summary>
		///  Construct the collection without an associated document object.
		/// </summary>
		public PagesCollection()
		{
			_pages = new List<Guid>();
			_pagePool = new PageCache<T>(null);
		}

		/// <summary>
		///  Construct the collection with an associated document object.
		/// </summary>
		/// <param name="document"></param>
		public PagesCollection(DocumentBase<T> document)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
            _document = document;
			_pages = new List<Guid>();
			_pagePool = new PageCache<T>(null);
        }

        /// <summary>
        /// Registers the page directly, without MergeInto or change events.
        /// </summary>
        protected void Add(Guid k, T v)
        {
            _pages.Add(k);
            _pagePool.Add(k, v);
        }

		#endregion

		#region DiskCaching

		/// <summary>
		/// Rebuilds the pool, with a disk cache only when the document enables one; Clear and
		/// CheckReinitializePagePool call it.
		/// </summary>
		private void InitializePagePool(DocumentBase<T> document)
		{
			// During or after disposal, or for a disposed document, the pool is left as it is.
			if (_disposing || _disposed || (document != null && document.IsDisposed))
			{
				return;
			}

			// Callers must empty the pool first, which is why Clear clears _pagePool before
			// calling this.
			if (_pagePool != null && _pagePool.Policy.ItemCount > 0)
			{
				throw new InvalidOperationException("Page pool is expected to be clean");
			}

			// The old disk cache is released before any replacement is created.
			if (_diskCache != null)
			{
				_diskCache.Dispose();
			}

			if (document == null || !document.CacheToDiskEnabled)
			{
				_cacheLocation = string.Empty;
				_diskCache = null;
			}
			else
			{
				// The persister lets the disk cache write and read pages in the document's version
				// with its image converter.
				IBinaryPersist<T> persister = Page.CreatePersister<T>(this, document.ImgConverterService, document.DocumentVersion);
				_cacheLocation = document.CacheToDiskLocation;
				_diskCache = new DiskCache<Guid, T>(_cacheLocation, persister);
			}

			_pagePool = new PageCache<T>(_diskCache);
		}

		/// <summary>
		/// Rebuilds the pool when the document's caching settings no longer match it, keeping every
		/// page.
		/// </summary>
		internal void CheckReinitializePagePool()
		{
			if (_document is null)
            {
				return;
            }

			// True when caching was switched on or off, i.e. the enabled flag disagrees with
			// whether a disk cache exists.
			bool reCreatePool = _document.CacheToDiskEnabled != (null != _diskCache);

			if (!reCreatePool && null != _diskCache)
			{
				// With caching still on, only a changed folder forces a rebuild.
				reCreatePool = _document.CacheToDiskLocation != _cacheLocation;
			}

			if (!reCreatePool)
			{
				return;
			}

			// All pages are fetched into memory first, since the old pool, and any disk cache
			// behind it, is about to be replaced.
			T[] tPages = new T[Count];
			for (int i = 0; i < Count; i++)
			{
				tPages[i] = this[i];
			}

			// _pages is left untouched, so page order survives; only the pool is emptied and
			// rebuilt.
			_pagePool.Clear();
			InitializePagePool(_document);

			foreach (T page in tPages)
			{
				_pagePool.Add(page.Identifier, page);
			}
		}

		#endregion

		#region Dispose

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					// Makes InitializePagePool return early when Clear runs below, so no new pool
					// or disk cache is built.
					_disposing = true;

					foreach (Page page in this)
					{
						page.Dispose();
					}

					// Clear leaves the existing disk cache in place during disposal, so it is
					// disposed explicitly next.
					Clear();

					if (_diskCache != null)
					{
						_diskCache.Dispose();
						_diskCache = null;
					}

					if (_resources != null)
					{
						_resources.Dispose();
					}

					if (_fonts != null)
					{
						_fonts.Dispose();
						_fonts = null;
					}

					_disposed = true;
				}
			}
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Goes through the indexer, so each yielded page also triggers the document's OnNewPage.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
			{
				yield return this[i];
			}
		}

		#endregion

		#region Public Methods

		internal ResourceManager Resources
		{
			// Created on first use; Load may reset it to null so a new manager is built.
			get => _resources ?? (_resources = new ResourceManager());
		}

		ResourceManager IDocumentHost.Resources
		{
			get { return Resources; }
		}

		public FontsCollection Fonts => _fonts ?? (_fonts = new FontsCollection());

        internal void Load(BinaryReader reader, IImageConverterService imageConverterService)
		{
			// With disk caching on, the old resource manager is dropped so loaded pages get a
			// fresh one.
			if (null != _document && _document.CacheToDiskEnabled)
			{
				_resources = null;
			}

			_aGuid = GuidSerializer.Load(reader);
			// Either header GUID is accepted; anything else stops the load.
			if ((GuidSnapShot2.CompareTo(_aGuid) != 0) && (GuidSnapShot.CompareTo(_aGuid) != 0))
			{
				throw new ApplicationException("Invalid file format, the guids do not match");
			}
			short version = reader.ReadInt16();
            // Files newer than version 13 are rejected; a version-13 file also carries a
            // rendering-info integer.
            if (version > 13)
			{
                throw new ApplicationException(string.Format("Incorrect version number, the version number is greater than version {0}", (short)13));
			}
			if (version > 12)
			{
				int renderingInfo = reader.ReadInt32();
				if (_document != null)
					_document.RenderingInformation = renderingInfo;
			}
			uint count = reader.ReadUInt32();
			// The stored count is the page count, and the font table is present only when it is
			// non-zero, matching Save.
			if (count != 0)
			{
				Fonts.Load(reader);
			}
			// Only files with the second header GUID have the password flag; when it is set the
			// document must exist to compare against.
			if ((GuidSnapShot2 == _aGuid) && reader.ReadBoolean())
			{
				//Get Plain Pattern
				if (_document == null)
				{
					throw new ApplicationException("Document object is null, cannot get the password property from it");
				}
				short cryptedKeyLength = reader.ReadInt16();
				// The stored length is in bytes, so it is halved to get UTF-16 characters,
				// including the terminating zero char.
				char[] cryptedPassword = reader.ReadChars(cryptedKeyLength / 2);
				int index = 0;
				int pattern = 0;
				while (cryptedPassword[index] != 0)
				{
					// Reverses Save's encoding: subtract 1, then XOR with the key entry, moving to
					// the next entry per character and wrapping after eight; decoding stops at the
					// first zero char.
					cryptedPassword[index] = (char)(KeyPattern[pattern] ^ (cryptedPassword[index] - 1));
					++index;
					++pattern;
					if (8 == pattern)
					{
						pattern = 0;
					}
				}
				string plainPassword = new string(cryptedPassword);
				if (String.Compare(plainPassword, _document.Password, false, CultureInfo.InvariantCulture) != 0)
				{
					throw new ApplicationException(GrapeCity.ActiveReports.Core.Document.Resources.ExceptionWrongPassword);
				}
			}
			// Clear runs after fonts and the password check, so a bad password leaves the current
			// pages in place; it also resets _fileVersion, which is set again next.
			Clear();
			_fileVersion = version;
			for (int i = 0; i < count; i++)
			{
				// Each page is preceded by a 32-bit value that this reader skips.
				reader.ReadUInt32();
				var page = new T();
				// Every loaded page shares the collection's font table and resource manager.
				page.Fonts = this.Fonts;
				page.Resources = this.Resources;
				page.Load(reader, version, imageConverterService);
				this.Add(page);
			}
			// Flag 1 is a bookmark block in the old layout; flag 2 starts a list of tagged
			// records.
			short tocflag = reader.ReadInt16();
			if (1 == tocflag) // old toc entry
			{
				_document?.Bookmarks.Load(reader, this);
			}
			else if (tocflag == 2)
			{
				uint tag;
				do
				{
                    TaggedItemCodec.ReadTaggedItemType(reader, out tag, out int recordLength);
					switch (tag)
					{
						case 0:
							break;
						case 1:
							_document?.Bookmarks.Load(reader, this);
							break;
						default:
							// Tag 0 ends the list and tag 1 holds bookmarks; other records are
							// skipped using their length, and one without a length cannot be
							// skipped.
							if (recordLength < 0)
							{
								throw new Exception("Unknown record with unknown length");
							}
							if (recordLength > 0)
							{
								reader.ReadBytes(recordLength);
							}
							break;
					}
				}
				while (tag != 0);
			}
		}

		internal void SetFonts(FontsCollection fonts)
		{
			_fonts = fonts;
		}

		/// <summary>
		/// Advances the load state as far as the bytes available allow and returns false when it
		/// stops early; the caller keeps theLoadState and calls again with more data, passing
		/// finished once the stream is complete.
		/// </summary>
		internal bool AsynchronousLoad(BinaryReader reader, bool finished, ref AsynchronousLoadStates theLoadState, IImageConverterService imageConverterService)
		{
			bool allpagesloaded = true;
			// Runs state by state until a step reports missing data or the Finish state is
			// reached.
			while (allpagesloaded && AsynchronousLoadStates.Finish != theLoadState)
			{
				try
				{
					switch (theLoadState)
					{
						case AsynchronousLoadStates.PagesGuid:
							_aGuid = GuidSerializer.Load(reader);
							theLoadState = AsynchronousLoadStates.PagesFileVersion;
							break;
						case AsynchronousLoadStates.PagesFileVersion:
							_fileVersion = reader.ReadInt16();
							// A version above 13 makes the call return false with the state still
							// at PagesFileVersion.
							if (_fileVersion > 13)
							{
								return false;
							}
							if (_fileVersion > 12)
							{
								int renderingInfo = reader.ReadInt32();
								if (_document != null)
									_document.RenderingInformation = renderingInfo;
							}
							theLoadState = AsynchronousLoadStates.PagesCount;
							break;
						case AsynchronousLoadStates.PagesCount:
							_asyncPagesCount = reader.ReadUInt32();
							_asyncPageIndex = 0;
							theLoadState = AsynchronousLoadStates.PagesFontPool;
							break;
						case AsynchronousLoadStates.PagesFontPool:
							// Unlike Load, the font table is read here regardless of the page
							// count.
							Fonts.Load(reader);
							theLoadState = AsynchronousLoadStates.PagesPassword;
							break;
						case AsynchronousLoadStates.PagesPassword:
							if ((GuidSnapShot2 == _aGuid) && reader.ReadBoolean())
							{
								//Get Plain Pattern
								if (_document == null)
								{
									throw new ApplicationException("The document object is null, cannot get the password property from it");
								}
								short cryptedKeyLength = reader.ReadInt16();
								char[] cryptedPassword = reader.ReadChars(cryptedKeyLength / 2);
								int index = 0;
								int pattern = 0;
								while (cryptedPassword[index] != 0)
								{
									cryptedPassword[index] = (char) (KeyPattern[pattern] ^ (cryptedPassword[index] - 1));
									++index;
									++pattern;
									if (8 == pattern)
									{
										pattern = 0;
									}
								}
								string plainPassword = new string(cryptedPassword);
								if (String.Compare(plainPassword, _document.Password, false, CultureInfo.InvariantCulture) != 0)
								{
									throw new ApplicationException(GrapeCity.ActiveReports.Core.Document.Resources.ExceptionWrongPassword);
								}
							}
							theLoadState = AsynchronousLoadStates.PageSize;
							break;
						// Until the stream is finished, the four-byte size is read only once all
						// of it is available.
						case AsynchronousLoadStates.PageSize:
							// watch for partial loads
							if ((reader.BaseStream.Length - reader.BaseStream.Position) < 4 && false == finished)
							{
								allpagesloaded = false;
								break;
							}

							// read page size
							_asyncPageSize = reader.ReadUInt32() + 128;
							theLoadState = AsynchronousLoadStates.Page;
							break;
						case AsynchronousLoadStates.Page:
						{
							// watch for partial loads
							if ((reader.BaseStream.Length - reader.BaseStream.Position) < _asyncPageSize && false == finished)
							{
								allpagesloaded = false;
								break;
							}

							// read the page
                            var thePage = new T();
							thePage.Resources = this.Resources;
							// Without a stored version, 13 is used.
							thePage.Load(reader, _fileVersion.GetValueOrDefault(13), imageConverterService);
							Add(thePage);
							++_asyncPageIndex;
							// After the last page the state moves on to the bookmark flag; for
							// example, with a count of 3 the state alternates PageSize and Page
							// three times.
							theLoadState = _asyncPageIndex < _asyncPagesCount ? AsynchronousLoadStates.PageSize : AsynchronousLoadStates.TocFlag;
							break;
						}
						case AsynchronousLoadStates.TocFlag:
							_asyncTocFlag = reader.ReadInt16();
							theLoadState = AsynchronousLoadStates.TocEntry;
							break;
						// Bookmarks are read only after the caller reports the stream finished; in
						// both cases the loop ends after this step.
						case AsynchronousLoadStates.TocEntry:
							if (finished)
							{
								if (1 == _asyncTocFlag)
								{
									_document?.Bookmarks.Load(reader, this);
								}
								theLoadState = AsynchronousLoadStates.Finish;
							}

							allpagesloaded = false;
							break;
					}
				}
				catch (EndOfStreamException)
				{
					// Running out of bytes mid-read counts as a partial load rather than an error.
					allpagesloaded = false;
				}
			}
			return allpagesloaded;
		}

		internal void Save20Format(BinaryWriter writer)
		{
			Save(writer, 2, SaveOptions.Normal);
		}

		/// <summary>
		/// Writes version 2 into a new stream and returns it without rewinding, so its position is
		/// at the end of the data.
		/// </summary>
		internal MemoryStream Save20Format()
		{
			MemoryStream result = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(result, Encoding.Unicode);
			Save20Format(writer);
			return result;
		}


		/// <summary>
		/// Writes the snapshot layout that Load reads, with its fields in the same order.
		/// </summary>
		internal void Save(BinaryWriter writer, short fileVersion, SaveOptions options)
		{
			// Saving always uses the second header GUID, so the password flag is always written.
			_aGuid = GuidSnapShot2;
			GuidSerializer.Save(writer, _aGuid);
			writer.Write(fileVersion);
			if (fileVersion > 12)
			{
				// Without a document, -1 is stored as the rendering information.
				writer.Write(_document?.RenderingInformation ?? -1);
			}
			// The page count goes where Load expects it, and the font table follows only when it
			// is non-zero.
			uint fontcount = (uint)Count;
			writer.Write(fontcount);
			// For evaluation output in formats older than 3, a font for the evaluation stamp is
			// added to the table before it is written.
			if (IsEval && fileVersion < 3)
			{
				string evaluationMsg = GrapeCity.ActiveReports.Core.Document.Resources.MsgEvaluationStamp;
				Fonts.Add(new Font(evaluationMsg, 9f));
			}
			if (fontcount != 0)
			{
				Fonts.Save(writer, fileVersion);
			}

			bool hasPassword = null != _document && null != _document.Password;
			writer.Write(hasPassword);
			if (hasPassword)
			{
				// Encodes a copy of the password plus a zero char: each char is XORed with the key
				// entry and then incremented, the key index wrapping after eight.
				int i = 0;
				int pattern = 0;
				var plainPassword = _document.Password.ToCharArray();
				var encryptedPassword = new char[plainPassword.Length + 1];
				plainPassword.CopyTo(encryptedPassword, 0);
				encryptedPassword[plainPassword.Length] = '\0';
				while (encryptedPassword[i] != 0)
				{
					encryptedPassword[i] = (char) ((KeyPattern[pattern] ^ encryptedPassword[i]) + 1);
					++i;
					++pattern;
					if (8 == pattern)
					{
						pattern = 0;
					}
				}
				// The byte length counts the terminator too; a 3-character password is written as
				// 4 chars with length 8.
				writer.Write((short) (encryptedPassword.Length * 2));
				writer.Write(encryptedPassword);
			}

			// One dictionary is shared by all page saves in this call.
			var ss = new Dictionary<int, int>();

			// The compression choice is applied to every page before it is written.
			bool compressed = options == SaveOptions.Compressed;
			foreach (T page in this)
			{
				page.Compress = compressed;
				page.Save(writer, fileVersion, ss);
			}
			short tocf = 0;
			// Bookmarks are written only for formats older than 3, with flag 1; otherwise flag 0
			// is written.
			if (fileVersion < 3)
			{
				if (_document != null && 0 < _document.Bookmarks.Count)
				{
					tocf = 1;
					writer.Write(tocf);
					_document.Bookmarks.Save20Format(writer);
				}
				else
				{
					writer.Write(tocf);
				}
			}
			else
			{
				writer.Write(tocf);
			}
		}

		/// <summary>
		/// Remove the page at the specified index.
		/// </summary>
		/// <param name="index"></param>
		public void RemoveAt(int index)
		{
			// Resolves the page first, then removes it by identity, so a bad index throws from the
			// indexer.
			Remove(this[index]);
		}

		object IList.this[int index]
		{
			get
			{
				var value = GetPage(index);
				// The document is notified after the lock in GetPage has been released.
				_document?.OnNewPage(value);
				return value;
			}
			[EditorBrowsable(EditorBrowsableState.Never)]
			set { throw new NotSupportedException(); }

		}

		public T this[int index]
		{
			get
			{
				// Each read notifies the document through OnNewPage, so even internal loops over
				// pages reach it.
				var value = GetPage(index);
				_document?.OnNewPage(value);
				return value;
			}
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		#endregion

		private T GetPage(int index)
		{
			lock (_lock)
			{
				// Bounds are checked under the lock so the GUID lookup sees the same list.
				if (index < 0 || index >= Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				Guid aGuid = _pages[index];
				return _pagePool[aGuid];
			}
		}

		/// <summary>Adds the page object in the pagePool</summary>
		/// <param name="page">The page.</param>
		internal void AddToPagePool(T page)
		{
			// Duplicate identifiers are ignored, so the pool keeps its first page for a GUID.
			lock (_lock)
			{
				if (!_pagePool.ContainsKey(page.Identifier))
				{
					_pagePool.Add(page.Identifier, page);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public Guid GetIdentifierByIndexInternal(int pageIndex)
		{
			lock (_lock)
			{
				// No range check here; an invalid index throws from the list itself.
				return _pages[pageIndex];
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public T GetPageByIdentifier(Guid pageIdentifier)
		{
			lock (_lock)
			{
				// Lookup is by identifier only and ignores whether the GUID is still in the page
				// order.
				return _pagePool[pageIdentifier];
			}
		}

		#region  IList

		public int Add(object value)
		{
			return Add((T)value);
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
				// The pool is emptied before InitializePagePool, which requires an empty pool.
				_pagePool.Clear();
                _fileVersion = null;
                _resources?.Clear();
                InitializePagePool(_document);
				OnChanged();
				OnPagesChanged(null, PagesAction.Clear);
			}
		}

		public int IndexOf(object value)
		{
			return IndexOf((T)value);
		}

		public void Insert(int index, object value)
		{
			Insert(index, (T)value);
		}

		public void Remove(object value)
		{
			Remove((T)value);
		}
		#endregion

		#region  IList<T>

		public bool Contains(T value)
		{
			lock (_lock)
			{
				// Membership is by page identifier, not by object reference.
				return (null != value) && _pages.Contains(value.Identifier);
			}
		}

		public int IndexOf(T value)
		{
			if (null == value)
			{
				return -1;
			}
			lock (_lock)
			{
				return _pages.IndexOf(value.Identifier);
			}
		}

		public int Add(T value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			int indexToReturn;
			lock (_lock)
			{
				Guid pageGuid = value.Identifier;
				// The returned index is the position of the new GUID at the end of the order.
				indexToReturn = _pages.Count;
				_pages.Add(pageGuid);
				// A page already in the pool keeps its pooled object; its GUID is still appended
				// again.
				if (false == _pagePool.ContainsKey(pageGuid))
				{
					_pagePool.Add(pageGuid, value);
				}
				// Called under the lock so the page is tied to this collection before events fire.
				value.MergeInto(this);
			}
			// Events are raised outside the lock, so handlers may read the collection.
			OnChanged();
			OnPagesChanged(value, PagesAction.Add);
			return indexToReturn;
		}

		public void AddRange(T[] pages)
		{
			foreach (T page in pages)
			{
				Add(page);
			}
		}

		public void AddRange(PagesCollection<T> pages)
		{
			foreach (T page in pages)
			{
				Add(page);
			}
		}

		public void Insert(int index, T value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			lock (_lock)
			{
				Guid pageGuid = value.Identifier;
				// List.Insert accepts an index equal to Count, which appends.
				_pages.Insert(index, pageGuid);
				if (!_pagePool.ContainsKey(pageGuid))
				{
					_pagePool.Add(pageGuid, value);
				}
				value.MergeInto(this);
			}
			OnChanged();
			OnPagesChanged(value, PagesAction.Insert);
		}

        public void InsertRange(int index, PagesCollection<T> pages)
		{
			lock (_lock)
			{
				foreach (T page in pages)
				{
					// Each page goes after the previous one, so the array order is kept; events
					// fire once per page.
					Insert(index, page);
					index += 1;
				}
			}
		}

		public void InsertRange(int index, T[] pages)
		{
			lock (_lock)
			{
				foreach (T page in pages)
				{
					Insert(index, page);
					index += 1;
				}
			}
		}

		public T InsertNew(int index)
		{
			var page = new T();
			Insert(index, page);
			return page;
		}

        public void Remove(T page)
		{
			if (page == null)
			{
				return;
			}

			lock (_lock)
			{
				Guid pageGuid = page.Identifier;
				// Removes the first occurrence of the page's GUID.
				int index = IndexOf(page);
				if (index < 0)
				{
					return;
				}
				_pages.RemoveAt(index);
				// Resources and the pool entry are dropped only when no other occurrence of the
				// GUID remains.
				if (!_pages.Contains(pageGuid))
				{
					page.RemoveResources();
					_pagePool.Remove(pageGuid);
				}
				// Unlike Add and Insert, these events are raised while the lock is still held.
				OnChanged();
				OnPagesChanged(page, PagesAction.Remove);
			}
		}

		#endregion

        #region protected methods

        protected virtual void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
		}

		private void OnPagesChanged(T page, PagesAction action)
		{
			// The handler is copied to a local so a concurrent unsubscribe cannot null it between
			// the check and the call.
			var delegatePagesChanged = PagesChanged;
			delegatePagesChanged?.Invoke(this, new PagesChangedEventArgs(page, action));
		}

		/// <summary>
		/// Copies pages and fonts into the target; resources are not copied here.
		/// </summary>
		protected void FillCloneCore(PagesCollection<T> clone)
		{
			// fill pages
			foreach (T page in this)
			{
				// Each page is cloned before being added, so the clone does not share page objects
				// with this collection.
				clone.Add(page.Clone() as Page);
			}

			// fill fonts
			if (_fonts != null)
			{
				clone._fonts = new FontsCollection();
				foreach (Font font in _fonts)
				{
					clone._fonts.Add(font.Clone() as Font);
				}
			}

			// Evaluation level, header GUID, async progress and file version carry over so the
			// clone saves and resumes the same way.
			clone._eval = _eval;
			clone._aGuid = _aGuid;
			clone._asyncPageIndex = _asyncPageIndex;
			clone._asyncPagesCount = _asyncPagesCount;
            clone._asyncTocFlag = _asyncTocFlag;
			clone._asyncPageSize = _asyncPageSize;
			clone._fileVersion = _fileVersion;
		}

		#endregion

		#region ICloneable Members

		public virtual object Clone()
		{
			// The clone has no document, so InitializePagePool gives it a pool without a disk
			// cache.
			PagesCollection<T> clone = new PagesCollection<T>();
			FillCloneCore(clone);
			return clone;
		}

        #endregion

        #region ICollection Members

        public void CopyTo(Array array, int index)
		{
			lock (_lock)
			{
				// No bounds check is made here; the array must have room for Count items from
				// index onward.
				for (int i = 0; i < Count; i++)
				{
					array.SetValue(this[i], index + i);
				}
			}
        }

		public void CopyTo(T[] values, int index)
		{
			lock (_lock)
			{
				for (int i = 0; i < Count; i++)
				{
					values[index + i] = this[i];
				}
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

		internal DiskCache<Guid, T> DiskCacheInternal
		{
			get => _diskCache;
		}

		internal string DiskCacheLocationInternal 
		{
			get => _cacheLocation;
		}

		/// <summary>
		/// The page value.
		/// </summary>
		internal void TriggerBookmarkEvent(Page value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
            // Raises the same notifications as an insert without changing the page list.
            OnChanged();
			OnPagesChanged((T)value, PagesAction.Insert);
		}

		void IDocumentHost.TriggerBookmarkEvent(Page value)
		{
			this.TriggerBookmarkEvent(value);
		}
	}
}
