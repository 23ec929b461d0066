using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Globalization;
using GrapeCity.ActiveReports.Chart.Internal;
using System.Reflection;

namespace GrapeCity.ActiveReports.Chart.Annotations
{
  /// <summary>
  /// An object that represents a line annotation.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(AnnotationLineConverter))]
  public sealed class AnnotationLine : Annotation
  {
    private Point2d _startPoint;
    private Point2d _endPoint;
    private Line _line;

    private AnnotationTextBar _startConnection;
    private AnnotationTextBar _endConnection;
    private int _startConnectionIndex;
    private int _endConnectionIndex;

    private const int MIN_CONNECTION_INDEX = 0;
    private const int MAX_CONNECTION_INDEX = 8;

    [NonSerialized]
    private ChartSegment m_MyGeom;
    [NonSerialized]
    private int m_LastProjectionIndex;

    private static readonly PropertyInfo[] AllProperties;
    static AnnotationLine()
    {
      // The property list is computed once per type. Properties marked GraphXmlNonSerializable,
      // such as AnnotationClass, are left out of XML.
      AllProperties = typeof(AnnotationLine).GetProperties(BindingFlags.Public | BindingFlags.Instance)
        .Where(propertyInfo => Attribute.GetCustomAttribute(propertyInfo, typeof(GraphXmlNonSerializableAttribute)) == null)
        .ToArray();
    }

    internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
    {
      return AllProperties;
    }

    /// <summary>
    /// Creates a deep copy of the current AnnotationLine.
    /// </summary>
    /// <returns></returns>
    public override object Clone()
    {
      AnnotationLine line = (AnnotationLine)base.Clone();
      // Points and style are cloned so the copy shares no mutable geometry with the source.
      line.StartPoint = (Point2d)_startPoint.Clone();
      line.EndPoint = (Point2d)_endPoint.Clone();
      line.Line = (Line)_line.Clone();
      // The cache is reset so the clone builds its own segment instead of reusing the source's.
      line.m_MyGeom = null;
      line.m_LastProjectionIndex = 0;
      return line;
    }


    /// <summary>
    /// Gets or sets the start point of AnnotationLine in the graph coordinates.
    /// </summary>
    /// <value>
    /// A Point2d object that contains the starting point of the line.
    /// </value>
    [Category("Position")]
    public Point2d StartPoint
    {
      get
      {
        return _startPoint;
      }
      set
      {
        _startPoint = value;
        ((IGraphItem)value).AttachParent(this);
      }
    }

    /// <summary>
    /// Gets or sets the end point of AnnotationLine in the graph coordinates.
    /// </summary>
    /// <value>
    /// A Point2d object that contains the end point of the line.
    /// </value>
    [Category("Position")]
    public Point2d EndPoint
    {
      get
      {
        return _endPoint;
      }
      set
      {
        _endPoint = value;
        ((IGraphItem)value).AttachParent(this);
      }
    }

    /// <summary>
    /// Gets or sets the line object which defines the drawing properties of AnnotationLine.
    /// </summary>
    /// <value>
    /// The Line object.
    /// </value>
    [DefaultValue(typeof(Line), "(Default)")]
    [Category("Style")]
    public Line Line
    {
      get
      {
        return _line;
      }
      set
      {
        // Null is replaced with a default Line, so Line is never null. Change notification fires
        // only when a different instance is assigned.
        if (value == null)
          value = new Line();
        if (_line != value)
        {
          _line = value;
          NotifyOnAnyPropertyChange(value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the AnnotationTextBar to which to connect this AnnotationLine in the starting point.
    /// The connection is broken automatically every time the AnnotationTextBar is removed from the Panel.
    /// </summary>
    [Category("Connections")]
    [DefaultValue(null)]
    public AnnotationTextBar StartConnection
    {
      get
      {
        return _startConnection;
      }
      set
      {
        // The connection is not checked here. Marking the line dirty makes the next
        // CreateDrawElement build a new segment.
        _startConnection = value;
        ((IGraphItem)this).IsDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets the AnnotationTextBar to which to connect this AnnotationLine in the end point.
    /// The connection is broken automatically every time the AnnotationTextBar is removed from the Panel.
    /// </summary>
    [Category("Connections")]
    [DefaultValue(null)]
    public AnnotationTextBar EndConnection
    {
      get
      {
        return _endConnection;
      }
      set
      {
        _endConnection = value;
        ((IGraphItem)this).IsDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets the index of connection point on annotation text bar in the starting point.
    /// </summary>
    [DefaultValue(0)]
    [Category("Connections")]
    public int StartConnectionIndex
    {
      get
      {
        return _startConnectionIndex;
      }
      set
      {
        // The valid range is 0 to 8 inclusive. For example, 9 or -1 throws, and the stored index
        // is left unchanged.
        if ((value < MIN_CONNECTION_INDEX) || (value > MAX_CONNECTION_INDEX))
          throw new System.ArgumentException(string.Format(strings.ssMSG_ARG, value, "StartConnectionIndex", MIN_CONNECTION_INDEX, MAX_CONNECTION_INDEX), "StartConnectionIndex");
        _startConnectionIndex = value;
        ((IGraphItem)this).IsDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets the index of connection point on annotation text bar in the end point.
    /// </summary>
    [DefaultValue(0)]
    [Category("Connections")]
    public int EndConnectionIndex
    {
      get
      {
        return _endConnectionIndex;
      }
      set
      {
        if ((value < MIN_CONNECTION_INDEX) || (value > MAX_CONNECTION_INDEX))
          throw new System.ArgumentException(string.Format(strings.ssMSG_ARG, value, "EndConnectionIndex", MIN_CONNECTION_INDEX, MAX_CONNECTION_INDEX), "EndConnectionIndex");
        _endConnectionIndex = value;
        ((IGraphItem)this).IsDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets the annotation name.
    /// </summary>
    [DefaultValue(null)]
    [Browsable(false)]
    public override string Name
    {
      get { return base.Name; }
      set { base.Name = value; }
    }

    /// <summary>
    /// Initializes a new instance of the AnnotationLine class.
    /// </summary>
    public AnnotationLine()
    {
      // Points and Line are set here so they are never null. Clone and CreateDrawElement
      // dereference them.
      StartPoint = new Point2d(0, 0);
      EndPoint = new Point2d(0, 0);
      Line = new Line();
    }

    /// <summary>
    /// Creates an instance of AnnotationLine and initializes it with XML.
    /// </summary>
    /// <param name="xml">Xml containing serialized AnnotationLine.</param>
    public AnnotationLine(string xml) : this(xml, null)
    {
    }

    /// <summary>
    /// Creates an instance of AnnotationLine and initializes it with XML.
    /// </summary>
    /// <param name="xml">Xml containing serialized AnnotationLine.</param>
    /// <param name="context">A serialization context.</param>
    public AnnotationLine(string xml, GraphXmlSerializationContext context) : this()
    {
      var doc = new XmlDocument();
      doc.Load(new System.IO.StringReader(xml));

      // When no context is given, a FromXml context is built over the same document.
      FromXml(doc.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
    }

    internal override ElementBase CreateDrawElement(int lid)
    {
      bool cacheIsDirty = ((IGraphItem)this).IsDirty;
      // The segment is rebuilt when it is missing, when the item is dirty, or when a non-zero lid
      // differs from the last one. A lid of 0 reuses the cache.
      if (m_MyGeom == null || (lid != 0 && lid != m_LastProjectionIndex) || cacheIsDirty)
      {
        m_MyGeom = new ChartSegment
            {
              Outline = Line,
              Start = new SelectablePoint(StartPoint.X, StartPoint.Y),
              End = new SelectablePoint(EndPoint.X, EndPoint.Y)
            };

        // A mouse handler is attached only when mouse handling is needed at build time.
        if (((IMouseEnabled)this).NeedMouseHandling())
          ((InteractiveElementBase)m_MyGeom).MouseHandler = this;

        ((IGraphItem)this).IsDirty = false;
        m_LastProjectionIndex = lid;
      }

      // Anti-aliasing is applied on every call, including when the cached segment is reused.
      ApplyAntiAliasMode(m_MyGeom);
      return m_MyGeom;
    }

    /// <summary>
    /// Gets the type of the annotation.
    /// </summary>
    [Browsable(false)]
    [GraphXmlNonSerializable]
    public override string AnnotationClass
    {
      get { return "AnnotationLine"; }
    }

    /// <summary>
    /// Creates a string representation of the current AnnotationLine.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return "AnnotationLine";
    }
  }
}
