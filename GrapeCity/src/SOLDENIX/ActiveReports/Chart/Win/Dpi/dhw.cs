using System;
using System.Windows.Forms;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	partial class SizePickerForm : Form
	{
		public event ItemPickedHandler SelectionChanged;
		public event ItemActivatedHandler Accepted;

		public event NotifyEventHandler Cancelled;

		protected virtual void OnSelectionChanged()
		{
			if (this.SelectionChanged != null)
			{
				this.SelectionChanged(this, new GridSizeSelectedEventArgs(this.SelectedSize));
			}
		}

		protected virtual void OnAccepted()
		{
			if (this.Accepted != null)
			{
				this.Accepted(this, new GridSizeSelectedEventArgs(this.SelectedSize));
			}
		}


		protected virtual void OnCancelled()
		{
			if (this.Cancelled != null)
			{
				this.Cancelled(this, new System.EventArgs());
			}
		}


		#region Designer
		private bool growRight = true; //horzontal grow ;
		private bool growDown = true; //vertical grow ;

		private bool keyboardActive;

		private int labelHeight;  //height of joint in pixel ;

		private Point popupLocation = new Point(0, 0);

		private Size screenMaxCells = new Size(-1, -1); //max size this popup can get.
		int cellGap = 4;

		int cellSize = 20; //width in pixels of each cell

		private Size cellCount = new Size(4, 4); //size of drawing region
		private Size selectedSize = new Size(0, 0); //mouse popup selected size

		private Size maxSize = new Size(0, 0); //maximum allowed size
		private Color highlightColor = SystemColors.Highlight; //selected size color
		private Color textColor = SystemColors.WindowText; //joint color
		private Color borderColor = SystemColors.WindowText; //cell outline color
		private System.ComponentModel.Container components;
		#endregion

		/// <summary>
		/// Constructor for SizePopup control.
		/// </summary>
		/// <param name="anchor">location of sizing pop up.</param>
		public SizePickerForm(Rectangle anchor)
		{
			anchorBounds = anchor;
			this.InitializeComponent();

			this.BackColor = ChartColors.NormalStartColor;

			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
		}

		private void InitializeComponent()
		{
			AutoScale = false;
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Window;
			ClientSize = new System.Drawing.Size(50, 47);
			this.ForeColor = System.Drawing.SystemColors.Control;
			FormBorderStyle = FormBorderStyle.None;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = ResourceLoader.LookupData(41801);
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Hide;
			StartPosition = FormStartPosition.Manual;
		}

		/// <summary>
		/// Override for Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				if (null != components)
					components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Override OnClosed to release the mouse capture.
		/// </summary>
		/// <param name="e">Event args.</param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			this.Capture = false;
		}

		/// <summary>
		/// Override OnActivated to adjust width and acuire the mouse capture.
		/// </summary>
		/// <param name="e">Event args.</param>
		protected override void OnActivated(EventArgs e)
		{
			// This must run before capture and painting. The label height depends on the font, and
			// the location and maximum cell counts are computed from it.
			AdjustToFont();

			base.OnActivated(e);

			// Capture keeps mouse moves arriving past the client edge, which is where the grid
			// grows.
			this.Capture = true;
		}

		/// <summary>
		/// Override OnDeactivate to close when losing focus.
		/// </summary>
		/// <param name="e">Event args.</param>
		protected override void OnDeactivate(EventArgs e)
		{
			// The popup closes before the result is raised. A result still at None becomes Cancel,
			// so listeners always get either Accepted or Cancelled.
			Close();

			switch (this.DialogResult)
			{
				case DialogResult.OK:
					OnAccepted();
					break;
				default:
					if (this.DialogResult == DialogResult.None)
						this.DialogResult = DialogResult.Cancel;

					OnCancelled();
					break;
			}

			base.OnDeactivate(e);
		}

		/// <summary>
		/// Clears the selection when the mouse leaves the popup.
		/// </summary>
		/// <param name="e">Event args.</param>
		protected override void OnMouseLeave(EventArgs e)
		{
			// Leaving with the mouse clears the selection unless the arrow keys are driving it.
			if (!this.keyboardActive)
				this.SetSelection(new Size(0, 0));
		}

		/// <summary>
		/// Override OnMouseUp to allow pick up.
		/// </summary>
		/// <param name="e">Event Args</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (this.IsOverLabel(e.Y) == true)
			{
				// A release over the label accepts only a selection with both sides non-zero.
				this.DialogResult = (this.SelectedSize.Height != 0 &&
					this.SelectedSize.Width != 0) ? DialogResult.OK : DialogResult.Cancel;
				this.Close();
				return;
			}

			// Releasing the right button over the cells neither accepts nor closes, so a right
			// drag can grow the grid.
			if (e.Button == MouseButtons.Right)
			{
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Paint the control.
		/// </summary>
		/// <param name="e">Event args</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			#region Draw Size Dalog

			Size size = this.cellCount;

			#region Draw cells
			if (size.Width > 0 && size.Height > 0)
			{
				Pen drawPen = new Pen(this.BorderColor);
				SolidBrush fillBrush = new SolidBrush(this.HighlightColor);
				SolidBrush fontBrush = new SolidBrush(this.textColor);

				Graphics grp = e.Graphics;
				// Everything is drawn to an offscreen bitmap and copied in one step.
				Bitmap odr = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
				Graphics csr = Graphics.FromImage((Image)odr);
				csr.Clear(this.BackColor);

				csr.DrawRectangle(drawPen, new Rectangle(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1));

				//draw the border rect...
				Rectangle destination = new Rectangle(0, 0, this.CellSize, this.CellSize);
				// When growing left or up, the highlight is anchored at the far edge. Example: 5
				// columns, 2 selected, growing left highlights columns 3 and 4.
				int lastTabRect = this.growRight ? 0 : this.cellCount.Width - this.SelectedSize.Width;
				int firstTabRect = this.growRight ? this.SelectedSize.Width : this.cellCount.Width;
				int selLastTabRect = this.growDown ? 0 : this.cellCount.Height - this.SelectedSize.Height;
				int selFirstTabRect = this.growDown ? this.SelectedSize.Height : this.cellCount.Height;

				//*** CellGap is distance between cells
				destination.X = CellGap;
				// When growing up, the label sits at the top, so the first row starts below it.
				destination.Y = this.CellGap + (this.growDown ? 0 : this.labelHeight);

				for (int nRow = 0; nRow < this.cellCount.Height; nRow++)
				{
					for (int nCol = 0; nCol < this.cellCount.Width; nCol++)
					{
						if (nRow >= selLastTabRect && nRow < selFirstTabRect &&
							nCol >= lastTabRect && nCol < firstTabRect)
						{
							csr.FillRectangle(fillBrush, destination);
						}
						csr.DrawRectangle(drawPen, destination);
						destination.Offset(this.CellSize + this.CellGap, 0);
					}
					destination.X = this.CellGap;
					destination.Y += this.CellGap + this.CellSize;
				}

				//draw bottom line...
				destination.X = 0;
				destination.Width = this.ClientRectangle.Width;
				if (this.growDown == true)
				{
					// When growing down, the label band starts just below the last row and its
					// gap.
					destination.Y = (this.CellGap + this.CellSize) * this.cellCount.Height + this.CellGap;
					destination.Height = this.labelHeight;
					csr.DrawLine(drawPen, 0, destination.Top, destination.Width, destination.Top);
					destination.Y += 1;
				}
				else
				{
					destination.Y = 0;
					destination.Height = this.labelHeight;
					csr.DrawLine(drawPen, 0, this.labelHeight, this.ClientRectangle.Width, this.labelHeight);
				}

				////draw the text out
				StringFormat format = new StringFormat();
				format.LineAlignment = StringAlignment.Center;
				format.Alignment = StringAlignment.Center;
				csr.DrawString(this.GetSizeText(), this.Font, fontBrush, destination, format);
				grp.DrawImage(odr, 0, 0);
				csr.Dispose();
				drawPen.Dispose();

				fillBrush.Dispose();
				fontBrush.Dispose();
				odr.Dispose();
			}
			#endregion

			#endregion
		}

		/// <summary>
		/// Responds to user selecting a size with the mouse.
		/// </summary>
		/// <param name="e">Event Args</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.keyboardActive == true)
				return;

			#region Calculate Selection

			Size newSize = this.cellCount;

			#region Grow size of control if mouse is at outside edge
			if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
			{
				if (this.growRight == true)
				{
					// With a button held, passing the right edge of the last column adds a column.
					// Example: 4 columns, cell 20 and gap 4 trigger at x >= 96.
					if (e.X >= this.cellCount.Width * (this.CellSize + this.CellGap))
						newSize.Width++;
				}
				else
				{
					if (e.X <= this.CellGap)
						newSize.Width++;
				}

				if (this.growDown == true)
				{
					if (e.Y >= this.cellCount.Height * (this.CellSize + this.CellGap))
						newSize.Height++;
				}
				else
				{
					// When growing up, the top band just under the label adds a row.
					if (this.IsOverLabel(e.Y) == false && e.Y <= this.labelHeight + this.CellGap)
						newSize.Height++;
				}
			}
			#endregion

			#region Calculate Size Selection
			Size mouseSize = new Size(0, 0);

			if (this.IsOverLabel(e.Y) == false)
			{
				if (this.growRight == true)
				{
					// Counts full cell pitches, plus one when the remainder passes the gap.
					// Example: pitch 24, gap 4, x = 30 gives 1 + 1 = 2 columns.
					mouseSize.Width = e.X / (this.CellGap + this.CellSize) +
						((e.X % (this.CellGap + this.CellSize) - this.CellGap > 0) ? 1 : 0);
				}
				else
				{
					mouseSize.Width = ((this.ClientRectangle.Width - e.X) / (this.CellGap + this.CellSize)) +
						(((this.ClientRectangle.Width - e.X) % (this.CellGap + this.CellSize) - this.CellGap > 0) ? 1 : 0);
				}

				if (this.growDown == true)
				{
					mouseSize.Height = e.Y / (this.CellGap + this.CellSize) +
						(e.Y % (this.CellGap + this.CellSize) - this.CellGap > 0 ? 1 : 0);
				}
				else
				{
					mouseSize.Height = ((this.ClientRectangle.Bottom - e.Y) / (this.CellGap + this.CellSize)) +
						((this.ClientRectangle.Bottom - e.Y) % (this.CellGap + this.CellSize) > 0 ? 1 : 0);
				}
			}
			#endregion

			#endregion

			// Over the label mouseSize stays 0x0. ResizeGrid then raises it to 1x1.
			this.ResizeGrid(newSize, mouseSize);
		}


		/// <summary>
		/// Allows the keyboard to control sizing.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			#region Newsize cal

			#region curSize && newSize
			Size newSize = this.cellCount;
			Size curSize = this.SelectedSize;
			#endregion

			#region Select New Size
			switch (keyData)
			{

				#region up && down
				case Keys.Down:
				case Keys.Up:
					if (((keyData == Keys.Down) && (this.growDown == true)) ||
						((keyData == Keys.Up) && (this.growDown == false)))
					{
						// Down at the last row grows the grid and the selection together. Width
						// starts at 1 so the selection is never one-sided.
						if (curSize.Height == newSize.Height)
						{
							newSize.Height++;
							curSize.Height++;
							if (curSize.Width == 0)
								curSize.Width = 1;
							this.ResizeGrid(newSize, curSize);
						}
						else
						{
							curSize.Height++;
							if (curSize.Width == 0)
								curSize.Width = 1;
							this.SetSelection(curSize);
						}
					}
					else if (curSize.Height > 0)
					{
						curSize.Height--;
						// When one side drops to 0, the other is cleared too. A selection is
						// either empty or has both sides positive.
						if (curSize.Height == 0)
							curSize.Width = 0;
						this.SetSelection(curSize);
					}
					// Once set, mouse moves and leaving no longer change the selection. The shown
					// code never clears this flag.
					this.keyboardActive = true;
					break;
				#endregion
				#region left && right
				case Keys.Right:
				case Keys.Left:
					if (((keyData == Keys.Right) && (this.growRight == true)) ||
						((keyData == Keys.Left) && (this.growRight == false)))
					{
						// Right at the last column adds a column before the selection widens.
						if (curSize.Width == newSize.Width)
							newSize.Width++;
						curSize.Width++;
						if (curSize.Height == 0)
							curSize.Height = 1;
						this.ResizeGrid(newSize, curSize);
					}
					else if (curSize.Width > 0)
					{
						curSize.Width--;
						if (curSize.Width == 0)
							curSize.Height = 0;
						this.SetSelection(curSize);
					}
					this.keyboardActive = true;
					break;
				#endregion

				#region ENTER

				case Keys.Enter:
					// Enter accepts only a selection with both sides non-zero.
					this.DialogResult = this.SelectedSize.Height != 0 && this.SelectedSize.Width != 0 ?
						DialogResult.OK : DialogResult.Cancel;
					this.Close();
					break;
				#endregion

				#region ESC
				case Keys.Escape:
					this.DialogResult = DialogResult.Cancel;
					this.Close();
					break;
				#endregion
			}
			#endregion


			#endregion
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Keeps the popup size fitted to the grid.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// Requested width and height are ignored. The size always follows the cell count.
			// Example: 4x4 with cell 20 and gap 4 gives a width of 24*4 + 4 + 1 = 101.
			base.SetBoundsCore(x, y, this.GetPopupWidth(), this.GetPopupHeight(), specified);
		}


		#region Sizing Priperties

		////////////////////////////////////
		////	Sizing properties
		////////////////////////////////////
		/// <summary>
		/// The distance between cells.
		/// </summary>
		public int CellGap
		{
			get
			{
				return this.cellGap;
			}
			set
			{
				this.cellGap = value;
			}
		}

		/// <summary>
		/// The width of each cell.
		/// </summary>
		public int CellSize
		{
			get
			{
				return this.cellSize;
			}
			set
			{
				this.cellSize = value;
			}
		}

		/// <summary>
		/// Number of cells showing in popup.
		/// </summary>
		public Size CellCount
		{
			get
			{
				return this.cellCount;
			}
			set
			{
				this.cellCount = value;
			}
		}

		/// <summary>
		/// Size of last selection made.
		/// </summary>
		public Size SelectedSize
		{
			get
			{
				return this.selectedSize;
			}
		}

		/// <summary>
		/// Maximum allowable size snapped to this.
		/// </summary>
		public Size MaxSize
		{
			get
			{
				return this.maxSize;
			}
			set
			{
				this.maxSize = value;
			}
		}
		/// <summary>
		/// Color of selected rectangle.
		/// </summary>
		public Color HighlightColor
		{
			get
			{
				return this.highlightColor;
			}
			set
			{
				this.highlightColor = value;
			}
		}
		/// <summary>
		/// Color of drawing region to size region joint.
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
		/// <summary>
		/// Color of all but selected cell.
		/// </summary>
		public Color BorderColor
		{
			get
			{
				return this.borderColor;
			}
			set
			{
				this.borderColor = value;
			}
		}

		#endregion Sizing Properties

		#region The Rest

		Rectangle anchorBounds; //screen location and size of control that triggered dialog.

		#region None
		/// <summary>
		/// Adjust size of popup to not go off screen.
		/// </summary>
		private void UpdateMaxCells()
		{
			System.Windows.Forms.Screen curScreen = System.Windows.Forms.Screen.FromPoint(new Point(this.anchorBounds.X, this.anchorBounds.Bottom));
			#region Set max Size
			{
				Rectangle screenRect = this.RectangleToScreen(this.ClientRectangle);

				#region  Set Max Width
				int width;

				if (this.growRight == false)
				{
					// When growing left, the room runs from the working area's left edge to the
					// popup's right edge.
					width = System.Math.Abs(curScreen.WorkingArea.X - (screenRect.Left + screenRect.Width));
				}
				else
				{
					width = System.Math.Abs(curScreen.WorkingArea.Right - screenRect.Left);
				}

				// Example: 500 pixels of room with gap 4 and cell 20 gives 496 / 24 = 20 columns.
				this.screenMaxCells.Width = (width - this.CellGap) / (this.CellSize + this.CellGap);
				#endregion
				#region Set Max Height
				int height = this.growDown ? System.Math.Abs(curScreen.WorkingArea.Bottom - screenRect.Top) :
					System.Math.Abs(screenRect.Bottom - curScreen.WorkingArea.Y);

				this.screenMaxCells.Height = (height - this.labelHeight) / (this.CellSize + this.CellGap);
				#endregion

				#region If various max sizes set use them
				// An empty MaxSize (0x0) means only the screen limits apply.
				if (!this.maxSize.IsEmpty)
				{
					if (this.screenMaxCells.Width > this.maxSize.Width)
						this.screenMaxCells.Width = this.MaxSize.Width;
					if (this.screenMaxCells.Height > this.maxSize.Height)
						this.screenMaxCells.Height = this.MaxSize.Height;
				}
				#endregion
			}
			#endregion
		}

		/// <summary>
		/// Checks size validity.
		/// </summary>
		/// <param name="size">Size to check.</param>
		/// <returns></returns>
		private bool IsValidSize(Size size) //non static
		{
			int width = size.Width;
			int maxWidth = this.screenMaxCells.Width;
			if (width <= maxWidth)
			{
				if (size.Height <= this.screenMaxCells.Height)
				{
					if ((size.Height > 0))
						return size.Width > 0;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns the height in pixels of a size
		/// </summary>
		/// <returns>the height in pixels</returns>
		private int GetPopupHeight()
		{
			return ((this.CellGap + this.CellSize) * this.cellCount.Height) +
				this.CellGap + this.labelHeight;
		}

		/// <summary>
		/// Adjusts the direction and screen location to show control.
		/// </summary>
		private void UpdateLocation()
		{
			System.Windows.Forms.Screen curScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(this.anchorBounds.X, this.anchorBounds.Bottom));

			{
				Rectangle screenRect = curScreen.Bounds;

				int left;
				int right;
				int bottom;
				int width;
				int height;
				left = screenRect.Left;


				screenRect = curScreen.Bounds;
				screenRect = curScreen.Bounds;
				right = screenRect.Left + screenRect.Width;
				screenRect = curScreen.Bounds;
				bottom = screenRect.Top + screenRect.Height;
				width = this.GetPopupWidth();
				height = this.GetPopupHeight();
				// If the popup does not fit right of the anchor, it grows left. It is
				// right-aligned to the anchor when the anchor's right edge is on the same screen,
				// else to the screen's right edge.
				if (this.anchorBounds.X + width <= right)
				{
					if (this.anchorBounds.X < left) //make sure it doesn't go right off the screen.
						this.popupLocation.X = left;
					else
						this.popupLocation.X = this.anchorBounds.X;
				}
				else
				{
					// The grow flags are only ever turned false. Once the popup grows left or up,
					// it keeps that direction.
					this.growRight = false;
					if (Screen.FromPoint(new System.Drawing.Point(anchorBounds.X + anchorBounds.Width, 0)) == curScreen)
						this.popupLocation.X = this.anchorBounds.Right - width;
					else
						this.popupLocation.X = right - width;
				}
				// If the popup does not fit below the anchor, it opens above it and grows up.
				if (this.anchorBounds.Bottom + height <= bottom)
					this.popupLocation.Y = this.anchorBounds.Bottom;
				else
				{
					this.growDown = false;
					this.popupLocation.Y = this.anchorBounds.Y - height;
				}
			}
			this.Location = this.popupLocation;
		}

		/// <summary>
		///Returns the width in pixels of a size.
		/// </summary>
		/// <returns>the width in pixels.</returns>
		private int GetPopupWidth()
		{
			// The extra pixel fits the outline that is drawn at Width - 1.
			return ((this.CellGap + this.CellSize) * this.cellCount.Width) + this.CellGap + 1;
		}

		/// <summary>
		/// Checks to see if mouse is over height popup.
		/// </summary>
		/// <param name="nMouseY">Y location of mouse</param>
		/// <returns>True if mouse is over height part of popup.</returns>
		private bool IsOverLabel(int nMouseY)
		{
			if (this.growDown == false)
			{
				// When growing up, the label band is at the top.
				return nMouseY <= this.labelHeight;
			}
			else
			{
				// The +1 skips the separator line drawn at the top of the label band.
				return nMouseY >= (this.CellGap + this.CellSize) * this.cellCount.Height + this.CellGap + 1;
			}
		}

		private void ResizeGrid(Size newSize, Size selSize)
		{
			// A selection here is never smaller than 1x1. Only SetSelection can clear it to 0x0.
			selSize.Width = System.Math.Max(1, selSize.Width);
			selSize.Height = System.Math.Max(1, selSize.Height);

			bool sizeChanged = false;

			// The grid grows only within screenMaxCells and only when both counts are positive.
			if (this.IsValidSize(newSize))
			{
				sizeChanged = true;
				this.cellCount = newSize;
				this.Size = new Size(this.GetPopupWidth(), this.GetPopupHeight());
				// When growing left or up, the popup must move so that its anchored edge stays
				// next to the trigger control.
				if ((this.growRight == false) || (this.growDown == false))
				{
					this.UpdateLocation();
				}
			}

			// A selection is taken only if it fits inside the grid, which may just have grown.
			if ((selSize != this.selectedSize) && ((selSize.Width <= this.cellCount.Width) && (selSize.Height <= this.cellCount.Height)))
			{
				sizeChanged = true;
				this.selectedSize = selSize;
				this.OnSelectionChanged();
			}

			if (sizeChanged)
				this.Invalidate();
		}

		/// <summary>
		/// Adjust size of popup based on Font Size.
		/// </summary>
		private void AdjustToFont()
		{
			// Label band is the font height plus a gap above and below. Example: font height 13
			// and gap 4 give 13 + 8 = 21 pixels.
			this.labelHeight = (int)(this.Font.GetHeight() + (this.CellGap << 1));

			this.UpdateLocation();
			// This runs after UpdateLocation because it reads the popup's screen rectangle and the
			// grow directions that UpdateLocation may have flipped.
			this.UpdateMaxCells();
		}

		/// <summary>
		/// Sets the selected size if it fits in the grid.
		/// </summary>
		/// <param name="size">Size to select.</param>
		private void SetSelection(Size size)
		{
			if (size != this.selectedSize)
			{
				if (size.Width <= cellCount.Width && size.Height <= cellCount.Height)
				{
					selectedSize = size;
					OnSelectionChanged();
					this.Invalidate();
				}
			}
		}
		#endregion

		#endregion the rest
	}

	/// <summary>
	/// The Size is a struct, so each event carries the selection as it was when the event was
	/// raised.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	class GridSizeSelectedEventArgs : System.EventArgs
	{
		// Methods
		public GridSizeSelectedEventArgs(System.Drawing.Size size)
		{
			this.size = size;
		}

		// Properties
		public System.Drawing.Size Size
		{
			get
			{
				return this.size;
			}
		}


		// Fields
		private System.Drawing.Size size;
	}

}
