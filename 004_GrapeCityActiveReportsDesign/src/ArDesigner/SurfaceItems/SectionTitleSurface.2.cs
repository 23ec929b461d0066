/*
 * Draws and lays out a section's title bar: a background, an expand/collapse box, an optional data
 * source icon and the section name. LayoutItems works out the glyph and text rectangles in units
 * multiplied by the view zoom. It reruns whenever Bounds or DisplayDataSourceIcon changes. The
 * hit-test methods scale incoming points by the same zoom before comparing, and Render undoes the
 * zoom with a transform before drawing those rectangles. SectionTitleBehavior, attached in the
 * constructor, calls the hit tests and toggles Expanded.
 */
using System;
using System.Drawing;
using SectionReportModel = GrapeCity.ActiveReports.SectionReportModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal sealed partial class SectionTitleSurface : SurfaceItemBase
	{
		public SectionTitleSurface(DesignSurfaceView designSurfaceView, SectionReportModel.Section section)
			: base(designSurfaceView, section)
		{
			this._expanded = true;

			this.BehaviorsList.Add(new SectionTitleBehavior(this));
		}

		#region Interface

		/// <summary>
		/// Only a real change does work: the layout is invalidated, since collapsing changes
		/// section heights, and then this item is repainted.
		/// </summary>
		public bool Expanded
		{
			get { return this._expanded; }
			set
			{
				if (this._expanded != value)
				{
					this._expanded = value;
					this.DesignSurfaceView.InvalidateLayout();
					this.DesignSurfaceView.Invalidate(this);
				}
			}
		}

		/// <summary>
		/// The point is multiplied by zoom because _expandBounds is stored zoomed; at zoom 2 the
		/// point (6,6) is tested as (12,12).
		/// </summary>
		public bool HitTestExpand(Point location)
		{
			float zoom = this.DesignSurfaceView.Zoom;
			PointF locationF = new PointF(location.X * zoom, location.Y * zoom);
			return this._expandBounds.Contains(locationF);
		}

		public bool HitTestDataSourceIcon(Point location)
		{
			if (!this._displayDataSourceIcon)
				return false;

			float zoom = this.DesignSurfaceView.Zoom;
			PointF locationF = new PointF(location.X * zoom, location.Y * zoom);
			return this._dataSourceIconBounds.Contains(locationF);
		}

		public bool DisplayDataSourceIcon
		{
			get { return this._displayDataSourceIcon; }
			// Toggling the icon moves the text start, so the layout is redone before repainting.
			set
			{
				if (this._displayDataSourceIcon != value)
				{
					this._displayDataSourceIcon = value;
					this.LayoutItems(new Rectangle(Point.Empty, this.Bounds.Size));
					this.DesignSurfaceView.Invalidate(this);
				}
			}
		}
		#endregion

		public override void Render(Graphics g)
		{
			// The title is highlighted when the section's surface is the primary selection, not
			// when the title itself is selected.
			ISectionItem switcherItem = this.DesignSurfaceView.GetSectionSurface(Section);
			bool primary = this.DesignSurfaceView.SelectionService.IsPrimary(switcherItem);

			Rectangle bounds = new Rectangle(Point.Empty, this.Bounds.Size);

			switch (DesignSurfaceView.ColorTheme)
			{
				case Toolbar.ColorTheme.Normal:
					if (primary)
					{
						using (var brush = new SolidBrush(Color.FromArgb(144, SystemColors.Highlight)))
						{
							g.FillRectangle(brush, bounds);
						}
					}
					else
					{
						g.FillRectangle(SystemBrushes.Control, bounds);
					}
					break;
				case Toolbar.ColorTheme.SystemTheme:
					Color c = (!primary) ? SystemColors.InactiveCaption : SystemColors.ActiveCaption;
					// Lightening three times gives a near-white top colour, so the gradient runs
					// from pale at the top to the caption colour at the bottom.
					Color top = ControlPaint.LightLight(ControlPaint.LightLight(ControlPaint.LightLight(c)));
					using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(bounds, top, c, 90f))
					{
						g.FillRectangle(brush, bounds);
					}
					break;
			}

			float zoom = this.DesignSurfaceView.Zoom;

			// A one-unit-high strip along the top edge, with its height divided by zoom.
			RectangleF boundsCopy = bounds;
			boundsCopy.Height = 1 / zoom;

			g.FillRectangle(SystemBrushes.ControlDark, boundsCopy);

			// After this transform, coordinates are divided by zoom, matching the zoom-multiplied
			// rectangles that LayoutItems stored.
			g.ScaleTransform(1 / zoom, 1 / zoom);

			using (var pen = new Pen((!primary) ? SystemColors.ControlDarkDark : SystemColors.ControlLightLight))
			{
				RectangleF expandBounds = this._expandBounds;
				g.DrawRectangle(pen, expandBounds.X, expandBounds.Y, expandBounds.Width, expandBounds.Height);

				// The box is shrunk 2 units on each side so the minus bar, and the vertical bar
				// added when collapsed to make a plus, sit inside the border.
				expandBounds.Inflate(-2, -2);
				float y = expandBounds.Y + expandBounds.Height / 2f;
				g.DrawLine(pen, expandBounds.X, y, expandBounds.Right, y);

				if (!this._expanded)
				{
					float x = expandBounds.X + expandBounds.Width / 2f;
					g.DrawLine(pen, x, expandBounds.Y, x, expandBounds.Bottom);
				}
			}

			if (this._displayDataSourceIcon)
			{
				// The icon resource is fetched once and cached in the field.
				this.__dataSourceIcon = this.__dataSourceIcon ?? CommonResources.DataSource;
				g.DrawImage(this.__dataSourceIcon.ToBitmap(), this._dataSourceIconBounds);
			}

			string text = this.Section.Name;
			using (var format = (StringFormat)StringFormat.GenericDefault.Clone())
			{
				format.Alignment = StringAlignment.Near;
				format.LineAlignment = StringAlignment.Center;
				var font = this.DesignSurfaceView.Font;
				g.DrawString(text, font, (!primary) ? SystemBrushes.ControlText : SystemBrushes.ControlLightLight, this._textBounds, format);
			}
		}

		public override Rectangle Bounds
		{
			get { return base.Bounds; }
			// Each bounds change relays out the glyphs in local coordinates starting at the
			// origin.
			set
			{
				base.Bounds = value;
				Rectangle r = new Rectangle(Point.Empty, value.Size);
				this.LayoutItems(r);
			}
		}

		/// <summary>
		/// Example at zoom 1 with height 20 and no icon: expandY is 5, so the box is 10x10 at
		/// (5,5). The text then starts at x 20 with its width reduced by 20. With the icon, it sits
		/// at x 20, moved down by (20-16)/2 = 2, and the text shifts right 16 more, to x 36.
		/// </summary>
		private void LayoutItems(Rectangle r)
		{
			float zoom = this.DesignSurfaceView.Zoom;
			RectangleF rF = new RectangleF(r.X * zoom, r.Y * zoom, r.Width * zoom, r.Height * zoom);

			float expandY = (rF.Height - 10) / 2;
			this._expandBounds = new RectangleF(rF.Location + new SizeF(expandY, expandY), new SizeF(10, 10));

			rF.X += 10 + expandY * 2;
			rF.Width -= 10 + expandY * 2;

			if (this._displayDataSourceIcon)
			{
				RectangleF dataSourceIconBounds = new RectangleF(rF.Location, new Size(databaseIconSize, databaseIconSize));
				dataSourceIconBounds.Y += (rF.Height - 16) / 2;
				this._dataSourceIconBounds = dataSourceIconBounds;
				rF.X += 16;
				rF.Width -= 16;
			}
			else
				this._dataSourceIconBounds = Rectangle.Empty;

			this._textBounds = rF;
		}
	}
}
