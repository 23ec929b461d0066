/*
 * Draws tabs as separate rounded buttons for a CustomTabControl, supplying the hooks its base
 * provider calls while painting. AddTabBorder builds a rounded-rectangle outline inset by Margin.
 * PaintTab fills that outline and draws a separator on the right of every tab but the last. The
 * FillTab overloads paint the selected tab as a gradient clipped to the outline, with a one-pixel
 * border. Changing SeparatorLineColor or Margin invalidates the owning control, so the next paint
 * uses the new value. Only Top and Bottom alignments get an outline; AddTabBorder throws for the
 * others.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class TabStyleButtonsProvider : TabStyleProvider
	{
		/// <summary>
		/// Inset of each tab's button inside its tab bounds: X applies to the left and right sides,
		/// Y to the top and bottom. The Margin setter keeps both values from going negative.
		/// </summary>
		private Point _margin;
		private Color _TabBorderColor = Color.Empty;
		/// <summary>
		/// Color of the vertical line that PaintTab draws between neighbouring tabs; starts as
		/// SystemColors.ControlDark.
		/// </summary>
		private Color _separatorLineColor = Color.Empty;

		public TabStyleButtonsProvider(CustomTabControl tabControl) : base(tabControl)
		{
			// Right-to-left layout puts the label against the right edge of the button instead of
			// the left.
			if (_TabControl.RightToLeftLayout == true)
			{
				base.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			}
			else
			{
				base.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			}
			// Tabs get zero overlap and no closer; ExpandToOverlapTabPage and DrawTabCloser below
			// also do nothing.
			_Overlap = 0;
			_ShowTabCloser = false;
			_Radius = 4;
			_margin = new Point(4, 0);
			_ImageTextSpace = 2;
			// Empty select and border colors act as sentinels. PaintTab then uses the professional
			// menu-selection gradient, and FillTab falls back to
			// ProfessionalColors.MenuItemBorder.
			_SelectColor = Color.Empty;
			_BorderColor = Color.Empty;
            _separatorLineColor = SystemColors.ControlDark;

			this.Padding = new Point(8, 4);
		}
		
		#region Public Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color SeparatorLineColor
        {
            get { return _separatorLineColor; }
            // An unchanged value returns early, so no repaint is triggered; any new value
            // invalidates the whole tab control.
            set
            {
                if (value == _separatorLineColor)
                    return;

                _separatorLineColor = value;
                _TabControl.Invalidate();
            }
        }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Point Margin
		{
			get { return _margin; }
			set {
				if(value == _margin)
					return;

				// A negative inset would make the button larger than its tab bounds, because the
				// width shrinks by 2 * X. Such a value is rejected before the field changes, so
				// the old margin stays in place.
				if(value.X < 0 || value.Y < 0)
					throw new InvalidOperationException("Value of Margin property can't be less then zero");

				_margin = value;
				_TabControl.Invalidate();
			}
		}
		#endregion

		#region Base Class Abstract methods Implemented

		/// <summary>
		/// Appends one closed rounded rectangle for a tab to path. Example with tabBounds
		/// (10,0,80,24) and margin (4,0): the first tab yields rect (10,0,76,24) and any other tab
		/// (14,0,72,24). The straight lines then stop Diameter/2 = 2 pixels short of each corner,
		/// and 4x4 arcs join them.
		/// </summary>
		public override void AddTabBorder(GraphicsPath path, Rectangle tabBounds)
		{    
			Rectangle rect = Rectangle.Empty;
			switch(_TabControl.Alignment)
			{
				case TabAlignment.Top:
				case TabAlignment.Bottom:

                    // The first tab is found by comparing its bounds with GetTabRect(0); its left
                    // edge stays flush with the tab bounds and only the right margin is taken off.
                    if(GetTabRect(0).Equals(tabBounds))
                    {
                        //correction of size of rounded rectangle for first tab
                        //for other tabs margin is added as left and right padding for each border 
                        rect = new Rectangle(tabBounds.X, tabBounds.Y + _margin.Y, tabBounds.Width - _margin.X, tabBounds.Height - (2 * _margin.Y));
                    }
                    else
                    {
                        rect = new Rectangle(tabBounds.X + _margin.X, tabBounds.Y + _margin.Y, tabBounds.Width - (2 * _margin.X), tabBounds.Height - (2 * _margin.Y));
                    }

					// The radius field is used directly as the arc diameter, so _Radius = 4 gives
					// 4-pixel arc boxes.
					int Diameter = _Radius;

					// The outline runs clockwise from the top edge: top, top-right arc, right
					// edge, bottom-right arc, bottom, bottom-left arc, left edge, top-left arc,
					// ending where it began.
					path.AddLine(rect.Left + Diameter / 2, rect.Top, rect.Right - Diameter / 2, rect.Top);
					path.AddArc(rect.Right - Diameter, rect.Top, Diameter, Diameter, 270.0F, 90.0F);
					path.AddLine(rect.Right, rect.Top + Diameter / 2, rect.Right, rect.Bottom - Diameter / 2);
					path.AddArc(rect.Right - Diameter, rect.Bottom - Diameter, Diameter, Diameter, 0.0F, 90.0F);
					path.AddLine(rect.Right - Diameter / 2, rect.Bottom, rect.Left + Diameter / 2, rect.Bottom);
					path.AddArc(rect.Left, rect.Bottom - Diameter, Diameter, Diameter, 90.0F, 90.0F);
					path.AddLine(rect.Left, rect.Bottom - Diameter / 2, rect.Left, rect.Top + Diameter / 2);
					path.AddArc(rect.Left, rect.Top, Diameter, Diameter, 180.0F, 90.0F);
					break;

				// Left and Right alignments land here and throw, so the control has to stay in Top
				// or Bottom alignment while this provider is used.
				default:
					throw new NotSupportedException("Supported only Bottom alignment");
			}//end of switch
		}

		/// <summary>
		/// Returns a new path with no figures in it, so no outline is produced for the page area.
		/// </summary>
		public override GraphicsPath GetTabPageBorder(int index) {
            GraphicsPath path = new GraphicsPath();
			return path;
		}

		/// <summary>
		/// Draws nothing; the constructor has already switched the closer off.
		/// </summary>
		protected override void DrawTabCloser(int index, Graphics graphics)
		{
		}

		/// <summary>
		/// Returns rect unchanged, so tabs are not stretched to meet the page, in line with the
		/// zero overlap set in the constructor.
		/// </summary>
		protected override Rectangle ExpandToOverlapTabPage(Rectangle rect)
		{
		    return rect;
		}

		/// <summary>
		/// Moves the top of the text down 3 pixels and keeps its bottom edge where it was. For
		/// example, Y=4, H=16 becomes Y=7, H=13, which still ends at 20.
		/// </summary>
		protected override Rectangle GetAlignedTextBounds(Rectangle textRect)
		{
            textRect.Height -= 3;
            textRect.Y += 3; 
            return textRect;
        }

		/// <summary>
		/// Moves the top of the image down 4 pixels and keeps its bottom fixed. It also shifts the
		/// image 2 pixels right; the width is unchanged, so the right edge moves 2 pixels as well.
		/// </summary>
		protected override RectangleF GetAlignedImageBounds(RectangleF imageRect)
		{
            imageRect.Height -= 4;
            imageRect.Y += 4;
            imageRect.X += 2;
            return imageRect;
        }

		public override void PaintTab(int index, Graphics graphics)
		{
            // The outline from GetTabBorder is disposed when the using block ends.
            using (System.Drawing.Drawing2D.GraphicsPath path = this.GetTabBorder(index)) 
            {
                Rectangle bounds = this.GetTabRect(index);
                // The separator sits on the tab's right edge, inset 2 pixels at the top and
                // bottom. The last tab gets none, so n tabs show n-1 lines.
                if (index != _TabControl.TabCount - 1)
                {
                    graphics.DrawLine(new Pen(_separatorLineColor, 2), bounds.Right, bounds.Top + 2, bounds.Right, bounds.Bottom - 2);
                }

                if (index == _TabControl.SelectedIndex)
                {
                    // If a select color is set, it becomes the middle of a three-stop gradient
                    // that fades to ControlLightLight at both ends. Otherwise the two-stop
                    // professional menu-selection gradient is used.
                    if (_SelectColor != Color.Empty)
                    {
                        this.FillTab(path, graphics, SystemColors.ControlLightLight, _SelectColor, SystemColors.ControlLightLight, _BorderColor);
                    }
                    else
                    {
                        FillTab(path, graphics, ProfessionalColors.MenuItemSelectedGradientBegin, ProfessionalColors.MenuItemSelectedGradientEnd, _BorderColor);
                    }
                }
                else
                {
                    // Unselected tabs are filled with the control's back color, and no border is
                    // drawn around them.
                    SolidBrush backBrush = new SolidBrush(_TabControl.BackColor);
                    graphics.FillPath(backBrush, path);
                }
            }            
		}

		/// <summary>
		/// Fills tabpath with two gradients that meet at its middle, then outlines it. For Top and
		/// Bottom the bounds are split into an upper half (upLeftRect) and a lower half
		/// (upRightRect). A path 24 pixels high gives two 12-pixel bands, the second starting at
		/// Y+12, blended begin to middle and middle to end. Left and Right split into left and
		/// right halves blended horizontally.
		/// </summary>
		private void FillTab(GraphicsPath tabpath, Graphics graphics, Color beginBrushColor, Color middleBrushColor, Color endBrushColor, Color borderColor)
        {
            RectangleF bounds = tabpath.GetBounds();
            switch (_TabControl.Alignment)
            {
                case TabAlignment.Top:
                case TabAlignment.Bottom:
                    SizeF upSizeThree = new SizeF(bounds.Width, bounds.Height / 2.0F);
                    RectangleF upLeftRect = new RectangleF(bounds.Location, upSizeThree);
                    RectangleF upRightRect = new RectangleF(new PointF(bounds.X, bounds.Y + upSizeThree.Height), upSizeThree);

                    using (Region upLeftReg = new Region(upLeftRect))
                    {
                        using (LinearGradientBrush upLeft = new LinearGradientBrush(upLeftRect,
                                       beginBrushColor,
                                       middleBrushColor,
                                       LinearGradientMode.Vertical))
                        {
                            // Intersecting with the path clips the band to the rounded outline, so
                            // the square corners of the band are not painted.
                            upLeftReg.Intersect(tabpath);
                            graphics.FillRegion(upLeft, upLeftReg);
                        }
                    }

                    using (Region upRightReg = new Region(upRightRect))
                    {
                        using (LinearGradientBrush upRight = new LinearGradientBrush(upRightRect,
                                       middleBrushColor,
                                       endBrushColor,
                                       LinearGradientMode.Vertical))
                        {
                            upRightReg.Intersect(tabpath);
                            graphics.FillRegion(upRight, upRightReg);
                        }
                    }
                    break;
                case TabAlignment.Left:
                case TabAlignment.Right:
                    SizeF sizeThree = new SizeF(bounds.Width / 2.0F, bounds.Height);
                    RectangleF leftRect = new RectangleF(bounds.Location, sizeThree);
                    RectangleF rightRect = new RectangleF(new PointF(bounds.X + sizeThree.Width, bounds.Y), sizeThree);

                    using (Region leftReg = new Region(leftRect))
                    {
                        using (LinearGradientBrush left = new LinearGradientBrush(leftRect,
                                       beginBrushColor,
                                       middleBrushColor,
                                       LinearGradientMode.Horizontal))
                        {
                            leftReg.Intersect(tabpath);
                            graphics.FillRegion(left, leftReg);
                        }
                    }

                    using (Region rightReg = new Region(rightRect))
                    {
                        using (LinearGradientBrush right = new LinearGradientBrush(rightRect,
                                       middleBrushColor,
                                       endBrushColor,
                                       LinearGradientMode.Horizontal))
                        {
                            rightReg.Intersect(tabpath);
                            graphics.FillRegion(right, rightReg);
                            break;
                        }
                    }
            }//end of switch(this.alignment)

            // An empty border color falls back to ProfessionalColors.MenuItemBorder; only the
            // parameter changes, not any field.
            if (borderColor == Color.Empty)
                borderColor = ProfessionalColors.MenuItemBorder;

            using (Pen pen = new Pen(borderColor, 1))
            {
                graphics.DrawPath(pen, tabpath);
            }
        }

        /// <summary>
        /// Single-gradient variant: one begin-to-end blend across the whole path bounds, vertical
        /// for Top and Bottom and horizontal for Left and Right. It is clipped to the path and
        /// outlined the same way as the overload above.
        /// </summary>
        private void FillTab(GraphicsPath tabpath, Graphics graphics, Color beginBrushColor, Color endBrushColor, Color borderColor)
        {
            RectangleF bounds = tabpath.GetBounds();
            switch (_TabControl.Alignment)
            {
                case TabAlignment.Top:
                case TabAlignment.Bottom:
                    using (Region upLeftReg = new Region(bounds))
                    {
                        using (LinearGradientBrush upLeft = new LinearGradientBrush(bounds,
                                       beginBrushColor,
                                       endBrushColor,
                                       LinearGradientMode.Vertical))
                        {
                            upLeftReg.Intersect(tabpath);
                            graphics.FillRegion(upLeft, upLeftReg);
                        }
                    }
                    break;
                case TabAlignment.Left:
                case TabAlignment.Right:
                    using (Region leftReg = new Region(bounds))
                    {
                        using (LinearGradientBrush left = new LinearGradientBrush(bounds,
                                       beginBrushColor,
                                       endBrushColor,
                                       LinearGradientMode.Horizontal))
                        {
                            leftReg.Intersect(tabpath);
                            graphics.FillRegion(left, leftReg);
                            break;
                        }
                    }
            }//end of switch(this.alignment)

            if (borderColor == Color.Empty)
                borderColor = ProfessionalColors.MenuItemBorder;

            using (Pen pen = new Pen(borderColor, 1))
            {
                graphics.DrawPath(pen, tabpath);
            }
        }

		#endregion
	}
}
