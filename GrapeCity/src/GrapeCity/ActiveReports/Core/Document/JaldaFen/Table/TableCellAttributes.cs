/*
 * Holds the formatting of one table cell (alignment, spans, wrapping, size, padding, border, font
 * and colors) and reports changes through the PropertyChanged delegate. The width, height, padding
 * and border child objects have their own PropertyChanged events routed through OnPropertyChanged,
 * so a listener on the cell also hears nested changes, with the cell as sender. Most setters raise
 * the event only when the value differs, freezeEvents is false, a Site is attached and that site's
 * table does not have layout suspended. The state persists either in binary form through Save/Load
 * or as attributes of an XML element through WriteXml/ReadXml, and each pair reads in the order it
 * writes. Clone builds an independent copy, while ShallowClone shares child objects and marks the
 * copy so Dispose leaves them alone.
 */
namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	using System;
	using System.Xml;
	using System.ComponentModel;
	using System.IO;
	using System.Text;
	using System.Drawing;
	using GrapeCity.ActiveReports.Document.Section;
	using GrapeCity.ActiveReports.Document.Drawing;
	using GrapeCity.ActiveReports.Core.Document.Support;
	using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

	/// <summary>
	/// Summary for CellAttributes.
	/// </summary>
	[
	ToolboxItem(false), 
	EditorBrowsable(EditorBrowsableState.Never)
	]
	public class TableCellAttributes
		: System.ComponentModel.Component
	{
		/// <summary>
		/// When true, the setters that check this flag store the new value silently; the ColSpan
		/// setter does not consult it.
		/// </summary>
		internal bool freezeEvents;
		/// <summary>
		/// Per-side border thickness is filled only by calculateBorderThickness and stays 0 until
		/// it runs; the width and height fields hold the left+right and top+bottom sums.
		/// </summary>
		internal float borderLeftThickness;
		internal float borderRightThickness;
		internal float borderTopThickness;
		internal float borderBottomThickness;
		internal float borderWidthThickness;
		internal float borderHeightThickness;
		private CellAlignmentTypes cellAlign;
		private CellAlignmentTypes cellVAlign;
		private bool nowrap;
		private Border border;
		/// <summary>
		/// Set only by ShallowClone; it tells Dispose that width, height and padding may belong to
		/// another instance, so they are dropped but not unsubscribed or disposed.
		/// </summary>
		private bool shallowClone;
		/// <summary>
		/// A plain delegate field, not an event; the constructor adds a no-op handler so the null
		/// checks in the setters pass from construction until Dispose removes it.
		/// </summary>
		internal PropertyChangedEventHandler PropertyChanged;
		private int colSpan = 1;
		private int rowSpan = 1;
		private NumericUnit width = new NumericUnit();
		private NumericUnit height = new NumericUnit();
		private CellPadding padding = new CellPadding();
		/// <summary>
		/// Arial 10 is also the fallback ReadXml uses when no font attribute can be read.
		/// </summary>
		private Font font = new Font("Arial", 10.0f);
		private Color foreColor = Color.Black;
		private Color backColor = Color.Transparent;

		public TableCellAttributes()
		{
			// Re-raise child changes as changes of this cell; the border is not created here but
			// on first access of the Border property.
			width.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
			height.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
			padding.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
			PropertyChanged += new PropertyChangedEventHandler(OnDummyPropertyChanged);
		}
		/// <summary>
		/// When disposing, owned child objects are unsubscribed and disposed, and shared ones in a
		/// shallow clone are only dropped. The border is unsubscribed but not disposed, and the
		/// no-op handler is removed last. Nulling each field makes a second call skip these steps.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (width != null)
				{
					if (!this.shallowClone)
					{
						this.width.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
						this.width.Dispose();
					}
					this.width = null;
				}
				if (height != null)
				{
					if (!this.shallowClone)
					{
						this.height.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
						this.height.Dispose();
					}
					this.height = null;
				}
				if (padding != null)
				{
					if (!this.shallowClone)
					{
						this.padding.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
						this.padding.Dispose();
					}
					this.padding = null;
				}
				if (border != null)
				{
					this.border.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
					this.border = null;
				}
				if (PropertyChanged != null)
				{
					PropertyChanged -= new PropertyChangedEventHandler(OnDummyPropertyChanged);
				}

			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Builds a tab-indented, multi-line dump, and includes the border only if it has already
		/// been created.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("\t\t\t\tAlign: {0}\r\n", this.cellAlign);
			sb.AppendFormat("\t\t\t\tVAlign: {0}\r\n", this.cellVAlign);
			sb.AppendFormat("\t\t\t\tCol Span: {0}\r\n", this.colSpan);
			sb.AppendFormat("\t\t\t\tRow Span: {0}\r\n", this.rowSpan);
			sb.AppendFormat("\t\t\t\tCellPadding: {0}\r\n", this.padding.ToString());
			sb.AppendFormat("\t\t\t\tWidth: {0}\r\n", this.width.ToString());
			sb.AppendFormat("\t\t\t\tHeight: {0}\r\n", this.height.ToString());
			if (border != null)
			{
				sb.AppendFormat("\t\t\t\tBorder: {0}\r\n", this.border.ToString());
			}
			return sb.ToString();
		}

		#region calculate thickness

		/// <summary>
		/// Reads through the Border property, so a cell with no border gets a default one created
		/// and subscribed here, and Save and WriteXml then record a border as present. Horizontal
		/// margins divide by dpiX and vertical margins by dpiY; for example, Left 2 and Right 3 at
		/// dpiX 96 give 0.0208 and 0.03125, so borderWidthThickness is 5/96 ≈ 0.052.
		/// </summary>
		internal void calculateBorderThickness(float pageScale, float dpiX, float dpiY)
		{
			var borderMargins = Border.GetMargins(pageScale);

			borderLeftThickness = (float)borderMargins.Left / dpiX;
			borderRightThickness = (float)borderMargins.Right / dpiX;
			borderTopThickness = (float)borderMargins.Top / dpiY;
			borderBottomThickness = (float)borderMargins.Bottom / dpiY;
			borderWidthThickness = borderLeftThickness + borderRightThickness;
			borderHeightThickness = borderTopThickness + borderBottomThickness;
		}

		#endregion

		/// <summary>
		/// While null, setters raise nothing; when set, its table's IsLayoutSuspended flag also
		/// holds notifications back.
		/// </summary>
		internal CellSite Site {get; set;}

		#region events
		/// <summary>
		/// Forwards a child's change with this cell as sender and the child's own property name; it
		/// does not check freezeEvents or Site, so nested changes reach listeners even while the
		/// cell's own setters are silenced.
		/// </summary>
		private void OnPropertyChanged(Object sender,PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this,e);
			}
		}
		private void OnDummyPropertyChanged(Object sender,PropertyChangedEventArgs e)
		{
			//Dummy method used when there's no handler for PropertyChanged event in this layer
		}
		#endregion
		#region properties
		/// <summary>
		/// The Align, VAlign, ColSpan, RowSpan and NoWrap setters raise their events with
		/// field-style names ("cellAlign", "cellVAlign", "colSpan", "rowSpan", "nowrap"), and the
		/// other setters use the property name, so listeners matching on names need these exact
		/// strings.
		/// </summary>
		public CellAlignmentTypes Align
		{
			get 
			{
				return this.cellAlign;
			}
			set 
			{
				if (this.cellAlign != value)
				{
					this.cellAlign = value;
					if (!freezeEvents)
					{
						if (PropertyChanged != null && Site != null && !Site.Table.IsLayoutSuspended)
						{
							PropertyChanged(this, new PropertyChangedEventArgs("cellAlign"));
						}
					}
				}
			}
		}

		public CellAlignmentTypes VAlign
		{
			get 
			{
				return this.cellVAlign;
			}
			set 
			{
				if (this.cellVAlign != value)
				{
					this.cellVAlign = value;
					if (!freezeEvents)
					{
						if (PropertyChanged != null && Site != null && !Site.Table.IsLayoutSuspended)
						{
							PropertyChanged(this, new PropertyChangedEventArgs("cellVAlign"));
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike the other setters, this one raises the event even when freezeEvents is true.
		/// </summary>
		public int ColSpan
		{
			get 
			{
				return this.colSpan;
			}
			set 
			{
				if (this.colSpan != value)
				{
					this.colSpan = value;
					if (PropertyChanged != null)
					{
						if (Site != null && !Site.Table.IsLayoutSuspended)
						{
							PropertyChanged(this, new PropertyChangedEventArgs("colSpan"));
						}
					}
				}
			}
		}

		public int RowSpan
		{
			get 
			{
				return this.rowSpan;
			}
			set 
			{
				if (this.rowSpan != value)
				{
					this.rowSpan = value;
					if (!freezeEvents)
					{
						if (PropertyChanged != null && Site != null && !Site.Table.IsLayoutSuspended)
						{
							PropertyChanged(this, new PropertyChangedEventArgs("rowSpan"));
						}
					}
				}
			}
		}
		public CellPadding Padding
		{
			get 
			{
				return this.padding;
			}
			set 
			{
				if (this.padding != value)
				{
					this.padding = value;					
					if (!freezeEvents)
					{
						if (PropertyChanged != null && Site != null && !Site.Table.IsLayoutSuspended)
						{
							PropertyChanged(this, new PropertyChangedEventArgs("Padding"));
						}
					}
				}
			}
		}

		public bool NoWrap
		{
			get 
			{
				return this.nowrap;
			}
			set 
			{
				if (this.nowrap != value)
				{
					this.nowrap = value;					
					if (!freezeEvents)
					{
						if (PropertyChanged != null && Site != null && !Site.Table.IsLayoutSuspended)
						{
							PropertyChanged(this, new PropertyChangedEventArgs("nowrap"));
						}
					}
				}
			}
		}

		public NumericUnit Width
		{
			get 
			{
				return this.width;
			}
			set 
			{
				if (this.width != value)
				{
					this.width = value;					
					if (!freezeEvents)
					{
						if (PropertyChanged != null && Site != null && !Site.Table.IsLayoutSuspended)
						{
							PropertyChanged(this, new PropertyChangedEventArgs("Width"));
						}
					}
				}
			}
		}

		public NumericUnit Height
		{
			get 
			{
				return this.height;
			}
			set 
			{
				if (this.height != value)
				{
					this.height = value;					
					if (!freezeEvents)
					{
						if (PropertyChanged != null && Site != null && !Site.Table.IsLayoutSuspended)
						{
							PropertyChanged(this, new PropertyChangedEventArgs("Height"));
						}
					}
				}
			}
		}

		/// <summary>
		/// The getter creates and subscribes a default border on first read, so reading it alone
		/// changes what Save and WriteXml emit. The setter moves the OnPropertyChanged subscription
		/// from the old border to the new one and accepts null.
		/// </summary>
		public Border Border
		{
			get
			{
				if (border == null)
				{
					border = new Border();
					border.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
				}
				return this.border;
			}
			set 
			{
				if (this.border != value)
				{
					if (this.border != null)
					{
						this.border.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
					}
					this.border = value;	
					if (this.border != null)
					{
						this.border.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
					}
					if (!freezeEvents)
					{
						if (PropertyChanged != null && Site != null && !Site.Table.IsLayoutSuspended)
						{
							PropertyChanged(this, new PropertyChangedEventArgs("Border"));
						}
					}
				}
			}
		}

		[DefaultValue(typeof(Font),"Arial")]
		[Category("Appearance")]
		public Font Font
		{
			get 
			{
				return this.font;
			}
			set 
			{
				if (this.font != value)
				{
					this.font = value;					
					if (!freezeEvents)
					{
						if (PropertyChanged != null && Site != null && !Site.Table.IsLayoutSuspended)
						{
							PropertyChanged(this, new PropertyChangedEventArgs("Font"));
						}
					}
				}
			}
		}

		[DefaultValue(typeof(Color), "Transparent")]
		[Category("Appearance")]
		public System.Drawing.Color BackColor
		{
			get 
			{
				return this.backColor;
			}
			set 
			{
				if (this.backColor != value)
				{
					this.backColor = value;					
					if (!freezeEvents)
					{
						if (PropertyChanged != null && Site != null && !Site.Table.IsLayoutSuspended)
						{
							PropertyChanged(this, new PropertyChangedEventArgs("BackColor"));
						}
					}
				}
			}
		}

		[DefaultValue(typeof(Color), "Black")]
		[Category("Appearance")]
		public System.Drawing.Color ForeColor
		{
			get 
			{
				return this.foreColor;
			}
			set 
			{
				if (this.foreColor != value)
				{
					this.foreColor = value;					
					if (!freezeEvents)
					{
						if (PropertyChanged != null && Site != null && !Site.Table.IsLayoutSuspended)
						{
							PropertyChanged(this, new PropertyChangedEventArgs("ForeColor"));
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the value last computed by calculateBorderThickness, or 0 before it has run.
		/// </summary>
		public float BorderBottomThickness => borderBottomThickness;

	    #endregion
		#region clone function
		/// <summary>
		/// The copy shares the border, width, height and font references and copies the spans and
		/// colors; alignment, nowrap and padding stay at their defaults. The shared objects are not
		/// subscribed to the copy's OnPropertyChanged, so their changes reach only the source's
		/// listeners.
		/// </summary>
		internal TableCellAttributes ShallowClone()
		{
			var c = new TableCellAttributes();
			if (border != null)
			{
				c.border = border;
			}

			c.colSpan = this.colSpan;
			c.rowSpan = this.rowSpan;

			if (this.height != null)
			{
				c.height = this.height;
			}
			if (this.width != null)
			{
				c.width = this.width;
			}

			c.font = this.font;

			c.backColor = this.backColor;
			c.foreColor = this.foreColor;
			// Makes Dispose on the copy drop its width, height and padding without unsubscribing
			// or disposing them.
			c.shallowClone = true;
			return c;
		}

		/// <summary>
		/// Produces an independent copy in which every child object is new and subscribed to the
		/// copy's OnPropertyChanged, so later edits on either side do not affect the other.
		/// </summary>
		internal TableCellAttributes Clone()
		{
			var c = new TableCellAttributes();
			if (border != null)
			{
				c.border = new Border();
				border.CopyTo(c.border);
				c.border.PropertyChanged += new PropertyChangedEventHandler(c.OnPropertyChanged);
			}

			c.cellAlign = this.cellAlign;
			c.cellVAlign = this.cellVAlign;
			c.nowrap = this.nowrap;
			if (this.padding != null)
			{
				// Padding is copied by writing it to a throwaway "cell" element and reading it
				// back into the copy's existing padding, which keeps the subscription made by the
				// constructor.
				var paddingDoc = new XmlDocument();
				var paddingNode = paddingDoc.CreateElement("cell");
				this.padding.WriteXml(paddingNode);
				c.padding.ReadXml(paddingNode);
			}

			c.colSpan = this.colSpan;
			c.rowSpan = this.rowSpan;

			if (this.height != null)
			{
				// The default object made by the constructor is unsubscribed before being
				// replaced, so the discarded object no longer calls into the copy.
				c.height.PropertyChanged -= new PropertyChangedEventHandler(c.OnPropertyChanged);
				c.height = this.height.Clone();
				c.height.PropertyChanged += new PropertyChangedEventHandler(c.OnPropertyChanged);
			}
			if (this.width != null)
			{
				c.width.PropertyChanged -= new PropertyChangedEventHandler(c.OnPropertyChanged);
				c.width = this.width.Clone();
				c.width.PropertyChanged += new PropertyChangedEventHandler(c.OnPropertyChanged);
			}

			// Only name, size and style carry over, so the new font has the default Point unit and
			// GDI charset; for example, a 12-pixel font becomes 12 points.
			c.font = new Font(string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName, font.Size, Font.Style);
			c.backColor = this.backColor;
			c.foreColor = this.foreColor;

			return c;
		}
		#endregion
		#region Load/Save
		/// <summary>
		/// The fixed order is alignments as Int16, spans as Int32, nowrap, width, height, padding,
		/// a border-present flag with the border, back and fore colors as ARGB Int32, then the
		/// font. Load reads in exactly this order, and fileVersion reaches only the padding and
		/// border.
		/// </summary>
		public void Save(BinaryWriter writer, short fileVersion)
		{
			writer.Write((short)this.cellAlign);
			writer.Write((short)this.cellVAlign);
			writer.Write(this.colSpan);
			writer.Write(this.rowSpan);
			writer.Write(this.nowrap);

			this.width.Save(writer);
			this.height.Save(writer);
			this.padding.Save(writer, fileVersion);

			if (border == null)
			{
				writer.Write(false);
			}
			else
			{
				writer.Write(true);
				border.Write(writer, fileVersion);
			}

			writer.Write(this.backColor.ToArgb());
			writer.Write(this.foreColor.ToArgb());

			FontSerializer.WriteFont(this.font, writer);
		}

		/// <summary>
		/// Assigns fields directly, so no PropertyChanged is raised. Width, height and padding load
		/// into their existing objects, and when the border flag is false any existing border is
		/// kept rather than cleared.
		/// </summary>
		public void Load(BinaryReader reader, short fileVersion)
		{
			this.cellAlign = (CellAlignmentTypes)reader.ReadInt16();
			this.cellVAlign = (CellAlignmentTypes)reader.ReadInt16();

			this.colSpan = reader.ReadInt32();
			this.rowSpan = reader.ReadInt32();
			this.nowrap = reader.ReadBoolean();

			this.width.Load(reader);
			this.height.Load(reader);
			this.padding.Load(reader, fileVersion);

			if (reader.ReadBoolean())
			{
				if (border == null)
				{
					border = new Border();
					border.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
				}
				this.Border.Read(reader, fileVersion);
			}

			this.backColor = Color.FromArgb(reader.ReadInt32());
			this.foreColor = Color.FromArgb(reader.ReadInt32());

			this.font = FontSerializer.ReadFont(reader);
		}

		#endregion
		#region XML
		/// <summary>
		/// Always returns true. Border presence is written as BorderNull, and colors equal to
		/// Transparent or Empty are omitted.
		/// </summary>
		internal bool WriteXml(XmlElement cellNode)
		{
			AttributeHelper.WriteInt32Attr(cellNode, "cellAlign", (int)this.cellAlign);
			AttributeHelper.WriteInt32Attr(cellNode, "cellVAlign", (int)this.cellVAlign);
			AttributeHelper.WriteInt32Attr(cellNode, "colSpan", this.colSpan);
			AttributeHelper.WriteInt32Attr(cellNode, "rowSpan", this.rowSpan);


			AttributeHelper.WriteBoolAttr(cellNode, "nowrap", this.nowrap);
			this.width.WriteXml("width", cellNode);
			this.height.WriteXml("height", cellNode);

			this.padding.WriteXml(cellNode);
			if (border == null)
			{
				AttributeHelper.WriteBoolAttr(cellNode, "BorderNull", true);
			}
			else
			{
				AttributeHelper.WriteBoolAttr(cellNode, "BorderNull", false);
				this.Border.WriteXml(cellNode);
			}
			// An omitted color reads back as the ReadXml default, so a ForeColor of Transparent is
			// written as nothing and returns as Black.
			if (this.backColor != Color.Transparent && this.backColor != Color.Empty)
			{
				AttributeHelper.WriteColorAttr2(cellNode, "BackColor", this.backColor);
			}
			if (this.foreColor != Color.Transparent && this.foreColor != Color.Empty)
			{
				AttributeHelper.WriteColorAttr2(cellNode, "ForeColor", this.foreColor);
			}

			if (this.font != null)
			{
				AttributeHelper.WriteFontAttr(cellNode, this.font);
			}

			return true;
		}

		/// <summary>
		/// Assigns fields directly, without raising PropertyChanged; missing colors and an
		/// unreadable font fall back to the same defaults as the field initializers.
		/// </summary>
		internal bool ReadXml(XmlNode cellNode)
		{
			int ival = 0;

			AttributeHelper.ReadInt32(cellNode, "cellAlign", ref ival);
			this.cellAlign = (CellAlignmentTypes)ival;
			AttributeHelper.ReadInt32(cellNode, "cellVAlign", ref ival);
			this.cellVAlign = (CellAlignmentTypes)ival;

			AttributeHelper.ReadInt32(cellNode, "colSpan", ref this.colSpan);
			AttributeHelper.ReadInt32(cellNode, "rowSpan", ref this.rowSpan);

			AttributeHelper.ReadBool(cellNode, "nowrap", ref this.nowrap);
			this.width.ReadXml("width", cellNode);
			this.height.ReadXml("height", cellNode);

			this.padding.ReadXml(cellNode);
			

			bool borderNull = false;

			AttributeHelper.ReadBool(cellNode, "BorderNull", ref borderNull);
			// borderNull starts false, so unless the attribute reads as true a border is created
			// if needed and filled; when it is true, an existing border is kept as it is.
			if (!borderNull)
			{
				if (border == null)
				{
					border = new Border();
					border.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
				}
				border.ReadXml(cellNode);
			}

			int colorValue = 0;
			// A missing BackColor resets to Transparent rather than keeping the current value;
			// ForeColor likewise resets to Black.
			if (AttributeHelper.ReadInt32(cellNode, "BackColor", ref colorValue))
			{
				this.backColor = Color.FromArgb(colorValue);
			}
			else
			{
				this.backColor = Color.Transparent;
			}
			if (AttributeHelper.ReadInt32(cellNode, "ForeColor", ref colorValue))
			{
				this.foreColor = Color.FromArgb(colorValue);
			}
			else
			{
				this.foreColor = Color.Black;
			}

			if (!AttributeHelper.ReadFontAttr(cellNode, ref font))
			{
				this.font = new Font("Arial", 10.0f);
			}

			return true;
		}

		#endregion
	}
}
