using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Core.Document
{
  /// <summary>
  /// Represents extended IList interface. This interface
  /// will handle the pages with better performance and memory optimization.
  /// This interface is also allowing notification from controlling system
  /// to fetch a specific page is necessary.
  /// </summary>
  public interface IPagesCollection<out T> : IList, IDisposable, ICloneable where T : Page, new()
  {
    /// <summary>
    /// Gets the  global shared fonts collection for the current
    /// report document obtained by pages shared instances.
    /// </summary>
    FontsCollection Fonts { get; }

    /// <summary>
    /// Gets the document kept in collection.
    /// </summary>
    IDocument<T> Document { get; }

    /// <summary>
    /// When we need to get a specific page we use this event to handle
    /// the corresponding handler to inform that page must be loaded.
    /// </summary>
    event EventHandler FetchItem;

    /// <summary>
    /// Happens when either items or properties are modified.
    /// </summary>
    event ChangedEventHandler Changed;

    /// <summary>
    /// Returns page by its guid.
    /// </summary>
    /// <param name="pageIdentifier">Page identifier.</param>
    /// <returns>Page by its guid.</returns>
    /// <seealso cref="GetIdentifierByIndexInternal"/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    T GetPageByIdentifier(Guid pageIdentifier);

    /// <summary>
    /// Returns page guid by its index.
    /// </summary>
    /// <param name="pageIndex">Page index.</param>
    /// <returns>Page guid.</returns>
    /// <seealso cref="GetPageByIdentifier"/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    Guid GetIdentifierByIndexInternal(int pageIndex);
  }
}
