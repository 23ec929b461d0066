/*
 * Holds the settings of one chart title and turns them into a cached text label for drawing. Its
 * settings are the text, backdrop, border, font, visibility, alignment, docking side and docking
 * area. Most setters skip unchanged values and report changes through NotifyOnAnyPropertyChange.
 * CreateDrawElement reuses the label that FillRenderState built until the title is dirty or the
 * series count changes. The Xml property and the string constructors round-trip the title through
 * XML, and the Name setter checks the name against any parent TitlesCollection.
 */
namespace GrapeCity.ActiveReports.Chart
{
	using System;
	using GrapeCity.ActiveReports.Chart.InternalC;
	using GrapeCity.ActiveReports.Chart.Graphics;
	using GrapeCity.ActiveReports.Chart.Internal;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Drawing;
	using System.Reflection;
	using System.Linq;
	using System.Xml;
	using System.IO;
	
	/// <summary>
	///    Represents Chart title.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(GrapeCity.ActiveReports.Chart.Internal.TitleConverter))]
	[DesignerSerializer("GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	public sealed class Title : MouseEnabledComponent, IDockable
	{
		private string text;
		private Backdrop backdrop;
		private bool visible;
		private Border border;
		private FontInfo font;
		private GrapeCity.ActiveReports.Chart.Alignment alignment;
		/// <summary>
		/// Excluded from binary serialization, so a deserialized title has no dock area until one
		/// is assigned again.
		/// </summary>
		[NonSerialized]
		private ChartArea dockArea;
		private DockType docking;
		[NonSerialized]
		private ICustomBorderDrawer customBorderDrawer;
		/// <summary>
		/// Set by the DockArea setter. When a title is inserted, TitlesCollection.OnInsertComplete
		/// reads it to decide whether to give the title the chart's first area or keep the area
		/// already chosen.
		/// </summary>
		internal bool dockAreaSetExplicitly;
		/// <summary>
		/// Filled once by the static constructor and shared by every instance;
		/// GetPropertiesForXmlSerialization returns this same array on each call.
		/// </summary>
		private static readonly PropertyInfo[] allProperties;
		
		/// <summary>
		///     Creates a new instance of the title.
		/// </summary>
		public Title()
		{
			// Defaults go through the property setters, so each raises its change notification and
			// Alignment passes its enum check; Text stays null.
			this.Backdrop = new Backdrop();
			this.Visible = true;
			this.Border = new Border();
			this.Font = new FontInfo();
			this.Alignment = GrapeCity.ActiveReports.Chart.Alignment.TopLeft;
			this.Docking = DockType.Top;
		}
		
		/// <summary>
		/// Gets properties of the object available for XML serialization
		/// </summary>
		/// <param name="context">Context</param>
		/// <returns>Returns all XML serializable properties of the class</returns>
		internal override PropertyInfo[] GetPropertiesForXmlSerialization(
			GraphXmlSerializationContext context)
		{
			return allProperties;
		}
		

		static Title()
		{
			// Keeps public instance properties that lack GraphXmlNonSerializableAttribute; for
			// example, Xml carries that attribute and is left out.
			allProperties = typeof(Title).GetProperties(
              BindingFlags.Public | BindingFlags.Instance).Where
			(
				propInfo => 
				Attribute.GetCustomAttribute
				(propInfo, typeof(GraphXmlNonSerializableAttribute)) == null
			).ToArray();
		}
		
		/// <summary>
		///     Copies the object.
		/// </summary>
		/// <returns>Title.</returns>
		/// <remarks>Used in control's copy/paste process.</remarks>
		public override object Clone()
		{
			// Backdrop, Border and Font get their own clones, so the copy does not keep whatever
			// references base.Clone left in those fields.
			Title title = (Title)base.Clone();
			title.Backdrop = (Backdrop)this.backdrop.Clone();
			title.Border = (Border)this.border.Clone();
			title.Font = (FontInfo)this.font.Clone();
			title.CustomBorderDrawer = null;
			// Clearing the cache and zeroing the series count makes the copy's first
			// CreateDrawElement call build a fresh label; the custom border drawer is not carried
			// over.
			title.renderData = null;
			title.lastSeriesCount = 0;

			return title;
		}

		/// <summary>
		///     Returns a string representation of the object.
		/// </summary>
		/// <returns>A string representation of the object.</returns>
		public override string ToString()
		{
			// A non-empty Name wins; otherwise a resource format string is filled with the type
			// name and the title text.
			if (!string.IsNullOrEmpty(Name))
				return Name;

			return string.Format(ResourceStringTable.GetResourceString(22771), GetType().Name, this.Text);
		}
	
	
		/// <summary>
		/// Gets or sets xml.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[GraphXmlNonSerializable()]
		public string Xml
		{
			get
			{
				// Builds a new document on each read, serializes the title under an element named
				// from its namespace and type name, and returns the markup.
				XmlDocument doc = new XmlDocument();
				XmlNode title = ToXml(GetType().Namespace + ResourceStringTable.GetResourceString(22773) + GetType().Name,
					new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.ToXml, doc, true, false),
					ResourceStringTable.GetResourceString(22667), ResourceStringTable.GetResourceString(22656));
				doc.AppendChild(title);
				return doc.InnerXml;
			}
			set
			{
				// The string is parsed before FromXml runs, so malformed XML throws from Load and
				// leaves the title untouched; a null value throws from the StringReader
				// constructor.
				XmlDocument doc = new XmlDocument();
				doc.Load(new StringReader(value));
				FromXml(doc.FirstChild,
					new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
			}
		}
		
		
		/// <summary>
		/// Creates a title from XML.
		/// </summary>
		public Title(string xml)
			: this(xml, null)
		{
		}

		/// <summary>
		/// Creates a title from XML using the specified serialization context.
		/// </summary>
		public Title(string xml, GraphXmlSerializationContext context)
			: this()
		{
			// The chained parameterless constructor has already set the defaults before FromXml
			// reads the first node; a null context is replaced by a new FromXml context.
			XmlDocument doc = new XmlDocument();
			doc.Load(new StringReader(xml));
			FromXml(doc.FirstChild,
					context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
		}
		
		
		/// <summary>
		///     Gets or sets title's text.
		/// </summary>
		[LocalizedCategory("Category_Title_TextItem")]
		[LocalizedDescription("Description_Title_Text")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				// Unlike the other setters, this notifies on every assignment, even when the text
				// is unchanged.
				text = value;
				NotifyOnAnyPropertyChange(value);
			}
		}
		
		/// <summary>
		///     Gets or sets backdrop parameters.
		/// </summary>
		[LocalizedCategory("Category_Title_TextItem")]
		[LocalizedDescription("Description_Title_Backdrop")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Backdrop), "(Default)")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Backdrop Backdrop
		{
			get
			{
				return backdrop;
			}
			set
			{
				// Null becomes a fresh default Backdrop, so this setter never stores null.
				if (value == null)
					value = new Backdrop();

				if (backdrop != value)
				{
					backdrop = value;

					NotifyOnAnyPropertyChange(value);
				}
			}
		}
		
		/// <summary>
		///     Gets or sets property indicating whether the title is visible or not.
		/// </summary>
		[LocalizedCategory("Category_Title_TextItem")]
		[LocalizedDescription("Description_Title_Visible")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
					visible = value;

					NotifyOnAnyPropertyChange(value);
				}
			}
		}
		
		/// <summary>
		///     Gets or sets title docking area.
		/// </summary>
		[LocalizedCategory("Category_Layout")]
		[LocalizedDescription("Description_Title_Docking")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(DockType), "Top")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DockType Docking
		{
			get
			{
				return docking;
			}
			set
			{
				if (docking != value)
				{
					docking = value;

					NotifyOnAnyPropertyChange(value);
				}
			}
		}
		
		/// <summary>
		///     Gets or sets area.
		/// </summary>
		[LocalizedCategory("Category_Layout")]
		[LocalizedDescription("Description_Title_DockArea")]
		[RefreshProperties(RefreshProperties.All)]
		public ChartArea DockArea
		{
			get
			{
				return dockArea;
			}
			set
			{
				// The flag is raised before the comparison, so even assigning the current area or
				// null counts as explicit and stops OnInsertComplete from replacing it with the
				// first chart area.
				this.dockAreaSetExplicitly = true;

				if (dockArea != value)
				{
					dockArea = value;

					NotifyOnAnyPropertyChange(value);
				}
			}
		}
		
		/// <summary>
		///     Gets or sets title's border.
		/// </summary>
		[LocalizedCategory("Category_Title_TextItem")]
		[LocalizedDescription("Description_Title_Border")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Border), "(Default)")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Border Border
		{
			get
			{
				return border;
			}
			set
			{
				if (value == null)
					value = new Border();

				if (border != value)
				{
					border = value;

					NotifyOnAnyPropertyChange(value);
				}
			}
		}
		
		/// <summary>
		///     Gets or sets title's font.
		/// </summary>
		[LocalizedCategory("Category_Title_TextItem")]
		[LocalizedDescription("Description_Title_Font")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(FontInfo), "(Default)")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FontInfo Font
		{
			get
			{
				return font;
			}
			set
			{
				if (value == null)
					value = new FontInfo();

				if (font != value)
				{
					font = value;

					NotifyOnAnyPropertyChange(value);
				}
			}
		}
		
		/// <summary>
		///     Gets or sets title alignment, it is valid only when the title is docked out of chart area's plot area.
		/// </summary>
		[LocalizedCategory("Category_Title_TextItem")]
		[LocalizedDescription("Description_Title_Alignment")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Alignment), "TopLeft")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Alignment Alignment
		{
			get
			{
				return alignment;
			}
			set
			{
				// Rejects values outside the enum before any state changes; for example,
				// (Alignment)999 throws InvalidEnumArgumentException.
				if (!Enum.IsDefined(typeof(GrapeCity.ActiveReports.Chart.Alignment), value))
					throw new InvalidEnumArgumentException(ResourceStringTable.GetResourceString(22661),
						 (int)value, typeof(GrapeCity.ActiveReports.Chart.Alignment));

				if (this.alignment != value)
				{
					this.alignment = value;

					NotifyOnAnyPropertyChange(value);
				}
			}
		}
		
		/// <summary>
		///     Gets or sets component's name.
		/// </summary>
		[LocalizedDescription("Description_Title_Name")]
		[DefaultValue(null)]
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				// The new name is applied before validation so ValidateUniqueNames sees it. Any
				// ArgumentException restores the old name and is rethrown, and the notification
				// fires only on success.
				string oldName = base.Name;

				try
				{
					base.Name = value;

					// Without a parent, a blank name is accepted here; on insert,
					// TitlesCollection.DoNameCheck replaces a blank name with a generated one.
					if (Parent != null)
					{
						// Each parent item that is a TitlesCollection rejects blank names and runs
						// its duplicate-name check over all of its titles.
						foreach (IGraphItem graphObject in ParentItems)
						{
							TitlesCollection col = graphObject as TitlesCollection;
							if (col != null)
							{
								if (base.Name == null || base.Name.Trim().Length == 0)
									throw new ArgumentException
										(string.Format(Chart.Globalization.strings.bodv
										, ResourceStringTable.GetResourceString(22675)), ResourceStringTable.GetResourceString(22675));

								col.ValidateUniqueNames();
							}
						}
					}	
				}
				catch (ArgumentException ex)
				{
					base.Name = oldName;
					throw ex;
				}

				NotifyOnAnyPropertyChange(value);
			}
		}

		/// <summary>
		///     Gets or sets the custom border drawer.
		/// </summary>
		/// <value>The custom border drawer.</value>
		[Browsable(false)]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ICustomBorderDrawer CustomBorderDrawer
		{
			get
			{
				return customBorderDrawer;
			}
			set
			{
				((IGraphItem)this).IsDirty = true;
				this.customBorderDrawer = value;
			}
		}

		/// <summary>
		/// The cached label and the series count it was built for are not serialized, so after
		/// deserialization renderData is null and the first draw rebuilds it.
		/// </summary>
		[NonSerialized]
		internal AlignedTextLabel renderData;
		[NonSerialized]
		private int lastSeriesCount;

		internal override ElementBase CreateDrawElement(int seriesCount)
		{
			// Rebuilds when the title is dirty, when there is no cache, or when a nonzero series
			// count differs from the last one. Built for 3 series, a call with 5 rebuilds, while a
			// call with 0 reuses the label built for 3.
			if (((IGraphItem)this).IsDirty || renderData == null
				|| (seriesCount != 0 && seriesCount != lastSeriesCount))
			{
				renderData = new AlignedTextLabel();
				FillRenderState(renderData, seriesCount);
				((IGraphItem)this).IsDirty = false;
				lastSeriesCount = seriesCount;
			}

			// Anti-aliasing is applied on every call, including when the cached label is reused.
			ApplyAntiAliasMode(renderData);

			return renderData;
		}

		internal void FillRenderState(AlignedTextLabel title, int seriesCount)
		{
			AlignedTextLabel o = title;

			// Backdrop, border and font are each converted into render elements with the same
			// series count the label is being built for.
			BackdropElement bCloned = (BackdropElement)Backdrop.BuildSnapshot(seriesCount);
			
			LineBorderElement bdCloned = this.Border.BuildSnapshot(seriesCount);

			LabelStyle2 fCloned = this.Font.BuildSnapshot(seriesCount);

			o.Outline = bCloned;

			o.Container = bdCloned;

			o.LabelStyle = fCloned;

			o.Text = this.Text;
			o.Enabled = this.Visible;
			// The cast maps the value through its underlying integer, so the two Alignment enums
			// must keep matching numeric values.
			o.Alignment = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment)(this.Alignment);
			
			// The title is set as the label's mouse handler only when it needs mouse handling.
			if (((IMouseEnabled)this).NeedMouseHandling())
			{
				((InteractiveElementBase)o).MouseHandler = this;
			}
			
			// A custom drawer is wrapped in an adapter and set as the label's Source; without one,
			// Source is not set here.
			if (this.CustomBorderDrawer != null)
				o.Source = new BorderDrawerAdapter(this.CustomBorderDrawer);
		}
		
		/// <summary>
		/// The explicit IDockable members are read-only and return the backing fields directly.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		DockType IDockable.Docking
		{
			get
			{
				return this.docking;
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		ChartArea IDockable.DockArea
		{
			get
			{
				return this.dockArea;
			}
		}
	}
}
