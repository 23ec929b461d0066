/*
 * Turns a shaded band on the chart walls into a cached drawable element and compares two bands by
 * value. Property setters raise a change notification only when the value really changes, and the
 * base class tracks that as the dirty flag. CreateDrawElement reads the dirty flag, the cached
 * element and the render id to choose between rebuilding the element and returning the cached one.
 * Clone and the XML constructor both start from a fully built instance, so Backdrop, Border and
 * AdjacentAxes are never null when other members read them.
 */
using System;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// Defines a shaded range drawn on the chart walls between a start and an end value.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GrapeCity.ActiveReports.Chart.Internal.WallRangeConverter))]
    public sealed class WallRange : MouseEnabledComponent, IComparableByProperties
    {
        #region Members
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop;
        private Border border;
        private AxisBase primaryAxis;
        private AxesCollection adjacentAxes;
        private bool drawOnTopOfGridLines;
        private double startValue;
        private double endValue;

        /// <summary>
        /// The draw cache and the id it was built for are runtime-only state, so they are left out
        /// of binary serialization and start empty after it.
        /// </summary>
        [NonSerialized]
        private GrapeCity.ActiveReports.Chart.Internal.PlaneWall cachedElement;
        [NonSerialized]
        private int cachedRenderId;
        #endregion

        #region GraphXML serialization
        /// <summary>
        /// Built once for the type: every public instance property except those marked
        /// GraphXmlNonSerializable, so a new public property is serialized to XML unless it carries
        /// that attribute.
        /// </summary>
        static readonly System.Reflection.PropertyInfo[] AllProperties = typeof(WallRange).GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
            .Where(property => System.Attribute.GetCustomAttribute(property, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();

        internal override System.Reflection.PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            // We need to serialize all the properties of this object
            return AllProperties;
        }

        #endregion

        #region Operations
        public override object Clone()
        {
            // Backdrop and Border are swapped for their own Clone results, so the clone does not
            // share those objects through the properties.
            var clone = (WallRange)base.Clone();
            clone.Backdrop = (GrapeCity.ActiveReports.Chart.Graphics.Backdrop)this.Backdrop.Clone();
            clone.Border = (Border)this.Border.Clone();
            // The clone gets its own axes collection with itself as parent. The same axis objects
            // are added, not copies, because they belong to the chart.
            clone.adjacentAxes = new AxesCollection(false);
            ((IGraphItem)clone.adjacentAxes).AttachParent(clone);
            foreach (var axis in this.adjacentAxes)
                clone.adjacentAxes.Add((AxisBase)axis);
            // Resetting the cache makes the clone's first CreateDrawElement call build its own
            // element instead of handing back the source's element.
            clone.cachedElement = null;
            clone.cachedRenderId = 0;
            return clone;
        }
        #endregion

        #region IMouseEnabled methods implementation

        /// <summary>
        /// Returning true lets CreateDrawElement assign this range as the element's mouse handler.
        /// </summary>
        protected override bool NeedMouseHandling()
        {
            return true;
        }
        #endregion
        /// <summary>
        /// Starts true, matching its DefaultValue attribute, so a new range is drawn.
        /// </summary>
        private bool visible = true;

        public WallRange()
        {
            // The axes collection gets this range as its parent. Backdrop and Border start as new
            // objects because Clone, CreateDrawElement and EqualsByProperties read them without
            // null checks.
            adjacentAxes = new AxesCollection(false);
            ((IGraphItem)adjacentAxes).AttachParent(this);
            Backdrop = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop();
            Border = new Border();
        }

        public WallRange(string xml)
            : this(xml, null)
        {
        }

        public WallRange(string xml, GraphXmlSerializationContext context)
            : this()
        {
            var doc = new System.Xml.XmlDocument();
            // A null resolver stops the XML document from fetching external DTDs or entities while
            // it loads.
            doc.XmlResolver = null;
            doc.Load(new StringReader(xml));
            // Only the first node of the parsed document is read. Without a caller context, a
            // FromXml-direction context is built around this document.
            this.FromXml(doc.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
        }

        /// <summary>
        /// Specifies the axes associated to create the Wall range.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_AdjacentAxes")]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Editor("GrapeCity.ActiveReports.Chart.Win.Editors.AxesSelectEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.Drawing.Design.UITypeEditor))]
        public AxesCollection AdjacentAxes
        {
            get { return adjacentAxes; }
        }

        /// <summary>
        /// Specifies the Primary axis.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_PrimaryAxis")]
        [System.ComponentModel.DefaultValue(null)]
        public AxisBase PrimaryAxis
        {
            get { return this.primaryAxis; }
            // The comparison keeps a repeated assignment of the same value from sending a change
            // notification. The other setters follow the same pattern.
            set { if (this.primaryAxis != value) { this.primaryAxis = value; this.NotifyOnAnyPropertyChange(value); } }
        }

        /// <summary>
        /// Specifies if the WallRange will be draw on top of Gridlines. 
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_DrawOnTopOfGridLines")]
        [System.ComponentModel.DefaultValue(false)]
        public bool DrawOnTopOfGridLines
        {
            get { return this.drawOnTopOfGridLines; }
            set { if (this.drawOnTopOfGridLines != value) { this.drawOnTopOfGridLines = value; this.NotifyOnAnyPropertyChange(value); } }
        }

        /// <summary>
        /// Specifies the lower bound of the WallRange.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_StartValue")]
        [System.ComponentModel.DefaultValue(0.0)]
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.DoubleConverter))]
        public double StartValue
        {
            get { return this.startValue; }
            // No order between StartValue and EndValue is enforced here. They become the element's
            // MinValue and MaxValue as given.
            set { if (this.startValue != value) { this.startValue = value; this.NotifyOnAnyPropertyChange(value); } }
        }

        /// <summary>
        /// Specifies the upper bound of the WallRange.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_EndValue")]
        [System.ComponentModel.DefaultValue(0.0)]
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.DoubleConverter))]
        public double EndValue
        {
            get { return this.endValue; }
            set { if (this.endValue != value) { this.endValue = value; this.NotifyOnAnyPropertyChange(value); } }
        }

        /// <summary>
        /// Backdrop for the WallRange.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_Backdrop")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValue(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop), "(Default)")]
        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop Backdrop
        {
            get { return backdrop; }
            set { if (backdrop != value) { backdrop = value; this.NotifyOnAnyPropertyChange(value); } }
        }

        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_Visible")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValue(true)]
        public bool Visible
        {
            get { return visible; }
            set { if (visible != value) { visible = value; this.NotifyOnAnyPropertyChange(value); } }
        }

        /// <summary>
        /// Border for the WallRange.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_Border")]
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValue(typeof(Border), "(Default)")]
        public Border Border
        {
            get { return border; }
            set { if (border != value) { border = value; this.NotifyOnAnyPropertyChange(value); } }
        }
        #region Accessibility

        /// <summary>
        /// Builds or reuses the PlaneWall element for a render pass, keyed by renderId, and returns
        /// the same instance until a rebuild.
        /// </summary>
        internal override GrapeCity.ActiveReports.Chart.Internal.ElementBase CreateDrawElement(int renderId)
        {
            // A rebuild happens when the range is dirty, nothing is cached, or a non-zero renderId
            // differs from the cached one. For example, after a build for id 5, a call with 5
            // reuses it, a call with 7 rebuilds and stores 7, and a call with 0 reuses the id 7
            // element unless something changed.
            if (((IGraphItem)this).IsDirty || this.cachedElement == null || (renderId != 0 && renderId != cachedRenderId))
            {
                this.cachedElement = new GrapeCity.ActiveReports.Chart.Internal.PlaneWall();
                // Border is mapped to Container and Backdrop to Outline. Visible becomes Enabled
                // and DrawOnTopOfGridLines becomes IsFront.
                this.cachedElement.Container = this.Border.BuildSnapshot(renderId);
                this.cachedElement.Outline = (GrapeCity.ActiveReports.Chart.Internal.BackdropElement)this.Backdrop.__nbc07fdc0d074166add6118ab(renderId);
                this.cachedElement.Enabled = this.Visible;
                this.cachedElement.Axes = this.AdjacentAxes.GetAxisItems(renderId);
                this.cachedElement.IsFront = this.DrawOnTopOfGridLines;
                this.cachedElement.MaxValue = this.EndValue;
                // A null PrimaryAxis leaves the element's Axis null instead of throwing.
                this.cachedElement.Axis = (GrapeCity.ActiveReports.Chart.Internal.Axis2)(this.PrimaryAxis == null ? null : this.PrimaryAxis.__nbc07fdc0d074166add6118ab(renderId));
                this.cachedElement.MinValue = this.StartValue;
                if (((IMouseEnabled)this).NeedMouseHandling())
                    this.cachedElement.MouseHandler = this;
                this.ApplyAntiAliasMode(this.cachedElement);
                ((IGraphItem)this).IsDirty = false;
                cachedRenderId = renderId;
            }
            return this.cachedElement;
        }
        #endregion

        #region IComparableByProperties implementation
        /// <summary>
        /// Compares rendering settings, not identity. Anything that is not a WallRange falls back
        /// to base.Equals.
        /// </summary>
        bool IComparableByProperties.EqualsByProperties(object value)
        {
            if (!(value is WallRange))
                return base.Equals(value);
            WallRange other = (WallRange)value;
            // Anti-aliasing settings are checked first, so a mismatch there returns false before
            // the other properties are compared.
            if (!AASettingsEqual(other))
                return false;
            // object.Equals is used for PrimaryAxis so that two ranges with no primary axis
            // compare equal.
            if (this.Backdrop.Equals(other.Backdrop) && this.Border.Equals(other.Border) && this.Visible.Equals(other.Visible) && object.Equals(this.PrimaryAxis, other.PrimaryAxis)
                    && this.DrawOnTopOfGridLines.Equals(other.DrawOnTopOfGridLines) && this.StartValue.Equals(other.StartValue) && this.EndValue.Equals(other.EndValue))
            {
                // Adjacent axes are compared as an unordered set: counts must match and each axis
                // here must be in the other collection. So {A, B} equals {B, A}, but {A, B} does
                // not equal {A, C}.
                if (this.AdjacentAxes.Count != other.AdjacentAxes.Count)
                    return false;
                foreach (AxisBase axis in this.AdjacentAxes)
                    if (!other.AdjacentAxes.Contains(axis))
                        return false;
                return true;
            }
            return false;
        }
        #endregion
    }
}
