using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components
{
  /// <summary>
  /// Provides an implementation of <see cref="IMetadataDictionary"/> to capture report item-related metadata in a dictionary.
  /// </summary>
  /// <seealso cref="Rendering.Core.RenderingExtension.MetadataFilter"/>
  internal sealed class MetadataDictionary : LayoutAreaMetadataEntry, IMetadataDictionary
  {
    /// <summary>
    /// Represents the default name for the table of contents.
    /// </summary>
    public const string TOC = ".TOC";

    /// <summary>
    /// Represents the default name for a map of bookmarks and associated page numbers.
    /// </summary>
    public const string BookmarksMap = ".Bookmarks";

    /// <summary>
    /// Represents the default name for metadata about the locations of tooltips.
    /// </summary>
    public const string TooltipMap = ".Tooltips";

    /// <summary>
    /// Represents the default name for metadata about the locations of user interactions.
    /// </summary>
    public const string InteractivityMap = ".Interactivity";

    /// <summary>
    /// Represents the default name for the root <see cref="MetadataDictionary"/>, which is added to the <see cref="MetadataFilter.Document "/> and contains all metadata in the document.
    /// </summary>
    public const string Root = ".Root";

    /// <summary>
    /// Represents the default prefix used for <see cref="MetadataDictionary"/> objects that are started before rendering report items.
    /// <remarks>For example, <see cref="BeginSection"/></remarks>
    /// </summary>
    public const string BeginSection = ".BeginSection";

    /// <summary>
    /// Represents the default prefix used for <see cref="MetadataDictionary"/> objects that are closed after rendering report items.
    /// <remarks>For example, <see cref="EndSection"/></remarks>
    /// </summary>
    public const string EndSection = ".EndSection";

    /// <summary>
    /// Each ID maps to a list, so several entries may share one ID, kept in insertion order.
    /// </summary>
    readonly IDictionary<string, IList<IMetadataDictionaryEntry>> _dictionary = new Dictionary<string, IList<IMetadataDictionaryEntry>>();

    /// <summary>
    /// Ctro
    /// </summary>
    internal MetadataDictionary(string id, string name, ILayoutArea layoutArea) : base(id, name, layoutArea) { }
    
    /// <summary>
    /// Ctro
    /// </summary>
    internal MetadataDictionary(string id, ILayoutArea layoutArea) : base(id, id, layoutArea) { }

    /// <summary>
    /// Adds the specified metadata entry to the metadata dictionary.
    /// </summary>
    /// <param name="entry">An object implementing <see cref="IMetadataDictionaryEntry"/>.</param>
    /// <exception cref="System.ArgumentNullException"><paramref name="entry"/> is null.</exception>
    public void Add(IMetadataDictionaryEntry entry)
    {
      if (entry == null)
      {
        // Rejected here because AddEntry reads entry.ID.
        throw new ArgumentNullException("entry");
      }

      this.AddEntry(entry);
    }

    /// <summary>
    /// Gets the <see cref="IMetadataDictionaryEntry"/> with the specified ID in the current instance. Will return the first matching item if multiple items exist with the same ID.
    /// </summary>
    /// <param name="id">The value associated with <see cref="IMetadataDictionaryEntry.ID"/>.</param>
    /// <returns>An object that implements <see cref="IMetadataDictionaryEntry"/>, or null if it does not exist.</returns>
    public IMetadataDictionaryEntry this[string id]
    {
      get
      {
        // Checked up front because Dictionary lookups throw on a null key.
        if (id == null)
        {
          throw new ArgumentNullException("id");
        }

        IList<IMetadataDictionaryEntry> items;
        if (!this._dictionary.TryGetValue(id, out items))
        {
          return null;
        }

        // With duplicate IDs only the first added entry is returned.
        return items.FirstOrDefault();
      }
      set
      {
        if (value == null)
        {
          // Assigning null removes every entry stored under that ID.
          this._dictionary.Remove(id);
        }
        else if (id != value.ID)
        {
          // The key must equal the entry's own ID, or the entry would be stored under a different
          // key than the indexer used.
          throw new InvalidOperationException();
        }
        else this.AddEntry(value);
      }
    }

    /// <summary>
    /// Gets the number of entries in the dictionary.
    /// </summary>
    public int Count
    {
      // Counts distinct IDs, not entries; two entries sharing an ID count as one, unlike
      // enumeration.
      get { return this._dictionary.Count; }
    }

    /// <summary>
    /// Gets an enumerator over all entries in the dictionary.
    /// </summary>
    /// <returns>An enumerator of <see cref="IMetadataDictionaryEntry"/> instances.</returns>
    public IEnumerator<IMetadataDictionaryEntry> GetEnumerator()
    {
      return GetEntries().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    private IEnumerable<IMetadataDictionaryEntry> GetEntries()
    {
      // Flattens the per-ID lists, yielding every entry including duplicates.
      return _dictionary.Values.SelectMany(list => list, (list, entry) => entry);
    }

    /// <summary>
    /// Retrieves the ILayoutArea associated with the current rendered object.
    /// </summary>
    public override ILayoutArea LayoutArea
    {
      get { return base.LayoutArea; }
      set
      {
        // Setting the area here also sets it on all entries already added; entries added later are
        // not updated.
        base.LayoutArea = value;
        foreach (var entry in GetEntries())
        {
          entry.LayoutArea = value;
        }
      }
    }

    private void AddEntry(IMetadataDictionaryEntry entry)
    {
      IList<IMetadataDictionaryEntry> items;
      // An existing list for the ID gets the new entry appended; otherwise a new list is created.
      if (this._dictionary.TryGetValue(entry.ID, out items))
      {
        items.Add(entry);
      }
      else
        this._dictionary.Add(entry.ID, new List<IMetadataDictionaryEntry>() { entry });
    }
  }
}
