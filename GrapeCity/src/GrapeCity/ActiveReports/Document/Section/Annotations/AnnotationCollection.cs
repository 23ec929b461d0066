using System;
using System.Drawing;
using System.IO;

namespace GrapeCity.ActiveReports.Document.Section.Annotations;

/// <summary>
/// Collection of annotations.
/// </summary>
public class AnnotationCollection : System.Collections.CollectionBase
{
    /// <summary>
    /// Loaded type names are rebound to this namespace, so saved data stays loadable when the
    /// writer used another namespace.
    /// </summary>
    private static readonly string AnnotationsNamespace = typeof( AnnotationCollection ).Namespace;
    private Color _backColor = Color.White;
    private RectangleF _rcPage = RectangleF.Empty;

    #region events
    /// <summary>
    /// Occurs when annotation was added to this collection.
    /// </summary>
    public event Action<AnnotationCollection, Annotation>? AnnotationAdded;

    /// <summary>
    /// Occurs when annotation was removed from this collection.
    /// </summary>
    public event Action<AnnotationCollection, Annotation>? AnnotationRemoved;

    /// <summary>
    /// Occurs when annotations were cleared from this collection.
    /// </summary>
    public event Action? CollectionCleared;
    #endregion

    private void RaiseAnnotationAdded(Annotation a)
    {
        AnnotationAdded?.Invoke(this, a);
    }
    private void RaiseAnnotationRemoved(Annotation a)
    {
        AnnotationRemoved?.Invoke(this, a);
    }
    private void RaiseCollectonCleared()
    {
        CollectionCleared?.Invoke();
    }

    /// <summary>
    /// Called when the values within the list were cleared.
    /// </summary>
    protected override void OnClearComplete()
    {
        base.OnClearComplete();

        RaiseCollectonCleared();
    }

    /// <summary>
    /// Gets or sets the BackColor used for drawing annotations in PrintPreview
    /// </summary>
    public Color BackColor
    {
        get { return _backColor; }
        set { _backColor = value; }
    }

    /// <summary>
    /// Gets or sets a lightweight page rectangle
    /// </summary>
    internal RectangleF PageRect
    {
        get { return _rcPage; }
        set
        {
            // Assignment is idempotent and raises nothing; the rectangle is only read back through
            // Annotation.PageRectangle.
            if( _rcPage != value )
            {
                _rcPage = value;
            }
        }
    }

    /// <summary>
    /// Allows accessing an annotation inside that collection by its index.
    /// </summary>
    public Annotation? this[int index]
    {
        get { return List[index] as Annotation; }
    }

    /// <summary>
    /// Adds the specified annotation to this collection.
    /// </summary>
    /// <param name="annotation">The annotation to add.</param>
    public void Add(Annotation annotation)
    {
        // Duplicates are ignored silently, so an annotation appears at most once and the added
        // event fires once for it.
        if( List.Contains( annotation ) )
            return;
        List.Add( annotation );
    }

    /// <summary>
    /// Called when an annotation has been inserted into this collection.
    /// </summary>
    protected override void OnInsertComplete(int index, object? value)
    {
        Annotation a = (Annotation)value!;
        // The back-reference is set before subscribers are told, so handlers can already use
        // PageRectangle and Refresh on it.
        a._annotations = this;
        RaiseAnnotationAdded( a );
        base.OnInsertComplete( index, value );
    }

    /// <summary>
    /// Removes the specified annotation from this collection.
    /// </summary>
    /// <param name="annotation">The annotation to remove.</param>
    public void Remove(Annotation annotation)
    {
        List.Remove( annotation );
    }

    /// <summary>
    /// Called when an annotation has been removed from this collection.
    /// </summary>
    protected override void OnRemoveComplete(int index, object? value)
    {
        Annotation a = (Annotation)value!;
        // The annotation's back-reference to this collection is left in place after removal.
        RaiseAnnotationRemoved( a );
        base.OnRemoveComplete( index, value );
    }

    /// <summary>
    /// Rarely used - if some external change to the annotation in this collection was made, then this could be called to refresh the area that the annotations will be drawn over.
    /// </summary>
    public void Refresh( Annotation annotation )
    {
    }

    internal void Save( BinaryWriter writer, short version )
    {
        // Layout per entry is the full type name followed by that annotation's own Save data; Load
        // depends on this order.
        int count = List.Count;
        writer.Write( count );
        foreach (Annotation a in List)
        {
            string typeName = a.GetType().ToString();
            writer.Write( typeName );
            a.Save( writer, version );
        }
    }

    internal void Load( BinaryReader reader, short version )
    {
        // Existing items are cleared before reading, so a load fully replaces the contents and
        // raises CollectionCleared.
        List.Clear();
        Annotation a;
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string s = reader.ReadString();
            // Keeps the last dot and the simple name, e.g. "A.B.AnnotationText" gives
            // ".AnnotationText"; a name without a dot makes LastIndexOf return -1 and Substring
            // throws outside the try.
            string s2 = s.Substring(s.LastIndexOf('.'));
            string sNew = AnnotationsNamespace + s2;
            // A failure to resolve, create or read an entry is passed on: the body length is not
            // stored, so the reader cannot skip to the next entry.
            try
            {
                a = (Annotation)Activator.CreateInstance(Type.GetType(sNew));
                a.Load(reader, version);
                List.Add( a );
            }
            catch( Exception )
            {
                throw;
            }
        }
    }
}
