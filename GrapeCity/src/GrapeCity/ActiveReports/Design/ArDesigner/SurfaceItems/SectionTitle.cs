/*
 * Draws the title bar above a report section in the designer and handles its mouse input.
 * SectionTitleSurface lays out an expand box, an optional data-source icon and the section name as
 * rectangles in zoomed pixels. SectionTitleBehavior, added in the surface's constructor, hit-tests
 * a press against those rectangles and remembers the part hit. On release it toggles Expanded or
 * starts the data-source flow.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	using StringAlignment = System.Drawing.StringAlignment;

	using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
	using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.SectionReportModel;
	using GrapeCity.ActiveReports.Toolbar;
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	internal sealed class SectionTitleBehavior : BehaviorBase
	{
		/// <summary>
		/// Records the part pressed at mouse down; Select needs nothing at mouse up because
		/// selection already happened on the press.
		/// </summary>
		private enum Action
		{
			None,
			Expand,
			DataSource,
			Select
		}

		private readonly SectionTitleSurface _titleSurfaceItem;
		private Action _action;

		public SectionTitleBehavior(SectionTitleSurface a) : base((BehaviorsGroup)a.Behavior)
		{
			_action = Action.None;
			_titleSurfaceItem = a;
		}

		public override void OnMouseDown(Glyph a, BehaviorMouseEventArgs b)
		{
			base.OnMouseDown(a, b);
			if (b.Handled)
			{
				return;
			}

			_action = PerformHitTest(b.Location);

			// Any hit selects the section unless it is already selected or disabled (inherited, or
			// the Detail of a master report); the press is marked handled even for a disabled
			// section.
			if (_action != Action.None)
			{
				if (!SelectionService.GetComponentSelected(ThisSection) && !_titleSurfaceItem.IsDisabled)
					SelectionService.SetSelectedComponents(new object[] { ThisSection });
				b.Handled = true;
			}
		}

		public override void OnMouseUp(Glyph a, BehaviorMouseEventArgs b)
		{
			base.OnMouseUp(a, b);
			if (b.Handled)
			{
				return;
			}

			// Acts on the part recorded at mouse down, not on where the button is released.
			switch (_action)
			{
				case Action.Expand:
					PerformExpandSection();
					break;

				case Action.DataSource:
					PerformDataSourceAction();
					break;
			}
		}

		public override void OnDoubleClick(Glyph a, BehaviorEventArgs b)
		{
			if (b.Handled)
			{
				return;
			}

			// Exceptions from the default action are swallowed and leave Handled unset; a disabled
			// section is still marked handled without running anything.
			try
			{
				if (!_titleSurfaceItem.IsDisabled)
					_titleSurfaceItem.DesignSurfaceView.DoDefaultAction(ThisSection);
				b.Handled = true;
			}
			catch (Exception)
			{
			}
		}

		private void PerformExpandSection()
		{
			_titleSurfaceItem.Expanded = !_titleSurfaceItem.Expanded;
		}

		/// <summary>
		/// Does nothing without an IUIService. An IARDesignerService, when present, is asked first
		/// and may set handled, which skips both the built-in dialog and the closing notification.
		/// </summary>
		private void PerformDataSourceAction()
		{
			bool handled = false;
			DataSourceIconClickEventArgs args = new DataSourceIconClickEventArgs();
			IUIService uiService = DesignerHost.GetService(typeof(IUIService)) as IUIService;

			if (uiService == null)
				return;

			IARDesignerService arDesignerService = DesignerHost.GetService(typeof(IARDesignerService)) as IARDesignerService;

			arDesignerService?.OnDataSourceIconClick(ref handled);

			if (!handled)
			{
				DatasourceDialog dialog = new DatasourceDialog(Report, uiService, arDesignerService == null)
				{
					Text = CommonResources.REPORTDATASOURCETITLE,
					DataSource = Report.DataSource
				};

				DialogResult dialogResult = uiService.ShowDialog(dialog);

				if (dialogResult == DialogResult.OK)
				{
					// On OK the data member is cleared before the new data source is set, both
					// through property descriptors; a property that is not found is skipped.
					PropertyDescriptor pd = TypeDescriptor.GetProperties(Report)["DataMember"];
					pd?.SetValue(Report, null);

					pd = TypeDescriptor.GetProperties(Report)["DataSource"];
					pd?.SetValue(Report, dialog.DataSource);
				}

				arDesignerService?.OnDataSourceIconClicked(dialogResult);
			}
		}


		#region private Helper's

		private Section ThisSection => _titleSurfaceItem.Section;

		private ISelectionService SelectionService => (ISelectionService)DesignerHost.GetService(typeof(ISelectionService));

		private IDesignerHost DesignerHost => _titleSurfaceItem.DesignerHost;

		private SectionReport Report => _titleSurfaceItem.Report;

		/// <summary>
		/// Checks in priority order: expand box, data-source icon, then the whole title. The point
		/// is in local unzoomed pixels, so a press inside the title but outside both boxes gives
		/// Select, and one outside the title gives None.
		/// </summary>
		private Action PerformHitTest(Point a)
		{
			if (_titleSurfaceItem.HitTestExpand(a))
			{
				return Action.Expand;
			}
			else if (_titleSurfaceItem.HitTestDataSourceIcon(a))
			{
				return Action.DataSource;
			}
			else if (new Rectangle(Point.Empty, _titleSurfaceItem.Bounds.Size).Contains(a))
			{
				return Action.Select;
			}
			else
			{
				return Action.None;
			}
		}

		#endregion // private Helper's
	}

	internal sealed class SectionTitleSurface : SurfaceItemBase
	{
		public const int DefaultHeight = 20;
		/// <summary>
		/// Like the 10-pixel expand box, it is measured in the zoomed pixel space of the layout
		/// rectangles, so it keeps one screen size at every zoom.
		/// </summary>
		private const int databaseIconSize = 16;

		private bool _expanded;

		private RectangleF _expandBounds;
		private RectangleF _dataSourceIconBounds;
		private RectangleF _textBounds;

		/// <summary>
		/// Loaded on the first render that shows the icon and shared by all title surfaces.
		/// </summary>
		private static Icon __dataSourceIcon;

		public SectionTitleSurface(DesignSurfaceView a, Section b) : base(a, b)
		{
			_expanded = true;
			BehaviorsList.Add(new SectionTitleBehavior(this));
		}

		public bool Expanded
		{
			get { return _expanded; }
			// A change invalidates the view's layout and repaints this item; assigning the current
			// value does nothing.
			set
			{
				if (_expanded != value)
				{
					_expanded = value;
					DesignSurfaceView.InvalidateLayout();
					DesignSurfaceView.Invalidate(this);
				}
			}
		}

		/// <summary>
		/// The local point is scaled by zoom to match _expandBounds; at zoom 2 the point (6,5) is
		/// tested as (12,10).
		/// </summary>
		public bool HitTestExpand(Point a)
		{
			float zoom = DesignSurfaceView.Zoom;
			PointF p = new PointF(a.X * zoom, a.Y * zoom);
			return _expandBounds.Contains(p);
		}

		public bool HitTestDataSourceIcon(Point a)
		{
			if (!_displayDataSourceIcon)
				return false;
			float zoom = DesignSurfaceView.Zoom;
			PointF p = new PointF(a.X * zoom, a.Y * zoom);
			return _dataSourceIconBounds.Contains(p);
		}

		private bool _displayDataSourceIcon;

		/// <summary>
		/// Lays the items out again, so the icon rectangle and the text follow at once, and
		/// repaints.
		/// </summary>
		public bool DisplayDataSourceIcon
		{
			get { return _displayDataSourceIcon; }
			set
			{
				if (_displayDataSourceIcon != value)
				{
					_displayDataSourceIcon = value;
					LayoutItems(new Rectangle(Point.Empty, Bounds.Size));
					DesignSurfaceView.Invalidate(this);
				}
			}
		}

		public override void Render(Graphics a)
		{
			ISectionItem sectionItem = DesignSurfaceView.GetSectionSurface(Section);
			bool primaryItem = DesignSurfaceView.SelectionService.IsPrimary(sectionItem);

			Rectangle localBounds = new Rectangle(Point.Empty, Bounds.Size);
			ColorTheme colorTheme = DesignSurfaceView.ColorTheme;

			// Any theme other than these two leaves the background unfilled.
			switch (colorTheme)
			{
				case ColorTheme.Normal:
					if (primaryItem)
					{
						using (Brush backBr = new SolidBrush(Color.FromArgb(144, SystemColors.Highlight)))
							a.FillRectangle(backBr, localBounds);
					}
					else
					{
						a.FillRectangle(SystemBrushes.Control, localBounds);
					}
					break;

				case ColorTheme.SystemTheme:
					var statusColor = primaryItem ? SystemColors.ActiveCaption
						: SystemColors.InactiveCaption;
					var toColor = ControlPaint.LightLight(ControlPaint.LightLight(ControlPaint.LightLight(statusColor)));

					using (Brush backBr = new LinearGradientBrush(localBounds, toColor, statusColor, 90))
					{
						a.FillRectangle(backBr, localBounds);
					}
					break;
			}

			{
				float zoom = DesignSurfaceView.Zoom;
				RectangleF dividerRect = (RectangleF)localBounds;
				// Drawn before the transform below, so its height is divided by zoom to stay one
				// pixel tall, e.g. 0.5 at zoom 2.
				dividerRect.Height = 1f / zoom;
				a.FillRectangle(SystemBrushes.ControlDark, dividerRect);
			}

			// From here on, one unit is one zoomed pixel, matching the rectangles that LayoutItems
			// computed.
			a.ScaleTransform(1f / DesignSurfaceView.Zoom, 1f / DesignSurfaceView.Zoom);

			using (Pen borders = new Pen(primaryItem ? SystemColors.ControlLightLight : SystemColors.ControlDarkDark))
			{
				RectangleF b = _expandBounds;
				a.DrawRectangle(borders, b.X, b.Y, b.Width, b.Height);
				// The 10-pixel box shrinks to 6 inside its border; the horizontal stroke is always
				// drawn and the vertical one only when collapsed, giving a minus or a plus.
				b.Inflate(-2, -2);
				float horCenter = b.Y + b.Height / 2;
				a.DrawLine(borders, b.X, horCenter, b.Right, horCenter);
				if (!_expanded)
				{
					float verCenter = b.X + b.Width / 2;
					a.DrawLine(borders, verCenter, b.Y, verCenter, b.Bottom);
				}
			}

			if (_displayDataSourceIcon)
			{
				__dataSourceIcon = __dataSourceIcon ?? DataSourceDialogResources.DataSource;
				using (Bitmap iconBitmap = __dataSourceIcon.ToBitmap())
					a.DrawImage(iconBitmap, _dataSourceIconBounds);
			}

			string text = Section.Name;
			using (StringFormat style = (StringFormat)StringFormat.GenericDefault.Clone())
			{
				style.Alignment = StringAlignment.Near;
				style.LineAlignment = StringAlignment.Center;
				var font = DesignSurfaceView.Font;
				a.DrawString(text, font, primaryItem ? SystemBrushes.ControlLightLight : SystemBrushes.ControlText, _textBounds, style);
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
				base.Bounds = value;
				Rectangle local = new Rectangle(Point.Empty, value.Size);
				LayoutItems(local);
			}
		}

		/// <summary>
		/// At zoom 1 with a 200x20 title, y is 5, so the expand box sits at (5,5) sized 10x10 and
		/// the text starts at x 20 with width 180. With the icon shown, the icon takes (20,2) sized
		/// 16x16 and the text moves to x 36 with width 164.
		/// </summary>
		private void LayoutItems(Rectangle local)
		{
			float zoom = DesignSurfaceView.Zoom;
			RectangleF zoomed = new RectangleF(local.X * zoom, local.Y * zoom, local.Width * zoom, local.Height * zoom);

			var y = (zoomed.Height - 10) / 2;
			_expandBounds = new RectangleF(zoomed.Location + new SizeF(y, y), new SizeF(10, 10));
			zoomed.X += 10 + y * 2;
			zoomed.Width -= 10 + y * 2;

			if (_displayDataSourceIcon)
			{
				var dataSourceIconRect = new RectangleF(zoomed.Location, new Size(databaseIconSize, databaseIconSize));
				dataSourceIconRect.Y += (zoomed.Height - databaseIconSize) / 2;
				_dataSourceIconBounds = dataSourceIconRect;
				zoomed.X += databaseIconSize;
				zoomed.Width -= databaseIconSize;
			}
			else
			{
				_dataSourceIconBounds = Rectangle.Empty;
			}

			_textBounds = zoomed;
		}
	}
}
