using System;
using GrapeCity.ActiveReports.Chart.Graphics;


using System.ComponentModel;
using System.Reflection;
using System.Linq;

using Core = GrapeCity.ActiveReports.Chart.Core;



using Internal = GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// ActiveReports Chart legend item represents an item in a legend.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(Internal.LegendItemConverter))]
    public sealed class LegendItem : ItedalteVik
    {
        private StdLegendMarker _style;
        private Line _line;
        private Graphics.Backdrop _backdrop;
        private Border _border;
        private Marker _marker;

        private static readonly PropertyInfo[] AllProperties;
        static LegendItem()
        {
            // Cached once per type: public instance properties without GraphXmlNonSerializable
            // form the XML property set.
            AllProperties = typeof(LegendItem).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(
                p => (GraphXmlNonSerializableAttribute)Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null
                ).ToArray();
        }
        internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            return AllProperties;
        }

        /// <summary>
        /// The method perform the clone of legend item.
        /// </summary>
        public override object Clone()
        {
            // Sub-objects are cloned and reattached through the setters so the copy shares no
            // mutable state with the source.
            LegendItem item = (LegendItem)base.Clone();
            item.Line = (Line)_line.Clone();
            item.Backdrop = (Backdrop)_backdrop.Clone();
            item.Border = (Border)_border.Clone();
            item.Marker = (Marker)_marker.Clone();
            // Clearing the cache makes the clone build its own render item on first use.
            item.coreItem = null;
            item.curGeneration = 0;
            return item;
        }

        /// <summary>
        /// Returns the text of the legend item, or "(blank)" when the text is empty.
        /// </summary>
        public override string ToString()
        {
            // Throws if text is null, and Text accepts null.
            if (text.Length <= 0)
                return "(blank)";
            return text;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public LegendItem()
        {
            // Set before Style and the sub-objects; the Text setter marks the item dirty.
            Text = "";
            Style = StdLegendMarker.Bar;
            Line = new Line();
            Backdrop = new Graphics.Backdrop();
            Border = new Border();
            Marker = new Marker();
        }

        /// <summary>
        /// Constructor from XML string describing the LegendItem
        /// </summary>
        /// <param name="xml">The XML string</param>
        public LegendItem(string xml) : this(xml, null) { }

        /// <summary>
        /// Constructor from XML string describing the LegendItem
        /// </summary>
        /// <param name="xml">The XML string</param>
        /// <param name="context">The xml serialization context</param>
        public LegendItem(string xml, GraphXmlSerializationContext context) : this()
        {
            this.FromXml(xml, context);
        }

        private string text = string.Empty;
        /// <summary>
        /// Gets the string displayed on legend item.
        /// </summary>
        [Internal.LocalizedDescription("Description_LegendItem_Text")]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                ((IGraphItem)this).IsDirty = true;
            }
        }

        /// <summary>
        /// Style of this legend item's marker.
        /// </summary>
        [Internal.LocalizedCategory("Category_LegendItem_Marker")]
        [Internal.LocalizedDescription("Description_LegendItem_Style")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(StdLegendMarker), "Bar")]
        public StdLegendMarker Style
        {
            get
            {
                return _style;
            }
            set
            {

                _style = value;
                ((IGraphItem)this).IsDirty = true;
            }
        }

        /// <summary>
        /// Gets CLine object that outlines this legend item.
        /// </summary>
        [Internal.LocalizedCategory("Category_LegendItem_Marker")]
        [Internal.LocalizedDescription("Description_LegendItem_Line")]
        [DefaultValue(typeof(Line), "(Default)")]
        [RefreshProperties(RefreshProperties.All)]
        public Line Line
        {
            get
            {
                return _line;
            }
            set
            {
                // Null is not guarded: AttachParent on null throws, so each of these sub-objects
                // must be non-null.
                _line = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }

        /// <summary>
        /// Gets CBackdrop object that fills inner portion of the legend item.
        /// </summary>
        [Internal.LocalizedCategory("Category_LegendItem_Marker")]
        [Internal.LocalizedDescription("Description_LegendItem_Backdrop")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(Backdrop), "(Default)")]
        public Backdrop Backdrop
        {
            get
            {
                return _backdrop;
            }
            set
            {
                _backdrop = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }

        /// <summary>
        /// Gets CBorder object that defines border for the CLegendItem object.<br>
        /// </summary>
        [Internal.LocalizedCategory("Category_LegendItem_Marker")]
        [Internal.LocalizedDescription("Description_LegendItem_Border")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(Border), "(Default)")]
        public Border Border
        {
            get
            {
                return _border;
            }
            set
            {
                _border = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }

        /// <summary>
        /// Gets CMarker object that is a bitmap drawn in the legend item.
        /// </summary>
        [Internal.LocalizedCategory("Category_LegendItem_Marker")]
        [Internal.LocalizedDescription("Description_LegendItem_Marker")]
        [DefaultValue(typeof(Marker), "(Default)")]
        [RefreshProperties(RefreshProperties.All)]
        public Marker Marker
        {
            get
            {
                return _marker;
            }
            set
            {
                _marker = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }

        /// <summary>
        /// Creates a corresponding core object
        /// </summary>
        [NonSerialized]
        private Internal.LegendItem2 coreItem;
        [NonSerialized]
        private int curGeneration;
        internal Internal.LegendItem2 getCoreObject(int generation)
        {
            // Same cache rule as the legend: rebuild when dirty, never built, or a non-zero
            // generation that differs from the cached one.
            if (((IGraphItem)this).IsDirty || this.coreItem == null || generation != 0 && generation != this.curGeneration)
            {
                this.coreItem = new Internal.LegendItem2();
                this.coreItem.Text = this.Text;
                // Direct enum cast: StdLegendMarker values must match the core StdLegendMarkers
                // values one for one.
                this.coreItem.Style = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers)this.Style;
                this.coreItem.Marker = (Internal.SeriesMarker)(object)this.Marker.GetCoreObject(generation);
                this.coreItem.Border = this.Border.getCoreBorder(generation);
                // The Line object is passed by reference without conversion, so later edits to it
                // reach the cached render item.
                this.coreItem.Line = this.Line;
                this.coreItem.Backdrop = (Internal.BackdropElement)(object)this.Backdrop.GetCoreObject(generation);

                ((IGraphItem)this).IsDirty = false;
                this.curGeneration = generation;
            }
            return this.coreItem;
        }
    }
}
