/*
 * Holds chart annotations that can be edited, cloned and saved as XML, and turns them into core
 * elements for drawing. AnnotationsCollection becomes the parent of each item added, inserted or
 * set through it, and gives an unnamed text bar a generated name. Setting its dirty flag passes
 * the flag on to its own parent and raises Change. getCoreAnnotationPlane builds a container that
 * lists text bars first and then lines, and ties each line end to the text bar it is connected to.
 * AnnotationLine and AnnotationTextBar each keep their core object in ToCoreObject and build a new
 * one when the object is dirty, missing, or a nonzero generation differs from the stored one. In
 * XML each item is an element named after its runtime type, and FromXml resolves that name back to
 * a type.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Globalization;
using CoreAnnotationTextBar = GrapeCity.ActiveReports.Chart.Internal.TextAnnotation;
using CoreAnnotationLine = GrapeCity.ActiveReports.Chart.Internal.LineAnnotation;
using CoreAnnotationPlane = GrapeCity.ActiveReports.Chart.Internal.AnnotationContainer;
using CoreAnnotation = GrapeCity.ActiveReports.Chart.Internal.Annotation2;
using CoreAnnotationCallout = GrapeCity.ActiveReports.Chart.Internal.AnchoredAnnotation;
using CoreAnnotationObjectBase = GrapeCity.ActiveReports.Chart.Internal.ElementBase;

namespace GrapeCity.ActiveReports.Chart.Annotations
{
    /// <summary>
    /// Abstract base of each annotation kind; a subclass supplies a fixed AnnotationClass label
    /// such as "Line" or "Text bar" and overrides ToCoreObject to build its rendering element.
    /// </summary>
    [Serializable]
    public abstract class Annotation : MouseEnabledComponent
    {
        public abstract string AnnotationClass { get; }
    }

    /// <summary>
    /// Typed list of annotations built on CollectionBase; it is the IGraphItem parent of its items
    /// and builds the core annotation plane drawn for them.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GrapeCity.ActiveReports.Chart.InternalC.StdCollectionTypeConverter))]
    [Editor("GrapeCity.ActiveReports.Chart.Win.Editors.AnnotationEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public sealed class AnnotationsCollection : System.Collections.CollectionBase,
        GrapeCity.ActiveReports.Chart.IGraphItem, ICloneable, IGraphXmlSerializable, IDisposable
    {
        #region Clone

        /// <summary>
        /// Deep copy: each item is cloned and added through Add, so the copies get the new list as
        /// parent and unnamed text bars get names; the parent and the stored plane are not carried
        /// over.
        /// </summary>
        public object Clone()
        {
            AnnotationsCollection list = new AnnotationsCollection();
            foreach (Annotation a in this)
                list.Add((Annotation)a.Clone());
            return list;
        }

        #endregion

        #region IGraphItem Members

        /// <summary>
        /// When false, AttachParent returns at once, so the collection keeps its current parent.
        /// </summary>
        bool IGraphItem.IsAttachable
        {
            get => isAttachable;
            set => isAttachable = value;
        }

        private bool isAttachable = true;

        /// <summary>
        /// Stores the parent and then marks the collection dirty, which also passes the flag upward
        /// and raises Change.
        /// </summary>
        void IGraphItem.AttachParent(GrapeCity.ActiveReports.Chart.IGraphItem parent)
        {
            if (!isAttachable)
                return;
            _parent = parent;
            ((IGraphItem)this).IsDirty = true;
        }

        GrapeCity.ActiveReports.Chart.IGraphItem IGraphItem.Parent => _parent;

        /// <summary>
        /// The getter returns true whatever the state; the setter acts only on true, passing it to
        /// the parent and raising Change, while setting false does nothing.
        /// </summary>
        bool IGraphItem.IsDirty
        {
            get => true;
            set
            {
                if (value && _parent != null)
                    _parent.IsDirty = true;
                if (value && Change != null)
                    Change(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Not serialized, so a deserialized collection has no parent until AttachParent is called
        /// again.
        /// </summary>
        [NonSerialized]
        internal GrapeCity.ActiveReports.Chart.IGraphItem _parent;

        /// <summary>
        /// Raised each time IsDirty is set to true, which includes attach, clear and remove.
        /// </summary>
        public event EventHandler Change;

        #endregion

        // cached object
        [NonSerialized]
        CoreAnnotationPlane _coreAnnoPlane;
        /// <summary>
        /// Generation the stored plane was built for; getCoreAnnotationPlane compares it with the
        /// requested generation.
        /// </summary>
        [NonSerialized]
        int _curGeneration;

        /// <summary>
        /// Upper bound for generated names: CheckName tries suffixes 1 through 999.
        /// </summary>
        private const int MAX_NAME_COUNT = 1000;

        public AnnotationsCollection()
        {
        }

        /// <summary>
        /// Each element goes through Add, so a null or empty array gives an empty collection.
        /// </summary>
        public AnnotationsCollection(Annotation[] annArray)
        {
            AddRange(annArray);
        }

        #region Public API

        [Browsable(false)]
        public int Count => base.Count;

        [Browsable(false)]
        public new int Capacity
        {
            get => base.Capacity;
            set => base.Capacity = value;
        }

        /// <summary>
        /// Items are returned in insertion order; an out-of-range index throws
        /// ArgumentOutOfRangeException from the inner list.
        /// </summary>
        public Annotation this[int index]
        {
            get => (Annotation)List[index];
            set
            {
                // Assigning through List runs OnSetComplete, which names and attaches the new
                // item; CollectionBase rejects null with ArgumentNullException.
                List[index] = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }

        /// <summary>
        /// Linear search over every item, lines included, using ordinal, case-sensitive string
        /// equality; returns the first match, so with duplicate names only the earliest one is
        /// found, and returns null when there is no match.
        /// </summary>
        public Annotation this[string annotationName]
        {
            get
            {
                foreach (Annotation a in List)
                    if (a.Name == annotationName)
                        return a;
                return null;
            }
        }

        /// <summary>
        /// Goes through CollectionBase's List, so OnInsertComplete runs: an unnamed text bar gets a
        /// name and the item is attached to this collection. CollectionBase rejects null with
        /// ArgumentNullException.
        /// </summary>
        public int Add(Annotation value)
        {
            return List.Add(value);
        }

        /// <summary>
        /// Elements are added one at a time in order, so if one fails, the earlier ones stay in the
        /// list.
        /// </summary>
        public void AddRange(Annotation[] value)
        {
            if (value == null)
                return;
            if (value.Length == 0)
                return;
            foreach (Annotation item in value)
                Add(item);
        }

        public bool Contains(Annotation value)
        {
            return List.Contains(value);
        }

        public void CopyTo(Annotation[] array, int index)
        {
            List.CopyTo(array, index);
        }

        public int IndexOf(Annotation value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Runs OnInsertComplete just as Add does, so naming and parent attachment are the same.
        /// </summary>
        public void Insert(int index, Annotation value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// CollectionBase throws ArgumentException if the item is absent; after removal the item's
        /// parent is cleared, and OnRemoveComplete has already marked the collection dirty.
        /// </summary>
        public void Remove(Annotation value)
        {
            List.Remove(value);
            ((IGraphItem)value).AttachParent(null);
        }

        /// <summary>
        /// Returns a snapshot; later changes to the collection do not show in the returned array.
        /// </summary>
        public Annotation[] ToArray()
        {
            Annotation[] ret = new Annotation[this.List.Count];
            List.CopyTo(ret, 0);
            return ret;
        }

        /// <summary>
        /// Runs after each Add or Insert: an unnamed text bar is named first and then the item is
        /// attached; a text bar that already has a name is not checked for duplicates here.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            Annotation a = ((Annotation)value);
            AnnotationTextBar tb = a as AnnotationTextBar;
            if (tb != null)
            {
                CheckName(tb);
            }
            ((IGraphItem)a).AttachParent(this);
        }

        /// <summary>
        /// Same steps as insertion for the replacing item; the replaced item is not detached here.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            Annotation a = ((Annotation)newValue);
            AnnotationTextBar tb = a as AnnotationTextBar;
            if (tb != null)
            {
                CheckName(tb);
            }
            ((IGraphItem)a).AttachParent(this);
        }

        /// <summary>
        /// Marks the collection dirty so the next getCoreAnnotationPlane call rebuilds and Change
        /// fires.
        /// </summary>
        protected override void OnClearComplete()
        {
            ((IGraphItem)this).IsDirty = true;
            base.OnClearComplete();
        }

        /// <summary>
        /// Marks the collection dirty after any removal, including removal through RemoveAt.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            ((IGraphItem)this).IsDirty = true;
            base.OnRemoveComplete(index, value);
        }
        #endregion

        #region Core object accessor

        /// <summary>
        /// Returns null when the collection is empty. Otherwise it rebuilds when the collection is
        /// dirty, nothing is stored yet, or a nonzero generation differs from the stored one. For
        /// example, with a plane built for generation 3, a request for 4 rebuilds and a request for
        /// 0 skips the generation test. Because this collection's IsDirty getter returns true, the
        /// plane is rebuilt on each call while items exist.
        /// </summary>
        internal CoreAnnotationPlane getCoreAnnotationPlane(int generation)
        {
            if (Count == 0) return null;
            // if cache is not valid, need to regenerate
            if (((IGraphItem)this).IsDirty || _coreAnnoPlane == null || (generation != 0 && generation != this._curGeneration))
            {
                // First pass: every item's core object is requested and cast to Annotation2, and
                // only anchored ones are added, so text bars come before lines in the plane's
                // list.
                _coreAnnoPlane = new CoreAnnotationPlane();
                // add explicit texts
                foreach (object item in this)
                {
                    CoreAnnotation at = (CoreAnnotation)((Annotation)item).GetCoreObject(generation);
                    if (at is CoreAnnotationCallout)
                        _coreAnnoPlane.Annotations.Add(at);
                }
                // add lines
                foreach (Annotation item in this)
                {
                    // Second pass: lines are added after all text bars.
                    if (item is AnnotationLine)
                    {
                        AnnotationLine al = (AnnotationLine)item;
                        CoreAnnotationLine cLine = (CoreAnnotationLine)al.GetCoreObject(generation);
                        _coreAnnoPlane.Annotations.Add(cLine);
                        // attach line's end points to connected anno texts
                        CoreAnnotationCallout at1 = (al.StartConnection != null) ? (CoreAnnotationCallout)al.StartConnection.GetCoreObject(generation) : null;
                        CoreAnnotationCallout at2 = (al.EndConnection != null) ? (CoreAnnotationCallout)al.EndConnection.GetCoreObject(generation) : null;
                        // Ties the line's start sticky point to the text bar at the chosen
                        // connection index, 0 to 8.
                        if (at1 != null)
                            at1.attachStickyPoint(cLine.StartPoint, al.StartConnectionIndex);
                        if (at2 != null)
                            at2.attachStickyPoint(cLine.EndPoint, al.EndConnectionIndex);
                    }
                }
                ((IGraphItem)this).IsDirty = false;
                // Generation the plane was built for; the next call compares against it.
                _curGeneration = generation;
            }
            return _coreAnnoPlane;
        }

        #endregion

        public void Clear()
        {
            // base.Clear already calls OnClearComplete, which marks the collection dirty, so the
            // line below raises Change a second time.
            base.Clear();
            ((IGraphItem)this).IsDirty = true;
        }

        public void RemoveAt(int index)
        {
            // Removes by value so the item is detached. If the same instance sits at two indexes,
            // Remove takes the first one, which may not be the index given.
            Remove(this[index]);
        }

        public void Dispose()
        {
            // Disposes every item but leaves them in the list.
            foreach (object o in this)
                ((Annotation)o).Dispose();
            GC.SuppressFinalize(this);
        }

        #region Serialization

        void IGraphXmlSerializable.FromXml(System.Xml.XmlNode node, GraphXmlSerializationContext context)
        {
            // Loading replaces the current content.
            this.Clear();
            foreach (System.Xml.XmlNode subNode in node.ChildNodes)
            {
                // Resolves a type named by the Annotation namespace plus the element name,
                // ignoring case and without throwing. For example, an element named
                // "AnnotationLine" maps to AnnotationLine. Without an assembly name, only the
                // calling assembly and the core library are searched.
                Type t = Type.GetType(typeof(Annotation).Namespace + "." + subNode.Name, false, true);
                // Elements whose name matches no type are skipped without any error.
                if (t != null)
                {
                    object Ann = null;
                    ChartSerializer.FromXml(ref Ann, subNode, t, context);
                    this.Add((Annotation)Ann);
                }
            }
        }

        System.Xml.XmlNode IGraphXmlSerializable.ToXml(string nodeName, GraphXmlSerializationContext context)
        {
            System.Xml.XmlElement el = context.Doc.CreateElement(nodeName);
            foreach (Annotation a in this)
            {
                // The element is named after the runtime type, which is the name FromXml resolves
                // back.
                System.Xml.XmlNode annotationNode = ChartSerializer.ToXml(a, a.GetType().Name, context);
                el.AppendChild(annotationNode);
            }
            return el;
        }
        #endregion

        /// <summary>
        /// A null or whitespace-only name is replaced with the first unused "AnnotationTextBarN".
        /// For example, if "AnnotationTextBar1" and "AnnotationTextBar2" are taken, the bar gets
        /// "AnnotationTextBar3". If all 999 names are taken, it throws ArgumentException. The bar
        /// being named is already in the list, but its blank name never matches.
        /// </summary>
        private void CheckName(AnnotationTextBar t)
        {
            if (t.Name == null || t.Name.Trim().Length == 0)
            {
                for (int i = 1; i < MAX_NAME_COUNT; i++)
                {
                    string name = "AnnotationTextBar" + i.ToString();
                    if (this[name] == null)
                    {
                        t.Name = name;
                        return;
                    }
                }
                throw new System.ArgumentException("Name should be unique", "Name");
            }
        }

        /// <summary>
        /// Throws ArgumentException at the first duplicate name among text bars; lines are ignored.
        /// ArrayList.Contains uses ordinal equality, so "A" and "a" may both be used.
        /// AnnotationTextBar.Name calls this on each parent collection.
        /// </summary>
        internal void CheckValidity()
        {
            ArrayList al = new ArrayList();
            foreach (Annotation item in this)
            {
                if (item is AnnotationTextBar)
                {
                    string name = item.Name;
                    if (al.Contains(name))
                        throw new System.ArgumentException(
                            string.Format("AnnotationTextBar named '{0}' already defined", name), "Name");
                    al.Add(name);
                }
            }
        }
    }

    /// <summary>
    /// Straight line between two points; either end may be tied to a connection point of a text
    /// bar.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(AnnotationLineConverter))]
    public sealed class AnnotationLine : Annotation
    {
        private Point2d _startPoint;
        private Point2d _endPoint;
        private Line _line;

        private AnnotationTextBar _startConnection, _endConnection;

        private int _startConnectionIndex, _endConnectionIndex;

        private const int MIN_CONNECTION_INDEX = 0;
        /// <summary>
        /// Connection indexes are valid from 0 to 8 inclusive.
        /// </summary>
        private const int MAX_CONNECTION_INDEX = 8;

        /// <summary>
        /// Uses the same precomputed property list whatever the context.
        /// </summary>
        internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            return AllProperties;
        }

        private static readonly PropertyInfo[] AllProperties;

        /// <summary>
        /// Computed once per type: the public instance properties without GraphXmlNonSerializable,
        /// so AnnotationClass is left out.
        /// </summary>
        static AnnotationLine()
        {
            AllProperties = typeof(AnnotationLine).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p =>
                System.Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
        }

        #region Clone

        /// <summary>
        /// The clone gets its own copies of both points and the line, so editing its geometry
        /// leaves this line unchanged. The stored core object is dropped and the generation is
        /// reset, which forces a rebuild.
        /// </summary>
        public override Object Clone()
        {
            AnnotationLine al = (AnnotationLine)base.Clone();
            al.StartPoint = (Point2d)this._startPoint.Clone();
            al.EndPoint = (Point2d)this._endPoint.Clone();
            al.Line = (Line)this._line.Clone();
            al._coreAnnoLine = null;
            al._curGeneration = 0;
            return al;
        }
        #endregion

        #region Public API

        [Category("Position")]
        public Point2d StartPoint
        {
            get => _startPoint;
            // Makes this line the point's parent; the value must not be null because AttachParent
            // is called on it.
            set
            {
                _startPoint = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }

        [Category("Position")]
        public Point2d EndPoint
        {
            get => _endPoint;
            // Same as StartPoint: this line becomes the parent of the point and null is not
            // accepted.
            set
            {
                _endPoint = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }

        [DefaultValue(typeof(Line), "(Default)")]
        [Category("Style")]
        public Line Line
        {
            get => _line;
            // Null is replaced by a new default Line, so the property never holds null once it is
            // set. Notification fires only when the reference changes.
            set
            {
                var newvalue = value;
                if (newvalue == null)
                    newvalue = new Line();
                if (_line != newvalue)
                {
                    _line = newvalue;
                    NotifyOnAnyPropertyChange(newvalue);
                }
            }
        }

        [Category("Connections")]
        [DefaultValue(null)]
        public AnnotationTextBar StartConnection
        {
            get => _startConnection;
            // Only marks the line dirty; the link is applied when getCoreAnnotationPlane runs.
            set
            {
                _startConnection = value;
                ((IGraphItem)this).IsDirty = true;
            }
        }

        [Category("Connections")]
        [DefaultValue(null)]
        public AnnotationTextBar EndConnection
        {
            get => _endConnection;
            set
            {
                _endConnection = value;
                ((IGraphItem)this).IsDirty = true;
            }
        }

        [DefaultValue(0)]
        [Category("Connections")]
        public int StartConnectionIndex
        {
            get => _startConnectionIndex;
            set
            {
                // For example, 9 or -1 throws ArgumentException with the range 0 to 8 in the
                // message, and the old value stays.
                if (value < MIN_CONNECTION_INDEX || value > MAX_CONNECTION_INDEX)
                    throw new ArgumentException(string.Format(strings.ExceptionArgumentInvalidRange, value, "StartConnectionIndex", 0, 8), "StartConnectionIndex");
                _startConnectionIndex = value;
                ((IGraphItem)this).IsDirty = true;
            }
        }

        [DefaultValue(0)]
        [Category("Connections")]
        public int EndConnectionIndex
        {
            get => _endConnectionIndex;
            set
            {
                // Same range check as StartConnectionIndex.
                if (value < MIN_CONNECTION_INDEX || value > MAX_CONNECTION_INDEX)
                    throw new ArgumentException(string.Format(strings.ExceptionArgumentInvalidRange, value, "EndConnectionIndex", 0, 8), "EndConnectionIndex");
                _endConnectionIndex = value;
                ((IGraphItem)this).IsDirty = true;
            }
        }

        [DefaultValue(null)]
        [Browsable(false)]
        public override string Name
        {
            get => base.Name;
            set => base.Name = value;
        }

        [Browsable(false)]
        [GraphXmlNonSerializable]
        public override string AnnotationClass => "Line";

        #endregion

        #region Constructors / Initialize

        #region Constructors
        /// <summary>
        /// Both points start at (0,0) with a default Line; the setters make this line the parent of
        /// each point.
        /// </summary>
        public AnnotationLine()
        {
            this.StartPoint = new Point2d(0, 0);
            this.EndPoint = new Point2d(0, 0);
            this.Line = new Line();
        }

        public AnnotationLine(string xml)
            : this(xml, null)
        {
        }

        /// <summary>
        /// The defaults from the parameterless constructor are in place before FromXml runs.
        /// </summary>
        public AnnotationLine(string xml, GraphXmlSerializationContext context)
            : this()
        {
            FromXml(xml, context);
        }

        #endregion

        #endregion

        // cached object
        [NonSerialized]
        CoreAnnotationLine _coreAnnoLine;
        /// <summary>
        /// Generation the stored core line was built for.
        /// </summary>
        [NonSerialized]
        int _curGeneration;

        #region Core object accessor

        /// <summary>
        /// Rebuilds under the same three conditions as getCoreAnnotationPlane. The end points are
        /// copied into new StickyPoints that getCoreAnnotationPlane may tie to text bars.
        /// BorderLine shares the Line instance rather than copying it. Antialiasing settings are
        /// applied on every call, whether or not the object was rebuilt.
        /// </summary>
        internal override CoreAnnotationObjectBase ToCoreObject(int generation)
        {
            // if cache is not valid, need to regenerate
            if (((IGraphItem)this).IsDirty || _coreAnnoLine == null || (generation != 0 && generation != this._curGeneration))
            {
                _coreAnnoLine = new CoreAnnotationLine();
                _coreAnnoLine.BorderLine = this.Line;
                _coreAnnoLine.StartPoint = new StickyPoint(StartPoint.X, StartPoint.Y);
                _coreAnnoLine.EndPoint = new StickyPoint(EndPoint.X, EndPoint.Y);
                if (((GrapeCity.ActiveReports.Chart.IMouseEnabled)this).NeedMouseHandling())
                    _coreAnnoLine.ControlMouseHandler = this;
                ((IGraphItem)this).IsDirty = false;
                _curGeneration = generation;
            }
            ApplyAASettingsToCoreObject(_coreAnnoLine);
            return _coreAnnoLine;
        }

        public override string ToString()
        {
            return "(line)";
        }
        #endregion
    }

    /// <summary>
    /// Text box placed against an anchor point, with backdrop, border, font, size and rotation;
    /// lines can connect to its connection points.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(AnnotationTextBarReferenceConverter))]
    [System.ComponentModel.Design.Serialization.DesignerSerializer("GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
    public sealed class AnnotationTextBar : Annotation
    {
        private AnchorPlacementType anchorPlacement;
        private Backdrop backdrop;
        private Line line;
        private Point2d anchorPoint;
        private float width;
        private float height;
        private float rotationAngle;
        private FontInfo font;
        private string text;

        internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            return AllProperties;
        }

        private static readonly PropertyInfo[] AllProperties;

        /// <summary>
        /// Computed once per type from the public instance properties, leaving out those marked
        /// GraphXmlNonSerializable, such as AnnotationClass.
        /// </summary>
        static AnnotationTextBar()
        {
            AllProperties = typeof(AnnotationTextBar).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p =>
                System.Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
        }

        #region Clone

        /// <summary>
        /// Copies the backdrop, border, anchor and font so the clone is independent. Text may be
        /// null, which ?. handles, and cloning a string returns the same immutable instance. The
        /// stored core object is dropped.
        /// </summary>
        public override Object Clone()
        {
            AnnotationTextBar at = (AnnotationTextBar)base.Clone();
            at.Backdrop = (Backdrop)backdrop.Clone();
            at.Line = (Line)line.Clone();
            at.AnchorPoint = (Point2d)anchorPoint.Clone();
            at.Font = (FontInfo)font.Clone();
            at.Text = (string)text?.Clone();
            at.coreAnnoTextBar = null;
            at.curGeneration = 0;
            return at;
        }
        #endregion

        #region Public API

        [DefaultValue(typeof(AnchorPlacementType), "TopLeft")]
        [Category("Position")]
        public AnchorPlacementType AnchorPlacement
        {
            get => anchorPlacement;
            // Value types and strings mark the bar dirty directly, while object-valued properties
            // attach themselves as children instead.
            set
            {
                anchorPlacement = value;
                ((IGraphItem)this).IsDirty = true;
            }
        }

        [DefaultValue(typeof(Backdrop), "(Default)")]
        [Category("Style")]
        public Backdrop Backdrop
        {
            get => backdrop;
            set
            {
                // Makes this bar the parent of the backdrop; the value must not be null because
                // AttachParent is called on it.
                backdrop = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }

        [DefaultValue(typeof(Line), "(Default)")]
        [Category("Style")]
        public Line Line
        {
            get => line;
            set
            {
                line = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }

        [Category("Position")]
        public Point2d AnchorPoint
        {
            get => anchorPoint;
            set
            {
                // Same rule as Backdrop: this bar becomes the parent of the point and null is not
                // accepted.
                anchorPoint = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }

        [Category("Position")]
        public float Width
        {
            get => width;
            set
            {
                // Marks the bar dirty so the next ToCoreObject call rebuilds with the new size.
                width = value;
                ((IGraphItem)this).IsDirty = true;
            }
        }

        [Category("Position")]
        public float Height
        {
            get => height;
            set
            {
                height = value;
                ((IGraphItem)this).IsDirty = true;
            }
        }

        [DefaultValue(0f)]
        [Category("Position")]
        public float RotationAngle
        {
            get => rotationAngle;
            set
            {
                rotationAngle = value;
                ((IGraphItem)this).IsDirty = true;
            }
        }

        [DefaultValue(typeof(FontInfo), "(Default)")]
        [Category("Style")]
        public FontInfo Font
        {
            get => font;
            set
            {
                font = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }

        [DefaultValue(null)]
        public string Text
        {
            get => text;
            set
            {
                text = value;
                ((IGraphItem)this).IsDirty = true;
            }
        }

        [DefaultValue(null)]
        public override string Name
        {
            get => base.Name;
            set
            {
                // Kept so that a failed assignment can restore the previous name.
                string originalName = base.Name;
                try
                {
                    base.Name = value;
                    // A null or whitespace-only name throws ArgumentException and is rolled back
                    // below.
                    if (base.Name == null || base.Name.Trim().Length == 0)
                    {
                        throw new System.ArgumentException("Name can't be null or empty", "Name");
                    }
                    // Each parent that is an AnnotationsCollection checks the text bars for
                    // duplicate names, so a name already used by another bar throws.
                    foreach (GrapeCity.ActiveReports.Chart.IGraphItem p in this.Parents)
                    {
                        AnnotationsCollection ac = p as AnnotationsCollection;
                        if (ac != null)
                        {
                            ac.CheckValidity();
                        }
                    }
                }
                catch (ArgumentException ae)
                {
                    // Restores the old name, so a rejected assignment leaves the bar unchanged
                    // before the exception is thrown again.
                    base.Name = originalName;
                    throw ae;
                }
                // Notification happens only after the name has passed validation.
                this.NotifyOnAnyPropertyChange(value);
            }
        }

        [Browsable(false)]
        [GraphXmlNonSerializable]
        public override string AnnotationClass => "Text bar";

        #endregion

        #region Constructors / Initialize

        #region Constructors
        /// <summary>
        /// Width, Height and RotationAngle start at 0 and Text starts as null; the setters make
        /// this bar the parent of each object it creates.
        /// </summary>
        public AnnotationTextBar()
        {
            this.Backdrop = new Backdrop();
            this.Line = new Line();
            this.AnchorPoint = new Point2d();
            this.Font = new FontInfo();
        }

        public AnnotationTextBar(string xml)
            : this(xml, null)
        {
        }

        public AnnotationTextBar(string xml, GraphXmlSerializationContext context)
            : this()
        {
            // The defaults are in place before FromXml runs.
            this.FromXml(xml, context);
        }
        #endregion

        #endregion

        // cache it
        [NonSerialized]
        CoreAnnotationTextBar coreAnnoTextBar;
        [NonSerialized]
        int curGeneration;

        #region Core object accessor

        /// <summary>
        /// Rebuilds when dirty, when nothing is stored yet, or when a nonzero generation differs
        /// from the stored one. AnchorPlacement is converted to the renderer's enum by its numeric
        /// value, so the two enums must share values. Anchor coordinates are narrowed to float. The
        /// backdrop and font are converted for the same generation, and BorderLine shares the Line
        /// instance.
        /// </summary>
        internal override CoreAnnotationObjectBase ToCoreObject(int generation)
        {
            // if cache is not valid, need to regenerate
            if (((IGraphItem)this).IsDirty || coreAnnoTextBar == null || (generation != 0 && generation != this.curGeneration))
            {
                coreAnnoTextBar = new CoreAnnotationTextBar();
                coreAnnoTextBar.AnchorPlacement = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Annotations.AnchorPlacementType)this.AnchorPlacement;
                coreAnnoTextBar.AnchorPointX = (float)this.AnchorPoint.X;
                coreAnnoTextBar.AnchorPointY = (float)this.AnchorPoint.Y;
                coreAnnoTextBar.Backdrop = (BackdropElement)this.Backdrop.GetCoreObject(generation);
                coreAnnoTextBar.BorderLine = this.Line;
                coreAnnoTextBar.Font = this.Font.getCoreFont(generation);
                coreAnnoTextBar.Height = this.Height;
                coreAnnoTextBar.RotationAngle = this.RotationAngle;
                coreAnnoTextBar.Text = this.Text;
                coreAnnoTextBar.Width = this.Width;
                if (((GrapeCity.ActiveReports.Chart.IMouseEnabled)this).NeedMouseHandling())
                    coreAnnoTextBar.ControlMouseHandler = this;
                ((IGraphItem)this).IsDirty = false;
                curGeneration = generation;
            }
            // Antialiasing settings are applied on every call, including when the stored object is
            // reused.
            ApplyAASettingsToCoreObject(coreAnnoTextBar);
            return coreAnnoTextBar;
        }
        #endregion
    }
}
