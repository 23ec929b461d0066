using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// Represents one range on wall which is located exactly between two specified axes.
    /// </summary>
    [TypeConverter(typeof(GrapeCity.ActiveReports.Chart.Internal.WallRangeConverter))]
    [Serializable]
    public sealed class WallRange : MouseEnabledComponent, IComparableByProperties
    {

        /// <summary>
        /// AllProperties value.
        /// </summary>
        private static readonly PropertyInfo[] AllProperties;

        /// <summary>
        /// Initializes static members of the WallRange class.
        /// </summary>
        static WallRange()
        {
            // Same reflection filter as Title: only public instance properties without
            // GraphXmlNonSerializable are written to XML.
            AllProperties = typeof(WallRange).GetProperties(BindingFlags.Public | BindingFlags.Instance).
                Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
        }

        internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            return AllProperties;
        }

        /// <summary>
        /// Returns a copy of this <see cref="WallRange"/>.
        /// </summary>
        public override object Clone()
        {
            WallRange res = (WallRange)base.Clone();
            // Backdrop and Border are deep-copied, but the axes are only copied by reference,
            // since a wall range points at axes owned elsewhere.
            res.Backdrop = (GrapeCity.ActiveReports.Chart.Graphics.Backdrop)this.backdrop.Clone();
            res.Border = (Border)this.border.Clone();
            // Like the constructor, this creates the AxesCollection with the false argument.
            res.adjacentAxes = new AxesCollection(false);
            ((IGraphItem)res.adjacentAxes).AttachParent(res);
            foreach (AxisBase ax in adjacentAxes)
            {
                res.adjacentAxes.Add(ax);
            }

            // Forces the clone to build its own core object on first use.
            res.coreWallRange = null;
            res.curGeneration = 0;
            return res;
        }

        /// <summary>
        /// Always true, so every core wall range is given this object as its mouse handler.
        /// </summary>
        protected override bool NeedMouseHandling()
        {
            return true;
        }

        /// <summary>
        /// Backdrop object.
        /// </summary>
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop;
        /// <summary>
        /// Border object.
        /// </summary>
        private Border border;
        /// <summary>
        /// Value indicating whether this WallRange is visible or not.
        /// </summary>
        private bool visible = true;
        /// <summary>
        /// Primary axis object.
        /// </summary>
        private AxisBase primaryAxis;
        /// <summary>
        /// Adjacent axes collection value.
        /// </summary>
        private AxesCollection adjacentAxes;
        /// <summary>
        /// Value indicating whether to draw on top of grid  lines or not.
        /// </summary>
        private bool drawOnTopOfGridLines;
        /// <summary>
        /// Start value.
        /// </summary>
        private double startValue;
        /// <summary>
        /// End value.
        /// </summary>
        private double endValue;
        
        /// <summary>
        /// Actual core object.
        /// </summary>
        [NonSerialized()]
        private GrapeCity.ActiveReports.Chart.Internal.AxisRange coreWallRange;
        
        /// <summary>
        /// Current generation.
        /// </summary>
        [NonSerialized()]
        private int curGeneration;
        
        /// <summary>
        /// Initializes new instance of  WallRange class.
        /// </summary>
        public WallRange()
        {
            // The axes collection is created with the false argument and attached to this range,
            // so adding or removing axes marks the range dirty.
            adjacentAxes = new AxesCollection(false);
            ((IGraphItem)adjacentAxes).AttachParent(this);
            this.Backdrop = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop();
            this.Border = new Border();
        }

        /// <summary>
        /// Initializes a new instance of the WallRange class using the specified string representation.
        /// </summary>
        /// <param name="xml">A string that contains a serialized description of WallRange.</param>
        public WallRange(string xml)
            : this(xml, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the WallRange class using the specified string representation.
        /// </summary>
        /// <param name="xml">A string that contains a serialized description of WallRange.</param>
        /// <param name="context">Serialization context.</param>
        public WallRange(string xml, GraphXmlSerializationContext context)
            : this()
        {
            this.FromXml(xml, context);
        }

        /// <summary>
        /// Gets the collection of all <see cref="AxisBase"/> objects that are used to form this <see cref="WallRange"/>.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_AdjacentAxes")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("GrapeCity.ActiveReports.Chart.Win.Editors.AxesSelectEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public AxesCollection AdjacentAxes
        {
            get
            {
                return this.adjacentAxes;
            }
        }

        /// <summary>
        /// Gets or sets <see cref="AxisBase"/> that is used as primary axis to form this <see cref="WallRange"/>.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_PrimaryAxis")]
        [DefaultValue(null)]
        public AxisBase PrimaryAxis
        {
            get
            {
                return this.primaryAxis;
            }

            set
            {
                if ((object)this.primaryAxis != (object)value)
                {
                    this.primaryAxis = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grid lines are drawn on top of this <see cref="WallRange"/> or not.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_DrawOnTopOfGridLines")]
        [DefaultValue(false)]
        public bool DrawOnTopOfGridLines
        {
            get
            {
                return this.drawOnTopOfGridLines;
            }

            set
            {
                if (this.drawOnTopOfGridLines != value)
                {
                    this.drawOnTopOfGridLines = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets lower bound, in primary axis' values.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_StartValue")]
        [DefaultValue(0.0)]
        [TypeConverter(typeof(DoubleConverter))]
        public double StartValue
        {
            get
            {
                return this.startValue;
            }

            set
            {
                if (this.startValue != value)
                {
                    this.startValue = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets high bound, in primary axis' values.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_EndValue")]
        [DefaultValue(0.0)]
        [TypeConverter(typeof(DoubleConverter))]
        public double EndValue
        {
            get
            {
                return this.endValue;
            }

            set
            {
                if (this.endValue != value)
                {
                    this.endValue = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a backdrop property for this WallRange.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_Backdrop")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop), "(Default)")]
        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop Backdrop
        {
            get
            {
                return this.backdrop;
            }

            set
            {
                // Unlike Title, null is stored as given. Clone and ToCoreObject would then fail on
                // a null backdrop.
                if ((object)this.backdrop != (object)value)
                {
                    this.backdrop = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the WallRange is visible or not.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_Visible")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return this.visible;
            }

            set
            {
                if (this.visible != value)
                {
                    this.visible = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a border property for a WallRange.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_WallRange")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_WallRange_Border")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(Border), "(Default)")]
        public Border Border
        {
            get
            {
                return this.border;
            }

            set
            {
                // Null is accepted here too; ToCoreObject and Clone need a non-null border.
                if ((object)this.border != (object)value)
                {
                    this.border = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }
        
        /// <summary>
        /// Creates core object which represents this <see cref="WallRange"/>.
        /// </summary>
        /// <param name="generation">Current generation value.</param>
        /// <returns>Core object.</returns>
        internal override GrapeCity.ActiveReports.Chart.Internal.ElementBase ToCoreObject(int generation)
        {
            // Same caching rule as Title.ToCoreObject, but anti-aliasing settings are applied only
            // when the object is rebuilt, not on every call.
            if (((IGraphItem)this).IsDirty || this.coreWallRange == null || (generation != 0 && generation != this.curGeneration))
            {
                this.coreWallRange = new GrapeCity.ActiveReports.Chart.Internal.AxisRange();
                this.coreWallRange.Border = this.Border.getCoreBorder(generation);
                this.coreWallRange.Backdrop = (GrapeCity.ActiveReports.Chart.Internal.BackdropElement)this.Backdrop.GetCoreObject(generation);
                this.coreWallRange.Visible = this.Visible;
                this.coreWallRange.AdjacentAxes = this.AdjacentAxes.getCoreAxesCollection(generation);
                this.coreWallRange.DrawOnTopOfGridLines = this.DrawOnTopOfGridLines;
                this.coreWallRange.EndValue = this.EndValue;
                // With no primary axis the core range gets a null axis.
                this.coreWallRange.PrimaryAxis = this.PrimaryAxis == null ? null : (GrapeCity.ActiveReports.Chart.Internal.ChartAxis)this.PrimaryAxis.GetCoreObject(generation);
                this.coreWallRange.StartValue = this.StartValue;
                if (((IMouseEnabled)this).NeedMouseHandling())
                {
                    this.coreWallRange.ControlMouseHandler = this;
                }

                this.ApplyAASettingsToCoreObject(this.coreWallRange);
                ((IGraphItem)this).IsDirty = false;
                this.curGeneration = generation;
            }

            return this.coreWallRange;
        }
        
        /// <summary>
        /// Compares all properties of this instance to the other object.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>True if all properties are equal, otherwise false.</returns>
        bool IComparableByProperties.EqualsByProperties(object obj)
        {
            if (obj is WallRange)
            {
                WallRange other = (WallRange)obj;
                // Axes are compared with object.Equals, and the start and end values with
                // double.Equals, so two NaN values count as equal.
                if (this.AASettingsEqual(other) &&
                    this.Backdrop.Equals(other.Backdrop) &&
                    this.Border.Equals(other.Border) &&
                    this.Visible.Equals(other.Visible) &&
                    object.Equals(this.PrimaryAxis, other.PrimaryAxis) &&
                    this.DrawOnTopOfGridLines.Equals(other.DrawOnTopOfGridLines) &&
                    this.StartValue.Equals(other.StartValue) &&
                    this.EndValue.Equals(other.EndValue))
                {
                    // Adjacent axes are compared as a set: order is ignored. Equal counts plus
                    // containment can still match lists that repeat an axis a different number of
                    // times.
                    if (this.AdjacentAxes.Count != other.AdjacentAxes.Count)
                    {
                        return false;
                    }

                    foreach (AxisBase axis in this.AdjacentAxes)
                    {
                        if (!other.AdjacentAxes.Contains(axis))
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }

            return false;
        }
    }
}
