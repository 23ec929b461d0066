/*
 * Legend holds a chart legend's settings (backdrop, border, header and footer titles, label font,
 * grid layout, alignment, margins, docking and custom items) and turns them into a cached internal
 * layout element for rendering. Each setter passes its new value to NotifyOnAnyPropertyChange,
 * most of them only when the value actually changes. ToCoreObject rebuilds the internal element
 * only when the legend is dirty, has no element yet, or is asked for a different nonzero
 * generation. State round-trips through XML: the Xml property and the string constructors call
 * ToXml and FromXml, using the public properties gathered once by the static constructor. Clone
 * deep-copies the child objects and drops the render cache so the copy builds its own.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using Internal = GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart.Globalization;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// Represents a legend that holds definitions for legend items.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(Internal.LegendReferenceConverter))]
    [DesignerSerializer("GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]

    public sealed class Legend : DrawCustomizableComponent, IDockable
    {
        /// <summary>
        /// Lower bound of the inclusive 0 to 999 range that MarginX and MarginY accept.
        /// </summary>
        private const float MIN_MARGIN_VALUE = 0.0f;
        /// <summary>
        /// Upper bound of that range; the setters compare against the literal 999.0, which has the
        /// same value.
        /// </summary>
        private const float MAX_MARGIN_VALUE = 999.0f;

        private BackdropItem backdrop;
        private Border border;
        private bool visible;
        private Title header;
        private Title footer;
        private FontInfo labelFont;
        /// <summary>
        /// The docked area is skipped by binary serialization and is also passed to ToXml with the
        /// excluded names in the Xml getter, so a restored legend has no DockArea until one is
        /// assigned again.
        /// </summary>
        [NonSerialized]
        private ChartArea dockArea;
        private GridLayout gridLayout;
        private bool dockInsideArea;
        private Alignment alignment;
        private int marginX;
        private int marginY;
        private LegendItemsCollection legendItems;
        [NonSerialized]
        private ICustomBorderDrawer customBorderDrawer;

        /// <summary>
        /// Shared by every Legend instance, so reflection runs once per type rather than once per
        /// serialization.
        /// </summary>
        private static readonly PropertyInfo[] AllProperties;
        static Legend()
        {
            // Keeps only the public instance properties that lack GraphXmlNonSerializable, which
            // drops Xml. The explicit IDockable properties are not public, so they are not picked
            // up either.
            AllProperties = typeof(Legend).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(
                p => (GraphXmlNonSerializableAttribute)Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null
                ).ToArray();
        }
        /// <summary>
        /// The context is ignored; every call gets the same cached array.
        /// </summary>
        internal override System.Reflection.PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            return AllProperties;
        }
        /// <summary>
        /// The method perform the clone of legend object.
        /// </summary>
        public override object Clone()
        {
            // The children below are replaced by clones so the copy does not share backdrop,
            // border, titles, font or layout objects with this legend.
            Legend o = (Legend)base.Clone();
            o.Backdrop = (BackdropItem)backdrop.Clone();
            o.Border = (Border)border.Clone();
            o.Header = (Title)header.Clone();
            o.Footer = (Title)footer.Clone();
            o.LabelsFont = (FontInfo)labelFont.Clone();
            o.GridLayout = (GridLayout)gridLayout.Clone();
            // The item collection is assigned to the field because the property is read-only. It
            // is then re-parented so that changes to the copied items reach the copy, not the
            // original.
            o.legendItems = (LegendItemsCollection)legendItems.Clone();
            ((IGraphItem)o.legendItems).AttachParent(o);
            // Resetting the cache and generation forces the copy to build its own internal element
            // on first render, instead of reusing this legend's one.
            o.coreLegend = null;
            o.curGeneration = 0;
            // A custom border drawer is not carried over to the copy and must be set again if
            // needed.
            o.customBorderDrawer = null;
            o.Visible = this.Visible;
            return o;
        }

        /// <summary>
        /// XML string describing state of the  Legend  object. Used for serialization/de-serialization purposes.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GraphXmlNonSerializable]
        public string Xml
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                // The root element is named after the full type name, for example
                // GrapeCity.ActiveReports.Chart.Legend, and the four listed property names are
                // passed along to ToXml.
                XmlNode res = ToXml(this.GetType().Namespace + "." + GetType().Name,
                    new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.ToXml, doc, true, false),
                    new string[] { nameof(DockArea), nameof(Header), nameof(Footer), nameof(Name) });
                // Making the node the document root is what lets InnerXml return the whole
                // serialized legend as one string.
                doc.AppendChild(res);
                return doc.InnerXml;
            }
            set
            {
                // Parses with a null context, the same path as the Legend(string) constructor.
                this.FromXml(value, null);
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Legend()
        {
            // Every child object is created here, so getters return non-null values from the
            // start. The Header, Footer and LabelsFont setters reject null to keep it that way.
            Backdrop = new BackdropItem();
            Border = new Border();
            Visible = true;
            // The header and footer exist but start hidden, so a default legend shows only its
            // items.
            Title hdr = new Title();
            hdr.Visible = false;
            this.Header = hdr;
            Title ftr = new Title();
            ftr.Visible = false;
            this.Footer = ftr;
            LabelsFont = new FontInfo();
            GridLayout = new GridLayout();
            this.Alignment = Alignment.TopLeft;
            // Attaching the collection to this legend links item changes back to their owning
            // legend.
            this.legendItems = new LegendItemsCollection();
            ((IGraphItem)this.legendItems).AttachParent(this);
        }

        /// <summary>
        /// Constructor from XML string describing the legend
        /// </summary>
        /// <param name="xml">The XML string</param>
        public Legend(string xml) : this(xml, null) { }

        /// <summary>
        /// Constructor from XML string describing the legend
        /// </summary>
        /// <param name="xml">The XML string</param>
        /// <param name="context">The xml serialization context</param>
        public Legend(string xml, GraphXmlSerializationContext context) : this()
        {
            // The default constructor runs first, so any property the XML does not mention keeps
            // its default value.
            this.FromXml(xml, context);
        }

        /// <summary>
        /// Backdrop of the legend area.
        /// </summary>
        [Internal.LocalizedDescription("Description_Legend_Backdrop")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(GrapeCity.ActiveReports.Chart.BackdropItem), "(Default)")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BackdropItem Backdrop
        {
            get
            {
                return this.backdrop;
            }
            set
            {
                // A null value is replaced by a fresh default backdrop rather than rejected, so
                // the getter never returns null.
                BackdropItem backdrop1 = value;
                if (backdrop1 == (BackdropItem)null)
                    backdrop1 = new BackdropItem();
                // The comparison is by reference. Reassigning the same instance does nothing,
                // while an equal but distinct instance is stored and reported.
                if ((object)this.backdrop != (object)backdrop1)
                {
                    this.backdrop = backdrop1;
                    NotifyOnAnyPropertyChange((object)backdrop1);
                }
            }
        }

        /// <summary>
        /// Border of the legend area.
        /// </summary>
        [Internal.LocalizedDescription("Description_Legend_Border")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(GrapeCity.ActiveReports.Chart.Border), "(Default)")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Border Border
        {
            get
            {
                return this.border;
            }
            set
            {
                // Same rule as Backdrop: null becomes a new default Border, and only a different
                // instance is stored and reported.
                Border border = value;
                if (border == (Border)null)
                    border = new Border();
                if ((object)this.border != (object)border)
                {
                    this.border = border;
                    NotifyOnAnyPropertyChange((object)border);
                }
            }
        }

        /// <summary>
        /// Indicates whether the legend is visible or hidden.
        /// </summary>
        [Internal.LocalizedDescription("Description_Legend_Visible")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                // Only a real change is stored and reported, so setting the current value is a
                // no-op.
                if (this.visible != value)
                {
                    this.visible = value;
                    NotifyOnAnyPropertyChange((object)value);
                }
            }
        }

        /// <summary>
        /// Header title of the legend
        /// </summary>
        [Internal.LocalizedDescription("Description_Legend_Header")]
        [RefreshProperties(RefreshProperties.All)]
        public Title Header
        {
            get
            {
                return this.header;
            }
            set
            {
                // Unlike Backdrop, null is rejected here. Reassigning the same title is not
                // filtered and is reported again.
                if (value == (Title)null)
                    throw new ArgumentNullException("Header");
                this.header = value;
                NotifyOnAnyPropertyChange((object)value);
            }
        }

        /// <summary>
        /// Footer title of the legend
        /// </summary>
        [Internal.LocalizedDescription("Description_Legend_Footer")]
        [RefreshProperties(RefreshProperties.All)]
        public Title Footer
        {
            get
            {
                return this.footer;
            }
            set
            {
                // Same rule as Header: null throws, and any non-null value is stored and reported
                // even if unchanged.
                if (value == (Title)null)
                    throw new ArgumentNullException("Footer");
                this.footer = value;
                NotifyOnAnyPropertyChange((object)value);
            }
        }

        /// <summary>
        /// Text font information for the labels (items text) of the legend
        /// </summary>
        [Internal.LocalizedDescription("Description_Legend_LabelsFont")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(GrapeCity.ActiveReports.Chart.FontInfo), "(Default)")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FontInfo LabelsFont
        {
            get
            {
                return this.labelFont;
            }
            set
            {
                // Null is rejected, and every assignment is reported without a change check.
                if (value == (FontInfo)null)
                    throw new ArgumentNullException("LabelsFont");
                this.labelFont = value;
                NotifyOnAnyPropertyChange((object)value);
            }
        }

        /// <summary>
        /// Contains custom legend items.
        /// </summary>
        [Internal.LocalizedDescription("Description_Legend_LegendItems")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LegendItemsCollection LegendItems
        {
            // There is no setter, so custom items are edited through the collection created in the
            // constructor.
            get
            {
                return this.legendItems;
            }
        }

        /// <summary>
        /// Specifies legend alignment relative to chart area.
        /// Use GridLayout property to specify how charts will be arranged
        /// within the legend area.
        /// </summary>
        [Internal.LocalizedCategory("Category_Layout")]
        [Internal.LocalizedDescription("Description_Legend_Alignment")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(Alignment), "TopLeft")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Alignment Alignment
        {
            get
            {
                return this.alignment;
            }
            set
            {
                // Values that are not named members of Alignment are rejected; for example
                // (Alignment)999 throws InvalidEnumArgumentException before anything is stored.
                if (!Enum.IsDefined(typeof(Alignment), (object)value))
                    throw new InvalidEnumArgumentException("Alignment", (int)value, typeof(Alignment));
                if (this.alignment != value)
                {
                    this.alignment = value;
                    NotifyOnAnyPropertyChange((object)value);
                }
            }
        }

        /// <summary>
        /// Specifies the ratio to the free space around the charts 
        /// to be left on the horisontal space in the legend area. 
        /// Must be in the range 0 - 999.
        /// </summary>
        [Internal.LocalizedCategory("Category_Layout")]
        [Internal.LocalizedDescription("Description_Legend_MarginX")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(0)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MarginX
        {
            get
            {
                return this.marginX;
            }
            set
            {
                // Both bounds are inclusive: 0 and 999 are accepted, while -1 or 1000 throw an
                // ArgumentException whose message is filled with the value, the property name and
                // the two bounds.
                if ((double)value < 0.0 || (double)value > 999.0)
                    throw new ArgumentException(string.Format(strings.ExceptionArgumentInvalidRange, new object[4]
                    {
            (object) value,
            (object) "MarginX",
            (object) 0.0f,
            (object) 999f
                    }), "MarginX");
                if (this.marginX != value)
                {
                    this.marginX = value;
                    NotifyOnAnyPropertyChange((object)value);
                }
            }
        }

        /// <summary>
        /// Specifies the ratio to the free space 
        /// around the charts to be left on the 
        /// vertical space in the legend area. Must 
        /// be in the range 0 - 999.
        /// </summary>
        [Internal.LocalizedCategory("Category_Layout")]
        [Internal.LocalizedDescription("Description_Legend_MarginY")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(0)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MarginY
        {
            get
            {
                return this.marginY;
            }
            set
            {
                // Same inclusive 0 to 999 check as MarginX, with MarginY as the reported name.
                if ((double)value < 0.0 || (double)value > 999.0)
                    throw new ArgumentException(string.Format(strings.ExceptionArgumentInvalidRange, new object[4]
                    {
            (object) value,
            (object) "MarginY",
            (object) 0.0f,
            (object) 999f
                    }), "MarginY");
                if (this.marginY != value)
                {
                    this.marginY = value;
                    NotifyOnAnyPropertyChange((object)value);
                }
            }
        }

        /// <summary>
        /// Allows setting of custom border drawing object. This object custom border rendering.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ICustomBorderDrawer CustomBorderDrawer
        {
            get
            {
                return this.customBorderDrawer;
            }
            set
            {
                // The notification runs before the field is updated and without a change check, so
                // it sees the previous drawer still stored.
                this.NotifyOnAnyPropertyChange((object)value);
                this.customBorderDrawer = value;
            }
        }

        /// <summary>
        /// Reference (name) of the ChartArea object
        /// that the legend is associated to.
        /// </summary>
        [Internal.LocalizedCategory("Category_Layout")]
        [Internal.LocalizedDescription("Description_Legend_DockArea")]
        [RefreshProperties(RefreshProperties.All)]
        public ChartArea DockArea
        {
            get
            {
                return this.dockArea;
            }
            set
            {
                // The flag is set on every assignment, even one that changes nothing or assigns
                // null. LegendsCollection reads it so that an inserted legend keeps its explicit
                // choice instead of being docked to the first chart area.
                this.dockAreaSetExplicitly = true;
                if ((object)this.dockArea != (object)value)
                {
                    this.dockArea = value;
                    NotifyOnAnyPropertyChange((object)value);
                }
            }
        }
        /// <summary>
        /// Set only by the DockArea setter and read by LegendsCollection.OnInsertComplete.
        /// </summary>
        internal bool dockAreaSetExplicitly;

        /// <summary>
        /// True if the legend should be arranged inside 
        /// the area of the chart to which the legend 
        /// belongs. Otherwise the legend is arranged 
        /// outside the main area of the ActiveReports Chart 
        /// control.
        /// </summary>
        [Internal.LocalizedCategory("Category_Layout")]
        [Internal.LocalizedDescription("Description_Legend_DockInsideArea")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DockInsideArea
        {
            get
            {
                return this.dockInsideArea;
            }
            set
            {
                if (this.dockInsideArea != value)
                {
                    // As with CustomBorderDrawer, the change is reported before the new value is
                    // stored.
                    NotifyOnAnyPropertyChange((object)value);
                    this.dockInsideArea = value;
                }
            }
        }

        /// <summary>
        /// The number of columns and rows in the legend area.
        /// </summary>
        [Internal.LocalizedDescription("Description_Legend_GridLayout")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(GridLayout), "1; 1")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GridLayout GridLayout
        {
            get
            {
                return this.gridLayout;
            }
            set
            {
                // Compared by reference, so only a different GridLayout instance is stored and
                // reported.
                if ((object)this.gridLayout != (object)value)
                {
                    this.gridLayout = value;
                    NotifyOnAnyPropertyChange((object)value);
                }
            }
        }

        /// <summary>
        /// The internal element built by ToCoreObject. It is not serialized, so it is rebuilt after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        private Internal.LayoutElement coreLegend;
        /// <summary>
        /// The generation the cached element was built for; zero means no specific generation was
        /// requested.
        /// </summary>
        [NonSerialized]
        private int curGeneration;
        internal override Internal.ElementBase ToCoreObject(int generation)
        {
            // Rebuild when dirty, when nothing is cached, or when a nonzero generation differs
            // from the cached one. For example, with generation 3 cached and no changes, calls
            // with 0 or 3 reuse the element and a call with 4 rebuilds it.
            if (((IGraphItem)this).IsDirty || this.coreLegend == null || generation != 0 && generation != this.curGeneration)
            {
                this.coreLegend = new Internal.LayoutElement();
                // Each child is asked for its internal object with the same generation, so the
                // whole tree is built for one generation.
                this.coreLegend.Backdrop = (Internal.BackdropElement)(object)this.backdrop.GetCoreObject(generation);
                this.coreLegend.Border = this.border.getCoreBorder(generation);
                this.coreLegend.Visible = this.visible;
                // The adapter wraps the public drawer interface for the internal renderer and is
                // created only when a drawer is set.
                if (this.CustomBorderDrawer != null)
                    this.coreLegend.CustomBorderDrawer = new Internal.CustomBorderDrawerAdapter((ICustomBorderDrawer)this.CustomBorderDrawer);
                Internal.LegendContainer coreCustomLegend = new Internal.LegendContainer();
                coreCustomLegend.Font = this.LabelsFont.getCoreFont(generation);
                coreCustomLegend.CustomLegendItems = this.LegendItems.getCoreCustomLegendItems(generation);
                // GridLayout columns and rows become the maximum column and row counts of the item
                // container.
                coreCustomLegend.MaxColumnCount = this.gridLayout.Columns;
                coreCustomLegend.MaxRowCount = this.gridLayout.Rows;
                // The header, the item container and the footer are added to a vertical dock panel
                // in that order, each with Near alignment.
                this.coreLegend.Layout = new Internal.DockPanel(Internal.DockPanel.Orientation.Vertical);
                if (Header != null)
                {
                    this.coreLegend.Layout.AddComponent((Internal.LayoutElement)(object)this.Header.GetCoreObject(generation), Internal.DockPanel.Alignment.Near);
                }
                this.coreLegend.Layout.AddComponent((Internal.LayoutElement)coreCustomLegend, Internal.DockPanel.Alignment.Near);
                if (Footer != null)
                {
                    this.coreLegend.Layout.AddComponent((Internal.LayoutElement)(object)this.Footer.GetCoreObject(generation), Internal.DockPanel.Alignment.Near);
                }
                ((IGraphItem)this).IsDirty = false;
                this.curGeneration = generation;
            }
            // Runs on every call, so these settings reach the element even when the cached one is
            // reused.
            ApplyAASettingsToCoreObject(this.coreLegend);
            return (Internal.ElementBase)this.coreLegend;
        }


        /// <summary>
        /// Gets Docking type of the legend
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        DockType IDockable.Docking
        {
            get
            {
                // Top maps to Top and Bottom to Bottom. Right, TopRight and BottomRight all map to
                // Right. Every other value, including the default TopLeft, maps to Left, so
                // TopRight docks right rather than top.
                switch (Alignment)
                {
                    case Alignment.Top:
                        return DockType.Top;
                    case Alignment.Right:
                    case Alignment.TopRight:
                    case Alignment.BottomRight:
                        return DockType.Right;
                    case Alignment.Bottom:
                        return DockType.Bottom;
                    default:
                        return DockType.Left;
                }
            }
        }

        /// <summary>
        /// Gets the ChartArea that the legend belongs to
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        ChartArea IDockable.DockArea
        {
            get
            {
                // Returns the same field as the public DockArea property, which can be null if no
                // area was assigned.
                return dockArea;
            }
        }
    }
}
