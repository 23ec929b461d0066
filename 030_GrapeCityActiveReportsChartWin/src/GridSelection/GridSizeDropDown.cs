using GrapeCity.ActiveReports.Chart.Win.Globalization;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
	/// <summary>
	/// Provides a WinForms UI for the selection of a grid size.
	/// </summary>
	internal class GridSizeDropDown : Form
	{
		private bool userIsDragging;
		private int vertOffset;
		private Rectangle dockRect;
		private Container components;

		// Events.

		/// <summary>
		/// Occurs when the grid size changes.
		/// </summary>
		public event SelectEventHandler GridSizeChanged;

		/// <summary>
		/// Occurs when the user has selected the grid size by clicking the mouse or pressing the Enter key.
		/// </summary>
		public event AddEventHandler GridSizeSelectedOK;

		/// <summary>
		/// Occurs when the user has closed the UI without selecting the grid size.
		/// </summary>
		public event NotifyEventHandler GridSizeSelectedCancel;

		/* Protected Methods. */

		/// <summary>
		/// Method to call the GridSizeChanged event.
		/// </summary>
		protected virtual void OnGridSizeChanged()
		{
			if( this.GridSizeChanged != null )
			{
				this.GridSizeChanged( this , new GridSizeChangedEventArgs( this.gridSize ) );
			}
		}

		/// <summary>
		/// Method to call the GridSizeSelectedOK event.
		/// </summary>
		protected virtual void OnGridSizeSelectedOk()
		{
			if( this.GridSizeSelectedOK != null )
			{
				this.GridSizeSelectedOK( this , new GridSizeChangedEventArgs( this.gridSize ) );
			}
		}

		/// <summary>
		/// Method to call the GridSizeSelectedCancel event.
		/// </summary>
		protected virtual void OnGridSizeSelectedCancel()
		{
			if( this.GridSizeSelectedCancel != null )
			{
				this.GridSizeSelectedCancel( this , new EventArgs() );
			}
		}

		private bool movedLeft = true;
		private bool movedDown = true;
		private Point location = new Point( 0 , 0 );
		private Size maxDisplaySize = new Size( -1 , -1 );

		// Overall display and behaviour Properties

		private int cellSpacing = 4;
		/// <summary>
		/// Gets or sets the distance in pixels between grid cells.
		/// </summary>
		public int CellSpacing
		{
			get
			{
				return this.cellSpacing;
			}
			set
			{
				this.cellSpacing = value;
			}
		}

		private int displayCellSize = 20;
		/// <summary>
		/// Gets or sets the dimension of a single grid.
		/// </summary>
		public int DisplayCellSize
		{
			get
			{
				return this.displayCellSize;
			}
			set
			{
				this.displayCellSize = value;
			}
		}

		private Size displaySize = new Size( 4 , 4 );
		/// <summary>
		/// Gets or sets the size of the grid.
		/// </summary>
		public Size DisplaySize
		{
			get
			{
				return this.displaySize;
			}
			set
			{
				this.displaySize = value;
			}
		}

		private Size gridSize = new Size( 0 , 0 );
		/// <summary>
		/// Gets the selected grid size.
		/// </summary>
		public Size GridSize
		{
			get
			{
				return this.gridSize;
			}
		}

		private Size maxGridSize = new Size( 0 , 0 );
		/// <summary>
		/// Gets or sets the maximum grid size.
		/// </summary>
		public Size MaxGridSize
		{
			get
			{
				return this.maxGridSize;
			}
			set
			{
				this.maxGridSize = value;
			}
		}

		private Color selectedRectColor = SystemColors.Highlight;
		/// <summary>
		/// Gets or sets the color of the selected grid.
		/// </summary>
		public Color SelectedRectColor
		{
			get
			{
				return this.selectedRectColor;
			}
			set
			{
				this.selectedRectColor = value;
			}
		}

		private Color textColor = SystemColors.WindowText;
		/// <summary>
		/// Gets or sets the color of the text.
		/// </summary>
		public Color TextColor
		{
			get
			{
				return this.textColor;
			}
			set
			{
				this.textColor = value;
			}
		}

		private Color rectOutlineColor = SystemColors.WindowText;
		/// <summary>
		/// Gets or sets the outline color of a grid.
		/// </summary>
		public Color OutlineRectColor
		{
			get
			{
				return this.rectOutlineColor;
			}
			set
			{
				this.rectOutlineColor = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the GridSizeDropDown class on the specified rectangle.
		/// </summary>
		/// <param name="dockRect">The rectangle on which the new instance is to be docked.</param>
		public GridSizeDropDown( Rectangle dockRect )
		{
			this.dockRect = dockRect;
			this.Init();

			this.BackColor = ChartColorTheme.NormalStartColor;
			SetStyle( ControlStyles.DoubleBuffer , true );
			SetStyle( ControlStyles.UserPaint , true );
			SetStyle( ControlStyles.AllPaintingInWmPaint , true );
			SetStyle( ControlStyles.ResizeRedraw , true );
		}

		// Init Method

		private void Init()
		{
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(50, 47);
			this.ForeColor = System.Drawing.SystemColors.Control;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GridSizeDropDown";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( this.components != null )
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		// Events

		/// <summary>
		/// Release mouse capture when the form is closed.
		/// </summary>
		/// <param name="e">Associated event data.</param>
		protected override void OnFormClosed( FormClosedEventArgs e )
		{
			base.OnFormClosed( e );
			base.Capture = false;
		}

		/// <summary>
		/// Capture the mouse and get the font specific sizes when the form is activated.
		/// </summary>
		/// <param name="e">Associated event data.</param>
		protected override void OnActivated( EventArgs e )
		{
			this.InitDeviceMeasurements();
			base.OnActivated( e );
			base.Capture = true;
		}

		/// <summary>
		/// Close when not activated.
		/// </summary>
		/// <param name="e">Associated event data.</param>
		protected override void OnDeactivate( EventArgs e )
		{	
			// Closing here means any loss of focus ends the popup. A DialogResult of None is
			// turned into a cancellation before the listeners are told.
			this.Close();

			// GridSizeSelectedOK is raised only when OK was set, either by a mouse-up or by Enter
			// with a non-empty grid.
			if( this.DialogResult == DialogResult.OK )
			{
				this.OnGridSizeSelectedOk();
			}
			else
			{
				if( this.DialogResult == DialogResult.None )
					this.DialogResult = DialogResult.Cancel;
				this.OnGridSizeSelectedCancel();
			}

			base.OnDeactivate( e );
		}

		/// <summary>
		/// Reset the control to invalid size if the cursor leaves when size is not already set.
		/// </summary>
		/// <param name="e">Associated event data.</param>
		protected override void OnMouseLeave( EventArgs e )
		{
			// Once the keyboard has been used, leaving with the pointer keeps the selection;
			// otherwise the selection is cleared to 0x0.
			if( !this.userIsDragging )
				this.SetGridSize( new Size( 0 , 0 ) );
		}

		/// <summary>
		/// Set the new grid size when the mouse moves.
		/// </summary>
		/// <param name="e">Associated event data.</param>
		protected override void OnMouseMove( MouseEventArgs e )
		{
			// After any arrow key, mouse movement no longer changes the selection.
			if( this.userIsDragging )
				return;

			Size newDisplaySize = this.displaySize;

			// Has the mouse reached the edges of the current display grid?

			if( e.Button == MouseButtons.Left || e.Button == MouseButtons.Right )
			{
				// Horizontally.

				if( this.movedLeft )
				{
					// The grid widens only while a button is held and the pointer reaches the edge
					// on the side the grid grows toward. The actual growth is still limited by
					// IsValidDisplaySize in Performkeynavigation.
					if( e.X >= this.displaySize.Width * ( this.DisplayCellSize + this.CellSpacing ) )
					{
						// Add a line to the right edge.

						newDisplaySize.Width++;
					}
				}
				else
					if( e.X <= this.CellSpacing )
				{
					// Add a line to the left edge.

					newDisplaySize.Width++;
				}

				// Vertically.

				if( this.movedDown )
				{
					if( e.Y >= this.displaySize.Height * ( this.DisplayCellSize + this.CellSpacing ) )
					{
						// Add a line to the bottom edge.

						newDisplaySize.Height++;
					}
				}
				else
					if( ! this.InHeader( e.Y ) && e.Y <= this.vertOffset + this.CellSpacing )
				{
					// Add a line to the top edge.

					newDisplaySize.Height++;
				}
			}

			// Calculate size of grid to be selected based on current mouse position.

			Size newGridSize = new Size( 0 , 0 );

			// A pointer over the header leaves the grid size at 0x0. Performkeynavigation then
			// raises both dimensions to at least 1.
			if( ! this.InHeader( e.Y ) )
			{
				if( this.movedLeft )
				{
					// Column count from the left edge: each cell plus its spacing is one pitch,
					// and a partial pitch counts only once the pointer is past the leading gap.
					// With spacing 4 and cell 20 (pitch 24), X=30 gives 30/24=1 and 30%24-4=2>0,
					// so 2 columns; X=27 gives 1, since the remainder of 3 is still inside the
					// gap.
					newGridSize.Width = ( ( e.X ) / ( this.CellSpacing + this.DisplayCellSize ) + ( ( ( e.X ) % ( this.CellSpacing + this.DisplayCellSize ) - this.CellSpacing ) > 0 ? 1 : 0 ) );
				}
				else
				{
					// When the grid grows leftward, columns are counted from the right edge of the
					// client area, so the selection is anchored on the right.
					newGridSize.Width = ( ( this.ClientRectangle.Width - e.X ) / ( this.CellSpacing + this.DisplayCellSize ) + ( ( ( this.ClientRectangle.Width - e.X ) % ( this.CellSpacing + this.DisplayCellSize ) - this.CellSpacing ) > 0 ? 1 : 0 ) );
				}

				if( this.movedDown )
				{
					newGridSize.Height = ( ( e.Y ) / ( this.CellSpacing + this.DisplayCellSize ) + ( ( ( e.Y ) % ( this.CellSpacing + this.DisplayCellSize ) - this.CellSpacing ) > 0 ? 1 : 0 ) );
				}
				else
				{
					// When the grid grows upward, rows are counted from the bottom edge. Any
					// remainder adds a row, with no subtraction for the leading gap as in the
					// other three directions.
					int numberOfRows = ( this.ClientRectangle.Bottom - e.Y ) / ( this.CellSpacing + this.DisplayCellSize);
					int NextRow = ( ( ( this.ClientRectangle.Bottom - e.Y ) % ( this.CellSpacing + this.DisplayCellSize) ) > 0 ? 1 : 0 );
					newGridSize.Height = ( numberOfRows + NextRow );
				}
			}

		
			this.Performkeynavigation( newDisplaySize , newGridSize );
		}

		/// <summary>
		/// Select the grid size if the mouse button is released over a grid.
		/// Close if the mouse button is released over the header, the grid size is not selected, otherwise
		/// select and close.
		/// </summary>
		/// <param name="e">Associated event data.</param>
		protected override void OnMouseUp( MouseEventArgs e )
		{
			base.OnMouseUp( e );
			
			if( this.InHeader( e.Y ) )
			{
				if( this.GridSize.Height != 0 && this.GridSize.Width != 0 )
					this.DialogResult = DialogResult.OK;
				else
					this.DialogResult = DialogResult.Cancel;
				
				this.Close();
				return;
			}

			// A right-button release outside the header keeps the popup open; any other button
			// confirms. That confirmation does not check for an empty grid, unlike the header path
			// and Enter.
			if( e.Button != MouseButtons.Right )
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		/// <summary>
		/// Draw the grid.
		/// </summary>
		/// <param name="e">Associated event data.</param>		
		protected override void OnPaint( PaintEventArgs e )
		{
			if( this.displaySize.Width > 0 && this.displaySize.Height > 0 )
			{
				Pen pen = new Pen( this.OutlineRectColor );
				SolidBrush selectedBrush = new SolidBrush( this.SelectedRectColor );
				SolidBrush textBrush = new SolidBrush( this.textColor );

				System.Drawing.Graphics graphics = e.Graphics;
				Bitmap bitmap = new Bitmap( this.ClientRectangle.Width , this.ClientRectangle.Height );
				System.Drawing.Graphics imageGraphics = System.Drawing.Graphics.FromImage( bitmap );
				imageGraphics.Clear( this.BackColor );

				// Draw the border around the dialog.

				Rectangle newRectangle = new Rectangle( this.ClientRectangle.X , this.ClientRectangle.Y , this.ClientRectangle.Width - 1 , this.ClientRectangle.Height - 1 );
				imageGraphics.DrawRectangle( pen , newRectangle );

				// Draw the control rectangles.

				Rectangle rect = new Rectangle();
				rect.X = 0;
				rect.Y = 0;
				rect.Width = rect.Height = this.DisplayCellSize;
				this.RectangleToClient( rect );

				// The selected cells are anchored at the corner next to the dock rectangle, so the
				// selection is counted from the far end when the grid grows left or up.
				int startSelectX = ( this.movedLeft ? 0 : this.displaySize.Width - this.gridSize.Width );
				int endSelectX = ( this.movedLeft ? this.gridSize.Width : this.displaySize.Width );
				
				int startSelectY = ( this.movedDown ? 0 : this.displaySize.Height - this.gridSize.Height );
				int endSelectY = ( this.movedDown ? this.gridSize.Height : this.displaySize.Height );

				rect.X = this.CellSpacing;
				// When the header is on top, the cells start below it.
				rect.Y = this.CellSpacing + ( this.movedDown ? 0: this.vertOffset );

				for( int i = 0 ; i < this.displaySize.Height ; i++ )
				{
					for( int j = 0 ; j < this.displaySize.Width ; j++ )
					{
						if( i >= startSelectY && i < endSelectY && j >= startSelectX && j < endSelectX )
							imageGraphics.FillRectangle( selectedBrush , rect );

						imageGraphics.DrawRectangle( pen , rect );

						rect.Offset( this.DisplayCellSize + this.CellSpacing , 0 );
					}

					rect.X = this.CellSpacing;
					rect.Y += this.CellSpacing + this.DisplayCellSize;
				}

				// Draw the header.

				rect.X = 0;
				rect.Width = this.ClientRectangle.Width;

				if( this.movedDown )
				{
					rect.Y = ( this.CellSpacing + this.DisplayCellSize ) * this.displaySize.Height + this.CellSpacing;
					rect.Height = this.vertOffset;
					imageGraphics.DrawLine( pen , 0 , rect.Top , rect.Width , rect.Top );
					rect.Y ++;
				}
				else
				{
					rect.Y = 0;
					rect.Height = this.vertOffset;
					imageGraphics.DrawLine( pen , 0 , this.vertOffset , this.ClientRectangle.Width , vertOffset);
				}

				StringFormat sf = new StringFormat();
				sf.LineAlignment = StringAlignment.Center;
				sf.Alignment = StringAlignment.Center;
				imageGraphics.DrawString( this.GetDimText() , this.Font , textBrush, rect, sf );

				// Display the image.

				graphics.DrawImage( bitmap , 0 , 0 );

				// Dispose.

				imageGraphics.Dispose();
				pen.Dispose();
				selectedBrush.Dispose();
				textBrush.Dispose();
				bitmap.Dispose();
			}
		}

		/// <summary>
		/// Process arrow key and enter key presses.
		/// </summary>
		/// <param name="msg">Associated window message.</param>
		/// <param name="keyData">The key code.</param>
		protected override bool ProcessCmdKey( ref Message msg , Keys keyData )
		{
			Size size = this.GridSize;
			Size displaySize = this.displaySize;

			switch( keyData )
			{
				case Keys.Enter:
					// Select and close if the Enter button is pressed.
					if( this.GridSize.Height != 0 && this.GridSize.Width != 0 )
						this.DialogResult = DialogResult.OK;
					else
						this.DialogResult = DialogResult.Cancel;
					this.Close();
					break;
				case Keys.Up:
				case Keys.Down:

					if( ( keyData == Keys.Down && this.movedDown ) ||
						( keyData == Keys.Up && ! this.movedDown ) )
					{
						// Adjust the display grid, if appropriate.

						if( size.Height == displaySize.Height )
						{
							displaySize.Height ++;
							size.Height ++;
							if( size.Width == 0 )
								size.Width = 1;

							this.Performkeynavigation( displaySize , size );
						}
						else
						{
							size.Height ++;
							if( size.Width == 0 )
								size.Width = 1;

							this.SetGridSize( size );
						}
					}
					else
					{
						// Move the selection, if appropriate.

						if( size.Height > 0 )
						{
							size.Height --;
							// A selection with no rows has no columns either, so 0x0 stays the
							// single empty state.
							if( size.Height == 0 )
								size.Width = 0;

							this.SetGridSize( size );
						}
					}

					// Arrow keys switch the popup into keyboard mode; see OnMouseMove and
					// OnMouseLeave.
					this.userIsDragging = true;
					break;

				case Keys.Left:
				case Keys.Right:

					if( ( keyData == Keys.Right && this.movedLeft ) ||
						( keyData == Keys.Left && ! this.movedLeft ) )
					{
						// Adjust the display grid, if appropriate.

						if( size.Width == displaySize.Width )
						{
							displaySize.Width ++;
						}

						size.Width ++;
						if( size.Height == 0 )
							size.Height = 1;

						this.Performkeynavigation( displaySize , size );
					}
					else
					{
						// Move the selection, if appropriate.

						if( size.Width > 0 )
						{
							size.Width --;
							if( size.Width == 0 )
								size.Height = 0;

							this.SetGridSize( size );
						}	
					}

					this.userIsDragging = true;
					break;

				case Keys.Escape:
					// Close without selecting, if appropriate.

					this.DialogResult = DialogResult.Cancel;
					this.Close();
					break;
				default:
					break;
			}

			// Call the default behaviour.

			return base.ProcessCmdKey( ref msg , keyData );
		}

		/// <summary>
		/// Validate the size of the control.
		/// </summary>
		/// <param name="x">The x-coordinate.</param>
		/// <param name="y">The y-coordinate.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="specified">One of the BoundsSpecified values.</param>
		protected override void SetBoundsCore( int x , int y , int width , int height , BoundsSpecified specified )
		{
			// Requested width and height are ignored; the form's size is always derived from the
			// display grid and the header.
			base.SetBoundsCore( x , y , this.GetTotalWidth() , this.GetTotalHeight() , specified );
		}

		/// <summary>
		/// Calculate the largest display grid that fits on the screen.
		/// </summary>
		private void SetMaxSize()
		{
			Screen screen = Screen.FromPoint( new Point( this.dockRect.X , this.dockRect.Bottom ) );
			Rectangle screenRect = this.RectangleToScreen( this.ClientRectangle );

			// The room available is measured from the form's anchored edge to the far side of the
			// working area, in the direction the grid grows.
			int availableWidth = this.movedLeft ? Math.Abs( screen.WorkingArea.Right - screenRect.Left ) : Math.Abs( screenRect.Left + screenRect.Width - screen.WorkingArea.X );
			// One spacing is taken off for the trailing gap. For example, 500 px free with spacing
			// 4 and cell 20 gives (500-4)/24 = 20 columns.
			this.maxDisplaySize.Width = ( availableWidth - this.CellSpacing ) / ( this.DisplayCellSize + this.CellSpacing );

			int availableHeight = this.movedDown ? Math.Abs( screen.WorkingArea.Bottom - screenRect.Top ) : Math.Abs( screenRect.Bottom - screen.WorkingArea.Y );
			this.maxDisplaySize.Height = ( availableHeight - this.vertOffset ) / ( this.DisplayCellSize + this.CellSpacing );

			// An empty MaxGridSize means no limit; otherwise it caps the display grid.
			if( ! this.maxGridSize.IsEmpty )
			{
				if( this.maxDisplaySize.Width > this.maxGridSize.Width )
					this.maxDisplaySize.Width = this.MaxGridSize.Width;
				if( this.maxDisplaySize.Height > this.maxGridSize.Height )
					this.maxDisplaySize.Height = this.MaxGridSize.Height;
			}
		}

		/// <summary>
		/// Check whether a display grid size fits within the allowed bounds.
		/// </summary>
		/// <param name="size">The display grid size.</param>
		private bool IsValidDisplaySize( Size size )
		{
			return size.Width <= this.maxDisplaySize.Width && size.Height <= this.maxDisplaySize.Height && size.Height > 0 && size.Width > 0;
		}

		/// <summary>
		/// Get the total height of the control.
		/// </summary>
		private int GetTotalHeight()
		{
			// The total height is the rows of cells, the trailing spacing and the header band,
			// vertOffset.
			return ( this.CellSpacing + this.DisplayCellSize ) * this.displaySize.Height + this.CellSpacing + this.vertOffset;
		}

		/// <summary>
		/// Position the control next to the docking rectangle, within the screen.
		/// </summary>
		private void SetLocationRelativeToRectangle()
		{
			Screen screen = Screen.FromPoint( new Point( this.dockRect.X , this.dockRect.Bottom ) );
			int screenLeft = screen.Bounds.X;
			int screenRight = screen.Bounds.X + screen.Bounds.Width;
			int screenBottom = screen.Bounds.Y + screen.Bounds.Height;
			int totalWidth = this.GetTotalWidth();
			int totalHeight = this.GetTotalHeight();

			// The form is left-aligned with the dock rectangle and clamped to the screen's left
			// edge. If it would pass the right edge, it grows leftward instead.
			if( this.dockRect.X + totalWidth <= screenRight )
			{
				if( this.dockRect.X < screenLeft )
					this.location.X = screenLeft;
				else
					this.location.X = this.dockRect.X;
			}
			else
			{
				this.movedLeft = false;
				// If the dock rectangle's right edge is on the same screen, the form is
				// right-aligned with it; otherwise it is pinned to that screen's right edge.
				if( screen.Equals( Screen.FromPoint( new Point( this.dockRect.X + this.dockRect.Width , 0 ) ) ) )
					this.location.X = this.dockRect.Right - totalWidth;
				else
					this.location.X = screenRight - totalWidth;
			}

			// If there is no room below the dock rectangle, the form opens above it and grows
			// upward.
			if( this.dockRect.Bottom + totalHeight <= screenBottom )
			{
				this.location.Y = this.dockRect.Bottom;
			}
			else
			{
				this.movedDown = false;
				this.location.Y = this.dockRect.Y - totalHeight;
			}

			this.Location = this.location;
		}

		/// <summary>
		/// Get the total width of the control.
		/// </summary>
		private int GetTotalWidth()
		{
			// The extra 1 leaves room for the right border line, which is drawn at Width-1.
			return ( this.CellSpacing + this.DisplayCellSize ) * this.displaySize.Width + this.CellSpacing + 1;
		}

		/// <summary>
		/// Get the text showing the selected dimensions.
		/// </summary>
		private string GetDimText()
		{
			return string.Format( ResourceStrings.asm , this.GridSize.Width , this.GridSize.Height );
		}

		/// <summary>
		/// Check whether a y-coordinate lies in the header.
		/// </summary>
		/// <param name="y">The y-coordinate.</param>
		private bool InHeader( int y )
		{
			if( ! this.movedDown )
				return y <= this.vertOffset;

			// When the grid grows downward the header starts one pixel below the last gap, which
			// matches the separator line drawn in OnPaint.
			return y >= ( this.CellSpacing + this.DisplayCellSize ) * this.displaySize.Height + this.CellSpacing + 1;
		}

		/// <summary>
		/// Apply a new display grid size and a new grid size.
		/// </summary>
		/// <param name="newDisplaySize">The new display grid size.</param>
		/// <param name="newGridSize">The new grid size.</param>
		private void Performkeynavigation( Size newDisplaySize , Size newGridSize )
		{
			// Both dimensions are clamped to at least 1, so this path never produces an empty
			// selection. Only SetGridSize can set 0x0.
			newGridSize.Width = Math.Max( 1 , newGridSize.Width );
			newGridSize.Height = Math.Max( 1 , newGridSize.Height );

			bool changed = false;

			// The new display size must be positive and fit within maxDisplaySize, which
			// SetMaxSize computes. Before activation maxDisplaySize is (-1,-1), so every display
			// size is rejected.
			if( this.IsValidDisplaySize( newDisplaySize ) )
			{
				changed = true;
				this.displaySize = newDisplaySize;
				// Setting Size goes through SetBoundsCore, which recomputes the bounds from
				// displaySize. displaySize therefore has to be assigned first.
				this.Size = new Size( this.GetTotalWidth() , this.GetTotalHeight() );
				// When the grid grows up or left, the form has to move so that its far edge stays
				// against the dock rectangle.
				if( ! this.movedLeft || ! this.movedDown )
					this.SetLocationRelativeToRectangle();
			}

			// The grid size is checked against the display size after that size may have been
			// updated, so a cell added in this same call can already be selected.
			if( newGridSize != this.GridSize && newGridSize.Width <= this.displaySize.Width && newGridSize.Height <= this.displaySize.Height )
			{
				changed = true;
				this.gridSize = newGridSize;
				this.OnGridSizeChanged();
			}

			if( changed )
				this.Invalidate();
		}

		/// <summary>
		/// Measure the header and position the control.
		/// </summary>
		private void InitDeviceMeasurements()
		{
			// The header height is the font height plus spacing above and below. It must be known
			// before the control is positioned and before SetMaxSize subtracts it.
			this.vertOffset = (int) this.Font.GetHeight() + this.CellSpacing * 2;

			// The form is positioned before SetMaxSize, because that method reads the on-screen
			// rectangle and the grow directions decided here.
			this.SetLocationRelativeToRectangle();
			this.SetMaxSize();
		}

		/// <summary>
		/// Set the new grid size.
		/// </summary>
		/// <param name="newGridSize">The new grid size.</param>
		private void SetGridSize( Size newGridSize )
		{
			// The new size is ignored, with no event raised, when it is unchanged or exceeds the
			// display grid.
			if( newGridSize != this.GridSize )
			{
				if( newGridSize.Width > this.displaySize.Width )
					return;
				if( newGridSize.Height > this.displaySize.Height )
					return;

				this.gridSize = newGridSize;
				this.OnGridSizeChanged();
				this.Invalidate();
			}
		}
	}

	/// <summary>
	/// Class to hold GridSizeChanged event data.
	/// </summary>
	[ToolboxItem( false )]
	internal class GridSizeChangedEventArgs : EventArgs
	{
		private Size newGridSize;

		/// <summary>
		/// Initializes a new instance of the GridSizeChangedEventArgs class.
		/// </summary>
		/// <param name="newGridSize">The new grid size.</param>
		public GridSizeChangedEventArgs( Size newGridSize )
		{
			this.newGridSize = newGridSize;
		}

		public Size NewGridSize
		{
			get
			{
				return this.newGridSize;
			}
		}
	}
}
