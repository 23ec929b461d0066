using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart.Annotations
{
  /// <summary>
  /// Collection of Annotations.
  /// </summary>
  [Serializable]
  [Editor("GrapeCity.ActiveReports.Chart.Win.Editors.AnnotationEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [TypeConverter(typeof(InternalC.StdCollectionTypeConverter))]
  public sealed class AnnotationsCollection : 
                           CollectionBase,
                           IGraphItem,
                           ICloneable,
                           IGraphXmlSerializable,
                           IDisposable
  {
    [NonSerialized]
    internal IGraphItem parentItem;
    bool IGraphItem.IsAttachable
    {
      get { return isAttachable; }
      set { isAttachable = value; }
    }

    void IGraphItem.AttachParent(IGraphItem p)
    {
      // When the collection is not attachable, the parent stays unchanged and no Change is raised.
      if (!isAttachable)
        return;
      parentItem = p;
      ((IGraphItem)this).IsDirty = true;
    }

    IGraphItem IGraphItem.Parent
    {
      get { return parentItem; }
    }

    /// <summary>
    /// The getter always returns true. As a result, BuildGraph in this class always rebuilds its
    /// cache.
    /// </summary>
    bool IGraphItem.IsDirty
    {
      get
      {
        return true;
      }
      set
      {
        // Setting false has no effect. Only true is passed up to the parent and raises Change.
        if (value == true)
        {
          if (parentItem != null)
            parentItem.IsDirty = true;
          if (Change != null)
            Change(this, EventArgs.Empty);
        }
      }
    }
    
    /// <summary>
    /// Occurs when the collection changes.
    /// </summary>
    public event EventHandler Change;

    /// <summary>
    /// Creates a deep copy of the current AnnotationsCollection.
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
      // The copy holds cloned annotations. Change handlers and the parent are not carried over.
      AnnotationsCollection ann = new AnnotationsCollection();
      foreach (Annotation an in this)
        ann.Add((Annotation)an.Clone());
      return ann;
    }

    [NonSerialized]
    private ChartItemLayout m_AnnotationsGeometryCache;
    [NonSerialized]
    private int m_LastProjectionIndex;

    private bool isAttachable = true;
    /// <summary>
    /// Initializes a new instance of the AnnotationsCollection class.
    /// </summary>
    public AnnotationsCollection() { }


    /// <summary>
    /// Initializes a new instance of the AnnotationsCollection class with the specified array of Annotations.
    /// </summary>
    /// <param name="annArray"></param>
    public AnnotationsCollection(Annotation[] annArray)
    {
      AddRange(annArray);
    }

    /// <summary>
    /// Gets the number of annotations within the collection.
    /// </summary>
    [Browsable(false)]
    public new int Count
    {
      get { return base.Count; }
    }
    /// <summary>
    /// Gets or sets the number of elements that the AnnotationsCollection can contain.
    /// </summary>
    [Browsable(false)]
    public new int Capacity
    {
      get { return base.Capacity; }
      set { base.Capacity = value; }
    }

    /// <summary>
    /// Gets or sets the Annotation at a specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the element.</param>
    public Annotation this[int index]
    {
      get { return (Annotation)List[index]; }
      set 
      { 
        // OnSetComplete also attaches the new value, so attaching happens twice on this path.
        List[index] = value;
        ((IGraphItem)value).AttachParent(this);
      }
    }

    /// <summary>
    /// Gets Annotation with a specified name.
    /// </summary>
    /// <param name="annotationName">The name of Annotation.</param>
    public Annotation this[string annotationName]
    {
      get 
      {
        foreach (Annotation an in List)
        {
          if (an.Name == annotationName)
            return an;
        }
        return null;
      }
    }


    /// <summary>
    /// Adds an object to the end of the AnnotationsCollection.
    /// </summary>
    /// <param name="value">The Annotation to be added to the end of the AnnotationsCollection.</param>
    public int Add(Annotation value)
    {
      return List.Add(value);
    }

    /// <summary>
    /// Adds the elements of an AnnotationsCollection or Array to the end of AnnotationsCollection.
    /// </summary>
    /// <param name="value">The Annotation array whose elements should be added to the end of the AnnotationsCollection.</param>
    public void AddRange(Annotation[] value)
    {
      if (value != null)
      {
        if (value.Length != 0)
        {
          for (int i = 0; i < value.Length; i++)
            Add(value[i]);
        }
      }
    }

    /// <summary>
    /// Determines whether a specific Annotation is in the AnnotationsCollection.
    /// </summary>
    /// <param name="value">The Annotation to locate in the AnnotationsCollection.</param>
    public bool Contains(Annotation value)
    {
      return List.Contains(value);
    }


    /// <summary>
    /// Copies the AnnotationsCollection or a portion of it to a one-dimensional array.
    /// </summary>
    /// <param name="array">The one-dimensional Array that is the destination of the elements copied from AnnotationsCollection.</param>
    /// <param name="index">The index in array where copying begins.</param>
    public void CopyTo(Annotation[] array, int index)
    {
      List.CopyTo(array, index);
    }

    /// <summary>
    /// Searches for the specified Annotation and returns the zero-based index of the first occurrence within the entire AnnotationsCollection.
    /// </summary>
    /// <param name="value">The Annotation to locate in the AnnotationsCollection.</param>
    public int IndexOf(Annotation value)
    {
      return List.IndexOf(value);
    }

    /// <summary>
    /// Inserts an Annotation into the AnnotationsCollection.
    /// </summary>
    /// <param name="index">The zero-based index at which Annotation should be inserted.</param>
    /// <param name="value">The Annotation to insert.</param>
    public void Insert(int index, Annotation value)
    {
      List.Insert(index, value);
    }

    /// <summary>
    /// Removes the occurrence of a specific object from the AnnotationsCollection.
    /// </summary>
    /// <param name="value">The Annotation to remove from the AnnotationsCollection.</param>
    public void Remove(Annotation value)
    {
      // OnRemoveComplete has already marked the collection dirty. This line then detaches the
      // removed item from the collection.
      List.Remove(value);
      ((IGraphItem)value).AttachParent(null);
    }

    /// <summary>
    /// Copies the elements of the CollectionBase to a new array.
    /// </summary>
    public Annotation[] ToArray()
    {
      var arRet = new Annotation[List.Count];
      List.CopyTo(arRet, 0);
      return arRet;
    }

    /// <summary>
    /// Performs additional processing after an item is inserted into the collection.
    /// </summary>
    protected override void OnInsertComplete(int index, object value)
    {
      // A text bar with a null or blank name gets a generated name before it is attached. Named
      // text bars are not checked here.
      Annotation a = (Annotation)value;
      var tb = a as AnnotationTextBar;

      if (tb != null)
        CheckForUnique(tb);
      ((IGraphItem)a).AttachParent(this);
    }

    /// <summary>
    /// Performs additional processing after an item is set in the collection.
    /// </summary>
    protected override void OnSetComplete(int index, object oldValue, object newValue)
    {
      Annotation a = (Annotation)newValue;
      var tb = a as AnnotationTextBar;

      if (tb != null)
        CheckForUnique(tb);
      ((IGraphItem)a).AttachParent(this);
    }

    /// <summary>
    /// Performs additional processing after the collection is cleared.
    /// </summary>
    protected override void OnClearComplete()
    {
      ((IGraphItem)this).IsDirty = true;
      base.OnClearComplete();
    }

    /// <summary>
    /// Performs additional processing after an item is removed from the collection.
    /// </summary>
    protected override void OnRemoveComplete(int index, object value)
    {
      ((IGraphItem)this).IsDirty = true;
      base.OnRemoveComplete(index, value);
    }

    internal ChartItemLayout BuildGraph(int lid)
    {
      if (Count == 0)
        return null;

      bool cacheIsDirty = ((IGraphItem)this).IsDirty;

      // A lid of 0 never forces a rebuild by itself. Any other lid forces one when it differs from
      // the last lid used.
      if (m_AnnotationsGeometryCache == null || (lid != 0 && lid != m_LastProjectionIndex) || cacheIsDirty)
      {
        m_AnnotationsGeometryCache = new ChartItemLayout();
        // The first pass adds only PlacedAnnotation elements. Line segments go in the second pass,
        // after them.
        foreach (Annotation ann in this)
        {
          var element = (PlotElement)ann.GetGeometry(lid);
          if (element is PlacedAnnotation)
            m_AnnotationsGeometryCache.Items.Add(element);
        }

        foreach (Annotation ann in this)
        {
          if (!(ann is AnnotationLine))
            continue;
          var lineAnn = (AnnotationLine)ann;
          var line = (ChartSegment)lineAnn.GetGeometry(lid);
          m_AnnotationsGeometryCache.Items.Add(line);
          var start = lineAnn.StartConnection != null ? (PlacedAnnotation)lineAnn.StartConnection.GetGeometry(lid) : null;
          var end = lineAnn.EndConnection != null ? (PlacedAnnotation)lineAnn.EndConnection.GetGeometry(lid) : null;
          // Each connected end of the line is subscribed to the text bar's geometry at the chosen
          // connection index, which is in the range 0 to 8.
          if (start != null)
            start.Subscribe(line.Start, lineAnn.StartConnectionIndex);
          if (end != null)
            end.Subscribe(line.End, lineAnn.EndConnectionIndex);
        }
        ((IGraphItem)this).IsDirty = false;
        m_LastProjectionIndex = lid;
      }
      return m_AnnotationsGeometryCache;
    }

    /// <summary>
    /// Removes all elements from the collection.
    /// </summary>
    public new void Clear()
    {
      base.Clear();
      ((IGraphItem)this).IsDirty = true;
    }

    /// <summary>
    /// Removes the element at the specified index of the collection.
    /// </summary>
    /// <param name="index">The zero-based index of the element to remove.</param>      
    public new void RemoveAt(int index)
    {
      // This goes through Remove so the removed item is also detached, which base RemoveAt would
      // not do.
      Remove(this[index]);
    }

    /// <summary>
    /// Releases all annotations within the collection.
    /// </summary>
    public void Dispose()
    {
      foreach (Annotation a in this)
        a.Dispose();
      GC.SuppressFinalize(this);
    }

    void IGraphXmlSerializable.FromXml(XmlNode node, GraphXmlSerializationContext context)
    {
      // Loading replaces the existing contents; it does not merge with them.
      Clear();
      foreach (XmlNode cn in node.ChildNodes)
      {
        // The element name is resolved to a type in the Annotation namespace, ignoring case.
        // Elements with no matching type are skipped silently.
        Type type = Type.GetType(typeof(Annotation).Namespace + ResourceStringTable.GetResourceString(1632) + cn.Name, false, true);
        if (type != null)
        {
          object o = null;
          XmlSerializationHelper.ReadValue(ref o, cn, type, context);
          Add((Annotation)o);
        }
      }
    }

    XmlNode IGraphXmlSerializable.ToXml(string name, GraphXmlSerializationContext context)
    {
      var root = context.Doc.CreateElement(name);
      foreach (Annotation ann in this)
      {
        // Each child element is named after the runtime type, which is what FromXml uses to
        // resolve it.
        XmlNode node = XmlSerializationHelper.SerializeValue(ann, ann.GetType().Name, context);
        root.AppendChild(node);
      }
      return root;
    }

    void CheckForUnique(AnnotationTextBar tb)
    {
      string name = tb.Name;
      // A name that is not blank is kept even if it repeats another one. ValidateUniqueNames
      // catches such repeats.
      if (name != null && (name.Trim().Length != 0))
        return;
      // Candidate names are the prefix plus 1 through 999. For example, if names ending in 1 and 2
      // are taken, the next suffix is 3. If all 999 are taken, this throws.
      for (int i = 1; i < MAX_NAME_COUNT; i++)
      {
        string str = ResourceStringTable.GetResourceString(1638) + i;
        if (this[str] == null)
        {
          tb.Name = str;
          return;
        }
      }
      throw new ArgumentException(ResourceStringTable.GetResourceString(1652), "value");
    }
    private const int MAX_NAME_COUNT = 1000;

    /// <summary>
    /// Tests for unique names in all text bar annotations
    /// </summary>
    internal void ValidateUniqueNames()
    {
      ArrayList names = new ArrayList();
      foreach (Annotation ann in this)
      {
        var tb = ann as AnnotationTextBar;
        if (tb == null)
          continue;
        string name = ann.Name;
        // Only text bars are compared. Two null names also count as a duplicate.
        if (names.Contains(name))
          throw new ArgumentException(string.Format(ResourceStringTable.GetResourceString(1555), name), "CheckNameUnicity");
        names.Add(name);
      }
    }
  }
}
