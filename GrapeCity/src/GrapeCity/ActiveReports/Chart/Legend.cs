using GrapeCity.ActiveReports.Chart.Internal;
using System;
using System.ComponentModel;
using Imaging = System.Drawing.Imaging;
using Design = System.Drawing.Design;
using System.Xml;
using System.Linq;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Add one or more chart legends to your report.
	/// </summary>
	/// <remarks>
	/// <para>
	/// A legend is a rectangular area that contains information about the objects in a
	/// <see cref="ChartGraph"/>. It is usually placed at the edge of the
	/// <see cref="ChartGraph"/>.
	/// </para>
	/// <para>
	/// By default, a chart only shows one legend, unless you add more legends to your report.
	/// If you add multiple legends to a report, you can choose to stack them one on top of
	/// another, place them side by side, and so forth, by setting the
	/// <see cref="DockArea"/> or <see cref="DockInsideArea"/> properties.
	/// You can use any combination of these properties.
	/// </para>
	/// <para>
	/// To ensure that the legend is placed directly next to the chart either above, below, left or right,
	/// you can use the <see cref="DockArea"/> property.
	/// By default, the legend is anchored against the edge of the plotting area.
	/// For example, if you dock a legend at the bottom of the chart,
	/// the legend will extend between the left and right edges of the plotting area.
	/// </para>
	/// <para>
	/// If you want the legend to fill the entire width of the report, for example, dock
	/// the legend along the left or right edge of the plotting area.
	/// If <see cref="DockInsideArea"/> is set to true, the legend will overlap the
	/// plotting area allowing to make legend larger.
	/// </para>
	/// </remarks>
	[Serializable]
	[TypeConverter(typeof(LegendReferenceConverter))]
	[DesignerSerializer("GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		"System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	public sealed class Legend : DrawCustomizableComponent,
		IDockable
	{
		#region Fields

		/// <summary>
		/// MIN_MARGIN_VALUE const
		/// </summary>
		private const float MIN_MARGIN_VALUE = 0f;
		/// <summary>
		/// MAX_MARGIN_VALUE const
		/// </summary>
		private const float MAX_MARGIN_VALUE = 999f;



		private BackdropItem backdrop;
		private Border border;
		private bool visible;
		private Title header;
		private Title footer;
		private FontInfo labelFont;
		/// <summary>
		/// Not serialized, so a deserialized legend has no dock area until one is assigned again.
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
		/// Cached once per type so XML save and load share one property list; any public property
		/// marked GraphXmlNonSerializable, such as Xml itself, is left out.
		/// </summary>
		private static readonly PropertyInfo[] AllProperties = typeof(Legend).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(_ => Attribute.GetCustomAttribute(_, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();

		/// <summary>
		/// Whether the DockArea property is set explicitly (through the DockArea property). If not
		/// then its default value (the primary chart area) can be changed if appropriate.
		/// </summary>
		internal bool dockAreaSetExplicitly;

		/// <summary>
		/// The cached layout and its key are runtime-only. After deserialization the cache is null,
		/// so CreateDrawElement rebuilds it.
		/// </summary>
		[NonSerialized]
		private LayoutElement contents;
		[NonSerialized]
		private int contentsKey;

		#endregion


		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}


		/// <summary>
		/// Creates a memberwise clone of this Legend object.
		/// </summary>
		/// <returns>A new Legend object, that is the memberwise clone of this Legend object.</returns>
		public override object Clone()
		{
			Legend clone = (Legend)base.Clone();

			// The base clone is memberwise, so every reference-type part is replaced with its own
			// copy here. Otherwise an edit to one legend would show up in the other.
			clone.Backdrop = (BackdropItem)backdrop.Clone();
			clone.Border = (Border)border.Clone();
			clone.Header = (Title)header.Clone();
			clone.Footer = (Title)footer.Clone();
			clone.LabelsFont = (FontInfo)labelFont.Clone();
			clone.GridLayout = (GridLayout)gridLayout.Clone();
			// The field is set directly because LegendItems has no setter. The copy is then
			// attached to the clone so its items report changes to the clone, not to this legend.
			clone.legendItems = (LegendItemsCollection)legendItems.Clone();
			((IGraphItem)clone.legendItems).AttachParent(clone);

			// The clone starts with no cached layout, so its first CreateDrawElement call always
			// builds its own layout instead of sharing this one.
			clone.contents = null;
			clone.contentsKey = 0;

			// The custom border drawer is not copied; a clone draws a standard border until a
			// drawer is assigned.
			clone.customBorderDrawer = null;
			clone.Visible = Visible;
			return clone;
		}

		#region Xml

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[GraphXmlNonSerializable]
		public string Xml
		{
			get
			{
				XmlDocument xmldoc = new XmlDocument();
				// Name, Font, Docking and DockInsideArea are passed to ToXml and left out of the
				// saved string. The root element name is the full type name of this class.
				XmlNode node = ToXml(GetType().Namespace + "." + GetType().Name, new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.ToXml, xmldoc, true, false),
					"Name", "Font", "Docking", "DockInsideArea");
				xmldoc.AppendChild(node);
				return xmldoc.InnerXml;
			}
			set
			{
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.Load(new System.IO.StringReader(value));
				// Only the first child of the parsed document is read. Properties missing from the
				// XML keep their current values.
				this.FromXml(xmldoc.FirstChild, new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, xmldoc, true, false));
			}
		}

		#endregion

		#region Legend(...)

		/// <summary>
		/// Initializes a new instance of the <see cref="Legend"/> class.
		/// </summary>
		public Legend()
		{
			Backdrop = new BackdropItem();
			Border = new Border();
			Visible = true;
			// Header and footer exist from the start but are hidden, so drawing never meets a null
			// title.
			Header = new Title { Visible = false };
			Footer = new Title { Visible = false };
			LabelsFont = new FontInfo();
			GridLayout = new GridLayout();
			Alignment = Alignment.TopLeft;
			legendItems = new LegendItemsCollection();
			((IGraphItem)legendItems).AttachParent(this);
		}

		/// <summary>
		/// Represents the initialization of the <see cref="Legend"/> with custom xml string.
		/// </summary>
		public Legend(string xml) : this(xml, null)
		{ }

		/// <summary>
		/// Represents the initialization of the <see cref="Legend"/> with custom xml string.
		/// </summary>
		public Legend(string xml, GraphXmlSerializationContext context)
			: this()
		{
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.Load(new System.IO.StringReader(xml));
			// This runs after the default constructor, so any setting absent from the XML keeps
			// its default.
			this.FromXml(xmldoc.FirstChild,
				context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, xmldoc, true, false));
		}
		#endregion

		#region Public properties.

		/// <summary>Represents the <see cref="BackdropItem"/> of the chart's legend.</summary>
		[RefreshProperties(RefreshProperties.All),
		LocalizedDescription("Description_Legend_Backdrop"),
		DefaultValue(typeof(BackdropItem), "(Default)"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BackdropItem Backdrop
		{
			get
			{
				return backdrop;
			}
			set
			{
				// Null is replaced by a fresh default backdrop, so the getter never returns null.
				// Header, Footer and LabelsFont throw on null instead.
				if (value == null)
				{
					value = new BackdropItem();
				}
				if (backdrop != value)
				{
					backdrop = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets chart's legend border.
		/// </summary>
		/// <value>A <see cref="Border"/> that defines the chart's legend border
		/// </value>
		[RefreshProperties(RefreshProperties.All),
		LocalizedDescription("Description_Legend_Border"),
		DefaultValue(typeof(Border), "(Default)"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Border Border
		{
			get
			{
				return border;
			}
			set
			{
				// Null is replaced by a fresh default border, so the getter never returns null.
				if (value == null)
				{
					value = new Border();
				}
				if (border != value)
				{
					border = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}


		/// <summary>
		/// Gets or sets whether the chart's legend is visible.
		/// </summary>
		/// <value>
		/// <B>true</B> if the chart's legend is visible; otherwise,
		/// <B>false</B>.
		/// </value>
		[
		RefreshProperties(RefreshProperties.All),
		LocalizedDescription("Description_Legend_Visible"),
		System.ComponentModel.DefaultValue(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				if (visible != value)
				{
					this.visible = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		[RefreshProperties(RefreshProperties.All),
		LocalizedDescription("Description_Legend_Header")]
		public Title Header
		{
			get
			{
				return header;
			}
			set
			{
				if (value == null)
					throw new System.ArgumentNullException("Legend.Header");
				// There is no equality check here, so assigning the same title again still raises
				// a change notification.
				header = value;
				NotifyOnAnyPropertyChange(value);
			}
		}

		[RefreshProperties(RefreshProperties.All),
		LocalizedDescription("Description_Legend_Footer")]
		public Title Footer
		{
			get
			{
				return footer;
			}
			set
			{
				if (value == null)
					throw new System.ArgumentNullException("Legend.Footer");
				footer = value;
				NotifyOnAnyPropertyChange(value);
			}
		}
		
		/// <summary>Represents the font of chart's legend labels.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[LocalizedDescription("Description_Legend_LabelsFont")]
		[DefaultValue(typeof(FontInfo),"(Default)")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FontInfo LabelsFont
		{
			get
			{
				return labelFont;
			}
			set
			{
				if (value == null)
					throw new System.ArgumentNullException("Legend.LabelsFont");
				labelFont = value;
				NotifyOnAnyPropertyChange(value);
			}
		}


		/// <summary>Represents chart's legend items collection.</summary>
		[LocalizedDescription("Description_Legend_LegendItems")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LegendItemsCollection LegendItems
		{
			get
			{
				return legendItems;
			}
		}

		/// <summary>
		/// Gets or sets the place where to organize the <see cref="Legend"/>'s items.
		/// </summary>
		/// <value>
		/// The <see cref="Alignment"/> that indicating the place where to
		/// organize the <see cref="Legend"/>'s items.
		/// </value>
		[LocalizedCategory("Category_Layout"),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(typeof(Alignment), "TopLeft"),
		LocalizedDescription("Description_Legend_Alignment"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Alignment Alignment
		{
			get
			{
				return this.alignment;
			}
			set
			{
				// Enum values outside Alignment are rejected here, because the IDockable.Docking
				// mapping only handles the defined values.
				if (!Enum.IsDefined(typeof(Alignment), value))
				{
					throw new InvalidEnumArgumentException("Legend.Alignment", (int)value, typeof(Alignment));
				}
				if (this.alignment != value)
				{
					this.alignment = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the horizontal margin between this legends.
		/// </summary>
		/// <value>
		/// The <see cref="Int32"/> that defines the horizontal margin between
		/// this legends.
		/// </value>
		[LocalizedCategory("Category_Layout"),
		RefreshProperties(RefreshProperties.All),
		LocalizedDescription("Description_Legend_MarginX"),
		DefaultValue(0),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MarginX
		{
			get
			{
				return this.marginX;
			}
			set
			{
				// Allowed range is 0 to 999 inclusive. For example, 999 is accepted, and both 1000
				// and -1 throw ArgumentException.
				if (value < MIN_MARGIN_VALUE || (float)value > MAX_MARGIN_VALUE)
				{
					throw new System.ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, GrapeCity.ActiveReports.Chart.Globalization.strings.LegendMarginValueError, value, "Legend.MarginX", MIN_MARGIN_VALUE, MAX_MARGIN_VALUE), "Legend.MarginX");
				}
				if (this.marginX != value)
				{
					this.marginX = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the vertical margin between this legends.
		/// </summary>
		/// <value>
		/// The <see cref="Int32"/> that defines the vertical margin between
		/// this legends.
		/// </value>
		[LocalizedCategory("Category_Layout"),
		RefreshProperties(RefreshProperties.All),
		LocalizedDescription("Description_Legend_MarginY"),
		DefaultValue(0),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MarginY
		{
			get
			{
				return this.marginY;
			}
			set
			{
				// Same 0 to 999 range as MarginX.
				if (value < MIN_MARGIN_VALUE || (float)value > MAX_MARGIN_VALUE)
				{
					throw new System.ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, GrapeCity.ActiveReports.Chart.Globalization.strings.LegendMarginValueError, value, "Legend.MarginY", MIN_MARGIN_VALUE, MAX_MARGIN_VALUE), "Legend.MarginY");
				}
				if (this.marginY != value)
				{
					this.marginY = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the custom <see cref="ICustomBorderDrawer"/>.
		/// </summary>
		/// <value>
		/// The <see cref="ICustomBorderDrawer"/> that will be used for custom border drawing.
		/// </value>
		/// <seealso cref="ICustomBorderDrawer"/>
		[Browsable(false), DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ICustomBorderDrawer CustomBorderDrawer
		{
			get
			{
				return this.customBorderDrawer;
			}
			set
			{
				// The change is announced before the field is updated and even when the value is
				// the same. Anything reading CustomBorderDrawer during that notification still
				// sees the old drawer.
				NotifyOnAnyPropertyChange(value);
				this.customBorderDrawer = value;
			}
		}

		/// <summary>
		/// Gets or sets the Chart Area that is set where to place this legend into.
		/// </summary>
		/// <value>
		/// The <see cref="ChartArea"/> that defines the Chart Area that is set
		/// where to place this legend into.
		/// </value>
		[LocalizedCategory("Category_Layout"),
		RefreshProperties(RefreshProperties.All),
		LocalizedDescription("Description_Legend_DockArea")]
		public ChartArea DockArea
		{
			get
			{
				return this.dockArea;
			}
			set
			{
				// This is marked before the equality check, so assigning the current value, or
				// null, still counts as an explicit choice. It stops the default primary area from
				// replacing it later.
				dockAreaSetExplicitly = true;
				if (this.dockArea != value)
				{
					this.dockArea = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the legend is docked inside the chart area.
		/// </summary>
		/// <value>
		/// <B>true</B> if the current legend docked inside the chart area;
		/// <B>false</B> if a legend not docked inside the chart area.
		/// </value>
		[LocalizedCategory("Category_Layout"),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(false),
		LocalizedDescription("Description_Legend_DockInsideArea"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
					// The notification fires before the field changes, so a listener reading
					// DockInsideArea at that point still gets the old value.
					NotifyOnAnyPropertyChange(value);
					this.dockInsideArea = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the grid layout properties (number of columns and rows) for the items in the current Legend.
		/// </summary>
		/// <value>
		/// <B>GridLayout</B> object that contains number of columns and rows.
		/// </value>
		[RefreshProperties(RefreshProperties.All),
		DefaultValue(typeof(GridLayout), "1; 1"),
		LocalizedDescription("Description_Legend_GridLayout"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GridLayout GridLayout
		{
			get
			{
				return gridLayout;
			}
			set
			{
				// Compared by reference, so a null value is stored as given.
				GridLayout oldGridLayout = gridLayout;
				if (oldGridLayout != value)
				{
					gridLayout = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}
		#endregion

		#region IGraphItem members...

		override internal ElementBase CreateDrawElement(int context)
		{
			// The cached layout is rebuilt when the legend is dirty, when nothing has been built
			// yet, or when a nonzero context differs from the one the cache was built for. A zero
			// context always reuses the existing cache.
			if (((IGraphItem)this).IsDirty || contents == null || (context != 0 && contentsKey != context))
			{
				contents = new LayoutElement();
				contents.Outline = (BackdropElement)backdrop.getGraph2D(context);
				contents.Container = border.BuildSnapshot(context);
				contents.Enabled = visible;
				if (CustomBorderDrawer != null)
				{
					contents.Source = new BorderDrawerAdapter(CustomBorderDrawer);
				}

				LegendContent grid = new LegendContent();
				grid.LabelStyle = LabelsFont.BuildSnapshot(context);
				grid.Items = LegendItems.BuildMarkerData(context);
				grid.Columns = this.gridLayout.Columns;
				grid.Rows = this.gridLayout.Rows;

				// Header, item grid and footer are stacked vertically in this order, all aligned
				// Near.
				contents.Group = new ElementGroup(ElementGroup.Orientation.Vertical);
				// The Header and Footer setters reject null, so these checks only matter if the
				// fields were filled some other way, such as deserialization.
				if (Header != null)
				{
					contents.Group.AddGraph((LayoutElement)Header.getGraph2D(context), ElementGroup.Alignment.Near);
				}
				contents.Group.AddGraph(grid, ElementGroup.Alignment.Near);
				if (Footer != null)
				{
					contents.Group.AddGraph((LayoutElement)Footer.getGraph2D(context), ElementGroup.Alignment.Near);
				}

				((IGraphItem)this).IsDirty = false;
				// Remembered so a later call with a different nonzero context forces a rebuild.
				contentsKey = context;
			}

			// Applied on every call, including cache hits, so the current anti-alias setting
			// reaches the layout even when it is not rebuilt.
			ApplyAntiAliasMode(contents);

			return contents;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		DockType IDockable.Docking
		{
			get
			{
				// Top maps to Top, and Bottom maps to Bottom. Right, TopRight and BottomRight dock
				// Right. Every other alignment, including TopLeft, BottomLeft and Left, falls
				// through to Left.
				switch (this.Alignment)
				{
					case Alignment.Top:
						return DockType.Top;
					case Alignment.Right:
					case Alignment.TopRight:
					case Alignment.BottomRight:
						return DockType.Right;
					case Alignment.Bottom:
						return DockType.Bottom;
				}
				return DockType.Left;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		ChartArea IDockable.DockArea
		{
			get
			{
				// Returns the stored field, which stays null until a dock area is assigned.
				return dockArea;
			}
		}

		#endregion


	}
}
