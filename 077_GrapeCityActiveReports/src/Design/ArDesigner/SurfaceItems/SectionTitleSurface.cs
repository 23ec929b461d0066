/*
 * Draws a section's title strip and hit-tests its parts: an expand/collapse box, an optional data
 * source icon and the section name. LayoutItems computes the bounds of these three parts in
 * zoom-multiplied units whenever Bounds or the icon setting changes. Render undoes the zoom with a
 * 1/zoom scale before drawing them, and the hit tests multiply incoming points by the zoom, so the
 * box and the icon keep a fixed on-screen size at any zoom. The behavior added in the constructor
 * turns clicks on these parts into actions.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DesignSurfaceView = GrapeCity.ActiveReports.Design.ArDesigner.DesignSurfaceView;
using ColorTheme = GrapeCity.ActiveReports.Toolbar.ColorTheme;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using Section = GrapeCity.ActiveReports.SectionReportModel.Section;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal sealed class SectionTitleSurface : SurfaceItemBase
	{
		/// <summary>
		/// Edge length of the icon in the same zoom-multiplied units as the layout rectangles.
		/// </summary>
		private const int databaseIconSize = 16;

		public const int DefaultHeight = 20;

		private bool _expanded;

		private RectangleF _expandBounds;

		private RectangleF _dataSourceIconBounds;

		private RectangleF _textBounds;
		private bool _displayDataSourceIcon;
		/// <summary>
		/// Loaded on first render and shared by every title surface.
		/// </summary>
		private static Icon __dataSourceIcon;

		public SectionTitleSurface(DesignSurfaceView dsv, Section section): base(dsv, section)
		{
			// A section starts expanded.
			_expanded = true;
			BehaviorsList.Add(new SectionTitleBehavior(this));
		}

		public bool Expanded
		{
			get => _expanded;
			set
			{
				// Layout and repaint happen only on a real change, so setting the same value costs
				// nothing.
				if(_expanded != value)
				{
					_expanded = value;
					DesignSurfaceView.InvalidateLayout();
					DesignSurfaceView.Invalidate(this);
				}
			}
		}

		public bool HitTestExpand(Point pt)
		{
			float zoom = DesignSurfaceView.Zoom;
			// The local point is multiplied by the zoom to match the units that LayoutItems
			// stores.
			var p = new PointF(pt.X * zoom, pt.Y * zoom);
			return _expandBounds.Contains(p);
		}

		public bool HitTestDataSourceIcon(Point pt)
		{
			// A hidden icon never reports a hit, even if stale bounds remain.
			if(!_displayDataSourceIcon)
				return false;
			float zoom = DesignSurfaceView.Zoom;
			var p = new PointF(pt.X * zoom, pt.Y * zoom);
			return _dataSourceIconBounds.Contains(p);
		}

		public bool DisplayDataSourceIcon
		{
			get => _displayDataSourceIcon;
			set
			{
				if(_displayDataSourceIcon != value)
				{
					_displayDataSourceIcon = value;
					// The icon and text bounds are recomputed for the current size, then repainted.
					LayoutItems(new Rectangle(Point.Empty, Bounds.Size));
					DesignSurfaceView.Invalidate(this);
				}
			}
		}

		public override void Render(Graphics graphics)
		{
			ISectionItem ss = DesignSurfaceView.GetSectionSurface(Section);
			bool primarySel = DesignSurfaceView.SelectionService.IsPrimary(ss);

			{
				var cliprect = new Rectangle(Point.Empty, Bounds.Size);
				// Themes other than these two leave the background unfilled.
				switch(DesignSurfaceView.ColorTheme)
				{
					case ColorTheme.Normal:
						if(primarySel)
						{
							// A partly transparent highlight (alpha 144) marks the primary
							// selection.
							using(Brush brush = new SolidBrush(Color.FromArgb(144, SystemColors.Highlight)))
							{
								graphics.FillRectangle(brush, cliprect);
							}
						}
						else
						{
							graphics.FillRectangle(SystemBrushes.Control, cliprect);
						}
						break;
					case ColorTheme.SystemTheme:
						Color endColor, startColor;
						startColor = primarySel ? SystemColors.ActiveCaption : SystemColors.InactiveCaption;
						// Lightening the caption color three times gives a pale end color for the
						// vertical gradient.
						endColor = ControlPaint.LightLight(ControlPaint.LightLight(ControlPaint.LightLight(startColor)));
						using(Brush brush = new LinearGradientBrush(cliprect, endColor, startColor, 90f))
						{
							graphics.FillRectangle(brush, cliprect);
						}
						break;
				}
				float zoom = DesignSurfaceView.Zoom;
				RectangleF borderRectangle = cliprect;
				// In the zoomed graphics, a height of 1/zoom draws a line of one device unit
				// across the top edge.
				borderRectangle.Height = 1f / zoom;
				graphics.FillRectangle(SystemBrushes.ControlDark, borderRectangle);
			}

			float factor = DesignSurfaceView.Zoom;
			// From here on, drawing uses the unzoomed units stored by LayoutItems.
			graphics.ScaleTransform(1f / factor, 1f / factor);
			using(Pen pen = new Pen(primarySel ? SystemColors.ControlLightLight : SystemColors.ControlDarkDark))
			{
				RectangleF rect = _expandBounds;
				graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
				// The minus sign is inset by 2 units inside the box, and a vertical bar is added
				// to make a plus when the section is collapsed.
				rect.Inflate(-2f, -2f);
				float centerY = rect.Y + rect.Height / 2f;
				graphics.DrawLine(pen, rect.X,centerY, rect.Right, centerY);
				if(!Expanded)
				{
					float centerX = rect.X + rect.Width / 2f;
					graphics.DrawLine(pen, centerX, rect.Y, centerX, rect.Bottom);
				}
			}

			//------------- draw the Datasource icon

			if(_displayDataSourceIcon)
			{
				if(__dataSourceIcon == null)
					__dataSourceIcon = CommonResources.DataSource;
				graphics.DrawImage(__dataSourceIcon.ToBitmap(), _dataSourceIconBounds);
			}

			//--------------- draw the Section Name

			var text = Section.Name;
			using(StringFormat sf = (StringFormat)StringFormat.GenericDefault.Clone())
			{
				sf.Alignment = StringAlignment.Near;
				sf.LineAlignment = StringAlignment.Center;
				Font font = DesignSurfaceView.Font;
				// Selected titles use a light text color to contrast with the highlight fill.
				graphics.DrawString(text, font, primarySel ? SystemBrushes.ControlLightLight : SystemBrushes.ControlText, _textBounds, sf);
			}

		}

		public override Rectangle Bounds
		{
			get => base.Bounds;
			set
			{
				// Every bounds change recomputes the part layout from the new size.
				base.Bounds = value;

				var cliprect = new Rectangle(Point.Empty, value.Size);

				LayoutItems(cliprect);
			}
		}

		private void LayoutItems(Rectangle clientRect)
		{
			float zoom = DesignSurfaceView.Zoom;
			var layoutRect = new RectangleF(clientRect.X * zoom, clientRect.Y * zoom, clientRect.Width * zoom, clientRect.Height * zoom);

			// The 10-unit expand box is centred vertically and given the same margin on the left.
			// For a height of 20 at zoom 1, halfDiff is 5, the box sits at (5, 5), and text starts
			// at x = 20. At zoom 2 the height is 40, halfDiff is 15, the box is at (15, 15), and
			// text starts at x = 40.
			float halfDiff = (layoutRect.Height - 10) / 2;
			_expandBounds = new RectangleF(layoutRect.Location + new SizeF(halfDiff, halfDiff), new SizeF(10, 10));
			layoutRect.X += 10 + halfDiff * 2;
			layoutRect.Width -= 10 + halfDiff * 2;

			//--DB Icon
			if(_displayDataSourceIcon)
			{
				var iconBoundsNorm = new RectangleF(layoutRect.Location, new Size(databaseIconSize, databaseIconSize));
				// The icon is centred vertically, so at height 20 it gets y += 2, and the text
				// moves right by 16 (to x = 36 at zoom 1).
				iconBoundsNorm.Y += (layoutRect.Height - databaseIconSize) / 2;
				_dataSourceIconBounds = iconBoundsNorm;
				layoutRect.X += databaseIconSize;
				layoutRect.Width -= databaseIconSize;
			}
			else
				_dataSourceIconBounds = Rectangle.Empty;
			_textBounds = layoutRect;
		}
	}
}
