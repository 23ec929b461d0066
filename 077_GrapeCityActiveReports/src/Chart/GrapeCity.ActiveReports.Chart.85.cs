/*
 * Holds the settings of one chart title (text, backdrop, border, font, alignment, visibility,
 * docking) and turns them into a cached core TextElement2 for rendering. Each property setter
 * stores its value and calls NotifyOnAnyPropertyChange. ToCoreObject rebuilds the core object
 * through fillTitleProperties only when the title is dirty, has no cached object, or a new
 * non-zero generation is requested. The Name setter checks the name against any parent
 * TitlesCollection and restores the old name if the check throws. Xml and the XML constructors
 * round-trip the settings through ToXml and FromXml.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// Represents title object of the SharpGraph.
    /// </summary>
    [TypeConverter(typeof(GrapeCity.ActiveReports.Chart.TxExpandableObjectConverter))]
    [Serializable]
    [DesignerSerializer("GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
    public sealed class Title : MouseEnabledComponent, IDockable
    {
        
        private string text;
        
        private GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop;
        
        private bool visible;
        
        private Border border;
        
        private FontInfo font;
        
        private Alignment alignment;
        
        [NonSerialized()]
        private ChartArea dockArea;
        
        private DockType docking;
        
        [NonSerialized()]
        private ICustomBorderDrawer customBorderDrawer;
        
        internal bool dockAreaSetExplicitly;
        
        [NonSerialized()]
        internal GrapeCity.ActiveReports.Chart.Internal.TextElement2 coreTitle;
        
        [NonSerialized()]
        private int curGeneration;

        /// <summary>
        /// AllProperties value.
        /// </summary>
        private static readonly PropertyInfo[] AllProperties;

        /// <summary>
        /// Initializes static members of the Title class.
        /// </summary>
        static Title()
        {
            // Reflection runs once per type; properties marked GraphXmlNonSerializable, such as
            // Xml below, are left out, so the Xml property is never written through the list it
            // serializes with.
            AllProperties = typeof(Title).GetProperties(BindingFlags.Public | BindingFlags.Instance).
                Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
        }

        internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            return AllProperties;
        }
        
        /// <summary>
        /// Returns a copy of this <see cref="Title"/>.
        /// </summary>
        public override object Clone()
        {
            Title res = (Title)base.Clone();
            // Each nested settings object is cloned and assigned through its setter, so the copy
            // gets its own Backdrop, Border and Font objects and edits to them do not reach this
            // title.
            res.Backdrop = (GrapeCity.ActiveReports.Chart.Graphics.Backdrop)this.backdrop.Clone();
            res.Border = (Border)this.border.Clone();
            res.Font = (FontInfo)this.font.Clone();
            // The custom drawer is not carried over, and clearing coreTitle with curGeneration 0
            // makes the copy's first ToCoreObject call build its own core object instead of
            // returning this title's cached one.
            res.CustomBorderDrawer = null;
            res.coreTitle = null;
            res.curGeneration = 0;
            return res;
        }

        /// <summary>
        /// Returns the name of this title or, if it has none, its text in quotes.
        /// </summary>
        /// <returns>Converted string instance.</returns>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.Name))
            {
                return this.Name;
            }

            // Only the second format argument, the text, appears in the result: Text "Sales" gives
            // "\"Sales\"" with the quotes, and a null Text formats as empty, giving a pair of
            // quotes.
            return string.Format("\"{1}\"", this.GetType().Name, this.Text);
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GraphXmlNonSerializable]
        public string Xml
        {
            get
            {
                var xmlDoc = new XmlDocument();
                // The root element name is the full type name,
                // "GrapeCity.ActiveReports.Chart.Title"; DockArea and Name are passed as names to
                // exclude, so the string carries no chart area reference or identity.
                var xmlElem = this.ToXml(
                    this.GetType().Namespace + "." + this.GetType().Name,
                    new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.ToXml, xmlDoc, true, false),
                    new[] { "DockArea", "Name" });
                xmlDoc.AppendChild(xmlElem);
                return xmlDoc.InnerXml;
            }

            set
            {
                // Reading back goes through FromXml with no serialization context, the same path
                // the one-argument string constructor takes.
                this.FromXml(value, null);
            }
        }
        
        /// <summary>
        /// Initializes new instance of the Title class.
        /// </summary>
        public Title()
            : base()
        {
            // Defaults are set through the setters, and they match the DefaultValue attributes:
            // visible, TopLeft alignment, Top docking, and new default Backdrop, Border and Font.
            this.Backdrop = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop();
            this.Visible = true;
            this.Border = new Border();
            this.Font = new FontInfo();
            this.Alignment = GrapeCity.ActiveReports.Chart.Alignment.TopLeft;
            this.Docking = DockType.Top;
        }

        
        /// <summary>
        /// Initializes new instance of the Title class using a serialized description.
        /// </summary>
        /// <param name="xml">A string that contains a serialized description of Title.</param>
        public Title(string xml)
            : this(xml, null)
        {
        }

        /// <summary>
        /// Initializes new instance of the Title class using a serialized description.
        /// </summary>
        /// <param name="xml">A string that contains a serialized description of Title.</param>
        /// <param name="context">Serialization context.</param>
        public Title(string xml, GraphXmlSerializationContext context)
            : this()
        {
            // The chained parameterless constructor runs first, so FromXml starts from the
            // defaults and only overrides what the XML supplies.
            this.FromXml(xml, context);
        }

        /// <summary>
        /// Gets or sets string text of this title.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_Title_TextItem")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_Title_Text")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        public string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                // Unlike the other setters, Text notifies even when the new value equals the old
                // one.
                this.text = value;
                this.NotifyOnAnyPropertyChange(value);
            }
        }
        
        /// <summary>
        /// Gets or sets a value representing backdrop settings for this title.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_Title_TextItem")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_Title_Backdrop")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop), "(Default)")]
        public GrapeCity.ActiveReports.Chart.Graphics.Backdrop Backdrop
        {
            get
            {
                return this.backdrop;
            }

            set
            {
                GrapeCity.ActiveReports.Chart.Graphics.Backdrop back = value;
                // Null is replaced by a fresh default Backdrop, so assigning null leaves a usable
                // object in the field rather than null.
                if (back == null)
                {
                    back = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop();
                }

                // The comparison is by reference: assigning the same instance does nothing, while
                // a different but equal instance still notifies.
                if ((object)this.backdrop != (object)back)
                {
                    this.backdrop = back;
                    this.NotifyOnAnyPropertyChange(back);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether the title will be visible or not.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_Title_TextItem")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_Title_Visible")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
        /// Gets or sets a value representing the docking type of this title.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_Layout")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_Title_Docking")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(typeof(DockType), "Top")]
        public DockType Docking
        {
            get
            {
                return this.docking;
            }

            set
            {
                if (this.docking != value)
                {
                    this.docking = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets a value representing the <see cref="ChartArea"/>
        /// this title object is docked to.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_Layout")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_Title_DockArea")]
        [RefreshProperties(RefreshProperties.All)]
        public ChartArea DockArea
        {
            get
            {
                return this.dockArea;
            }

            set
            {
                // The flag is set on every assignment, even of null or of the current area;
                // TitlesCollection.OnInsertComplete reads it to decide whether to auto-dock the
                // title to the first ChartArea.
                this.dockAreaSetExplicitly = true;
                if ((object)this.dockArea != (object)value)
                {
                    this.dockArea = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets <see cref="Border"/> settings of this title.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_Title_TextItem")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_Title_Border")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(typeof(Border), "(Default)")]
        public Border Border
        {
            get
            {
                return this.border;
            }

            set
            {
                Border b = value;
                // As with Backdrop, null becomes a new default Border before the reference
                // comparison.
                if (b == null)
                {
                    b = new Border();
                }

                if ((object)this.border != (object)b)
                {
                    this.border = b;
                    this.NotifyOnAnyPropertyChange(b);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets <see cref="FontInfo"/> settings for this title.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_Title_TextItem")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_Title_Font")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(typeof(FontInfo), "(Default)")]
        public FontInfo Font
        {
            get
            {
                return this.font;
            }

            set
            {
                FontInfo fi = value;
                // As with Backdrop, null becomes a new default FontInfo before the reference
                // comparison.
                if (fi == null)
                {
                    fi = new FontInfo();
                }

                if ((object)this.font != (object)fi)
                {
                    this.font = fi;
                    this.NotifyOnAnyPropertyChange(fi);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets a value representing the alignment of this title object inside <see cref="ChartArea"/>.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedCategory("Category_Title_TextItem")]
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_Title_Alignment")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(typeof(Alignment), "TopLeft")]
        public Alignment Alignment
        {
            get
            {
                return this.alignment;
            }

            set
            {
                // Values outside the Alignment enum, such as a cast (Alignment)999, throw
                // InvalidEnumArgumentException before the field changes.
                if (!Enum.IsDefined(typeof(Alignment), value))
                {
                    throw new InvalidEnumArgumentException("Alignment", (int)value, typeof(Alignment));
                }

                if (this.alignment != value)
                {
                    this.alignment = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the name of Title.
        /// </summary>
        [GrapeCity.ActiveReports.Chart.Internal.LocalizedDescription("Description_Title_Name")]
        [DefaultValue(null)]
        public override string Name
        {
            set
            {
                string oldValue = this.Name;
                try
                {
                    // The base name is changed first, so the validation below sees the new name;
                    // any ArgumentException from it restores the old name and is rethrown.
                    base.Name = value;
                    if (Parent != null)
                    {
                        foreach (IGraphItem i in Parents)
                        {
                            var tc = i as TitlesCollection;
                            if (tc != null)
                            {
                                // Inside a TitlesCollection a blank or whitespace-only name is
                                // rejected, while a title with no such parent may have any name.
                                if (this.Name == null || this.Name.Trim().Length == 0)
                                {
                                    throw new ArgumentException(string.Format(GrapeCity.ActiveReports.Chart.Globalization.strings.ExceptionArgumentNotNullString, "Name"), "Name");
                                }

                                // CheckValidity throws ArgumentException when two titles in the
                                // collection share a name, which the catch below turns into a
                                // rollback.
                                tc.CheckValidity();
                            }
                        }
                    }
                }
                catch (ArgumentException e)
                {
                    base.Name = oldValue;
                    throw e;
                }

                // Notification runs only after validation succeeds, and it runs even when the name
                // did not change.
                this.NotifyOnAnyPropertyChange(value);
            }
            get
            {
                return base.Name;
            }
        }
        
        /// <summary>
        /// Gets or sets a custom <see cref="ICustomBorderDrawer"/> for this title.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        public ICustomBorderDrawer CustomBorderDrawer
        {
            get
            {
                return this.customBorderDrawer;
            }

            set
            {
                ((IGraphItem)this).IsDirty = true;
                // The dirty flag is raised instead of calling NotifyOnAnyPropertyChange, so the
                // next ToCoreObject call rebuilds the core object with the new drawer.
                this.customBorderDrawer = value;
            }
        }
        
        /// <summary>
        /// Creates a core object which represents this title.
        /// </summary>
        /// <param name="generation">"Generation" number which is used to check if this object is up to date.</param>
        /// <returns>Core object.</returns>
        internal override GrapeCity.ActiveReports.Chart.Internal.ElementBase ToCoreObject(int generation)
        {
            // Generation 0 never forces a rebuild by itself; for example, with curGeneration 4 a
            // call with generation 5 rebuilds, while a call with 4 or 0 returns the cached object
            // unless the title is dirty.
            if (((IGraphItem)this).IsDirty || this.coreTitle == null || (generation != 0 && generation != this.curGeneration))
            {
                this.coreTitle = new GrapeCity.ActiveReports.Chart.Internal.TextElement2();
                this.fillTitleProperties(this.coreTitle, generation);
                ((IGraphItem)this).IsDirty = false;
                this.curGeneration = generation;
            }

            // Anti-aliasing settings are applied on every call, outside the rebuild branch, so
            // they reach the cached object too.
            this.ApplyAASettingsToCoreObject(this.coreTitle);
            return this.coreTitle;
        }

        /// <summary>
        /// Gets the docking type.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        DockType IDockable.Docking
        {
            // The explicit IDockable members return the raw fields, the same values as the public
            // Docking and DockArea getters.
            get { return this.docking; }
        }

        /// <summary>
        /// Gets the area to which the title is docked to.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        ChartArea IDockable.DockArea
        {
            get { return this.dockArea; }
        }

        /// <summary>
        /// Fills all the properties of the passed-in core object.
        /// </summary>
        /// <param name="coreTitle">Core title object to fill the properies for.</param>
        /// <param name="generation">Generation.</param>
        internal void fillTitleProperties(GrapeCity.ActiveReports.Chart.Internal.TextElement2 coreTitle, int generation)
        {
            // Each nested settings object is converted with the same generation value, so the
            // parts can reuse their own caches under the same rules as this title.
            coreTitle.Backdrop = (GrapeCity.ActiveReports.Chart.Internal.BackdropElement)this.Backdrop.GetCoreObject(generation);
            coreTitle.Border = this.Border.getCoreBorder(generation);
            coreTitle.Font = this.Font.getCoreFont(generation);
            coreTitle.Text = this.Text;
            coreTitle.Visible = this.Visible;
            // The public Alignment is cast to the rendering Alignment by its numeric value, so
            // both enums must keep matching values.
            coreTitle.Alignment = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment)this.Alignment;
            if (((IMouseEnabled)this).NeedMouseHandling())
            {
                // The title registers itself as the mouse handler only when NeedMouseHandling
                // reports true; otherwise the handler on the new core object is left unset.
                coreTitle.ControlMouseHandler = this;
            }

            if (this.CustomBorderDrawer != null)
            {
                // The user drawer is wrapped in an adapter for the core element; with no drawer
                // the core property is left unset.
                coreTitle.CustomBorderDrawer = new GrapeCity.ActiveReports.Chart.Internal.CustomBorderDrawerAdapter(this.CustomBorderDrawer);
            }
        }
    }
}
