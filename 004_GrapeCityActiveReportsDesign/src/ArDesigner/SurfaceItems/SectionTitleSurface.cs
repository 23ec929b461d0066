/*
 * Lays out and draws the title strip of a section: an expand box, an optional data source icon and
 * the section name, left to right. Setting Bounds or toggling DisplayDataSourceIcon reruns
 * LayoutItems, which caches the three areas multiplied by the zoom. Render and the hit tests read
 * those cached areas, and the SectionTitleBehavior added in the constructor uses the hit tests to
 * route clicks. Changing Expanded asks the view to redo layout and repaint.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Toolbar;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal sealed class SectionTitleSurface : SurfaceItemBase
	{
		public const int DefaultHeight = 20;
		private const int databaseIconSize = 16;

		private bool _expanded;

		private RectangleF _expandBounds;
		private RectangleF _dataSourceIconBounds;
		private RectangleF _textBounds;

		private bool _displayDataSourceIcon;

		/// <summary>
		/// Shared by all instances and loaded on the first render that shows the icon.
		/// </summary>
		private static Icon __dataSourceIcon;

        #region Constructor
		public SectionTitleSurface(DesignSurfaceView surfaceViewCtl, Section section)
			: base(surfaceViewCtl, section)
		{
			_expanded = true;
			BehaviorsList.Add(new SectionTitleBehavior(this));
		}
		#endregion

		#region Properties
		public bool Expanded
		{
			get
			{
				return _expanded;
			}
			set
			{
				// Only a real change invalidates the layout, since the section's height depends on
				// this flag.
				if (_expanded != value)
				{
					_expanded = value;
					//Need to update the height of the section.
					DesignSurfaceView.InvalidateLayout();
					DesignSurfaceView.Invalidate(this);
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// The point is multiplied by the zoom because the cached areas hold zoomed values. At zoom
		/// 2, the point (6,5) is tested as (12,10).
		/// </summary>
		public bool HitTestExpand(Point point)
		{
			var zoom = DesignSurfaceView.Zoom;
			var pointF = new PointF(point.X * zoom, point.Y * zoom);
			return _expandBounds.Contains(pointF);
		}

		public bool HitTestDataSourceIcon(Point point)
		{
			if (!_displayDataSourceIcon)
			{
				return false;
			}
			var zoom = DesignSurfaceView.Zoom;
			var pointF = new PointF(point.X * zoom, point.Y * zoom);
			return _dataSourceIconBounds.Contains(pointF);
		}

		public bool DisplayDataSourceIcon
		{
			get
			{
				return _displayDataSourceIcon;
			}
			set
			{
				if (_displayDataSourceIcon != value)
				{
					// The icon and text bounds are recomputed for the current size, then repainted.
					_displayDataSourceIcon = value;
					LayoutItems(new Rectangle(Point.Empty, Bounds.Size));
					DesignSurfaceView.Invalidate(this);
				}
			}
		}
		#region overriden methods
		public override void Render(Graphics graphics)
		{
			// The highlight follows whether the section's own surface is the primary selection,
			// not the title itself.
			var primary = DesignSurfaceView.GetSectionSurface(this.Section);
			bool selected = DesignSurfaceView.SelectionService.IsPrimary(primary);

			var bounds = new Rectangle(Point.Empty, Bounds.Size);
			// Any theme other than these two draws no background.
			switch (DesignSurfaceView.ColorTheme)
			{
				case ColorTheme.Normal:
					{
						if (selected)
						{
							using (Brush brush = new SolidBrush(Color.FromArgb(144, SystemColors.Highlight)))
							{
								graphics.FillRectangle(brush, bounds);
							}
						}
						else
						{
							graphics.FillRectangle(SystemBrushes.Control, bounds);
						}
						break;
					}
				case ColorTheme.SystemTheme:
					{
						Color color = selected ? SystemColors.ActiveCaption : SystemColors.InactiveCaption;
						Color light = ControlPaint.LightLight(ControlPaint.LightLight(ControlPaint.LightLight(color)));
						using (Brush brush = new LinearGradientBrush(bounds, light, color, 90.0f))
						{
							graphics.FillRectangle(brush, bounds);
						}
						break;
					}
			}

			float zoom = DesignSurfaceView.Zoom;
			var bottom = (RectangleF)bounds;
			// A strip along the top edge of the bounds (Y 0) with a height of 1/zoom, the same
			// factor the scale transform below cancels.
			bottom.Height = 1.0f / zoom;
			graphics.FillRectangle(SystemBrushes.ControlDark, bottom);

			// Cancels the zoom that LayoutItems multiplied into the cached areas, so the box, icon
			// and text line up with Bounds when drawn.
			graphics.ScaleTransform(1.0f / zoom, 1.0f / zoom);
			using (var pen = new Pen(selected ? SystemColors.ControlLightLight : SystemColors.ControlDarkDark))
			{
				RectangleF expandBounds = _expandBounds;
				graphics.DrawRectangle(pen, expandBounds.X, expandBounds.Y, expandBounds.Width, expandBounds.Height);
				// Shrinks the area by 2 on each side so the bars sit inside the frame. A 10x10 box
				// leaves a 6x6 glyph area.
				expandBounds.Inflate(-2, -2);
				float middleY = expandBounds.Y + expandBounds.Height / 2.0f;
				graphics.DrawLine(pen, expandBounds.X, middleY, expandBounds.Right, middleY);
				// When collapsed, a vertical bar is added, turning the minus into a plus.
				if (!_expanded)
				{
					float middleX = expandBounds.X + expandBounds.Width / 2.0f;
					graphics.DrawLine(pen, middleX, expandBounds.Y, middleX, expandBounds.Bottom);
				}
			}
			if (_displayDataSourceIcon)
			{
				__dataSourceIcon = __dataSourceIcon ?? DataSourceDialogResources.DataSource;
				graphics.DrawImage(__dataSourceIcon.ToBitmap(), _dataSourceIconBounds);
			}
			string sectionName = Section.Name;
			// Clones the format so changing the alignment does not alter the shared GenericDefault
			// instance.
			using (StringFormat format = (StringFormat)StringFormat.GenericDefault.Clone())
			{
				format.Alignment = StringAlignment.Near;
				format.LineAlignment = StringAlignment.Center;
				Font font = DesignSurfaceView.Font;
				graphics.DrawString(sectionName, font, selected ? SystemBrushes.ControlLightLight : SystemBrushes.ControlText, _textBounds, format);
			}
		}

		public override Rectangle Bounds
		{
			get
			{
				return base.Bounds;
			}
			set
			{
				// Layout is redone in local coordinates, at origin 0,0, whenever the bounds
				// change.
				base.Bounds = value;
				var rect = new Rectangle(Point.Empty, value.Size);
				LayoutItems(rect);
			}
		}

		/// <summary>
		/// Centres a 10x10 box vertically and gives the text whatever is left. At zoom 1 and height
		/// 20, the offset is 5, the box sits at (5,5) and the text starts at X 20. With the icon
		/// shown, the icon sits at (20,2) as 16x16 and the text starts at X 36.
		/// </summary>
		private void LayoutItems(Rectangle bb)
		{
			float zoom = DesignSurfaceView.Zoom;
			var client = new RectangleF(bb.X*zoom, bb.Y*zoom, bb.Width*zoom, bb.Height*zoom);
			float offset = (client.Height - 10f) / 2;
			_expandBounds = new RectangleF(client.Location+new SizeF(offset,offset), new SizeF(10f, 10f));
			client.X += 10f + offset*2.0f;
			client.Width -= 10f + offset*2.0f;
// ReSharper disable once RedundantBoolCompare
			if (_displayDataSourceIcon == true)
			{
				var bounds = new RectangleF(client.Location, new Size(databaseIconSize, databaseIconSize));
				bounds.Y += (client.Height - databaseIconSize) / 2.0f;
				_dataSourceIconBounds = bounds;
				client.X += databaseIconSize;
				client.Width -= databaseIconSize;
			}
			else
			{
				// Cleared when hidden so no stale icon area remains.
				_dataSourceIconBounds = Rectangle.Empty;
			}
			_textBounds = client;

		}
		#endregion overriden methods
		#endregion
	}
}
