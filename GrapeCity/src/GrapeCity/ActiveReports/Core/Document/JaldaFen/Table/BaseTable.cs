using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Core.Document.Utility;
using GrapeCity.ActiveReports.Core.Document.Support;
namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	/// <summary>
	/// Represents a simple table with rows, cells and columns that can contain text. 
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BaseTable : IDisposable, IQuickSerializable
	{
		#region enums
		/// <summary>
		/// Per-layout scratch values, rebuilt by Initialize and CalculateCommonTableValues on every
		/// OnAutoLayout or OnFixedLayout pass. Lengths are in the unit that the Unit.CalculateValue
		/// calls and the border-margin-per-DPI divisions produce, which the property docs call
		/// inches.
		/// </summary>
		private struct LayoutInfo
		{
			#region public members
			/// <summary>
			/// Private visible rows that will actually rendered.
			/// </summary>
			public ArrayList visibleRows;
			/// <summary>
			/// Number of rows in the table.
			/// </summary>
			public int numberOfRows;
			/// <summary>
			/// Number of columns in the whole table.
			/// </summary>
			public int numberOfColumns;
			/// <summary>
			/// Needs to count the cells that spans rows. It will contain the number of rows used to layout cells.
			/// </summary>
			public int numberOfLayoutRows;
			/// <summary>
			/// DPI for X axis.
			/// </summary>
			public float dpiX;
			/// <summary>
			/// DPI for Y axis.
			/// </summary>
			public float dpiY;
			/// <summary>
			/// Page Scale.
			/// </summary>
			public float pageScale;
			/// <summary>
			/// Calculated total table width.
			/// </summary>
			public float tableWidth;
			/// <summary>
			/// Calculated total table height.
			/// </summary>
			public float tableHeight;
			/// <summary>
			/// Left margin of the whole table border.
			/// </summary>
			public float tableBorderLeft;
			/// <summary>
			/// Top margin of the whole table border.
			/// </summary>
			public float tableBorderTop;
			/// <summary>
			/// Right margin of the whole table border.
			/// </summary>
			public float tableBorderRight;
			/// <summary>
			/// Bottom margin of the whole table border.
			/// </summary>
			public float tableBorderBottom;
			/// <summary>
			/// Calculated table border width.
			/// </summary>
			public float tableBorderWidth;
			/// <summary>
			/// Calculated table border height.
			/// </summary>
			public float tableBorderHeight;
			/// <summary>
			/// Calculated cell padding left value.
			/// </summary>
			public float cellPaddingLeft;
			/// <summary>
			/// Calculated cell padding top value.
			/// </summary>
			public float cellPaddingTop;
			/// <summary>
			/// Calculated cell padding right value.
			/// </summary>
			public float cellPaddingRight;
			/// <summary>
			/// Calculated cell padding bottom value.
			/// </summary>
			public float cellPaddingBottom;
			/// <summary>
			/// Calculated cell padding width total value. Left + Right.
			/// </summary>
			public float cellPaddingWidth;
			/// <summary>
			/// Calculated cell padding height total value. Top + Bottom.
			/// </summary>
			public float cellPaddingHeight;
			/// <summary>
			/// Calculated left spacing between cells.
			/// </summary>
			public float cellSpacingLeft;
			/// <summary>
			/// Calculated top spacing between cells.
			/// </summary>
			public float cellSpacingTop;
			/// <summary>
			/// Calculated right spacing between cells.
			/// </summary>
			public float cellSpacingRight;
			/// <summary>
			/// Calculated bottom spacing between cells.
			/// </summary>
			public float cellSpacingBottom;
			/// <summary>
			/// Calculated horizontal spacing between cells.
			/// </summary>
			public float cellSpacingWidth;
			/// <summary>
			/// Calculated vertical spacing between cells.
			/// </summary>
			public float cellSpacingHeight;
			/// <summary>
			/// Minimum height required to render the table expressed as a unique value. Minimum row height.
			/// </summary>
			public float minContentHeightTable;
			#endregion

			#region public methods
			/// <summary>
			/// Resets every field so a new pass never sees sums from the last one.
			/// minContentHeightTable matters most, because CalculateRowAndTableHeight adds to it.
			/// visibleRows is reused and cleared rather than replaced. pageScale starts at 1, not
			/// 0, so it is a neutral factor until a device is known.
			/// </summary>
			public void Initialize()
			{
				this.dpiX = 0;
				this.dpiY = 0;
				this.pageScale = 1;

				if(visibleRows == null)
				{
					visibleRows = new ArrayList();
				}
				else
				{
					visibleRows.Clear();
				}

				numberOfRows = 0;
				numberOfColumns = 0;
				numberOfLayoutRows = 0;

				tableWidth = 0;
				tableHeight = 0;

				tableBorderLeft = 0;
				tableBorderTop = 0;
				tableBorderRight = 0;
				tableBorderBottom = 0;
				tableBorderWidth = 0;
				tableBorderHeight = 0;

				cellPaddingLeft = 0;
				cellPaddingTop = 0;
				cellPaddingRight = 0;
				cellPaddingBottom = 0;
				cellPaddingWidth = 0;
				cellPaddingHeight = 0;

				cellSpacingLeft = 0;
				cellSpacingTop = 0;
				cellSpacingRight = 0;
				cellSpacingBottom = 0;
				cellSpacingWidth = 0;
				cellSpacingHeight = 0;
				
				minContentHeightTable = 0;
			}

			/// <summary>
			/// Must run after InitializeTableLayout and before AssignCellsToColumnsAndRows. Cell
			/// layout reads the DPI, border and padding values set here.
			/// </summary>
			public void CalculateCommonTableValues(DeviceInfo deviceInfo, BaseTable table)
			{
				this.dpiX = deviceInfo.DpiX;
				this.dpiY = deviceInfo.DpiY;
				this.pageScale = deviceInfo.PageScale;

				// Percentage widths resolve against ContainersWidth. That width starts at -1 in
				// the constructor, so a caller must set it before a percentage or Auto width gives
				// a usable result.
				this.tableWidth = table.attributes.Width.CalculateValue(dpiX, table.ContainersWidth);
				// An Auto width takes the whole container width instead of the calculated value.
				if(table.attributes.Width.Type == UnitType.Auto)
				{
					this.tableWidth = table.ContainersWidth;
				}
				// The height is calculated with the X DPI and against ContainersHeight. An Auto
				// height takes the whole container height here, and the layout methods later
				// replace it with the measured content height.
				this.tableHeight = table.attributes.Height.CalculateValue(dpiX, table.ContainersHeight);
				if(table.attributes.Height.Type == UnitType.Auto)
				{
					this.tableHeight = table.ContainersHeight;
				}

				Border.BorderMargins marginsBorder = table.Attributes.Border.GetMargins(deviceInfo.PageScale);
				// Border margins come back in device units for the given page scale. Dividing by
				// DPI turns them into table units. For example, a 2-unit left margin at 96 DPI
				// gives about 0.0208.
				tableBorderLeft = marginsBorder.Left/dpiX;
				tableBorderTop = marginsBorder.Top/dpiY;
				tableBorderRight = marginsBorder.Right/dpiX;
				tableBorderBottom = marginsBorder.Bottom/dpiY;

				tableBorderWidth = (tableBorderLeft + tableBorderRight);
				tableBorderHeight = (tableBorderTop + tableBorderBottom);

				// All four padding sides resolve against the container width with the X DPI, even
				// top and bottom, so a percentage padding is the same fraction of the width on
				// every side.
				this.cellPaddingLeft = table.attributes.CellPadding.Left.CalculateValue(dpiX, table.ContainersWidth);
				this.cellPaddingTop = table.attributes.CellPadding.Top.CalculateValue(dpiX, table.ContainersWidth);
				this.cellPaddingRight = table.attributes.CellPadding.Right.CalculateValue(dpiX, table.ContainersWidth);
				this.cellPaddingBottom = table.attributes.CellPadding.Bottom.CalculateValue(dpiX, table.ContainersWidth);

				this.cellPaddingWidth = (cellPaddingLeft + cellPaddingRight);
				this.cellPaddingHeight = (cellPaddingTop + cellPaddingBottom);

				// Spacing follows the same rule as padding: every side is resolved against the
				// container width.
				this.cellSpacingLeft = table.attributes.CellSpacing.Left.CalculateValue(dpiX, table.ContainersWidth);
				this.cellSpacingTop = table.attributes.CellSpacing.Top.CalculateValue(dpiX, table.ContainersWidth);
				this.cellSpacingRight = table.attributes.CellSpacing.Right.CalculateValue(dpiX, table.ContainersWidth);
				this.cellSpacingBottom = table.attributes.CellSpacing.Bottom.CalculateValue(dpiX, table.ContainersWidth);

				// The sums are kept so each cell does not add left and right, or top and bottom,
				// again.
				this.cellSpacingWidth = (cellSpacingLeft + cellSpacingRight);
				this.cellSpacingHeight = (cellSpacingTop + cellSpacingBottom);
			}

			#endregion
		}
		#endregion

		#region Events
		internal event NotifyHandler BeforeCellCalculateWidth;
		internal event ResetHandler BeforeCellCalculateHeight;
		internal event RefreshHandler BeforeCellSetBounds;

		internal event ElementEventHandler CellAdded;
		internal event ElementChangedHandler CellRemoved;
		internal event NodeEventHandler RowAdded;
		internal event NodeChangedHandler RowRemoved;
		internal event CellEventHandler ColumnAdded;
		internal event CellChangedHandler ColumnRemoved;
		#endregion

		#region Variables
		/// <summary>
		/// The device from the last layout call. OnPropertyChanged reuses it to lay out again when
		/// an attribute changes with no device passed in.
		/// </summary>
		private DeviceInfo lastDeviceInfo;
		private TableAttributes attributes = null; // Defines general table attributes like default height, width, summary, etc.
		private VerticalLineCollection verticalLines = null; // Internal
		private LayoutItemList horizontalLines = null; // Internal
		/// <summary>
		/// Counts layout requests that arrived while layout was suspended. ResumeLayout(DeviceInfo,
		/// bool) only runs a layout when this is above zero, and PerformLayout sets it back to 0
		/// when it finishes.
		/// </summary>
		private int pendingLayout = 0;

		private RowCollection rows = null; // Contains the user-defined table rows.
		private LayoutRowCollection layoutRows = null; // Contains the layout-calculated rows.
		private ColumnCollection columns = null; // Contains the user-defined table columns.
		private LayoutColumnCollection	layoutColumns = null; // Contains the layout-calculated columns.
		private SizeF size = SizeF.Empty; // Actually calculated size by the layout process relative to the container. It excludes any Location offset.
		private LayoutInfo layoutInfo = new LayoutInfo(); // Contains the calculate data to know the table dimensions before OnLayout.

		/// <summary>
		/// The default thickness of a column or row bounds rectangle in the direction it has no
		/// size. Fixed layout also uses it as the smallest width an automatic column can get.
		/// </summary>
		private const float columnDefaultThickness = 0.25f;
		private TableLayoutType tableLayoutType;
		#endregion

		/// <summary>
		/// Orders cells by their starting row. It sorts the cells in each layout column and in each
		/// vertical line's left and right lists, so lines can walk cells from top to bottom.
		/// </summary>
		StartingRowComparer compare = new StartingRowComparer();

		#region Constructor / Destructor

		/// <summary>
		/// Creates a new instance of the <see cref="BaseTable"/> class.
		/// </summary>
		public BaseTable(DeviceInfo deviceInfo)
		{
			// -1 marks the container size as not yet known. A caller must set ContainersWidth and
			// ContainersHeight before percentage or Auto sizes mean anything.
			this.lastDeviceInfo = deviceInfo;
			this.ContainersWidth = -1;
			this.ContainersHeight = -1;
			// FixedWidth is true by default. When the fixed layout runs short of room, this makes
			// it share the width evenly instead of shrinking columns to the default thickness.
			this.FixedWidth = true;
			this.DesignTimeLines = new ArrayList();
			this.BorderLines = new ArrayList();
		}
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private bool disposed;
		/// <summary>
		/// Releases attributes and every line once. The disposed flag makes a second call do
		/// nothing. Rows and columns are not disposed here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!disposed)
				{
					if(attributes != null)
					{
						attributes.Dispose();
						attributes = null;
					}

					if(verticalLines != null)
					{
						verticalLines.ForEach(delegate(VerticalLine vl)
						{
							vl.Dispose();
						});
						verticalLines.Clear();
						verticalLines = null;
					}

					if(horizontalLines != null)
					{
						horizontalLines.ForEach(delegate(HorizontalLine vl)
						{
							vl.Dispose();
						});
						horizontalLines.Clear();
						horizontalLines = null;
					}

					BorderLines?.Clear();
					BorderLines = null;

					DesignTimeLines?.Clear();
					DesignTimeLines = null;

					compare = null;

					disposed = true;
				}
			}
		}
		#endregion

		#region Public Methods
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Base Table\r\n");
			sb.Append(Attributes.ToString());
			sb.Append(Rows.ToString());
			sb.AppendFormat("Vertical Lines\r\n{0}\r\n", VerticalLines);
			sb.AppendFormat("Horizontal Lines\r\n{0}\r\n", HorizontalLines);
			int count = BorderLines.Count;
			sb.AppendFormat("Border Lines\r\nCount: {0}\r\n", count);
			for(int i=0; i<count; i++)
			{
				sb.AppendFormat("\tBorder Line: {0}\r\n", BorderLines[i]);
			}
			return sb.ToString();
		}
		#endregion

		#region Internal properties
		internal Boolean RunTime
		{
			get;set;
		}

		/// <summary>
		/// Suspensions nest. Layout only runs again when every SuspendLayout has a matching resume.
		/// </summary>
		internal Boolean IsLayoutSuspended
		{
			get
			{
				return SuspendLayoutCount > 0;
			}
		}

		internal Int32 SuspendLayoutCount { get; private set; }

		#endregion

		#region Public properties

		/// <summary>
		/// Defines an user-defined object that represents the control instance.
		/// </summary>
		public object Tag
		{
			get;set;
		}

		/// <summary>
		/// A boolean value that determines whether to calculate the outside border or not.
		/// </summary>
		public bool CalculateOutsideBorder
		{
			get;set;
		}

		/// <summary>
		/// Location of the table relative to its container.
		/// </summary>
		public PointF Location
		{
			get;set;
		}

		/// <summary>
		/// Gets the real size of the table calculated in the layout process. This does not include any location.
		/// </summary>
		internal SizeF Size
		{
			get
			{
				return size;
			}
		}

		/// <summary>
		/// Gets the calculated bounds relative to its container.
		/// </summary>
		public RectangleF Bounds
		{
			get
			{
				RectangleF rect = new RectangleF();
				rect.Location = this.Location;
				rect.Size = this.size;
				return rect;
			}
		}

		/// <summary>
		/// Gets the calculated cell left padding in inches.
		/// </summary>
		internal float CellPaddingLeft
		{
			get
			{
				return layoutInfo.cellPaddingLeft;
			}
		}

		/// <summary>
		/// Gets the calculated cell top padding in inches.
		/// </summary>
		internal float CellPaddingTop
		{
			get
			{
				return layoutInfo.cellPaddingTop;
			}
		}

		/// <summary>
		/// Gets the calculated cell right padding in inches.
		/// </summary>
		internal float CellPaddingRight
		{
			get
			{
				return layoutInfo.cellPaddingRight;
			}
		}

		/// <summary>
		/// Gets the calculated cell bottom padding in inches.
		/// </summary>
		internal float CellPaddingBottom
		{
			get
			{
				return layoutInfo.cellPaddingBottom;
			}
		}

		/// <summary>
		/// Gets the calculated cell horizontal padding in inches. Excluding the left and right internal borders.
		/// </summary>
		internal float CellPaddingWidth
		{
			get
			{
				return layoutInfo.cellPaddingWidth;
			}
		}

		/// <summary>
		/// Gets the calculated cell vertical padding in inches. Excluding the top and bottom internal borders.
		/// </summary>
		internal float CellPaddingHeight
		{
			get
			{
				return layoutInfo.cellPaddingHeight;
			}
		}

		/// <summary>
		/// Gets the calculated cell spacing left in inches.
		/// </summary>
		public float CellSpacingLeft
		{
			get
			{
				return layoutInfo.cellSpacingLeft;
			}
		}

		/// <summary>
		/// Gets the calculated cell spacing top in inches.
		/// </summary>
		internal float CellSpacingTop
		{
			get
			{
				return layoutInfo.cellSpacingTop;
			}
		}

		/// <summary>
		/// Gets the calculated cell spacing right in inches.
		/// </summary>
		public float CellSpacingRight
		{
			get
			{
				return layoutInfo.cellSpacingRight;
			}
		}

		/// <summary>
		/// Gets the calculated cell spacing bottom in inches.
		/// </summary>
		public float CellSpacingBottom
		{
			get
			{
				return layoutInfo.cellSpacingBottom;
			}
		}

		/// <summary>
		/// Gets the calculated cell horizontal spacing, excluding the left and right internal borders.
		/// </summary>
		internal float CellSpacingWidth
		{
			get
			{
				return layoutInfo.cellSpacingWidth;
			}
		}

		/// <summary>
		/// Gets the calculated cell vertical spacing, excluding the top and bottom internal borders.
		/// </summary>
		internal float CellSpacingHeight
		{
			get
			{
				return layoutInfo.cellSpacingHeight;
			}
		}

		/// <summary>
		/// Gets and receives the correct width of the container so the table can calculate percentage sizes.
		/// </summary>
		internal float ContainersWidth
		{
			get; set;
		}
		/// <summary>
		/// Gets and receives the correct height of the container so the table can calculate percentage sizes.
		/// </summary>
		internal float ContainersHeight
		{
			get; set;
		}
		/// <summary>
		/// Gets a <see cref="VerticalLineCollection"/> representing the vertical lines that conforms the table.
		/// </summary>
		internal VerticalLineCollection VerticalLines
		{
			get
			{
				if(verticalLines == null)
				{
					// Created on first use with a small starting capacity. InitializeTableLayout
					// replaces or resizes the collection to match the layout.
					verticalLines = new VerticalLineCollection(3);
				}
				return verticalLines;
			}
		}

		/// <summary>
		/// Gets a <see cref="LayoutItemList"/> representing the horizontal lines that conforms the table.
		/// </summary>
		internal LayoutItemList HorizontalLines
		{
			get
			{
				if(horizontalLines == null)
				{
					horizontalLines = new LayoutItemList(3);
				}
				return horizontalLines;
			}
		}

		/// <summary>
		/// Gets an <see cref="LayoutColumns"/> representing the columns that will actually be rendered.
		/// </summary>
		internal LayoutColumnCollection LayoutColumns
		{
			get
			{
				if(layoutColumns == null)
				{
					this.layoutColumns = new LayoutColumnCollection(5);
				}
				return layoutColumns;
			}
		}

		/// <summary>
		/// Gets an <see cref="LayoutRows"/> representing the rows that will actually be rendered.
		/// </summary>
		public LayoutRowCollection LayoutRows
		{
			get
			{
				if(layoutRows == null)
				{
					this.layoutRows = new LayoutRowCollection(5);
				}
				return layoutRows;
			}
		}

		/// <summary>
		/// A boolean value that determines whether the table has a FixedWidth style.
		/// </summary>
		public bool FixedWidth
		{
			get;set;
		}

		/// <summary>
		/// Gets and sets the summary description for the table.
		/// </summary>
		[Category("Data")]
		public string Summary
		{
			get
			{
				return this.Attributes.Summary;
			}
			set
			{
				this.Attributes.Summary = value;
			}
		}

		/// <summary>
		/// Gets and sets the cell padding in inches.
		/// </summary>
		[Category("Data")]
		public float CellPadding
		{
			// Reports the stored value even when the type is Auto, so the getter does not give
			// back the -1 that the setter treats as Auto.
			get
			{
				return this.Attributes.CellPadding.Value;
			}
			set
			{
				// -1 is a sentinel. It switches the padding to Auto and keeps the previous Value.
				// Any other number is stored as inches.
				if(-1==value)
				{
					this.Attributes.CellPadding.Type = UnitType.Auto;
				}
				else
				{
					this.Attributes.CellPadding.Value = value;
					this.Attributes.CellPadding.Type = UnitType.Inches;
				}
			}
		}

		/// <summary>
		/// Gets and sets the cell spacing in inches.
		/// </summary>
		[Category("Data"), DefaultValue(-1)]
		public float CellSpacing
		{
			get
			{
				return this.Attributes.CellSpacing.Value;
			}
			set
			{
				// Same -1 rule as CellPadding. Code elsewhere tests CellSpacing <= 0 to choose
				// between merged shared borders and borders drawn per cell.
				if(-1==value)
				{
					this.Attributes.CellSpacing.Type = UnitType.Auto;
				}
				else
				{
					this.Attributes.CellSpacing.Value = value;
					this.Attributes.CellSpacing.Type = UnitType.Inches;
				}
			}
		}

		/// <summary>
		/// Gets and sets the style of the cell borders.
		/// </summary>
		[Category("Appearance")]
		public Border Rules
		{
			get{return this.Attributes.Rules;}
			set{this.Attributes.Rules = value;}
		}

		/// <summary>
		/// Gets and sets the border style for the entire table.
		/// </summary>
		[Category("Appearance")]
		public Border Border
		{
			get{return this.Attributes.Border;}
			set{this.Attributes.Border = value;}
		}

		public TableLayoutType TableLayout
		{
			get{ return this.tableLayoutType;}
			set{ this.tableLayoutType = value;}
		}
		/// <summary>
		/// Gets a <see cref="TableAttributes"/> object representing the different attributes
		/// that can be applied to the table.
		/// </summary>
		[Category("Appearance")]
		public TableAttributes Attributes
		{
			// Created on first use and subscribed, so that any attribute change causes a new
			// layout.
			get
			{
				if(attributes == null)
				{
					attributes = new TableAttributes(this);
					attributes.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
				}
				return attributes;
			}
			// The handler moves from the old attributes to the new ones, so a replaced object no
			// longer triggers layout. Setting null just unsubscribes.
			set
			{
				if(attributes != null)
				{
					attributes.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
				}
				attributes = value;
				if(attributes != null)
				{
					attributes.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
				}
			}
		}

		/// <summary>
		/// Gets a <see cref="RowCollection"/> representing the collection of rows in a table. 
		/// </summary>
		[Category("Table")]
		public RowCollection Rows
		{
			// A lazily created collection is linked back to this table. An assigned collection
			// only gets the change handler, so the caller must set its Table.
			get
			{
				if( rows == null )
				{
					rows = new RowCollection();
					rows.Table = this;
					rows.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
				}
				return rows;
			}
			set
			{
				if(rows != null)
				{
					rows.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
				}
				rows = value;
				if(rows != null)
				{
					rows.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
				}
			}
		}

		/// <summary>
		/// Gets a <see cref="ColumnCollection"/> representing the collection of columns in a table. 
		/// </summary>
		[Category("Table")]
		public ColumnCollection Columns
		{
			get
			{
				if( columns == null )
				{
					columns = new ColumnCollection();
					columns.Table = this;
					columns.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
				}
				return columns;
			}
			set
			{
				if(columns != null)
				{
					columns.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
				}
				columns = value;
				if(columns != null)
				{
					columns.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
				}
			}
		}

		/// <summary>
		/// Gets an <see cref="ArrayList"/> representing the design time lines that help to draw the 
		/// table borders at design time without taking into account the border thickness.
		/// </summary>
		internal ArrayList DesignTimeLines { get; private set; }
		
		/// <summary>
		/// Gets and sets an <see cref="ArrayList" /> representing the border lines with the 
		/// thickness calculated.
		/// </summary>
		public ArrayList BorderLines
		{
			get; set;
		}

		public ITableRender TableRender
		{
			get;set;
		}
		#endregion

		#region Public Layout Methods

		/// <summary>
		/// Temporarily suspends the layout logic for the table. 
		/// </summary>
		/// <remarks>Use the <see cref="BaseTable.PerformLayout"/> method resume layout logic.</remarks>
		public void SuspendLayout()
		{
			this.SuspendLayoutCount++;
		}

		/// <summary>
		/// Decrements without laying out, and requests that came in meanwhile stay pending.
		/// OnPropertyChanged relies on this to change many row borders and then do a single layout.
		/// </summary>
		public void ResumeLayout()
		{
			this.SuspendLayoutCount--;
		}
		#region OK
		/// <summary>
		/// Resumes usual layout logic and optionally forces an immediate layout of pending layout requests.
		/// </summary>
		/// <param name="deviceInfo">Device Info from the <see cref="IDevice"/> object.</param>
		/// <param name="performLayout"><see langword="true"/> to execute pending layout requests.</param>
		public void ResumeLayout(DeviceInfo deviceInfo, bool performLayout)
		{
			this.lastDeviceInfo = deviceInfo;
			this.SuspendLayoutCount--;
			// "<= 0" still allows a layout if the resumes outnumber the suspensions. Nothing runs
			// unless a request arrived while layout was suspended.
			if(performLayout && this.SuspendLayoutCount <= 0)
			{
				if(this.pendingLayout > 0)
				{
					this.PerformLayout(deviceInfo);
				}
			}
		}
		#endregion

		#region OK
		/// <summary>
		/// Forces the table to perform the layout logic.
		/// </summary>
		/// <param name="deviceInfo">Device Info from the <see cref="IDevice"/> object.</param>
		public void PerformLayout(DeviceInfo deviceInfo)
		{
			this.lastDeviceInfo = deviceInfo;
			// The request is counted before the suspension check, so a call made while suspended
			// is remembered for ResumeLayout.
			this.pendingLayout++;
			if (this.SuspendLayoutCount > 0)
			{
				return;
			}

			// Any TableLayoutType other than these two does no layout, and pendingLayout is still
			// cleared.
			switch(this.tableLayoutType)
			{
				case TableLayoutType.AutoLayout:
					OnAutoLayout(deviceInfo);
					break;
				case TableLayoutType.FixedLayout:
					OnFixedLayout(deviceInfo);
					break;
			}
			this.pendingLayout = 0;
		}
		#endregion
		#endregion

		#region Internal Layout Methods

		/// <summary>
		/// Counts the number of cells in the table rows and returns the biggest value.
		/// </summary>
		/// <returns><see cref="Int32"/> representing the number of columns in the table.</returns>
		internal int CalculateNumberOfColumns()
		{
			// The widest visible row, in grid columns. A cell counts as its ColSpan, so a row with
			// spans 1, 3 and 1 needs 5 columns. Rows spanned from above are not counted, which is
			// why AssignCellsToColumnsAndRows can add columns later.
			int columns = 0;
			int colAux;
			foreach(Row row in this.Rows)
			{
				if(row.Visible)
				{
					colAux = 0;
					foreach(ITableCell cell in row.Cells)
					{
						if(cell.Visible)
						{
							if(1 == cell.Attributes.ColSpan)
							{
								colAux++;
							}
							else
							{
								colAux += cell.Attributes.ColSpan;
							}
						}
					}
					if(colAux>columns)
					{
						columns = colAux;
					}
				}
			}
			return columns;
		}


		/// <summary>
		/// Calculates the number of rows by taking into account the row span of the cells
		/// </summary>
		/// <param name="visibleRows">Rows visible in the table</param>
		/// <returns>number of rows</returns>
		internal int CalculateNumberOfRows(ArrayList visibleRows)
		{
			// The number of grid rows a cell's RowSpan can reach past the last visible row. Two
			// visible rows whose first row holds a cell with RowSpan 3 give 3 layout rows.
			int count = visibleRows.Count;
			int totalRows = 0;
			int lastRow, actualRow=0;
			for(int i=0;i<count; i++)
			{
				Row row = visibleRows[i] as Row;
				if ( row.Visible)
				{
					int nextRow=0;
					if(row.Cells.Count > 0)
					{
						foreach(ITableCell cell in row.Cells)
						{
							if ( cell.Visible )
							{
								// A RowSpan of -1 is taken as 1.
								lastRow = ( cell.Attributes.RowSpan == -1 )?actualRow + 1: actualRow  + cell.Attributes.RowSpan ;
								if(lastRow > nextRow)
								{
									nextRow = lastRow;
								}
							}
						}
					}
					else
					{
						// A row with no cells still takes up one grid row. It uses the list index,
						// not actualRow.
						nextRow = i+1;
					}
					if(nextRow > totalRows)
					{
						totalRows = nextRow;
					}
					actualRow++;
				}
			}
			return totalRows;
		}

		internal object HitTest(float x, float y)
		{
			// Hit-test coordinates are relative to the table, so Location is taken away first. The
			// order of the tests means lines win over the cells they sit beside.
			PointF origin = Point.Empty;
			origin.X = x - Location.X;
			origin.Y = y - Location.Y;

			if(verticalLines!=null)
			{
				foreach(VerticalLine vl in verticalLines)
				{
					RectangleF rcl = vl.Bounds;
					if(rcl.Contains(origin))
						return vl;
				}
			}

			if(horizontalLines!=null)
			{
				foreach(HorizontalLine hl in horizontalLines)
				{
					RectangleF rcl = hl.Bounds;
					if(rcl.Contains(origin))
						return hl;
				}
			}
			
			foreach(Row row in this.Rows)
			{
				foreach(IInternalTableCell cell in row.Cells)
				{
					if(((ITableCell)cell).Visible)
					{
						RectangleF rcl = cell.Bounds;
						if(rcl.Contains(origin))
							return cell;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Save table information to a binary stream.
		/// </summary>
		/// <param name="writer">The BinaryWriter.</param>
		/// <param name="fileVersion">The file version.</param>
		/// <returns><see cref="bool"/> value indicating whether the save method ended successfully or not.</returns>
		internal bool Save(BinaryWriter writer, short fileVersion)
		{
			// Attributes, columns and rows are written in this order. Load and QuickLoad read them
			// back in the same order, so the three must change together. The fields are used
			// directly, so a table whose attributes, columns or rows were never created cannot be
			// saved.
			this.attributes.Save(writer, fileVersion);
			this.columns.Save(writer, fileVersion);
			this.rows.Save(writer, fileVersion);
			return true;
		}
		#region OK
		/// <summary>
		/// Loads a table from a binary stream.
		/// </summary>
		/// <param name="deviceInfo">Device Info</param>
		/// <param name="reader">The BinaryReader containing the information.</param>
		/// <param name="fileVersion">The file version.</param>
		/// <returns><see cref="bool"/> value indicating whether the load method ended successfully or not.</returns>
		internal bool Load(DeviceInfo deviceInfo, BinaryReader reader, short fileVersion, IImageConverterService imageConverterService)
		{
			// Loading attribute and row data fires property changes. Suspending layout collects
			// them into one layout at the end.
			SuspendLayout();
			attributes.Load(reader, fileVersion);
			columns.Load(reader, fileVersion);
			rows.Load(reader, fileVersion, imageConverterService);
			ResumeLayout(deviceInfo, true);
			return true;
		}
		#endregion

		#region OK
		/// <summary>
		/// Save table information to a binary stream.
		/// </summary>
		/// <param name="writer">The BinaryWriter.</param>
		void IQuickSerializable.QuickSave(BinaryWriter writer)
		{
			// QuickSave and QuickLoad both fix the attribute and column format at version 8.
			// Changing one without the other makes the stream unreadable.
			short FileVersion = 8;
			this.attributes.Save(writer, FileVersion);
			this.columns.Save(writer, FileVersion);
			((IQuickSerializable)this.rows).QuickSave(writer);
		}

		/// <summary>
		/// Loads a table from a binary stream.
		/// </summary>
		/// <param name="deviceInfo">Device Info</param>
		/// <param name="reader">The BinaryReader containing the information.</param>
		void IQuickSerializable.QuickLoad(DeviceInfo deviceInfo, BinaryReader reader)
		{
			SuspendLayout();
			short FileVersion = 8;
			attributes.Load(reader, FileVersion);
			columns.Load(reader, FileVersion);
			((IQuickSerializable)rows).QuickLoad(deviceInfo, reader);
			ResumeLayout(deviceInfo, true);
		}
		#endregion

		#region Clone
		/// <summary>
		/// Copies only the computed layout state: size, layout info, and cloned layout rows and
		/// columns. layoutInfo is a struct, so its fields are copied, but its visibleRows list is
		/// shared with the source.
		/// </summary>
		protected void ClonePrivateTo(BaseTable clone)
		{
			clone.size = this.size;
			clone.layoutInfo = this.layoutInfo;
			if(this.layoutColumns != null)
			{
				clone.layoutColumns = (LayoutColumnCollection)layoutColumns.Clone();
			}

			if(this.layoutRows != null)
			{
				clone.layoutRows = (LayoutRowCollection)layoutRows.Clone();
			}
			clone.tableLayoutType = this.tableLayoutType;
		}
		#endregion

		/// <summary>
		/// Writes the values of the instance to a given <code>XmlNode</code>.
		/// </summary>
		/// <param name="controlNode">The XML element where the values will be written.</param>
		/// <returns><see cref="bool"/>Value indicating whether the load method ended successfully or not.</returns>
		internal bool WriteXml(XmlElement controlNode)
		{
			this.attributes.WriteXml(controlNode);
			// Columns are not written to XML, only attributes and a Rows element.
			XmlElement rowsNode =controlNode.OwnerDocument.CreateElement("Rows");
			controlNode.AppendChild(rowsNode);
			this.rows.WriteXml(rowsNode);
			return true;
		}

		/// <summary>
		/// Reads XML nodes to fill the <code>Table</code>.
		/// </summary>
		/// <param name="controlNode">The XML element that will be parsed.</param>
		/// <returns><see cref="bool"/> value that indicates whether the read operation was successful or not.</returns>
		internal bool ReadXml(DeviceInfo deviceInfo, XmlNode controlNode)
		{
			this.Attributes.ReadXml(controlNode);
			// ReadXml expects the Rows element to be the first child of the control node, as
			// WriteXml puts it. A node with other content before it is read as rows.
			XmlNode node = controlNode.FirstChild;
			this.Rows.ReadXml(node);
			PerformLayout(deviceInfo);
			return true;
		}

		/// <summary>
		/// Finds the row that contains this cell.
		/// </summary>
		/// <param name="cell">A <see cref="ITableCell"/> to find.</param>
		/// <returns>The <see cref="Row"/>that contains the cell, <code>null</code> if no row matches.</returns>
		internal Row FindCellRow(ITableCell cell)
		{
			foreach(Row row in this.Rows)
			{
				if(row.Cells.Contains(cell))
				{
					return row;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the row that contains this cell.
		/// </summary>
		/// <param name="cell">A <see cref="ITableCell"/> to find.</param>
		/// <returns>The index of <see cref="Row"/> that contains the cell, <code>-1</code> if no row matches.</returns>
		internal int FindCellRowIndex(ITableCell cell)
		{
			// Searches all rows, visible or not. The result indexes Rows, not the visible or
			// layout rows.
			int count = this.rows.Count;
			for(int i=0; i<count; i++)
			{
				if(this.rows[i].Cells.Contains(cell))
				{
					return i;
				}
			}
			return -1;
		}
		#endregion

		#region Public Event Methods
		/// <summary>
		/// Fires the event <see cref="CellAdded" />.
		/// </summary>
		/// <param name="cell"><see cref="ITableCell" />The added cell.</param>
		internal virtual void OnCellAdded(ITableCell cell)
		{
			if(CellAdded!=null)
			{
				CellAdded(this, new CellEventArgs(cell));
			}
		}

		/// <summary>
		/// Fires the event <see cref="CellRemoved" />.
		/// </summary>
		/// <param name="cell"><see cref="ITableCell" />The removed cell.</param>
		internal virtual void OnCellRemoved(ITableCell cell)
		{
			if(CellRemoved!=null)
			{
				CellRemoved(this, new CellEventArgs(cell));
			}
		}

		/// <summary>
		/// Fires the event <see cref="RowAdded" />.
		/// </summary>
		/// <param name="row"><see cref="Row" />The added row.</param>
		internal virtual void OnRowAdded(Row row)
		{
			if(RowAdded!=null)
			{
				RowAdded(this, new RowEventArgs(row));
			}
		}

		/// <summary>
		/// Fires the event <see cref="RowRemoved" />.
		/// </summary>
		/// <param name="row"><see cref="Row" />The removed row.</param>
		internal virtual void OnRowRemoved(Row row)
		{
			if(RowRemoved!=null)
			{
				RowRemoved(this, new RowEventArgs(row));
			}
		}

		/// <summary>
		/// Fires the event <see cref="ColumnAdded" />.
		/// </summary>
		/// <param name="column"><see cref="Column" />The added column.</param>
		internal virtual void OnColumnAdded(Column column)
		{
			if(ColumnAdded!=null)
			{
				ColumnAdded(this, new ColumnEventArgs(column));
			}
		}

		/// <summary>
		/// Fires the event <see cref="ColumnRemoved" />.
		/// </summary>
		/// <param name="column"><see cref="Column" />The removed column.</param>
		internal virtual void OnColumnRemoved(Column column)
		{
			if(ColumnRemoved!=null)
			{
				ColumnRemoved(this, new ColumnEventArgs(column));
			}
		}
#endregion

		#region Internal Methods - OK
		/// <summary>
		/// Changes only start a layout at design time. A change to the table's Rules is copied onto
		/// every row's border through the property descriptor. Layout stays suspended during the
		/// copy, so the rows' own change events do not each start a layout.
		/// </summary>
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(!RunTime)
			{
				if(sender == attributes.Rules)
				{
					SuspendLayout();
					PropertyDescriptor pd = TypeDescriptor.GetProperties(sender.GetType())[e.PropertyName];
					object value = pd.GetValue(sender);
					foreach(Row row in this.Rows)
					{
						pd.SetValue(row.Attributes.Border, value);
					}
					ResumeLayout();
				}

				if(this.SuspendLayoutCount > 0)
				{
					this.pendingLayout++;
					return;
				}
				PerformLayout(lastDeviceInfo);
			}
		}
		#region OK 
		/// <summary>
		/// Sets each layout row's ActualHeight to its tallest cell and adds those heights into
		/// minContentHeightTable. The return value holds only the vertical spacing total. Cell
		/// widths must already be assigned, because text height depends on the width left after
		/// padding and border.
		/// </summary>
		private float CalculateRowAndTableHeight(DeviceInfo deviceInfo)
		{
			float maxHeight = 0;
			float minHeight = 0;
			float tmp = 0;
			if(BeforeCellCalculateHeight!=null)
			{
				BeforeCellCalculateHeight(this, EventArgs.Empty);
			}

			// The running total starts with one top spacing and ends with another one added after
			// the loop.
			float totalHeight = layoutInfo.cellSpacingTop;
			int visibleRows = this.layoutInfo.visibleRows.Count;
			float actualCellWidth;
			Row row;
			LayoutRow layoutRow;
			ITableCell tableCell;

			// Layout rows can outnumber visible rows when row spans go past the last row. Those
			// extra rows have no Row, so only their cells set their height.
			for(int i=0; i < layoutInfo.numberOfLayoutRows; i++)
			{
				layoutRow = this.layoutRows[i] as LayoutRow;
				if(i < visibleRows)
				{
					row = this.layoutInfo.visibleRows[i] as Row;
					layoutRow.InternalRowInfo = row;
				}
				else
				{
					row = null;
				}

				if(layoutRow.AreThereCellsThatBeginInThisRow)
				{
					totalHeight += layoutInfo.cellSpacingTop;
				}

				if(layoutRow.AreThereCellsThatEndInThisRow)
				{
					totalHeight += layoutInfo.cellSpacingBottom;
				}

				maxHeight = 0;
				IInternalTableCell cell;
				for(int j=0; j<layoutRow.Count; j++)
				{
					cell = layoutRow[j] as IInternalTableCell;
					tableCell = cell as ITableCell;

					if(tableCell.Visible)
					{
						tmp = 0;
						if(tableCell.Attributes.Padding.SameAsWholeTable)
						{
							// The content width is the cell width minus padding and border
							// thickness. For example, a 2.0 cell with 0.1 padding on each side and
							// a 0.02 border gives 1.78.
							actualCellWidth = cell.ActualWidth - this.layoutInfo.cellPaddingWidth - tableCell.Attributes.borderWidthThickness;
						}
						else
						{
							// Per-cell padding resolves against the table width here, while the
							// width pass uses the container width.
							tableCell.Attributes.Padding.CalculateValues(deviceInfo.DpiX, layoutInfo.tableWidth);
							actualCellWidth = cell.ActualWidth - (tableCell.Attributes.Padding.CalculatedLeft + tableCell.Attributes.Padding.CalculatedRight) - tableCell.Attributes.borderWidthThickness;
						}

						minHeight = cell.CalculateHeight(deviceInfo, actualCellWidth);
						if(!tableCell.Attributes.Padding.SameAsWholeTable)
						{
							minHeight += tableCell.Attributes.Padding.CalculatedTop + tableCell.Attributes.Padding.CalculatedBottom;
						}
						else
						{
							minHeight += this.layoutInfo.cellPaddingHeight;
						} 

						minHeight += tableCell.Attributes.borderHeightThickness;

						if(tableCell.Attributes.Height.Type != UnitType.Auto)
						{
							// An explicit cell height is a minimum. Content that needs more room
							// still wins.
							tmp = Math.Max(tableCell.Attributes.Height.CalculateValueY(deviceInfo.DpiY, this.ContainersHeight), minHeight);
						}
						else
						{
							tmp = minHeight;
						}

						// A spanning cell's height is shared across the rows it spans. A 2.0 cell
						// with RowSpan 2 asks each row for 1.0.
						maxHeight = Math.Max(tmp/tableCell.Attributes.RowSpan, maxHeight);
					}
				}

				if(i < visibleRows)
				{
					row = this.layoutInfo.visibleRows[i] as Row;
					if(row.Attributes.Height.Type != UnitType.Auto)
					{
						// An explicit row height only raises the row height, never lowers it below
						// the content.
						maxHeight = Math.Max(row.Attributes.Height.CalculateValueY(deviceInfo.DpiY, this.ContainersHeight), maxHeight);
					}
				}

				layoutRow.ActualHeight = maxHeight;
				layoutInfo.minContentHeightTable += maxHeight;
			}

			totalHeight += layoutInfo.cellSpacingTop;
			return totalHeight;
		}
		#endregion

		internal void ClearLastRow()
		{
			int rows = this.rows.Count;
			for(int i=0; i<rows; i++)
			{
				this.rows[i].LastRowToRender = false;
			}
		}

		/// <summary>
		/// Builds the virtual grid. It places each visible cell into layout columns, layout rows,
		/// and the horizontal and vertical lines around it. Cells must arrive sorted by column
		/// within each row, and every StartingColumn is reset first so earlier layouts do not leak
		/// in.
		/// </summary>
		private void AssignCellsToColumnsAndRows(float pageScale)
		{
			LayoutRow column;
			int maxCells = 0;

			for(int i=0; i<this.layoutInfo.numberOfRows; i++)
			{
				Row row = this.layoutInfo.visibleRows[i] as Row;
				if(row.Visible)
				{
					if(row.Cells.Count > maxCells)
					{
						maxCells = row.Cells.Count;
					}

					// The cells are retrieved already sorted by the column
					for(int j = 0; j<row.Cells.Count; j++)
					{
						IInternalTableCell icell = row.Cells[j] as IInternalTableCell;
						icell.ResetLayoutData();
						ITableCell cell = icell as ITableCell;

						if(cell.Visible)
						{
							cell.Attributes.calculateBorderThickness(pageScale, layoutInfo.dpiX, layoutInfo.dpiY);

							// The exclusive end row. A cell in row 1 with RowSpan 2 covers rows 1
							// and 2, and its lower edge is horizontal line 3.
							int lastRow = i + cell.Attributes.RowSpan;
							int colSpan = cell.Attributes.ColSpan;
							int startCol = 0;

							// We should determine the starting column, by taking into account
							// the ColSpan of the already processed cells.
							// Layout rows contain the rows sorted by column, making this easier.
							column = this.layoutRows[i];
							int rowCount = column.Count;
							// Scans the cells already in this grid row, which include cells
							// spanning down from above. The cell goes into the first gap before an
							// occupied column. Otherwise startCol moves past each occupant.
							for(int k = 0; k<rowCount; k++)
							{
								IInternalTableCell compare = column[k] as IInternalTableCell;
								ITableCell associatedCell = compare as ITableCell;

								if(associatedCell.Visible)
								{
									if(startCol < compare.StartingColumn)
									{
										// A cell already placed in this pass is taken out of the
										// columns it held before it is placed again.
										if(-1 != icell.StartingColumn)
										{
											int end = startCol + cell.Attributes.ColSpan;
											for(int f=startCol; f<end; f++)
											{
												this.layoutColumns[f].Remove(icell);
											}
										}
										icell.StartingColumn = startCol;

										// We have to fix the colspan of the cell if it's overlaping with the next cell
										if(icell.StartingColumn + colSpan > compare.StartingColumn)
										{
											// The cell's ColSpan is cut to fit the gap. This
											// changes the cell's attribute permanently, not just
											// this layout. A span of 3 at column 1 before a cell
											// at column 3 becomes 2.
											cell.Attributes.ColSpan = compare.StartingColumn - startCol;
										}

										// Assign the cell to the columns...
										int colIndex = startCol + cell.Attributes.ColSpan;
										for(int m=startCol; m<colIndex; m++)
										{
											if(m>this.layoutColumns.Count-1)
											{
												// A column is added on demand when a span reaches
												// past the count from CalculateNumberOfColumns, and
												// the count is kept in step.
												this.layoutColumns.Add(new LayoutColumn());
												// The new number of columns will depend on the cells
												// in this particular row. If the row is the longest with cells defined in it
												// then the layoutColumns.Count will be the same as the maxCells in this case.
												// Otherwise, if this is a long row, just add the maximun
												// number of columns from the cells in this row.
												this.layoutInfo.numberOfColumns = this.layoutColumns.Count;
											}

											if(m == startCol)
											{
												icell.StartingColumn = startCol;
												// IsFixedWidth marks a column where a cell starts,
												// and IsResizable one where a cell ends. The width
												// passes add left or right spacing for each mark.
												this.layoutColumns[m].IsFixedWidth = true;
											}

											if(m == colIndex -1)
											{
												this.layoutColumns[m].IsResizable = true;
											}

											this.layoutColumns[m].AddItem(icell);
										}

										// Assign the cell to the appropriate horizontal lines...
										// and vertical lines..
										this.horizontalLines[i].LowerCells.Add(icell);
										// A cell whose span reaches below the last layout row gets
										// no upper-line link.
										if(lastRow < this.layoutInfo.numberOfLayoutRows + 1)
										{
											this.horizontalLines[lastRow].UpperCells.Add(icell);
										}
										this.verticalLines[startCol].RightCells.Add(icell);

										// We have to assign it to the left of the next vertical line if it's not
										// sitting on the boundary of a border
										if(startCol + colSpan >= this.layoutInfo.numberOfColumns + 1)
										{
											break;
										}
										this.verticalLines[startCol+colSpan].LeftCells.Add(icell);
										break;
									}
									else
									{
										startCol = compare.StartingColumn + associatedCell.Attributes.ColSpan;
									}
								}
							}

							// No gap was found among the occupants, so the cell is placed after
							// the last one. Lines are added when this row or column goes past the
							// ones made in InitializeTableLayout.
							if(-1 == icell.StartingColumn)
							{
								// Assign the cell to the columns...
								int colIndex = startCol + cell.Attributes.ColSpan;
								for(int m=startCol; m<colIndex; m++)
								{
									if(m>this.layoutColumns.Count-1)
									{
										this.layoutColumns.Add(new LayoutColumn());
										// The new number of columns will depend on the cells
										// in this particular row. If the row is the longest with cells defined in it
										// then the layoutColumns.Count will be the same as the maxCells in this case.
										// Otherwise, if this is a long row, just add the maximun
										// number of columns from the cells in this row.
										this.layoutInfo.numberOfColumns = this.layoutColumns.Count;
									}

									if(m == startCol)
									{
										icell.StartingColumn = startCol;
										this.layoutColumns[m].IsFixedWidth = true;
									}

									if(m == colIndex -1)
									{
										this.layoutColumns[m].IsResizable = true;
									}

									this.layoutColumns[m].AddItem(icell);
								}

								// Assign the cell to the appropriate horizontal lines...
								// and vertical lines..
								if(i > this.horizontalLines.Count-1)
								{
									this.horizontalLines.Add(new HorizontalLine());
								}
								this.horizontalLines[i].LowerCells.Add(icell);
								if(lastRow < this.layoutInfo.numberOfLayoutRows + 1)
								{
									this.horizontalLines[lastRow].UpperCells.Add(icell);
								}

								// Whenever we had a cell aggregated to an already existing vertical line we
								// won't need to increment the number of columns. The col index in this case would not matter
								// because we are assigning to one that already exist in the HorizontalLine collection
								// or the initial values from the BaseTable.Reset() method.
								if(startCol > this.verticalLines.Count-1)
								{
									this.verticalLines.Add(new VerticalLine());
								}
								this.verticalLines[startCol].RightCells.Add(icell);

								// We have to assign it to the left of the next vertical line if it's not
								// sitting on the boundary of a border
								if(startCol + colSpan < this.layoutInfo.numberOfColumns + 1)
								{
									if(startCol + colSpan > this.verticalLines.Count-1)
									{
										this.verticalLines.Add(new VerticalLine());
									}
									this.verticalLines[startCol+colSpan].LeftCells.Add(icell);
								}
							}

							// Assign the cell to the appropriate layout rows

							icell.StartingRow = i;
							// The cell is added to every layout row it spans. The flags mark where
							// a cell begins and ends, so vertical spacing is added only at those
							// rows.
							for(int r=i; r<lastRow; r++)
							{
								if(!this.layoutRows[r].AreThereCellsThatBeginInThisRow && r == i)
								{
									this.layoutRows[r].AreThereCellsThatBeginInThisRow = true;
								}

								if(!this.layoutRows[r].AreThereCellsThatEndInThisRow && r == lastRow-1)
								{
									this.layoutRows[r].AreThereCellsThatEndInThisRow = true;
								}

								this.layoutRows[r].Add(icell);
							}

							// Reorder the row cells in every row so we can build a virtual matrix
							if(this.layoutRows[i].Count > 1)
							{
								// Keeps the row's cells sorted so the gap search for the next cell
								// sees them in order.
								this.layoutRows[i].Sort();
							}
						}
					}
				}
			}

			// Sort the cells that contain the vertical lines left and right ending
			// if there are cells in the layouts
			int columns = this.layoutInfo.numberOfColumns;
			// Line and column cell lists are sorted top to bottom. GenerateHitTestLines and the
			// border merging take the first and last entries as the line's ends.
			for(int i = 0; i<columns; i++)
			{
				this.layoutColumns[i].Sort(0, this.layoutColumns[i].Count, this.compare);
			}

			int verticalLinesCount = this.verticalLines.Count;
			for(int i=0;i<verticalLinesCount; i++)
			{
				VerticalLine line = this.verticalLines[i];
				line.LeftCells.Sort(0, line.LeftCells.Count, this.compare);
				line.RightCells.Sort(0, line.RightCells.Count, this.compare);
			}

			int horizontalLinesCount = this.horizontalLines.Count;
			for(int i = 0; i<horizontalLinesCount; i++)
			{
				HorizontalLine line = this.horizontalLines[i];
				line.UpperCells.Sort();
				line.LowerCells.Sort();
			}
		}

		/// <summary>
		/// Generates the table lines that will be used for HitTest at runtime
		/// </summary>
		private void GenerateHitTestLines()
		{
			// Keeps a line at least 3 device pixels wide or tall, so it can be hit even when cells
			// touch. That is 0.03125 at 96 DPI.
			float minWidth = 3/layoutInfo.dpiX;
			float minHeight = 3/layoutInfo.dpiY;
			RectangleF bounds;
			PointF location = PointF.Empty;

			float cells = 0;
			VerticalLine tableVerticalLine = null;
			int rows = verticalLines.Count;
			for(int i=0; i<rows; i++)
			{
				VerticalLine vl = verticalLines[i];
				bounds = RectangleF.Empty;

				// Links each line to its neighbours. The bounds span the gap between the cells on
				// either side, from the top of the first cell to the bottom of the last.
				if(tableVerticalLine != null)
				{
					tableVerticalLine.NextLine = vl;
				}
				vl.PrevLine = tableVerticalLine;

				if(vl.LeftCells.Count > 0)
				{
					ITableCell firsttableCell = vl.LeftCells[0] as ITableCell;
					bounds.X = firsttableCell.Bounds.Right;
					bounds.Y = firsttableCell.Bounds.Y;
				}
				else
				{
					// The left edge has no cells on its left, so it starts at x 0, below the top
					// border and spacing.
					location.X = 0;
					location.Y = layoutInfo.tableBorderTop + layoutInfo.cellSpacingTop;
					bounds.Location = location;
				}

				if(vl.RightCells.Count > 0)
				{
					ITableCell firsttableCell = vl.RightCells[0] as ITableCell;
					bounds.Width = Math.Max(firsttableCell.Bounds.X - bounds.X, minWidth);

					ITableCell lasttableCell = vl.RightCells[vl.RightCells.Count-1] as ITableCell;
					bounds.Height = lasttableCell.Bounds.Bottom - bounds.Y;
				}
				else
				{
					bounds.Width = Math.Max((size.Width - bounds.X)/layoutInfo.dpiX, minWidth);

					int cols = vl.LeftCells.Count;
					if(cols > 0)
					{
						ITableCell last = vl.LeftCells[cols-1] as ITableCell;
						cells = last.Bounds.Bottom;
						bounds.Height = cells - bounds.Y;
					}
					else
					{
						bounds.Height = size.Height - this.layoutInfo.tableBorderBottom - this.layoutInfo.cellSpacingBottom - bounds.Y;
					}
				}
				vl.Bounds = bounds;
				tableVerticalLine = vl;
			}

			HorizontalLine tableHorizontalLine = null;
			rows = horizontalLines.Count;
			for(int i=0; i<rows; i++)
			{
				HorizontalLine hl = horizontalLines[i];
				bounds = RectangleF.Empty;

				if(tableHorizontalLine != null)
				{
					tableHorizontalLine.NextLine = hl;
				}
				hl.PrevLine = tableHorizontalLine;

				if(hl.UpperCells.Count > 0)
				{
					ITableCell firsttableCell = hl.UpperCells[0] as ITableCell;
					bounds.X = firsttableCell.Bounds.X;
					bounds.Y = firsttableCell.Bounds.Bottom;
				}
				else
				{
					location.X = layoutInfo.tableBorderLeft + this.CellSpacingLeft;
					// The top edge has no cells above it, so it starts at y 0, after the left
					// border and spacing.
					location.Y = 0;
					bounds.Location = location;
				}

				if(hl.LowerCells.Count > 0)
				{
					ITableCell lasttableCell = hl.LowerCells[hl.LowerCells.Count-1] as ITableCell;
					bounds.Width = lasttableCell.Bounds.Right - bounds.Left;

					ITableCell firsttableCell = hl.LowerCells[0] as ITableCell;
					bounds.Height = Math.Max(firsttableCell.Bounds.Top - bounds.Top, minHeight);
				}
				else
				{
					int cols = hl.UpperCells.Count;
					if(cols > 0)
					{
						ITableCell last = hl.UpperCells[cols-1] as ITableCell;
						cells = last.Bounds.Right;
						bounds.Width = cells - bounds.Left;
					}
					else
					{
						bounds.Width = size.Width - bounds.Left - this.layoutInfo.tableBorderRight + this.CellSpacingRight;
					}
					bounds.Height = Math.Max((size.Height - bounds.Top)/layoutInfo.dpiY, minHeight);
				}
				hl.Bounds = bounds;
				tableHorizontalLine = hl;
			}
		}

		/// <summary>
		/// Creates the lines that will draw the table exterior in designtime. These lines are calculated taking
		/// into account the border line because they do take it into account.
		/// </summary>
		private void GenerateDesignTimeLines()
		{
			// At design time, inner lines are drawn only when the table has no spacing and no
			// left/right (or top/bottom) rules. This keeps cell edges visible when no real border
			// would show them.
			this.DesignTimeLines.Clear();
			PointF location = PointF.Empty;

			int visibleCells, visibleColumns;
			ITableCell cell;

			BorderLine line;
			VerticalLine vLine;
			int cols = this.verticalLines.Count;
			int maxCols = cols -1;
			for(int i=0; i<cols; i++)
			{
				vLine = verticalLines[i];
				if( i != 0 && i != maxCols && CellSpacing <= 0 &&
					attributes.Rules.RightStyle == BorderLineStyle.None &&
					attributes.Rules.LeftStyle == BorderLineStyle.None)
				{
					line = null;
					location = vLine.Bounds.Location;
					float start = location.Y;
					visibleCells = vLine.LeftCells.Count;
					for(visibleColumns = 0; visibleColumns < visibleCells; visibleColumns++)
					{
						cell = vLine.LeftCells[visibleColumns] as ITableCell;

						if(line == null)
						{
							line = new BorderLine();
							line.StartPoint = location;
							line.Thickness = cell.Attributes.borderRightThickness;
							line.Color = attributes.Rules.RightColor;
							line.Style = attributes.Rules.PenStyle(BorderSide.Right);
						}

						// Rounding to 2 decimals lets float sums that differ only by rounding
						// count as touching. A gap ends the current segment and starts a new one.
						if(Math.Round(start, 2) == Math.Round(cell.Bounds.Y, 2))
						{
							start = cell.Bounds.Bottom;
						}
						else
						{
							location.Y = start;
							line.EndPoint = location;
							this.DesignTimeLines.Add( line );
							line = null;
							location.Y = start = cell.Bounds.Top;
						}

						// The last cell that reaches the line's bottom closes a final segment.
						if(Math.Round(cell.Bounds.Bottom, 2) == Math.Round(vLine.Bounds.Bottom, 2))
						{
							if(line == null)
							{
								line = new BorderLine();
								line.StartPoint = location;
								line.Thickness = cell.Attributes.borderTopThickness;
								line.Color = attributes.Rules.TopColor;
								line.Style = attributes.Rules.PenStyle(BorderSide.Top);
							}
							location.Y = cell.Bounds.Bottom;
							line.EndPoint = location;
							this.DesignTimeLines.Add( line );
						}
					}
				}
			}


			HorizontalLine hLine;
			cols = this.horizontalLines.Count;
			maxCols = cols -1;
			for(int i=0; i<cols; i++)
			{
				hLine = horizontalLines[i];
				if( i != 0 && i != maxCols && CellSpacing <= 0 &&
					attributes.Rules.TopStyle == BorderLineStyle.None &&
					attributes.Rules.BottomStyle == BorderLineStyle.None)
				{
					line = null;
					location = hLine.Bounds.Location;
					float start = location.X;
					visibleCells = hLine.UpperCells.Count;
					for(visibleColumns = 0; visibleColumns < visibleCells; visibleColumns++)
					{
						cell = hLine.UpperCells[visibleColumns] as ITableCell;

						if(line == null)
						{
							line = new BorderLine();
							line.StartPoint = location;
							line.Thickness = cell.Attributes.borderTopThickness;
							line.Color = attributes.Rules.TopColor;
							line.Style = attributes.Rules.PenStyle(BorderSide.Top);
						}

						if(Math.Round(start, 2) == Math.Round(cell.Bounds.Left, 2))
						{
							start = cell.Bounds.Right;
						}
						else
						{
							location.X = start;
							line.EndPoint = location;
							this.DesignTimeLines.Add( line );
							line = null;
							location.X = start = cell.Bounds.Left;
						}

						if(Math.Round(cell.Bounds.Right, 2) == Math.Round(hLine.Bounds.Right, 2))
						{
							if(line == null)
							{
								line = new BorderLine();
								line.StartPoint = location;
								line.Thickness = cell.Attributes.borderTopThickness;
								line.Color = attributes.Rules.TopColor;
								line.Style = attributes.Rules.PenStyle(BorderSide.Top);
							}
							location.X = cell.Bounds.Right;
							line.EndPoint = location;
							this.DesignTimeLines.Add ( line );
						}
					}
				}
			}
		}

		/// <summary>
		/// Generates the rectangles that contain the lines to draw the table border taking into account the spacing between cells. It will
		/// only calculate the position and size for border lines, so the margin and thickness is computed before drawing.
		/// <code>outsideBorder</code> determines whether or not to calculate the outside lines.
		/// </summary>
		/// <param name="pageScale">Actual Page Scale.</param>
		private void GenerateBorderLines(float pageScale)
		{
			int rows;
			int visibleCells, visibleColumns;
			BorderLine line = null;
			// Rebuilt on every layout. When spacing is 0 or less, shared inner edges are merged
			// into runs. With spacing, each cell draws its own border at the end.
			this.BorderLines.Clear();
			PointF location = PointF.Empty;
			ITableCell cell, compareCell;

			rows = verticalLines.Count;
			int lastRow = rows-1;
			for(int i=0; i<rows; i++)
			{
				VerticalLine vLine = verticalLines[i];

				// The outer border lines are built only when CalculateOutsideBorder is set. They
				// use the table Bounds, which include Location, while the inner lines use
				// table-relative cell bounds.
				if(i==0)
				{
					if(attributes.Border.LeftStyle != BorderLineStyle.None &&
						CalculateOutsideBorder)
					{
						line = new BorderLine();
						location.X = Bounds.X;
						location.Y = Bounds.Y;
						line.StartPoint = location;
						location.Y = Bounds.Bottom;
						line.EndPoint = location;
						line.Thickness = layoutInfo.tableBorderLeft;
						line.Color = attributes.Border.LeftColor;
						line.Style = attributes.Border.PenStyle(BorderSide.Left);
						this.BorderLines.Add( line );
					}
				}
				else if(i == lastRow)
				{
					if(attributes.Border.RightStyle != BorderLineStyle.None &&
						CalculateOutsideBorder)
					{
						line = new BorderLine();
						location.X = Bounds.Right;
						location.Y = Bounds.Y;
						line.StartPoint = location;
						location.Y = Bounds.Bottom;
						line.EndPoint = location;
						line.Thickness = layoutInfo.tableBorderRight;
						line.Color = attributes.Border.RightColor;
						line.Style = attributes.Border.PenStyle(BorderSide.Right);
						this.BorderLines.Add( line );
					}
				}
				else if(this.CellSpacing <= 0)
				{
					int start = -1;
					int res;
					line = null;
					PointF startPoint = PointF.Empty;
					startPoint.Y = -1;
					startPoint.X = vLine.Bounds.X;
					PointF endPoint = PointF.Empty;
					endPoint.Y = -1;
					endPoint.X = vLine.Bounds.X;
					visibleCells = vLine.LeftCells.Count;
					int linkedCells = vLine.RightCells.Count;
					int index;
					int index2 = 0;

					// Adds the vertical lines to the table
					for(index = 0; index < visibleCells; index++)
					{
						cell = vLine.LeftCells[index] as ITableCell;

						if( cell.Attributes.Border.RightStyle != BorderLineStyle.None )
						{
							startPoint.Y = cell.Bounds.Y;
							endPoint.Y = cell.Bounds.Bottom;
							if(line == null)
							{
								line = new GrapeCity.ActiveReports.Core.Document.Utility.BorderLine();
								line.Color = cell.Attributes.Border.RightColor;
								line.Style = cell.Attributes.Border.PenStyle(BorderSide.Right);
								line.Thickness = cell.Attributes.Border.GetMargins(pageScale).Right / layoutInfo.dpiX;
								line.StartPoint = startPoint;
								line.EndPoint = endPoint;
							}
							else
							{
								if(Math.Round(cell.Bounds.Y, 2) == Math.Round(line.EndPoint.Y, 2))
								{
									line.EndPoint = endPoint;
								}
								else
								{
									// start remembers the index of the first run for this line, so
									// the next pass only looks at runs added for the same line.
									res = this.BorderLines.Add( line );
									if(start == -1)
									{
										start = res;
									}

									line = new GrapeCity.ActiveReports.Core.Document.Utility.BorderLine();
									line.Color = cell.Attributes.Border.RightColor;
									line.Style = cell.Attributes.Border.PenStyle(BorderSide.Right);
									line.Thickness = cell.Attributes.Border.GetMargins(pageScale).Right / layoutInfo.dpiX;
									line.StartPoint = startPoint;
									line.EndPoint = endPoint;
								}
							}
						}
						else if( line != null)
						{
							res = this.BorderLines.Add( line );
							if(start == -1)
							{
								start = res;
							}
							line = null;
						}
					}

					if(line != null)
					{
						res = this.BorderLines.Add( line );
						if(start == -1)
						{
							start = res;
						}
						line = null;
					}

					// Right-hand cells with a left border reuse a run that already covers them or
					// extend one that touches them. Only the first run is checked before a new
					// line is added, because every branch of the loop ends in break.
					int end = this.BorderLines.Count;
					// Adds the already existing vertical lines to the table
					for(index2 = 0; index2 < linkedCells; index2++)
					{
						compareCell = vLine.RightCells[index2] as ITableCell;

						if(compareCell.Attributes.Border.LeftStyle != BorderLineStyle.None && start != -1)
						{
							int pos = start;
							while(pos < end)
							{
								line = this.BorderLines[pos] as GrapeCity.ActiveReports.Core.Document.Utility.BorderLine;
								if(compareCell.Bounds.Y >= line.StartPoint.Y &&
									compareCell.Bounds.Bottom <= line.EndPoint.Y)
								{
									break;
								}

								if(compareCell.Bounds.Bottom == line.StartPoint.Y)
								{
									startPoint.Y = compareCell.Bounds.Y;
									line.StartPoint = startPoint;
									break;
								}

								if(compareCell.Bounds.Y == line.EndPoint.Y)
								{
									endPoint.Y = compareCell.Bounds.Bottom;
									line.EndPoint = endPoint;
									break;
								}

								line = new GrapeCity.ActiveReports.Core.Document.Utility.BorderLine();
								line.Color = compareCell.Attributes.Border.LeftColor;
								line.Style = compareCell.Attributes.Border.PenStyle(BorderSide.Left);
								line.Thickness = compareCell.Attributes.Border.GetMargins(pageScale).Left / layoutInfo.dpiX;

								startPoint.Y = compareCell.Bounds.Y;
								line.StartPoint = startPoint;
								endPoint.Y = compareCell.Bounds.Bottom;
								line.EndPoint = endPoint;

								BorderLines.Add(line);
								break;
							}
						}
					}
				}
			}

			rows = horizontalLines.Count;
			lastRow = rows-1;
			for(int i=0; i<rows; i++)
			{
				HorizontalLine hLine = horizontalLines[i];

				if(i==0)
				{
					if(attributes.Border.TopStyle != BorderLineStyle.None &&
						CalculateOutsideBorder)
					{
						line = new BorderLine();
						location.X = Bounds.X;
						location.Y = Bounds.Y;
						line.StartPoint = location;
						location.X = Bounds.Right;
						line.EndPoint = location;
						line.Thickness = layoutInfo.tableBorderTop;
						line.Style = attributes.Border.PenStyle(BorderSide.Top);
						line.Color = attributes.Border.TopColor;
						this.BorderLines.Add( line );
					}
				}
				else if(i == lastRow)
				{
					if(attributes.Border.BottomStyle != BorderLineStyle.None &&
						CalculateOutsideBorder)
					{
						line = new BorderLine();
						location.X = Bounds.X;
						location.Y = Bounds.Bottom;
						line.StartPoint = location;
						location.X = Bounds.Right;
						line.EndPoint = location;
						line.Thickness = layoutInfo.tableBorderBottom;
						line.Style = attributes.Border.PenStyle(BorderSide.Bottom);
						line.Color = attributes.Border.BottomColor;
						this.BorderLines.Add( line );
					}
				}
				else if(this.CellSpacing <= 0)
				{
					int start = -1;
					int res;
					line = null;
					PointF startPoint = PointF.Empty;
					startPoint.Y = hLine.Bounds.Y;
					startPoint.X = -1;
					PointF endPoint = PointF.Empty;
					endPoint.Y = hLine.Bounds.Y;
					endPoint.X = -1;
					visibleCells = hLine.UpperCells.Count;
					for(visibleColumns = 0; visibleColumns < visibleCells; visibleColumns++)
					{
						cell = hLine.UpperCells[visibleColumns] as ITableCell;

						if( cell.Attributes.Border.BottomStyle != BorderLineStyle.None )
						{
							startPoint.X = cell.Bounds.X;
							endPoint.X = cell.Bounds.Right;
							if(line == null)
							{
								line = new GrapeCity.ActiveReports.Core.Document.Utility.BorderLine();
								line.Color = cell.Attributes.Border.BottomColor;
								line.Style = cell.Attributes.Border.PenStyle(BorderSide.Bottom);
								line.Thickness = cell.Attributes.Border.GetMargins(pageScale).Bottom / layoutInfo.dpiY;
								line.StartPoint = startPoint;
								line.EndPoint = endPoint;
							}
							else
							{
								if(Math.Round(cell.Bounds.X, 2) == Math.Round(line.EndPoint.X, 2))
								{
									line.EndPoint = endPoint;
								}
								else
								{
									res = this.BorderLines.Add( line );
									if(start == -1)
									{
										start = res;
									}

									line = new GrapeCity.ActiveReports.Core.Document.Utility.BorderLine();
									line.Color = cell.Attributes.Border.BottomColor;
									line.Style = cell.Attributes.Border.PenStyle(BorderSide.Bottom);
									line.Thickness = cell.Attributes.Border.GetMargins(pageScale).Bottom / layoutInfo.dpiY;
									line.StartPoint = startPoint;
									line.EndPoint = endPoint;
								}
							}
						}
						else if( line != null)
						{
							res = this.BorderLines.Add( line );
							if(start == -1)
							{
								start = res;
							}
							line = null;
						}
					}

					if(line != null)
					{
						res = this.BorderLines.Add( line );
						if(start == -1)
						{
							start = res;
						}
						line = null;
					}

					int end = this.BorderLines.Count;
					visibleCells = hLine.LowerCells.Count;
					// Adds the already existing horizontal lines to the table
					for(visibleColumns = 0; visibleColumns < visibleCells; visibleColumns++)
					{
						compareCell = hLine.LowerCells[visibleColumns] as ITableCell;

						if(compareCell.Attributes.Border.TopStyle != BorderLineStyle.None && start != -1)
						{
							int pos = start;
							while(pos < end)
							{
								line = this.BorderLines[pos] as GrapeCity.ActiveReports.Core.Document.Utility.BorderLine;
								if(compareCell.Bounds.X >= line.StartPoint.X &&
									compareCell.Bounds.Right <= line.EndPoint.X)
								{
									break;
								}

								if(compareCell.Bounds.Right == line.StartPoint.X)
								{
									startPoint.X = compareCell.Bounds.X;
									line.StartPoint = startPoint;
									break;
								}

								if(compareCell.Bounds.X == line.EndPoint.X)
								{
									endPoint.X = compareCell.Bounds.Right;
									line.EndPoint = endPoint;
									break;
								}

								line = new GrapeCity.ActiveReports.Core.Document.Utility.BorderLine();
								line.Color = compareCell.Attributes.Border.TopColor;
								line.Style = compareCell.Attributes.Border.PenStyle(BorderSide.Top);
								line.Thickness = compareCell.Attributes.Border.GetMargins(pageScale).Top / layoutInfo.dpiX;

								startPoint.X = compareCell.Bounds.X;
								line.StartPoint = startPoint;
								endPoint.X = compareCell.Bounds.Right;
								line.EndPoint = endPoint;

								BorderLines.Add(line);
								break;
							}
						}
					}
				}
			}

			if(this.CellSpacing > 0)
			{
				foreach(Row row in this.rows)
				{
					if(row.Visible)
					{
						foreach (IInternalTableCell icell in row.Cells)
						{
							cell = icell as ITableCell;
							if(cell.Visible && cell.Attributes.Border!=null)
							{
								cell.Attributes.Border.Render(this.BorderLines, cell.Bounds, layoutInfo.dpiX, layoutInfo.dpiY, layoutInfo.pageScale);
							}
						}
					}
				}
			}
		}
		#endregion

		#region Layout Methods - OK
		/// <summary>
		/// Returns false, and no layout happens, when there are no visible columns or rows. The
		/// grid collections are reused when big enough and trimmed and reset otherwise, so earlier
		/// cell links are cleared. There is always one more line than there are columns or layout
		/// rows.
		/// </summary>
		private bool InitializeTableLayout()
		{
			// Calculation of the number of columns
			this.layoutInfo.numberOfColumns = CalculateNumberOfColumns();

			if(layoutInfo.numberOfColumns < 1)
			{
				return false;
			}

			// We need to know how many rows we have and which of them are visible
			Row row;
			int rowCount = this.Rows.Count;
			layoutInfo.visibleRows = new ArrayList(rowCount);
			for(int i=0; i<rowCount; i++)
			{
				row = rows[i];
				if(row.Visible)
				{
					row.LastRowToRender = false;
					layoutInfo.visibleRows.Add(row);
				}
			}

			// Calculation of the number of rows
			this.layoutInfo.numberOfRows = this.layoutInfo.visibleRows.Count;

			if(this.layoutInfo.numberOfRows < 1)
			{
				return false;
			}

			// Layout data initialization
			// Columns
			if(this.layoutColumns ==null || this.layoutInfo.numberOfColumns > this.layoutColumns.Count)
			{
				this.layoutColumns = new LayoutColumnCollection(layoutInfo.numberOfColumns);
				for(int i=0; i<this.layoutInfo.numberOfColumns; i++)
				{
					this.layoutColumns.Add(new LayoutColumn());
				}
			}
			else
			{
				this.layoutColumns.RemoveRange(this.layoutInfo.numberOfColumns, this.layoutColumns.Count - this.layoutInfo.numberOfColumns);
				for(int i=0; i<this.layoutInfo.numberOfColumns; i++)
				{
					this.layoutColumns[i].Reset();
				}
			}

			// Rows
			this.layoutInfo.numberOfLayoutRows = CalculateNumberOfRows(this.layoutInfo.visibleRows);
			if(this.layoutRows ==null || this.layoutInfo.numberOfLayoutRows > this.layoutRows.Count)
			{
				this.layoutRows = new LayoutRowCollection(layoutInfo.numberOfLayoutRows);
				for(int i=0; i<this.layoutInfo.numberOfLayoutRows; i++)
				{
					this.layoutRows.Add(new LayoutRow());
				}
			}
			else
			{
				this.layoutRows.RemoveRange(this.layoutInfo.numberOfLayoutRows, this.layoutRows.Count - this.layoutInfo.numberOfLayoutRows);
				for(int i=0; i<this.layoutInfo.numberOfLayoutRows; i++)
				{
					this.layoutRows[i].Reset();
				}
			}

			// Lines (Vertical and Horizontal)
			if(this.verticalLines == null || (this.layoutInfo.numberOfColumns + 1) > this.verticalLines.Count)
			{
				this.verticalLines = new VerticalLineCollection(layoutInfo.numberOfColumns+1);
				for(int i=0; i<this.layoutInfo.numberOfColumns + 1; i++)
				{
					this.verticalLines.Add(new VerticalLine());
				}
			}
			else
			{
				if(verticalLines.Count > this.layoutInfo.numberOfColumns +1)
				{
					verticalLines.RemoveRange(this.layoutInfo.numberOfColumns + 1,  verticalLines.Count - (this.layoutInfo.numberOfColumns + 1));
				}

				for(int i=0; i<this.layoutInfo.numberOfColumns + 1; i++)
				{
					this.verticalLines[i].Reset();
				}
			}

			if(this.horizontalLines == null || (this.layoutInfo.numberOfLayoutRows + 1) > this.horizontalLines.Count)
			{
				this.horizontalLines = new LayoutItemList(layoutInfo.numberOfLayoutRows+1);
				for(int i=0; i<this.layoutInfo.numberOfLayoutRows + 1; i++)
				{
					this.horizontalLines.Add(new HorizontalLine());
				}
			}
			else
			{
				if(horizontalLines.Count > this.layoutInfo.numberOfLayoutRows +1)
				{
					horizontalLines.RemoveRange(this.layoutInfo.numberOfLayoutRows + 1,  horizontalLines.Count - (this.layoutInfo.numberOfLayoutRows + 1));
				}
				for(int i=0; i<this.layoutInfo.numberOfLayoutRows + 1; i++)
				{
					this.horizontalLines[i].Reset();
				}
			}
			return true;
		}

		/// <summary>
		/// Creates the definitive layout rectangles based on the cells bounds height and width.
		/// </summary>
		private void LayoutCells()
		{
			// Places each cell from the widths and heights already worked out. A cell that already
			// has bounds keeps them, so a cell spanning down is placed only in its first row. The
			// table size comes from the furthest right point and the final y.
			LayoutRow row;
			RectangleF bounds = RectangleF.Empty;
			float maxWidth = 0;
			float x = 0;
			float y = layoutInfo.cellSpacingBottom;
			if(CalculateOutsideBorder)
				y += layoutInfo.tableBorderLeft;

			float totalWidth = 0;
			if(BeforeCellSetBounds != null)
			{
				BeforeCellSetBounds(this, EventArgs.Empty);
			}

			for(int i=0; i<layoutInfo.numberOfLayoutRows; i++)
			{
				x = layoutInfo.cellSpacingRight;
				if(CalculateOutsideBorder)
					x += layoutInfo.tableBorderLeft;
				y += layoutInfo.cellSpacingTop;

				row = this.layoutRows[i];
				IInternalTableCell cell;
				for(int j=0; j < row.Count; j++)
				{
					cell = row[j] as IInternalTableCell;
					if(((ITableCell)cell).Visible)
					{
						x += layoutInfo.cellSpacingLeft;
						if(cell.Bounds.IsEmpty)
						{
							bounds = RectangleF.Empty;
							bounds.X = x;
							bounds.Y = y;
							bounds.Width = cell.ActualWidth;
							bounds.Height = cell.ActualHeight;
							cell.Bounds = bounds;

							if(bounds.Right > totalWidth)
								totalWidth = bounds.Right;
						}
						// x moves past cells whose bounds were kept too, so later cells in the row
						// still line up.
						x += cell.Bounds.Width + layoutInfo.cellSpacingRight;

						if(x > maxWidth)
						{
							maxWidth = x;
						}
					}
				}
				y += layoutRows[i].ActualHeight + layoutInfo.cellSpacingBottom;
			}

			if(CalculateOutsideBorder)
			{ 
				maxWidth += layoutInfo.tableBorderRight;
				y += layoutInfo.tableBorderBottom;
			}

			size = SizeF.Empty;
			size.Width = maxWidth + this.layoutInfo.cellSpacingLeft;
			size.Height = y + this.layoutInfo.cellSpacingTop;
		}

		/// <summary>
		/// Provides an estimated calculation of the rows bounds
		/// </summary>
		private void CalculateRowBounds()
		{
			// Rough row rectangles, one per visible row, that follow the same spacing rules as the
			// height pass.
			RectangleF rect = System.Drawing.RectangleF.Empty;
			rect.Width = columnDefaultThickness;

			if(CalculateOutsideBorder)
				rect.Y += layoutInfo.tableBorderTop;

			rect.Y += layoutInfo.cellSpacingBottom;
			LayoutRow rowAux;
			
			for(int i=0; i<layoutInfo.numberOfRows; i++)
			{
				rowAux = this.layoutRows[i];
				if(rowAux.AreThereCellsThatBeginInThisRow)
				{
					rect.Y += layoutInfo.cellSpacingTop;
				}
				rect.Height = rowAux.ActualHeight;
				rowAux.InternalBounds = rect;
				rect.Y += rowAux.ActualHeight;

				if(rowAux.AreThereCellsThatEndInThisRow)
				{
					rect.Y += layoutInfo.cellSpacingBottom;
				}
			}
		}

		/// <summary>
		/// Contains the heuristic algorithm to calculate resizeable table layout/ Memory-based method.
		/// </summary>
		/// <param name="deviceInfo">Device Info from the <see cref="IDevice"/> object.</param>
		protected void OnAutoLayout(DeviceInfo deviceInfo)
		{
			// The auto layout sizes columns between their content minimum and maximum in the style
			// of HTML tables. Any exception leaves the earlier layout results as they are.
			try
			{
				layoutInfo.Initialize();

				// Layout initialization

                if(!InitializeTableLayout())
                    return;

                layoutInfo.CalculateCommonTableValues(deviceInfo, this);
                
				// Matrix generation
				AssignCellsToColumnsAndRows(deviceInfo.PageScale);

				// Layout calculations

				// 1 - Estimate the columns MinimumWidth and MaximumWidth ignoring any SPAN value greater than 1.
				// Trying to predict the table layout we are going to initialize the MinColWidth and MaxColWidth as the appropriate size.
				if(BeforeCellCalculateWidth!=null)
				{
					BeforeCellCalculateWidth(this, EventArgs.Empty);
				}

				float actualMaxCellWidth = 0;
				float cell_minWidth = 0, cell_maxWidth = 0, min = 0, max = 0, cellWidth = 0, maxWidth = 0, minWidth = 0;
				int rows=layoutInfo.numberOfRows;
				Row row;
				for(int i=0;i<rows;i++)
				{
					row = layoutInfo.visibleRows[i] as Row;
					if(row.Visible)
					{
						foreach(IInternalTableCell cell in row.Cells)
						{
							ITableCell tableCell = cell as ITableCell;
							if(tableCell.Visible)
							{
								// the 3 important values in order to predict the final width of the table is
								// the Minimum Width of the table's width
								cell_minWidth = cell.CalculateMinWidth(deviceInfo, false) + tableCell.Attributes.borderWidthThickness;

								// the Maximum width of each individual cell
								cell_maxWidth = cell.CalculateMaxWidth(deviceInfo, false) + tableCell.Attributes.borderWidthThickness;

								// the width specified in the HTML.
								if(!tableCell.Attributes.Padding.SameAsWholeTable)
								{
									tableCell.Attributes.Padding.CalculateValues(deviceInfo.DpiX, this.ContainersWidth);
									actualMaxCellWidth = tableCell.Attributes.Padding.CalculatedLeft + tableCell.Attributes.Padding.CalculatedRight;
									cell_minWidth += actualMaxCellWidth;
									cell_maxWidth += actualMaxCellWidth;
								}
								else
								{
									cell_minWidth += layoutInfo.cellPaddingWidth;
									cell_maxWidth += layoutInfo.cellPaddingWidth;
								}

								if(tableCell.Attributes.Width.Type != UnitType.Auto)
								{
									cellWidth = tableCell.Attributes.Width.CalculateValue(deviceInfo.DpiX, this.ContainersWidth);

									// An explicit cell width only raises the content minimum and
									// maximum, never lowers them.
									minWidth = Math.Max(cell_minWidth, cellWidth);
									maxWidth = Math.Max(cell_maxWidth, cellWidth);
								}
								else
								{
									minWidth = cell_minWidth;
									maxWidth = cell_maxWidth;
								}

								// It's good to remember that this is only the usual approach for a predictive layout
								// assigning width values for cells that have ColSpan = 1. Column width also respects
								// the actual Column.Width value but in the layout process it will re-adjust, including
								// the table width itself, instead of growing everything exponentially.
								cell.MinWidth = minWidth;
								cell.MaxWidth = maxWidth;
							}
						}
					}
				}

				// Estimation of the final width of the table and column
				int estimatedColumns = layoutColumns.Count;
				int columnValues = this.Columns.Count;
				float cellWidthValue = 0;
				float rowSpan_minWidth = 0;
				float rowSpan_maxWidth = 0;
				LayoutColumn column;
				int cellIndex;
				LayoutRow layRow;
				for(cellIndex=0; cellIndex<estimatedColumns; cellIndex++)
				{
					column = layoutColumns[cellIndex];
					Column userColumn;
					if(cellIndex<columnValues)
					{
						userColumn = this.columns[cellIndex];
					}
					else
					{
						userColumn = null;
					}
					min = 0;
					max = 0;
					// An explicit user column width is the starting minimum. Single-column cells
					// can only raise it.
					if(userColumn != null && userColumn.Attributes.Width.Type != UnitType.Auto)
					{
						min = userColumn.Attributes.Width.CalculateValue(deviceInfo.DpiX, this.ContainersWidth);
					}

					foreach(IInternalTableCell iCell in column)
					{
						ITableCell cell = iCell as ITableCell;
						// Spanning cells are skipped here and spread over their columns in the
						// next pass.
						if(cell.Visible && cell.Attributes.ColSpan <= 1)
						{
							min = Math.Max(iCell.MinWidth, min);
							max = Math.Max(iCell.MaxWidth, max);
						}
					}
					column.MinWidth = min;
					column.MaxWidth = max;
				}

				// Estimate the inter-SPAN values so we control the table width growing
				int startColumn=0, endColumn=0;
				cellWidthValue = 0;
				rowSpan_minWidth = 0;
				rowSpan_maxWidth = 0;
				for(int i=0; i<layoutInfo.numberOfLayoutRows; i++)
				{
					layRow = this.layoutRows[i];
					foreach(IInternalTableCell iCell in layRow)
					{
						ITableCell cell = iCell as ITableCell;
						if(cell.Visible && cell.Attributes.ColSpan>=2)
						{
							startColumn = iCell.StartingColumn;
							endColumn = startColumn + cell.Attributes.ColSpan;
							rowSpan_minWidth = 0;
							rowSpan_maxWidth = 0;
							for(cellIndex=startColumn; cellIndex<endColumn; cellIndex++)
							{
								column = layoutColumns[cellIndex];
								rowSpan_minWidth += column.MinWidth;
								rowSpan_maxWidth += column.MaxWidth;
							}

							// First metric. min width comparision
							if( iCell.MinWidth > rowSpan_minWidth)
							{
								// The extra width a spanning cell needs is split evenly. A 3.0
								// cell over two columns summing to 2.0 adds 0.5 to each.
								cellWidthValue = (iCell.MinWidth - rowSpan_minWidth)/cell.Attributes.ColSpan;
								for(cellIndex=startColumn; cellIndex<endColumn; cellIndex++)
								{
									column = layoutColumns[cellIndex];
									column.MinWidth += cellWidthValue;
								}
							}

							// second metric. Max width
							if( iCell.MaxWidth > rowSpan_maxWidth)
							{
								cellWidthValue = (iCell.MaxWidth - rowSpan_maxWidth)/cell.Attributes.ColSpan;
								for(cellIndex=startColumn; cellIndex<endColumn; cellIndex++)
								{
									column = layoutColumns[cellIndex];
									column.MaxWidth += cellWidthValue;
								}
							}
						}
					} 
				}

				// Determination of the definitible size of the table.
				float inter_minWidthColumns=0, inter_maxWidthColumns=0;
				// Non-content width: spacing and border for each column where a cell starts or
				// ends, plus the outer spacing.
				float inter_tableWidth = layoutInfo.cellSpacingRight + layoutInfo.tableBorderRight;
				for(cellIndex=0; cellIndex<layoutInfo.numberOfColumns; cellIndex++)
				{
					column = layoutColumns[cellIndex];
					if(column.IsFixedWidth)
					{
						inter_tableWidth += layoutInfo.cellSpacingLeft + layoutInfo.tableBorderLeft;
					}
					if(column.IsResizable)
					{
						inter_tableWidth += layoutInfo.cellSpacingRight + layoutInfo.tableBorderRight;
					}

					inter_minWidthColumns += column.MinWidth;
					inter_maxWidthColumns += column.MaxWidth;
				}
				inter_tableWidth += layoutInfo.cellSpacingWidth;

				if(attributes.Width.Type != UnitType.Auto)
				{
					Math.Max(layoutInfo.tableWidth, inter_minWidthColumns + inter_tableWidth);
					if(layoutInfo.tableWidth > inter_minWidthColumns + inter_tableWidth)
					{
						// Room left over is shared evenly on top of each minimum. A 6.0 table with
						// 4.0 minimums and 1.0 of spacing gives 0.5 each to two columns.
						cellWidthValue = (layoutInfo.tableWidth - (inter_minWidthColumns + inter_tableWidth))/layoutInfo.numberOfColumns;
						for(cellIndex=0; cellIndex<layoutInfo.numberOfColumns; cellIndex++)
						{
							column = layoutColumns[cellIndex];
							column.ActualWidth = column.MinWidth + cellWidthValue;
						}
					}
					else
					{
						for(cellIndex=0; cellIndex<layoutInfo.numberOfColumns; cellIndex++)
						{
							column = layoutColumns[cellIndex];
							column.ActualWidth = column.MinWidth;
						}
					}
				}
				else if(inter_maxWidthColumns + inter_tableWidth < ContainersWidth)
				{
					for(cellIndex=0; cellIndex<layoutInfo.numberOfColumns; cellIndex++)
					{
						column = layoutColumns[cellIndex];
						column.ActualWidth = column.MaxWidth;
					}
				}
				else
				{
					Math.Max(ContainersWidth, inter_minWidthColumns + inter_tableWidth);
					if(ContainersWidth > inter_minWidthColumns + inter_tableWidth)
					{
						cellWidthValue = (ContainersWidth - (inter_minWidthColumns + inter_tableWidth))/layoutInfo.numberOfColumns;
						for(cellIndex=0; cellIndex<layoutInfo.numberOfColumns; cellIndex++)
						{
							column = layoutColumns[cellIndex];
							column.ActualWidth = column.MinWidth + cellWidthValue;
						}
					}
					else
					{
						for(cellIndex=0; cellIndex<layoutInfo.numberOfColumns; cellIndex++)
						{
							column = layoutColumns[cellIndex];
							column.ActualWidth = column.MinWidth;
						}
					}
				}

				// Once we know the table total size let's convert the column width in our default cordinate system lines with
				// the aproximative position
				RectangleF columnBounds = RectangleF.Empty;
				columnBounds.Height = columnDefaultThickness;
				if(CalculateOutsideBorder)
					columnBounds.X += layoutInfo.tableBorderLeft;

				// Column rectangles are placed left to right, with spacing added before each
				// column where a cell starts.
				for(cellIndex=0; cellIndex<layoutInfo.numberOfColumns; cellIndex++)
				{
					column = layoutColumns[cellIndex];
					columnBounds.Width = column.ActualWidth;
					if(column.IsFixedWidth)
					{
						columnBounds.X += layoutInfo.cellSpacingWidth;
					}
					column.InternalBounds = columnBounds;
					columnBounds.X += column.ActualWidth;
				}

				// Assign Cell Widths
				for(int i=0;i<layoutInfo.numberOfRows; i++)
				{
					cellIndex = 0;
					layRow = this.layoutRows[i];
					foreach(IInternalTableCell cell in layRow)
					{
						// Only cells without a width get one, so a spanning cell is filled once.
						// Spacing is added between the columns it crosses.
						if(0==cell.ActualWidth)
						{
							ITableCell tableCell = cell as ITableCell;
							if(tableCell.Visible)
							{
								float actualCellWidth=0;
								int end = cell.StartingColumn + tableCell.Attributes.ColSpan;
								for(int j = cell.StartingColumn; j<end; j++)
								{
									actualCellWidth += layoutColumns[j].ActualWidth;
									if(j != end-1 && layoutColumns[j].IsResizable)
									{
										actualCellWidth += layoutInfo.cellSpacingWidth;
									}
								}
								cell.ActualWidth = actualCellWidth;
							}
						}
					}
				}

				// Setting rows bounds
				// We have to calculate the minimum Height of every cell taking on account the
				// values supplied in the HTML declarations or the programatically way. This values
				// determine the row height in the virtual matrix:
				float totalHeight = CalculateRowAndTableHeight(deviceInfo);

				// An Auto height becomes the sum of the row contents. An explicit height taller
				// than that is shared across the rows.
				if(attributes.Height.Type == UnitType.Auto)
				{ // once calculated the minimum height it's consumed
					layoutInfo.tableHeight = layoutInfo.minContentHeightTable;
				}
				else
				{
					float totalHeightAux = attributes.Height.CalculateValueY(deviceInfo.DpiY, this.ContainersHeight);
					if(totalHeightAux > layoutInfo.minContentHeightTable + totalHeight)
					{
						cellWidthValue = (totalHeightAux - layoutInfo.minContentHeightTable - totalHeight)/layoutInfo.numberOfRows;
						for(int i=0; i<layoutInfo.numberOfRows; i++)
						{
							layRow = this.layoutRows[i];
							layRow.ActualHeight += cellWidthValue;
						}
					}
				}

				// Update spans in the final height
				CalculateRowBounds();
				for(int i=0;i<layoutInfo.numberOfRows; i++)
				{
					cellIndex = 0;
					layRow = this.layoutRows[i];
					foreach(IInternalTableCell cell in layRow)
					{
						ITableCell tableCell = cell as ITableCell;
						if(tableCell.Visible && 0 == cell.ActualHeight)
						{
							float cellWidthAux = 0;
							cellIndex = cell.StartingRow;
							// A spanning cell's height is its rows' heights plus inner spacing
							// where cells end. RowSpan -1 counts as one row.
							int lastRow = tableCell.Attributes.RowSpan == -1? cellIndex + 1: cellIndex + tableCell.Attributes.RowSpan;
							for(; cellIndex<lastRow; cellIndex++)
							{
								cellWidthAux += layoutRows[cellIndex].ActualHeight;
								if(tableCell.Attributes.RowSpan > 1 && cellIndex != lastRow-1
									&& layoutRows[cellIndex].AreThereCellsThatEndInThisRow)
								{
									cellWidthAux += layoutInfo.cellSpacingHeight;
								}
							}
							cell.ActualHeight = cellWidthAux;
						}
					}
				}

				// Setting Layout Rectangles to Cells
				LayoutCells();

				// Adds the lines to HitTest
				if(!RunTime || CellSpacing <= 0)
				{
					GenerateHitTestLines();
				}

				// Adds the lines to design time if border spacing is equal to zero, because then it 
				// has to mimic the border behaviour. It also only draws them at design-time
				if(!RunTime)
				{
					GenerateDesignTimeLines();
				}

				// Draw the borders
				GenerateBorderLines(deviceInfo.PageScale);
			}
			catch(Exception)
			{
			}
		}
		
		/// <summary>
		/// Forces the table to perform the layout logic by taking into account fixed widths. All the table cells will have
		/// the same width. (table.Width/table.Columns.Count). Memory-based method.
		/// </summary>
		/// <param name="deviceInfo">Device Info from the <see cref="IDevice"/> object.</param>
		protected void OnFixedLayout(DeviceInfo deviceInfo)
		{

            // The fixed layout takes column widths from explicit column widths, or else from
            // explicit widths of cells in the first visible row. Remaining room is shared among
            // the other columns. Exceptions are swallowed as in the auto layout.
            try
            {
                layoutInfo.Initialize();

                // Layout initialization

                if (!InitializeTableLayout())
                    return;

                layoutInfo.CalculateCommonTableValues(deviceInfo, this);

                // Layout calculations

                // Matrix generation
                AssignCellsToColumnsAndRows(deviceInfo.PageScale);

                // Estimation of the final width of the table and column
                int cellIndex;
                LayoutColumn layCol;
                LayoutRow layRow;
                int userColumnCount = Columns.Count;

                int setColumns = 0;
                float totalColumns = 0;

                for (cellIndex = 0; cellIndex < layoutInfo.numberOfColumns; cellIndex++)
				{
                    layCol = layoutColumns[cellIndex];
                    Column userColumn;
                    if (cellIndex < userColumnCount)
					{
                        userColumn = this.columns[cellIndex];
                        layCol.InternalColumnInfo = userColumn;
                    }
                    else
					{
                        userColumn = null;
                    }

                    if (userColumn != null && userColumn.Attributes.Width.Type != UnitType.Auto)
					{
                        layCol.MaxWidth = layCol.MinWidth = userColumn.Attributes.Width.CalculateValue(deviceInfo.DpiX, this.ContainersWidth);
						// The width is going to be the one for the column itself.
                        setColumns++;
                        totalColumns += layCol.MaxWidth;
					}
                    else
					{
                        // Only the first visible row supplies cell widths. A spanning cell's width
                        // is split evenly, so 3.0 over 3 columns sets 1.0 each.
                        Row row = layoutInfo.visibleRows[0] as Row;
                        int rowCellCount = row.Cells.Count;
                        for (int i = 0; i < rowCellCount; i++)
						{
                            IInternalTableCell iCell = row.Cells[i] as IInternalTableCell;
                            ITableCell tableCell = iCell as ITableCell;
                            if (tableCell.Visible && cellIndex >= iCell.StartingColumn && cellIndex < iCell.StartingColumn + tableCell.Attributes.ColSpan &&
                                tableCell.Attributes.Width.Type != UnitType.Auto)
							{
								// The width here is calculated on the whole span and then divided into the ColSpan amount.
                                layCol.MaxWidth = layCol.MinWidth = tableCell.Attributes.Width.CalculateValue(deviceInfo.DpiX, this.ContainersWidth) / tableCell.Attributes.ColSpan;
                                setColumns++;
                                totalColumns += layCol.MaxWidth;
                                break;
                            }
						}

					}
				}

                // Determination of the definitible size of the table.
                float inter_tableWidth = layoutInfo.cellSpacingRight;

                for (cellIndex = 0; cellIndex < layoutInfo.numberOfColumns; cellIndex++)
                {
                    layCol = layoutColumns[cellIndex];

                    if (layCol.IsFixedWidth)
                    {
                        inter_tableWidth += layoutInfo.cellSpacingLeft;
                    }
                    if (layCol.IsResizable)
                    {
                        inter_tableWidth += layoutInfo.cellSpacingRight;
                    }
                }

                // Outer spacing is counted on both sides, plus the border when the outside border
                // is calculated.
                inter_tableWidth += layoutInfo.cellSpacingLeft;

                if (CalculateOutsideBorder)
                    inter_tableWidth += layoutInfo.tableBorderWidth;

                // Set available widths for the columns
                float columnWidth = 0;
                float columnDefThickness = columnDefaultThickness;
                float availableWidth = layoutInfo.tableWidth - inter_tableWidth - totalColumns;
                int calculateColumns = layoutInfo.numberOfColumns - setColumns;

                // When the room left, rounded to 2 decimals, cannot give each automatic column the
                // 0.25 default thickness, the table shrinks instead. With FixedWidth, all columns
                // share the width evenly: 5.0 minus 1.0 of spacing over 4 columns is 1.0 each.
                if (Math.Round(availableWidth, 2) - calculateColumns * columnDefThickness < 0)
                {
                    if (this.FixedWidth)
					{
                        columnWidth = (layoutInfo.tableWidth - inter_tableWidth) / layoutInfo.numberOfColumns;
                        for (cellIndex = 0; cellIndex < layoutInfo.numberOfColumns; cellIndex++)
						{
                            layCol = layoutColumns[cellIndex];
                            layCol.ActualWidth = layCol.MinWidth = layCol.MaxWidth = columnWidth;
						}
					}
                    else
					{
                        for (cellIndex = 0; cellIndex < layoutInfo.numberOfColumns; cellIndex++)
						{
                            layCol = layoutColumns[cellIndex];
                            if (!layCol.IsWidthSet)
							{
                                layCol.ActualWidth = layCol.MinWidth = layCol.MaxWidth = columnDefThickness;
							}
                            else
							{
                                layCol.ActualWidth = layCol.MinWidth;
							}
						}
					}
				}
                else if (calculateColumns > 0)
                {
                    // There is room for column calculation
                    float columnWidthAux = availableWidth / calculateColumns;
                    for (cellIndex = 0; cellIndex < layoutInfo.numberOfColumns; cellIndex++)
					{
                        layCol = layoutColumns[cellIndex];

                        // That means we have to adjust them to the final width.
                        if (!layCol.IsWidthSet)
						{
                            layCol.MinWidth = layCol.MaxWidth = columnWidthAux;
						}
                        layCol.ActualWidth = layCol.MinWidth;
					}
				}
                else
				{
                    // Expand also all the already calculated columns with absolute values
                    // to set the correct width
                    float columnWidthAux = availableWidth / layoutInfo.numberOfColumns;
                    for (cellIndex = 0; cellIndex < layoutInfo.numberOfColumns; cellIndex++)
					{
                        layCol = layoutColumns[cellIndex];

                        // That means we have to adjust them to the final width.
                        layCol.MinWidth += columnWidthAux;
                        layCol.MaxWidth += columnWidthAux;
                        layCol.ActualWidth = layCol.MinWidth;
					}
				}

                // Once we know the table total size let's convert the column width in our default cordinate system lines with
                // the aproximative position
                float spacingWidth = layoutInfo.cellSpacingWidth;
                RectangleF columnBounds = RectangleF.Empty;
                columnBounds.X = 0;
                columnBounds.Height = columnDefaultThickness; // Column has no height
                if (CalculateOutsideBorder)
                    columnBounds.X += layoutInfo.tableBorderLeft;

                for (cellIndex = 0; cellIndex < layoutInfo.numberOfColumns; cellIndex++)
				{
                    layCol = layoutColumns[cellIndex];
                    columnBounds.Width = layCol.ActualWidth;

                    if (layCol.IsFixedWidth)
                        columnBounds.X += spacingWidth;

                    layCol.InternalBounds = columnBounds;
                    columnBounds.X += layCol.ActualWidth;
				}

                // Assign Cell Actual Widths
                for (cellIndex = 0; cellIndex < layoutInfo.numberOfRows; cellIndex++)
				{
                    layRow = layoutRows[cellIndex];
                    int rowCellCount = layRow.Count;
                    for (int i = 0; i < rowCellCount; i++)
					{
                        IInternalTableCell cell = layRow[i] as IInternalTableCell;
                        ITableCell tableCell = cell as ITableCell;
                        if (tableCell.Visible && 0 == cell.ActualWidth)
						{
                            float colWidth = 0;
                            int endCol = tableCell.Attributes.ColSpan == 1 ? cell.StartingColumn + 1 : cell.StartingColumn + tableCell.Attributes.ColSpan;
                            for (int j = cell.StartingColumn; j < endCol; j++)
							{
                                colWidth += layoutColumns[j].ActualWidth;
                                if (tableCell.Attributes.ColSpan > 1 && j != endCol - 1 && layoutColumns[j].IsResizable)
								{
                                    colWidth += spacingWidth;
								}
							}
                            cell.ActualWidth = colWidth;
						}
					}
				}

                // Setting rows bounds
                float totalHeight = CalculateRowAndTableHeight(deviceInfo);

                float differenceHeight = 0;
                if (attributes.Height.Type == UnitType.Auto)
				{
                    // Here the Auto height includes the spacing total returned by
                    // CalculateRowAndTableHeight, and any extra explicit height has that spacing
                    // taken off before it is shared.
                    layoutInfo.tableHeight = layoutInfo.minContentHeightTable + totalHeight;
				}
                else
				{
                    if (layoutInfo.tableHeight > layoutInfo.minContentHeightTable + totalHeight)
					{
                        differenceHeight = (layoutInfo.tableHeight - layoutInfo.minContentHeightTable - totalHeight) / layoutInfo.numberOfRows;
                        for (cellIndex = 0; cellIndex < layoutInfo.numberOfRows; cellIndex++)
						{
                            layRow = layoutRows[cellIndex];
                            layRow.ActualHeight = layRow.ActualHeight + differenceHeight;
						}
					}
				}

                // Update spans in final height
                CalculateRowBounds();
                for (cellIndex = 0; cellIndex < layoutInfo.numberOfRows; cellIndex++)
				{
                    layRow = layoutRows[cellIndex];
                    int rowCellCount = layRow.Count;
                    for (int i = 0; i < rowCellCount; ++i)
					{
                        IInternalTableCell cell = layRow[i] as IInternalTableCell;
                        ITableCell tableCell = cell as ITableCell;
                        if (tableCell.Visible && 0 == cell.ActualHeight)
						{
                            float totalRowHeight = 0;
                            int rowIndex = cell.StartingRow;
                            int lastRow = rowIndex + tableCell.Attributes.RowSpan;
                            for (; rowIndex < lastRow; rowIndex++)
							{
                                totalRowHeight += layoutRows[rowIndex].ActualHeight;
                                if (tableCell.Attributes.RowSpan > 1 && rowIndex != lastRow - 1 && layoutRows[rowIndex].AreThereCellsThatEndInThisRow)
								{
                                    totalRowHeight += layoutInfo.cellSpacingHeight;
								}
							}
                            // Unlike the auto layout, the cell's own spacing height is added to
                            // its final height.
                            totalRowHeight += cell.CellSpacing.Height;
                            cell.ActualHeight = totalRowHeight;
						}
					}
				}

                // Setting Layout Rectangles to Cells
                LayoutCells();

                // Adds the lines to HitTest
                if (!RunTime || CellSpacing <= 0)
				{
                    GenerateHitTestLines();
				}

                // Adds the lines to design time if border spacing is equal to zero, because then it 
                // has to mimic the border behaviour. It also only draws them at design-time
                if (!RunTime)
				{
                    GenerateDesignTimeLines();
				}

                // Draw the borders
                GenerateBorderLines(deviceInfo.PageScale);
            }
            catch (Exception)
			{
			}
		}
		#endregion
	}
}
