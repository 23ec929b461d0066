using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor
{
	/// <summary>
	/// Palette window
	/// </summary>
	internal class CustomColorsPalette : Control
	{
		/// <summary>
		/// Windows form editor service
		/// </summary>
		IWindowsFormsEditorService _winFormsEditorService;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="winFormsEditorService"></param>
		public CustomColorsPalette(IWindowsFormsEditorService winFormsEditorService)
		{
            // Shows an 8x8 grid of 64 cells. Cell numbers are 1-based and 0 means none. Cells 1-48
            // hold fixed colors and cells 49-64 are editable custom slots.
            this._winFormsEditorService = winFormsEditorService;
			this.BackColor = System.Drawing.SystemColors.Control;
			// All drawing happens in OnPaint into a buffer, so the small invalidations for hover
			// and selection repaint without flicker.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint |
					ControlStyles.UserPaint |
					ControlStyles.DoubleBuffer, true);

			InitCustomColors();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CustomColorsPalette()
		{
            this._winFormsEditorService = null;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.SetStyle(ControlStyles.AllPaintingInWmPaint |
				ControlStyles.UserPaint |
				ControlStyles.DoubleBuffer, true);
			InitCustomColors();
		}

        /// <summary>
        /// 1-based number of the first custom cell, the one just after the 48 fixed colors that
        /// fill the first six rows.
        /// </summary>
        private const int FIRST_CUSTOM_COLOR = 49;

		/// <summary>
		/// Inits the custom color palette
		/// </summary>
		private void InitCustomColors()
		{
			// 48 RGB triples, listed row by row in grid order.
			int[,] colors = {{255, 255, 255}, {255, 192, 192}, {255, 224, 192}, {255, 255, 192}, {192, 255, 192}, {192, 255, 255}, {192, 192, 255}, {255, 192, 255},
						{224, 224, 224}, {255, 128, 128}, {255, 192, 128}, {255, 255, 128}, {128, 255, 128}, {128, 255, 255}, {128, 128, 255}, {255, 128, 255},
						{192, 192, 192}, {255, 0, 0}, {255, 128, 0}, {255, 255, 0}, {0, 255, 0}, {0, 255, 255}, {0, 0, 255}, {255, 0, 255},
						{128, 128, 128}, {192, 0, 0}, {192, 64, 0}, {192, 192, 0}, {0, 192, 0}, {0, 192, 192}, {0, 0, 192}, {192, 0, 192},
						{64, 64, 64}, {128, 0, 0}, {128, 64, 0}, {128, 128, 0}, {0, 128, 0}, {0, 128, 128}, {0, 0, 128}, {128, 0, 128},
						{0, 0, 0}, {64, 0, 0}, {128, 64, 64}, {64, 64, 0}, {0, 64, 0}, {0, 64, 64}, {0, 0, 64}, {64, 0, 64}};
			int x;
			for( x = 0; x <= colors.GetUpperBound(0); x++ )
				mPaletteColors[x] = Color.FromArgb(colors[x,0], colors[x,1], colors[x,2]);
			// The 16 remaining slots start Empty, which marks an unused custom slot that is drawn
			// white.
			for( x = colors.GetUpperBound(0) + 1; x <= mPaletteColors.GetUpperBound(0); x++ )
				mPaletteColors[x] = Color.Empty;
		}

		/// <summary>
		/// Returns a rectangle of a color field at the specified column and row
		/// </summary>
		/// <param name="x">Column field</param>
		/// <param name="y">Row field</param>
		/// <returns>Rectangle of the color field</returns>
		private Rectangle GetColorRectangle(int x, int y)
		{
			// Cells sit on a 24 px pitch with a 20 px swatch and a 3,2 offset, so column 2, row 1
			// gives (51, 26, 20, 20).
			return new Rectangle(x * 24 + 3, y * 24 + 2, 20, 20);
		}

		/// <summary>
		/// Returns three points of the specified rectangle for shadow drawing
		/// </summary>
		/// <param name="rc">Rectangle for which the points should be calculated</param>
		/// <returns></returns>
		private Point[] GetLowerPointsFromRect(Rectangle rc)
		{
			return new Point[] {new Point(rc.Left, rc.Bottom),
									 new Point(rc.Right, rc.Bottom),
									 new Point(rc.Right, rc.Top)};
		}

		/// <summary>
		/// Returns the rectangle of the color cell by index
		/// </summary>
		/// <param name="index">the index of the color cell</param>
		/// <returns>Rectangle of the color cell</returns>
		private Rectangle GetRectangleFromIndex(int index)
		{
			// Takes a 1-based number. For example, 10 gives index 9, which is column 9 % 8 = 1 and
			// row 9 / 8 = 1, so the cell is (27, 26, 20, 20) and inflates to (26, 25, 22, 22).
			index --;
			int nRow = index % 8;
			int nCol = index / 8;
			Rectangle rc = GetColorRectangle(nRow, nCol);
            rc.Inflate(1, 1);
			return rc;
		}

		/// <summary>
		/// Returns the first free cell of the 8-row
		/// </summary>
		/// <returns>Number of the free cell</returns>
		private int GetFirstFreeCustomColor()
		{
			// Scans custom slots 48-63 and returns a 1-based number. When every slot is full it
			// returns 49, so the first custom cell gets overwritten.
			for (int i = 48; i <= mPaletteColors.GetUpperBound(0); i++)
			{
				if (mPaletteColors[i] == Color.Empty)
				{
					return i + 1;
				}
			}
			return FIRST_CUSTOM_COLOR;
		}

		#region Events & Overrides

		/// <summary>
		/// Paint event. Paintes the standard palette.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			DrawStandardPalette(e.Graphics);
		}

		/// <summary>
		/// Key events.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Only Down is handled here. All four arrows go through ProcessKey.
			if (e.KeyCode == Keys.Down)
			{
				if (mSelectedColor + 8 < 65)
				{
					mSelectedColor += 8;
					ChangeSelectionRectangle();
				}
			}
		}

		/// <summary>
		/// Mouse down event
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{
					Rectangle rc = GetColorRectangle(x, y);
					// Growing each cell by 2 px makes it 24 px wide, matching the pitch, so a
					// click in the gap between swatches still lands on a cell.
					rc.Inflate(2, 2);
					if (rc.Contains(e.X, e.Y))
					{
						//update the selection
						mSelectedColor = y * 8 + x + 1; // because 0 means no selection

						//custom colors command
						if (mSelectedColor > 48 && e.Button == MouseButtons.Right)
						{
							// Right-clicking a custom cell edits that slot. The setter reached
							// through OnColorChanged writes the dialog color into the clicked
							// cell, and the selection number then points at the stored color.
							OnOpenColorDialog(mPaletteColors[mSelectedColor-1]);
							return;
						}

						//update selection and color
						ChangeSelectionRectangle();
						return;
					}
				}
			}
		}

		/// <summary>
		/// Mouse move event
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{
					Rectangle rc = GetColorRectangle(x, y);
					rc.Inflate(2, 2);
					if (rc.Contains(e.X, e.Y))
					{
						//update the color
						int newHoverColorIndex = y * 8 + x + 1;
							
						// Repaints only when the pointer moves to a different cell.
						if (newHoverColorIndex != mHoverColor)
						{
							// Undraw old one
							if (mHoverColor != 0)
								InvalidateHoverRect(mHoverColor);

							// Hover new one
							mHoverColor = newHoverColorIndex;
							InvalidateHoverRect(mHoverColor);
						}
						return;
					}
				}
			}

			// Undraw old stuff
			if (mHoverColor != 0)
				InvalidateHoverRect(mHoverColor);

			// No color selected
			mHoverColor = 0;
		}

		private void InvalidateHoverRect(int index)
		{
			Rectangle rectangle = GetRectangleFromIndex(mHoverColor);
			rectangle.Inflate(5, 5);
			Invalidate(rectangle);
		}

		#endregion

		#region Additional methods
		/// <summary>
		/// Draws the 8 x 8 color palette.
		/// </summary>
		/// <param name="g">Graphic to paint</param>
		private void DrawStandardPalette(Graphics g)
		{
			Brush brFill;
			Pen framePen = new Pen(Color.Black, 1.0f);
			Pen darkPen = new Pen(ControlPaint.Dark(BackColor));
			Pen darkDarkPen = new Pen(ControlPaint.DarkDark(BackColor));
			Pen lightLightPen = new Pen(ControlPaint.LightLight(BackColor));
			int index = 0;

			// The whole grid is redrawn on every paint.
			g.Clear(BackColor);

			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{
					Rectangle rc = GetColorRectangle(x, y);
					// Empty custom slots are shown as white.
					brFill = new SolidBrush((mPaletteColors[index] == Color.Empty) ? Color.White : mPaletteColors[index]);
					index++;
					g.FillRectangle(brFill, rc);

					g.DrawRectangle(darkDarkPen, rc);
					// Light lines on the bottom and right edges of an outer and an inner frame
					// give each swatch a bevelled look.
					g.DrawLines(lightLightPen, GetLowerPointsFromRect(rc));

					rc.Inflate(-1, -1);
					g.DrawRectangle(darkPen, rc);
					g.DrawLines(lightLightPen, GetLowerPointsFromRect(rc));

					brFill.Dispose();
				}
			}
			// The dotted selection frame appears only once a selection has been made, since the
			// rectangle starts with width 0.
			if (mSelectionRect.Width > 0)
			{
				framePen.DashStyle = DashStyle.Dot;
				g.DrawRectangle(framePen, mSelectionRect);
				framePen.Dispose();
			}
			darkPen.Dispose();
			darkDarkPen.Dispose();
			lightLightPen.Dispose();
		}

		/// <summary>
		/// Updates the selection rectangle
		/// </summary>
		private void ChangeSelectionRectangle()
		{
			Rectangle rc = mSelectionRect;
			int nIndex = mSelectedColor - 1;
			// Numbers outside 1-64, including 0 for none, are ignored.
			if (nIndex < mPaletteColors.GetLowerBound(0) || nIndex > mPaletteColors.GetUpperBound(0))
				return;

			// The old frame's area, grown by 5 px, is invalidated so its dotted outline is erased
			// before the new frame is drawn.
			rc.Inflate(5, 5);
			if (mSelectionRect.Width != 0)
				Invalidate(rc);

			mSelectionRect = GetRectangleFromIndex(mSelectedColor);

			rc = mSelectionRect;
			rc.Inflate(5, 5);
			Invalidate(rc);

			// The change is raised only after the new frame is set.
			OnColorChanged(mPaletteColors[nIndex]);
		}

		/// <summary>
		/// Color change event
		/// </summary>
		/// <param name="color"></param>
		protected virtual void OnColorChanged(Color color)
		{
			// The setter called here calls ChangeSelectionRectangle, which comes back to this
			// method. The second pass finds the color already stored and returns, which ends the
			// cycle.
			SelectedColor = color;
			if (null != SelectedColorChanged)
				SelectedColorChanged(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Custom colors event
		/// </summary>
		/// <param name="color"></param>
		protected virtual void OnOpenColorDialog(Color color)
		{
			ColorDialog cd = new ColorDialog();
			cd.Color = color;
			cd.FullOpen = true;
			if (cd.ShowDialog(this) == DialogResult.OK)
				OnColorChanged(cd.Color);
		}

		/// <summary>
		/// SelectedColor property. Provides working with the selected color.
		/// </summary>
		public Color SelectedColor
		{
			get
			{
				// Needs a number from 1 to 64. An empty custom slot reads as white.
				Color c = mPaletteColors[mSelectedColor-1];
                return (c == Color.Empty ? Color.White : c).CheckKnownColors();
			}
			set
			{
				// Matches on RGB only, ignoring alpha and name, and the first match wins. On a
				// match only the number changes: the frame isn't moved and no event is raised.
				Color newColor = (Color)value;
				for (int x = 0; x <= mPaletteColors.GetUpperBound(0); x++)
					if (mPaletteColors[x].R == newColor.R && mPaletteColors[x].G == newColor.G && mPaletteColors[x].B == newColor.B)
					{
						mSelectedColor = x + 1;
						return;
					}

				// if new color is not in the standard palette we put it to the custom palette
				if (mSelectedColor < FIRST_CUSTOM_COLOR)
					mSelectedColor = GetFirstFreeCustomColor();
				mPaletteColors[mSelectedColor -1] = newColor;
				ChangeSelectionRectangle();
			}
		}

		/// <summary>
		/// Palette arrows command
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		public bool ProcessKey(Keys keyData)
		{
			// Moves through row-major numbers, so Right from 8 goes to 9 at the start of the next
			// row. Arrow keys return true even at an edge, so the key is always consumed.
			switch (keyData)
			{
				case Keys.Down:
					if (mSelectedColor + 8 < 65)
					{
						mSelectedColor += 8;
						ChangeSelectionRectangle();
					}
					return true;
				case Keys.Up:
					if (mSelectedColor - 8 > 0)
					{
						mSelectedColor -= 8;
						ChangeSelectionRectangle();
					}
					return true;
				case Keys.Left:
					if (mSelectedColor != 1)
					{
						mSelectedColor--;
						ChangeSelectionRectangle();
					}
					return true;
				case Keys.Right:
					if (mSelectedColor != 64)
					{
						mSelectedColor++;
						ChangeSelectionRectangle();
					}
					return true;
			}

			return false;
		}
		#endregion

		#region Fields

		/// <summary>
		/// Number of the currently selected color
		/// </summary>
		private int mSelectedColor = 1;
		/// <summary>
		/// 1-based number of the hovered cell, where 0 means none.
		/// </summary>
		private int mHoverColor;
			
		/// <summary>
		/// Current selection rectangle
		/// </summary>
		private Rectangle mSelectionRect = new Rectangle(0, 0, 0, 0);

		/// <summary>
		/// Color change event
		/// </summary>
		internal event EventHandler SelectedColorChanged;

		/// <summary>
		/// Palette of the custom colors
		/// </summary>
		private Color[] mPaletteColors = new Color[64];
		#endregion
	}
}
