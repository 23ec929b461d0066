using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	using Graphics = System.Drawing.Graphics;
	#region GridLayoutToolBtn
	internal class GridLayoutToolBtn : ToolStripButton, IPainter
	{
		#region Private Designer Fields

		private Size gridLayout = new Size( 2, 2 );
		
		private const int MAX_SIZE = 10;

		private SizePickerForm GridSizeDropDown;
		
		// Max button grid size
		private Size maxButtonGrid = new Size( 5, 4 );

		// cell spacing
		private int cellSpacing = 4;

		// display cell size
		private int displayCellSize = 20;

		// Initial grid cell size displayed when drop down button is selected
		private Size initialDisplaySize = new Size( 5, 4 );

		// Max display grid size
		private Size maxGridSize = new Size( 10, 10 );

		// Color is used to display grid size when pressed ( default color is black)
		private Color textColor = SystemColors.WindowText ;

		// Color which used to highlight the grid control when pressed ( default color is blue )
		private Color selectedRectColor = SystemColors.Highlight;

		// Color for highlighting the border when pressed ( default color is black)
		private Color outlineRectColor = SystemColors.WindowText;

		#endregion Private Designer Fields

		#region Public Designer Properties

		public Size GridLayout
		{
			get
			{
				return gridLayout;
			}
			set
			{
				gridLayout = value;
				// Both sides are clamped to 1..MAX_SIZE, so (0,0) becomes 1x1 and 12x3 becomes
				// 10x3.
				gridLayout.Width = Math.Min( Math.Max( gridLayout.Width, 1 ), MAX_SIZE );
				gridLayout.Height = Math.Min( Math.Max( gridLayout.Height, 1 ), MAX_SIZE );
				// The tooltip and repaint follow every set, including the clamped reset when the
				// picker opens.
				updateTooltipText();
				if ( Parent != null )
					Parent.Invalidate( Bounds );
			}
		}

		void IPainter.Draw( Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot )
		{
			// Cell size comes from the smaller of the two per-cell fits, minus one for the
			// outline. For 24x20 bounds: min(24/5, 20/4) - 1 = 3, and the 15x12 grid is centred at
			// X+4, Y+4.
			int cellSize = Math.Min( bounds.Width / maxButtonGrid.Width, bounds.Height / maxButtonGrid.Height ) - 1; 
			int x = bounds.X + ( bounds.Width - cellSize * maxButtonGrid.Width ) / 2;
			int y = bounds.Y + ( bounds.Height - cellSize * maxButtonGrid.Height ) / 2;

			// On buttons too small for one pixel per cell, nothing is drawn, not even the disabled
			// overlay.
			if ( cellSize <= 0 )
				return;	
		
			using ( Brush selectedBrush = new SolidBrush( this.selectedRectColor ) )
			{
				using ( Brush setBrush = new SolidBrush( ChartColors.NormalStartColor ) )
				{
					using ( Pen outlineRectPen = new Pen( this.outlineRectColor, 1 ) )
					{
						// draw grid
						for ( int col = 0; col < this.maxButtonGrid.Width; col++ )
						{
							for ( int row = 0; row < this.maxButtonGrid.Height; row++ )
							{
								Rectangle r = new Rectangle( x + col * cellSize,
												y + row * cellSize,
												cellSize,
												cellSize );
								// Only the top-left 5x4 cells are shown, so a layout over 5
								// columns or 4 rows looks the same as 5x4 on the button.
								g.FillRectangle( col < this.gridLayout.Width && 
												 row < this.gridLayout.Height ? selectedBrush : setBrush, 
												 r );
								g.DrawRectangle( outlineRectPen, r );
							}
						}
					}// end of Pen
				}// end of Brush
			}// end of Brush

			if ( !enabled )
			{
				using ( Brush brush = new HatchBrush( HatchStyle.Percent50, SystemColors.ControlLight, Color.Transparent ) )
				{
					g.FillRectangle( brush, Rectangle.Inflate( bounds, -1, -1 ) );
				}
			}
		}

		#endregion Public Designer Properties

		#region Public Designer Methods

		public void ShowDropDown()
		{                   
            // A second call while the picker is open closes it and returns, so the button toggles
            // the drop-down.
            if (GridSizeDropDown != null)
            {
                GridSizeDropDown.Dispose();
                GridSizeDropDown = null;
                return;
            }
            // Parent must be set, because the picker is placed from the button's screen bounds.
            Rectangle screenBounds = this.Parent.RectangleToScreen(this.Bounds);

			GridSizeDropDown = new SizePickerForm(screenBounds);
			GridSizeDropDown.Closed += new EventHandler( gridSizeDropDown_Closed );
			GridSizeDropDown.SelectionChanged += new ItemPickedHandler( gridSizeDropDown_GridSizeChanged );
			GridSizeDropDown.Accepted += new ItemActivatedHandler( gridSizeDropDown_GridSizeSelectedOK );
			GridSizeDropDown.Cancelled += new NotifyEventHandler( gridSizeDropDown_GridSizeSelectedCancel );
			// Resets the shown layout to 1x1 while the user picks; the picker's choice replaces it
			// on change or close.
			this.GridLayout = new Size( 0, 0 );
            
			GridSizeDropDown.CellGap = this.cellSpacing;
			GridSizeDropDown.CellSize = this.displayCellSize;
			GridSizeDropDown.CellCount = this.initialDisplaySize;
			
			GridSizeDropDown.MaxSize = this.maxGridSize;
			GridSizeDropDown.HighlightColor = this.selectedRectColor;
			GridSizeDropDown.TextColor = this.textColor;	
			GridSizeDropDown.BorderColor = this.outlineRectColor;

			// All picker settings must be applied before Show.
			GridSizeDropDown.Show();
		}

		#endregion Public Designer Methods

		#region Private methods to handle Events

		// updated tooltip text
		private void updateTooltipText()
		{
			this.ToolTipText = string.Format(strings.GridLayoutToolTip, gridLayout.Width,gridLayout.Height);
		}

		// closed
		private void gridSizeDropDown_Closed(object sender, EventArgs e)
		{
			// The closed picker's size is taken as the final layout.
			if ( GridSizeDropDown != null )
				GridLayout = GridSizeDropDown.SelectedSize ;
			// Clearing the field lets the next ShowDropDown open a fresh picker instead of taking
			// the toggle path.
			GridSizeDropDown = null;
		}

		// grid size changed
		private void gridSizeDropDown_GridSizeChanged(object sender, GridSizeSelectedEventArgs e)
		{
			// GridLayout is set before the event is raised. Subscribers get the picker's unclamped
			// size in e, while GridLayout holds the clamped copy.
			this.GridLayout = e.Size;
			OnGridSizeChanged( e );
		}

		// Selected OK
		private void gridSizeDropDown_GridSizeSelectedOK(object sender, GridSizeSelectedEventArgs e)
		{
			this.GridLayout = e.Size;
			OnGridSizeSelectedOK( e );
		}

		// Selected Cancel
		private void gridSizeDropDown_GridSizeSelectedCancel(object sender, EventArgs e)
		{
			OnGridSizeSelectedCancel( e );
		}

		#endregion Private methods to handle Events

		#region Public Events

		// Grid Size changed event
		public event ItemPickedHandler GridSizeChanged;

		// Grid Size which is selected OK event
		public event ItemActivatedHandler GridSizeSelectedOK;

		// Grid Size which is selected Cancel
		public event NotifyEventHandler GridSizeSelectedCancel;

		#endregion Public Events

		#region event handler
		// Grid Sized changed handler
		protected virtual void OnGridSizeChanged( GridSizeSelectedEventArgs e )
		{
			if(GridSizeChanged != null)
				GridSizeChanged(this, e);
		}

		// Grid Size Selected Ok  Handler 
		protected virtual void OnGridSizeSelectedOK( GridSizeSelectedEventArgs e )
		{
			if(GridSizeSelectedOK != null)
				GridSizeSelectedOK(this, e);
		}

		// Grid Size Selected Cancel  Handler 
		protected virtual void OnGridSizeSelectedCancel( EventArgs e )
		{
			if(GridSizeSelectedCancel != null)
				GridSizeSelectedCancel(this, e);
		}
	
		#endregion event handler
	}
	#endregion GridLayoutToolBtn

	#region PatternStyleToolBtn
	/// <summary>
	/// Toolbar drop-down that lists every hatch style with a swatch and paints the chosen style on
	/// its button.
	/// </summary>
	internal class PatternStyleToolBtn : ToolStripDropDown, IPainter, IDrawableItem
	{
		#region variables
		// Backcolor of the hatch
		private Color backColor = Color.Transparent;
		
		// Forecolor of the hatch
		private Color foreColor = Color.Black;
		
		// DropDownListBox
		private DropDownListBox control;
		private const int LINE_WEIGHT = 2;

		// Selected hatch style
		public GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle HatchStyle;
		#endregion variables

		#region constructor

		public PatternStyleToolBtn()
		{	
			control = new DropDownListBox( this );
			control.Visible = false;
			control.BorderStyle = BorderStyle.None;

			// The list is 150 pixels wide at base DPI.
			int width = DpiHelper.ScaleXFromBase( 150 );

			control.DrawMode = DrawMode.OwnerDrawFixed;
			// Row height is at least 5 pixels and grows with the menu font.
			control.ItemHeight = Math.Max( 4, SystemInformation.MenuFont.Height ) + 1;
			control.Items.Clear();
			control.Items.AddRange( UiHelpers.GetEnumValues( typeof( System.Drawing.Drawing2D.HatchStyle ) ) );

			// The host is sized to show every hatch style without scrolling, plus 4 pixels of
			// margin.
			this.Items.Add( new ToolStripControlHost( control )
			{
				AutoSize = false,
				Size = new Size( width, control.Items.Count * control.ItemHeight + 4 )
			} );

		}
		#endregion constructor

		#region public Properties
		// Backcolor of the hatch
		public Color BackColor
		{
			set{backColor = value;}
		}
		
		// Forecolor of the hatch
		public Color ForeColor
		{
			set{foreColor = value;}
		}
	
		internal DropDownListBox Control
		{
			get{return control;}
		}
		#endregion public Properties

		#region public Methods

		#region IPainter
		void IPainter.Draw( Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot )
		{
			// make the bounds small
			int x		= bounds.X;
			int y		= bounds.Y;
			// The right 12 pixels are left out of the swatch. For 40x22 bounds, the swatch is
			// 22x16 at X+3, Y+3 after the inset.
			int width	= bounds.Width - 12;
			int height	= bounds.Height;
	
			
			// make the bounds small
			bounds = new Rectangle( x, y, width, height );
			bounds.Inflate( -3, -3 );

			// draw the hatch with normal drawing
			using( HatchBrush hatch = new HatchBrush( (System.Drawing.Drawing2D.HatchStyle)this.HatchStyle, foreColor, backColor ) )
			{
				g.FillRectangle( hatch, bounds );
				g.DrawRectangle( SystemPens.ControlText, bounds );
			}

			// if disabled hatch over the background
			if ( !enabled )
				HatchPainter.FillHatchBackground( g, Rectangle.Inflate(bounds,3,3) );
		}

		#endregion IPainter

		#region IDrawableItem
		void IDrawableItem.DrawItem( Graphics g, Rectangle bounds, int index, bool selected )
		{
			if ( this.control == null )
				return;

			// nothing to draw without an item
			if ( index == -1 )
				return;

			// draw background
			using ( Brush brush = new SolidBrush( selected ? SystemColors.Highlight : control.BackColor ) )
			{
				g.FillRectangle( brush, bounds.Left, bounds.Top, bounds.Width, bounds.Height );
			}

			// hatch style 
			NamedValue hatchItem = (NamedValue)control.Items[ index ];

			// draw the hatch style
			using ( HatchBrush brush = new HatchBrush( (System.Drawing.Drawing2D.HatchStyle)hatchItem.Value, foreColor, backColor ) )
			{
				// The swatch is a square as tall as the row, inset by 1; the name starts 2 pixels
				// past it.
				Rectangle r = bounds;
				r.Width = r.Height;
				r.Inflate( -1, -1 );
				g.FillRectangle( brush, r );
			}

			g.DrawString( hatchItem.Name, SystemInformation.MenuFont, SystemBrushes.ControlText, bounds.Left + bounds.Height + 2, bounds.Top );

		}
		void IDrawableItem.Picked()
		{
			if ( this.control != null )
				this.HatchStyle = this.hatchStyle( this.control.SelectedIndex );
		}
		#endregion IDrawableItem

		#region private methods
		// return HatchType from the index
		private GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle hatchStyle( int index )
		{
			// With no selection (-1), Cross is returned.
			if ( control == null || index < 0 || index > control.Items.Count )
				return GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Cross;
			else
				return ( GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle )( ( NamedValue )control.Items[ index ] ).Value;
		}
		#endregion private methods

		#endregion public Methods
	}
	#endregion PatternStyleToolBtn

	#region PicturePicker
	/// <summary>
	/// Small control with a preview box and buttons to browse for an image or clear it.
	/// </summary>
	internal class PicturePicker : UserControl
	{
		private System.Windows.Forms.ToolStrip toolBar1;
		private System.Windows.Forms.ToolStripButton tbClear;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolStripButton tbOpen;
		private System.Windows.Forms.ToolStripSeparator tbSep1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.ComponentModel.IContainer components;

		public PicturePicker()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Set after InitializeComponent so the resource-applied settings don't replace it.
			Font = DefaultFontFactory.DefaultWinFormsFont;
		
			// Localize the component.
			LocalizeComponent();
		}

		/// <summary>
		/// Localize the control.
		/// </summary>
		private void LocalizeComponent()
		{	
			tbClear.ToolTipText = strings.BackgroundImageClear;
			tbOpen.ToolTipText	= strings.BackgroundImageBrowse;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( PicturePicker ) );
			this.toolBar1 = new System.Windows.Forms.ToolStrip();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.tbClear = new System.Windows.Forms.ToolStripButton();
			this.tbOpen = new System.Windows.Forms.ToolStripButton();
			this.tbSep1 = new System.Windows.Forms.ToolStripSeparator();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.toolBar1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.AutoSize = true;
			this.toolBar1.ImageList = this.imageList1;
			resources.ApplyResources( this.toolBar1, "toolBar1" );
			this.toolBar1.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.tbClear,
            this.tbOpen,
            this.tbSep1} );
			this.toolBar1.Name = "toolBar1";
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ( ( System.Windows.Forms.ImageListStreamer )( resources.GetObject( "imageList1.ImageStream" ) ) );
			this.imageList1.TransparentColor = System.Drawing.Color.Lime;
			this.imageList1.Images.SetKeyName( 0, "" );
			this.imageList1.Images.SetKeyName( 1, "" );
			// 
			// tbClear
			// 
			resources.ApplyResources( this.tbClear, "tbClear" );
			this.tbClear.Name = "tbClear";
			this.tbClear.Click += new System.EventHandler(this.tbClear_Click);
			// 
			// tbOpen
			// 
			resources.ApplyResources( this.tbOpen, "tbOpen" );
			this.tbOpen.Name = "tbOpen";
			this.tbOpen.Click += new System.EventHandler(this.tbOpen_Click);
			// 
			// tbSep1
			// 
			this.tbSep1.Name = "tbSep1";
			resources.ApplyResources( this.tbSep1, "tbSep1" );
			// 
			// pictureBox1
			// 
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources( this.pictureBox1, "pictureBox1" );
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// openFileDialog
			// 
			resources.ApplyResources( this.openFileDialog, "openFileDialog" );
			// 
			// PicturePicker
			// 
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.Controls.Add( this.pictureBox1 );
			this.Controls.Add( this.toolBar1 );
			this.Name = "PicturePicker";
			resources.ApplyResources( this, "$this" );
			this.toolBar1.ResumeLayout( false );
			this.toolBar1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();
		}
		#endregion

		public Image Image
		{
			get{return this.image;}
			set
			{
				this.image					= value;
				this.pictureBox1.Image		= value;
			}
		}
		// Variables
		private Image image;
		
		// Events
		public EventHandler Picked;

		/// <summary>
		/// Used to select the image file to set as background image
		/// </summary>	
		private void tbOpen_Click(object sender, System.EventArgs e)
		{	
			// Show the file dialog.
			DialogResult result = openFileDialog.ShowDialog();
			
			// Process we have to picked something.
			if ( result == DialogResult.OK )
			{
				// Image.FromFile keeps the file open while the image is alive. A file that cannot
				// be read as an image keeps the current Image.
				try
				{
					Image image = Image.FromFile( openFileDialog.FileName );	
			
					// Set the property
					Image = image; 
				}
				catch ( OutOfMemoryException )
				{
				}
				catch ( ArgumentException )
				{
				}
				catch ( System.IO.IOException )
				{
				}
			}
			// Raise the event.
			if ( Picked != null )
				Picked( this, null );
			// DropDown should be closed if it is ToolStripDropDown
			if ( Parent is ToolStripDropDown )
				( (ToolStripDropDown)Parent ).Close();
		}

		/// <summary>
		/// clear the background image
		/// </summary>
		private void tbClear_Click(object sender, System.EventArgs e)
		{	
			// Clearing neither raises Picked nor closes the hosting drop-down.
			Image = null;
		}
	}
	#endregion PicturePicker
}
