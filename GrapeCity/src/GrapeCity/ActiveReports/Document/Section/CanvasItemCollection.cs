using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
  /// <summary>
  /// Represents a collection of objects that are drawn on a document page by using drawing commands.
  /// </summary>
  public sealed class CanvasItemCollection : Collection<CanvasItem>, IDisposable
  {
    private readonly Core.Document.Page _page;
    private readonly ReadOnlyCollection<CanvasItem> _readonlyList;
    private bool _disposed;

    internal CanvasItemCollection( Core.Document.Page page )
    {
      // Every item added through the collection is stamped with this page, so the page must be set
      // at construction.
      _page = page ?? throw new ArgumentNullException( "page" );
      // The read-only wrapper is a live view over this collection, not a snapshot.
      _readonlyList = new ReadOnlyCollection<CanvasItem>( this );
    }

    /// <summary>
    /// The page to which the collection belongs.
    /// </summary>
    public Core.Document.Page Page
    {
      get { return _page; }
    }

    /// <summary>
    /// Returns a read-only list corresponds to the writeable collection. Adding or removing objects to the collection also adds and removes objects from the read-only list.
    /// </summary>
    public IList<CanvasItem> GetReadOnlyList()
    {
      return _readonlyList;
    }

    /// <summary>
    /// Insert and replace both pass through here, so every item held always points back to this
    /// page.
    /// </summary>
    protected override void InsertItem( int index, CanvasItem item )
    {
      item.Page = _page;
      base.InsertItem( index, item );
    }

    protected override void SetItem( int index, CanvasItem item )
    {
      item.Page = _page;
      base.SetItem( index, item );
    }

    /// <summary>
    /// Releases all resources used within the collection and attached drawing commands.
    /// </summary>
    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    private void Dispose( bool disposing )
    {
      if( _disposed )
        return;
      if( disposing )
      {
        // Items are disposed before the list is cleared; a second Dispose call does nothing.
        foreach( var item in this )
          item.Dispose();
        Clear();
        _disposed = true;
      }
    }
  }
}
