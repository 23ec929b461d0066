using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Document.Section
{
    /// <summary>
    /// Represents a collection of the <see cref="Bookmark">Bookmarks</see> in a document.
    /// </summary>
    public sealed class BookmarksCollection : CollectionBase, IDisposable
    {
        private short _version;
        private int _current;
        private readonly IPagesCollection<Core.Document.Page> _pages;
        private bool _isDirty;

        /// <summary>
        /// The pages collection is expected to also implement IDocumentHost; this cast throws if it
        /// does not, and it also fails when the collection was built with the parameterless
        /// constructor.
        /// </summary>
        private IDocumentHost PagesInternal { get => (IDocumentHost)(object)_pages; }

        /// <summary>
        /// Creates a new instance of the <see cref="BookmarksCollection"/> class.
        /// </summary>
        public BookmarksCollection()
        {
            // A new collection starts dirty so that callers know to rebuild it from the pages.
            _isDirty = true;
        }

        internal BookmarksCollection( IPagesCollection<Core.Document.Page> pages ) : this()
        {
            if( pages == null )
                throw new ArgumentNullException( "pages" );
            _pages = pages;
            PagesInternal.PagesChanged += OnPagesChanged;
        }

        /// <summary>
        /// Keeps the bookmark list in step with page changes: added pages append their bookmarks,
        /// removed pages drop theirs, and a clear empties the list.
        /// </summary>
        private void OnPagesChanged( object sender, PagesChangedEventArgs e )
        {
            switch( e.Action )
            {
                case PagesAction.Add:
                    if( e.Page != null )
                        AddBookmarksFromPage( e.Page );
                    break;
                case PagesAction.Insert:
                    // An insert shifts the numbers of later pages, so the whole list is marked for
                    // regeneration instead of being patched.
                    _isDirty = true;
                    break;
                case PagesAction.Remove:
                    if( e.Page != null )
                    {
                        foreach( object bookmark in e.Page.Bookmarks )
                        {
                            Bookmark b = bookmark as Bookmark;
                            if( b != null && Contains( b ) )
                                Remove( b );
                        }
                    }
                    _isDirty = true;
                    break;
                case PagesAction.Clear:
                    Clear();
                    break;
                default:
                    // Any page action not handled above throws, so a new action value must be
                    // added here.
                    throw new ArgumentOutOfRangeException( "action" );
            }
        }

        /// <summary>
        /// Removes event handlers and clears the collection.
        /// </summary>
        public void Dispose()
        {
            // Unsubscribes so the pages collection no longer keeps this instance alive or calls
            // into it after disposal.
            if( _pages != null )
                PagesInternal.PagesChanged -= OnPagesChanged;
            List.Clear();
        }

        /// <summary>
        /// Rebuilds the bookmark collection from the document pages.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public void GenerateBookmarks()
        {
            // Rebuilding from every page in order assigns each bookmark the page number of its
            // current position, which then clears the dirty flag.
            List.Clear();
            foreach( Core.Document.Page page in _pages )
                AddBookmarksFromPage( page );
            _isDirty = false;
        }

        private void AddBookmarksFromPage( Core.Document.Page page )
        {
            int index = _pages.IndexOf( page );
            foreach( object bookmark in page.Bookmarks )
            {
                Bookmark b = bookmark as Bookmark;
                if( b != null )
                {
                    // Overwrites any stored page number with the page's one-based position; if the
                    // page is not in the collection, IndexOf returns -1 and the number becomes 0.
                    b.PageNumber = index + 1;
                    List.Add( b );
                }
            }
        }

        /// <summary>
        /// Bookmarks are attached to their pages rather than added to this list directly; the list
        /// is filled afterwards through page events or GenerateBookmarks.
        /// </summary>
        internal bool Load( BinaryReader reader, IPagesCollection<Core.Document.Page> pages )
        {
            Clear();
            _version = reader.ReadInt16();
            uint count = reader.ReadUInt32();
            for( uint i = 0; i < count; i++ )
            {
                Bookmark bookmark = new Bookmark();
                if( bookmark != null )
                {
                    bookmark.Load( reader, _version );
                    try
                    {
                        // The stored page number is one-based. Only ApplicationException is
                        // swallowed, so other failures, such as an out-of-range index, still
                        // propagate.
                        Core.Document.Page p = (Core.Document.Page)pages[bookmark.PageNumber - 1];
                        if( p != null )
                            p.AddBookmark( bookmark );
                    }
                    catch( ApplicationException )
                    {
                    }
                }
            }
            return true;
        }

        internal bool Save( BinaryWriter writer )
        {
            bool result = true;
            // Always writes in the newer format, and the version is remembered for this instance.
            _version = 161;
            writer.Write( _version );
            uint cou = (uint)Count;
            writer.Write( cou );
            foreach( object item in List )
            {
                ( (Bookmark)item ).Save( writer, _version );
            }
            return result;
        }

        internal bool Save20Format( BinaryWriter writer )
        {
            bool result = true;
            // Version 160 selects the older bookmark layout in Bookmark.Save.
            _version = 160;
            writer.Write( _version );
            uint cou = (uint)Count;
            writer.Write( cou );
            foreach( object item in List )
            {
                ( (Bookmark)item ).Save( writer, _version );
            }
            return result;
        }

        internal bool IsDirty
        {
            get { return _isDirty; }
        }

        /// <summary>
        /// Gets or sets the current bookmark offset. Can be used to navigate to the previous or next bookmarks.
        /// </summary>
        public int CurrentBookmark
        {
            get
            {
                return _current;
            }
            set
            {
                _current = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="Bookmark"/> at the specified index.
        /// </summary>
        public Bookmark this[ int index ]
        {
            get
            {
                return (Bookmark)List[ index ];
            }
        }

        /// <summary>
        /// Determines whether a <see cref="Bookmark"/> is in the collection.
        /// </summary>
        public bool Contains( Bookmark value )
        {
            return List.Contains( value );
        }

        /// <summary>
        /// Copies the collection elements into an array.
        /// </summary>
        public void CopyTo( Bookmark[] values, int index )
        {
            List.CopyTo( values, index );
        }

        /// <summary>
        /// Gets the index of a specified <see cref="Bookmark"/> in the collection.
        /// </summary>
        public int IndexOf( Bookmark value )
        {
            return List.IndexOf( value );
        }
        /// <summary>
        /// Adds a specified <see cref="Bookmark"/> to the collection.
        /// </summary>
        public int Add( Bookmark value )
        {
            return List.Add( value );
        }
        /// <summary>
        /// Inserts a specified <see cref="Bookmark"/> into the collection at the specified position.
        /// </summary>
        public void Insert( int index, Bookmark value )
        {
            List.Insert( index, value );
        }

        /// <summary>
        /// Removes the first occurrence of a specified <see cref="Bookmark"/> from the collection.
        /// </summary>
        public void Remove( Bookmark value )
        {
            List.Remove( value );
        }

        /// <summary>
        /// Clears the collection.
        /// </summary>
        public void Clear()
        {
            List.Clear();
        }
    }
}
