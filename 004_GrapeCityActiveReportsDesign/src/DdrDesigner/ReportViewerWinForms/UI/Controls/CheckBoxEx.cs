/*
 * A check box that paints its own box, check mark and text when FlatStyle is Flat, which the
 * constructor sets, and leaves painting to the base class otherwise. Colors, pens, brushes, font,
 * box size and padding come from a ControlRendering built from the service provider. The box
 * rectangle is cached in _checkBoxArea and reset on resize or right-to-left change, so it is
 * rebuilt on the next read. GetPreferredSize and SetBoundsCore grow the height to fit wrapped
 * text, measured in the same width the painter gives the text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	public class CheckBoxEx : CheckBox, ILayoutControl, ILayoutIndentable
	{
		private ControlRendering _controlRendering;

		CheckBoxInfo CheckBoxInfo;

		bool _isMouseOver = false;
		/// <summary>
		/// Empty marks the cached box rectangle as stale; CheckBoxArea rebuilds it on the next
		/// read.
		/// </summary>
		Rectangle _checkBoxArea = System.Drawing.Rectangle.Empty;
		
		/// <summary>
		/// Extra gap between box and text for each reading direction, scaled from 10 and 16 pixels
		/// to the current DPI in the constructor.
		/// </summary>
		int _leftToRightTextRectOffset;
		int _rightToLeftTextRectOffset;

		public CheckBoxEx(IServiceProvider serviceProvider)
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, false);
			SetStyle(ControlStyles.Opaque, false);

			this._controlRendering = new ControlRendering(serviceProvider, null);
			// The font, box size, text padding and minimum height used by painting and sizing all
			// come from this object.
			CheckBoxInfo = _controlRendering.ControlInfo(typeof(CheckBoxEx)) as CheckBoxInfo;
	
			this.Font = CheckBoxInfo.Font;
			FlatStyle = FlatStyle.Flat;
			
			_leftToRightTextRectOffset = _controlRendering.ScaleToCurrentDpiX(10);
			_rightToLeftTextRectOffset = _controlRendering.ScaleToCurrentDpiX(16);
		}

		public ControlInfo ControlInfo
		{
			get
			{
				return CheckBoxInfo;
			}
		}

		/// <summary>
		/// Centers the box vertically, one pixel above true center, at the left edge or 15 pixels
		/// in from the right edge; e.g. height 20 and box height 13 give Y = (20 - 13) / 2 - 1 = 2.
		/// </summary>
		Rectangle CheckBoxArea
		{
			get
			{
				if(_checkBoxArea.IsEmpty)
				{
					Rectangle clientArea = new Rectangle(0,0,Width, Height);
					if(RightToLeft == RightToLeft.No)
						_checkBoxArea = new Rectangle(clientArea.X, clientArea.Y + (clientArea.Height - CheckBoxInfo.BoxSize.Height)/2 - 1, CheckBoxInfo.BoxSize.Width, CheckBoxInfo.BoxSize.Height);
					else
						_checkBoxArea = new Rectangle(clientArea.Right - 15, clientArea.Y + (clientArea.Height - CheckBoxInfo.BoxSize.Height) / 2 - 1, CheckBoxInfo.BoxSize.Width, CheckBoxInfo.BoxSize.Height);
				}

				return _checkBoxArea;
			}
		}

		/// <summary>
		/// Fills the background over the visible clip, or the whole client when the clip is empty,
		/// then draws the box only if it meets the clip, then the text; with Button appearance only
		/// the background is painted.
		/// </summary>
		private void DrawCheckBox(Graphics g, Rectangle client, string text, Font font, Color textColor, Color backgroundColor, RightToLeft layout, bool enabled, bool mouseOver, bool focused, bool isChecked, CheckState checkState, Appearance appearance)
		{
			using(Brush back = new SolidBrush(backgroundColor))
				g.FillRectangle(back, g.IsVisibleClipEmpty ? client : g.VisibleClipBounds);

			Rectangle checkBoxArea = CheckBoxArea;

			if(g.IsVisibleClipEmpty || g.IsVisible(checkBoxArea))
			{
				if(appearance == Appearance.Normal)
				{
					if(enabled)
					{
						// Enabled boxes get a 45-degree gradient; disabled ones get a flat
						// control-background fill.
						using(Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(checkBoxArea, _controlRendering.Colors.ContentDark, _controlRendering.Colors.ControlLightLight, 45))
							g.FillRectangle(brush, checkBoxArea);
					}
					else
						g.FillRectangle(_controlRendering.Brushes.ControlBackground, checkBoxArea);

					// A highlighted border shows hover or focus, but only while enabled.
					if(enabled && (mouseOver || focused))
						g.DrawRectangle(_controlRendering.Pens.SelectedText, checkBoxArea);
					else
						g.DrawRectangle(_controlRendering.Pens.ControlDark, checkBoxArea);

					// Half the box height gives the box center, which DrawCheck uses as its
					// reference point.
					int half = CheckBoxInfo.BoxSize.Height / 2;

					// Indeterminate also draws the check so the wash below can dim it into a
					// grayed mark.
					if(isChecked || checkState == CheckState.Indeterminate)
						DrawCheck(g, checkBoxArea.X + half, checkBoxArea.Y + half, enabled);

					if(checkState == CheckState.Indeterminate)
					{
						// Alpha 200 keeps the check faintly visible under the background color,
						// leaving the 1-pixel border untouched.
						using(Brush indetBrush = new SolidBrush(Color.FromArgb(200, _controlRendering.Colors.ControlBackground)))
							g.FillRectangle(indetBrush, checkBoxArea.X + 1, checkBoxArea.Y + 1, checkBoxArea.Width - 2, checkBoxArea.Height - 2);
					}
				}
			}

			if(appearance == Appearance.Normal)
			{
				//add the ui cue offset
				int uiCueOffset = this.ControlInfo.TextPadingLeft + 1;
				// With TextPadingLeft 3 and width 100, the text starts at X 4 with width 96;
				// left-to-right then shifts it past the box (e.g. X 14, width 86 at 96 DPI), while
				// right-to-left only trims the width so the box on the right stays clear.
				Rectangle textRect = new Rectangle(client.X + uiCueOffset, client.Y, client.Width - uiCueOffset, client.Height);
                if(layout == RightToLeft.No)
				{
					textRect.X = (textRect.X + this._leftToRightTextRectOffset);
					textRect.Width = (textRect.Width -  this._leftToRightTextRectOffset); 
				}
				else
				{
					textRect.Width = (textRect.Width -  this._rightToLeftTextRectOffset);
				}

				if(g.IsVisibleClipEmpty || g.IsVisible(textRect))
				{
					using(StringFormat format = new StringFormat())
					{
						using(Brush brush = new SolidBrush(textColor))
						{
							format.LineAlignment = StringAlignment.Center;
							format.Trimming = StringTrimming.EllipsisCharacter;
							format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
							if(layout == RightToLeft.Yes)
								format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

							if(enabled)
								g.DrawString(text, font, brush, textRect, format);
							else
								ControlPaint.DrawStringDisabled(g, text, font, backgroundColor, textRect, format);
						}

						// The focus rectangle hugs the measured text, 2 pixels taller and
						// vertically centered, and for right-to-left is aligned to the text
						// rectangle's right edge.
						if(focused)
						{
							Rectangle focusRect = textRect;
							SizeF size = g.MeasureString(text, font, focusRect.Width, format);
							focusRect.Width = (int) size.Width;
							focusRect.Y = (focusRect.Height - ((int) size.Height + 2)) / 2;
							focusRect.Height = (int) size.Height + 2;
							if(layout == RightToLeft.Yes)
								focusRect.X = textRect.Right - focusRect.Width;
							ControlPaint.DrawFocusRectangle(g, focusRect);
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws a two-segment tick three times, one pixel lower each time, for a 3-pixel-thick
		/// mark spanning about x - 3 to x + 3 and y - 3 to y + 3.
		/// </summary>
		private void DrawCheck(Graphics g, int x, int y, bool enabled)
		{
			x -= 3;
			y -= 3;

			Point a = new Point(x, y + 2);
			Point b = new Point(x + 2, y + 4);
			Point c = new Point(x + 6, y);

			Color color = Color.Black;

			if(!enabled)
				color = _controlRendering.Colors.ControlDark;
		
			using(Pen pen = new Pen(color))
			{
				g.DrawLine(pen, a, b);
				g.DrawLine(pen, b, c);
				
				a.Y++;
				b.Y++;
				c.Y++;

				g.DrawLine(pen, a, b);
				g.DrawLine(pen, b, c);

				a.Y++;
				b.Y++;
				c.Y++;
					
				g.DrawLine(pen, a, b);
				g.DrawLine(pen, b, c);
			}
		}

		/// <summary>
		/// In flat mode only the box area plus a 1-pixel margin is repainted so the border can
		/// switch to the hover color.
		/// </summary>
		protected override void OnMouseEnter(EventArgs e)
		{
			if(this.FlatStyle != FlatStyle.Flat) 
			{
				base.OnMouseEnter(e);
				return;
			}
			this._isMouseOver = true;
			this.Invalidate(Rectangle.Inflate(CheckBoxArea, 1, 1));
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if(this.FlatStyle != FlatStyle.Flat) 
			{
				base.OnMouseLeave(e);
				return;
			}
			this._isMouseOver = false;
			this.Invalidate(Rectangle.Inflate(CheckBoxArea, 1, 1));
		}

		/// <summary>
		/// The whole control is repainted because the focus rectangle is drawn around the text, not
		/// the box.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if(this.FlatStyle == FlatStyle.Flat)
			{
				Graphics g = e.Graphics;
				Rectangle client = new Rectangle(0,0,Width,Height);
				
				DrawCheckBox(g, client, Text, this.Font, ForeColor, BackColor, RightToLeft, Enabled, _isMouseOver, this.Focused, Checked, CheckState, Appearance);
			}
			else
			{
				base.OnPaint(e);
			}
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			Size preferredSize = base.GetPreferredSize(proposedSize);
			int newHeight = SizeControlBasedOffOfText(preferredSize.Height, preferredSize.Width);
			preferredSize.Height = newHeight;
			return preferredSize;
		}

		/// <summary>
		/// A width change can rewrap the text, so the height is recomputed and Height is added to
		/// the specified bounds so the base call applies it.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (Width != width)
			{
				specified = specified | BoundsSpecified.Height;
				height = SizeControlBasedOffOfText(height, width);
			}

			base.SetBoundsCore(x, y, width, height, specified);
		}

		/// <summary>
		/// Box position depends on size, so the cache is cleared.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			_checkBoxArea = Rectangle.Empty;
		}

		/// <summary>
		/// The box moves to the other side, so the cache is cleared.
		/// </summary>
		protected override void OnRightToLeftChanged(EventArgs e)
		{
			base.OnRightToLeftChanged (e);
			_checkBoxArea = Rectangle.Empty;
		}

		/// <summary>
		/// Returns oldHeight unchanged for empty text; otherwise measures the text with the same
		/// format and available width as DrawCheckBox, using a 1x1 bitmap only to get a Graphics.
		/// </summary>
		private int SizeControlBasedOffOfText(int oldHeight, int controlWidth)
		{
			int newHeight = oldHeight;
			if(Text.Length == 0)
				return newHeight;
			
			using(StringFormat format = new StringFormat())
			{
				using(Bitmap bitmap = new Bitmap(1,1))
				{
					using(Graphics g = Graphics.FromImage(bitmap))
					{
						format.LineAlignment = StringAlignment.Center;
						format.Trimming = StringTrimming.EllipsisCharacter;
						format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
						if(RightToLeft == RightToLeft.Yes)
							format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

						int uiCueOffset = this.ControlInfo.TextPadingLeft + 1;
						int availableTextPixels = controlWidth - uiCueOffset;
						
						if(RightToLeft == RightToLeft.No)
							availableTextPixels = availableTextPixels - _leftToRightTextRectOffset;
						else
							availableTextPixels = availableTextPixels - _rightToLeftTextRectOffset;

						// Measured height plus one, never less than the info height; e.g. text
						// measuring 29.6 rounds to 30 and gives 31 if the minimum is lower.
						newHeight = Math.Max(Convert.ToInt32((g.MeasureString(Text, Font, availableTextPixels, format).Height)) + 1, 
							this.ControlInfo.Height);
					}
				}
			}

			return newHeight;
		}
	}
}
