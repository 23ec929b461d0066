/*
 * Hosts a report design surface between a vertical and a horizontal ruler and keeps all three in
 * step. Scroll, mouse-wheel and layout-invalidation events from the surface update the rulers'
 * scroll positions, paper borders and vertical bands, with one band per report section. Dragging a
 * vertical-ruler band resizes its section, or sizes it to fit on request or double-click. Ruler
 * selections draw a dashed rubber band on a decoration layer, and on release they select the
 * controls it crosses. The startPoint, endPoint and lastPosition fields carry that drag in screen
 * coordinates from the selection handler to the hide handler, which resets them to Point.Empty.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Viewer.Common.Tools;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal class ReportDesignerView : UserControl, IColorableControl
	{
		#region constuctors/initialization/dispose
		private const int SectionTitleDefaultHeight = 20;
		private const int OverlayOffset = 0;

		/// <summary>
		/// Builds both rulers and the surface, registers them with the theme manager and subscribes
		/// to their events; every subscription made here except the surface's Scroll handlers is
		/// removed again in Dispose.
		/// </summary>
		public ReportDesignerView(ReportDesigner a)
		{
			_reportDesigner = a;
			InitializeComponent();
			SuspendLayout();
			_verticalRuler = new VRuler();
			_verticalRuler.Size = new Size(22, 22);
			_verticalRuler.Range = 11f;
			_verticalRuler.MarginTop = 0f;
			_verticalRuler.MarginBottom = 1f;
			_verticalRuler.BorderTop = 0f;
			_verticalRuler.BorderBottom = 0f;
			_verticalRuler.Dock = DockStyle.Left;
			_verticalRuler.SizeBand += verticalRuler_SizeBand;
			_verticalRuler.BandSizeEnd += verticalRuler_BandSizeEnd;
			_verticalRuler.RulerSelection += this.vertical_RulerSelection;
			_verticalRuler.RulerSelectionHide += this.vertical_RulerSelectionHide;
			_verticalRuler.TabIndex = 0;
			_horizontalRuler = new HRuler();
			_horizontalRuler.Size = new Size(22, 22);
			_horizontalRuler.Corner = 22f;
			_horizontalRuler.Range = 6.5f;
			_horizontalRuler.MarginLeft = 0f;
			_horizontalRuler.MarginRight = 1f;
			_horizontalRuler.BorderLeft = 0f;
			_horizontalRuler.BorderRight = 0f;
			_horizontalRuler.Dock = DockStyle.Top;
			_horizontalRuler.CornerHit += horizontalRuler_CornerHit;
			_horizontalRuler.RulerSelection += this.horizontalRuler_RulerSelection;
			_horizontalRuler.RulerSelectionHide += this.horizontalRuler_RulerSelectionHide;
			_horizontalRuler.BorderLeft = 0f;
			_horizontalRuler.TabIndex = 1;
			TabIndex = 2;
			ResumeLayout();
			// Units are read from the global design units once here; later changes arrive through
			// the RulerUnits case of Globals_PropertyChanged.
			_horizontalRuler.Units = _verticalRuler.Units = (GridSettings2.DesignUnits == MeasurementUnits.Metric) ? Units.Centimeters : Units.Inches;
			
			_host = _reportDesigner.Host;
			_designSurfaceView = new DesignSurfaceView(_host);
			_designSurfaceView.MouseWheel += this.designSurface_MouseWheel;
			// Dock Fill decides the final bounds, so this Location only matters until the first
			// layout pass.
			_designSurfaceView.Location = new Point(_verticalRuler.Width, _verticalRuler.Height);
			_designSurfaceView.Dock = DockStyle.Fill;
			// Both handlers hang on the same Scroll event, so any scroll updates both rulers, each
			// handler syncing one axis.
			_designSurfaceView.Scroll += designSurface_VertScrollValueChanged;
			_designSurfaceView.Scroll += designSurface_HorzScrollValueChanged;
			_designSurfaceView.OnInvalidateLayout += DesignSurfaceViewInvalidateLayout;
			var manager = _host.GetService(typeof(IThemeManager)) as IThemeManager;
			if (manager != null)
			{
				manager.AddControl(this);
				manager.AddControl(_designSurfaceView);
				manager.AddControl(_verticalRuler);
				manager.AddControl(_horizontalRuler);
			}
			// WinForms docks controls in reverse collection order, so the horizontal ruler takes
			// the full top strip first, the vertical ruler the left strip below it, and the
			// surface fills what remains.
			Controls.AddRange(new Control[] { _designSurfaceView, _verticalRuler, _horizontalRuler });
			_uiService = _host.GetService(typeof(IUIService)) as IUIService;
			// The rulers' color theme is set only when the UI service exposes a "ColorTheme"
			// style; otherwise they keep their own default.
			if (_uiService != null && _uiService.Styles.Contains("ColorTheme"))
			{
				_horizontalRuler.ColorTheme = _verticalRuler.ColorTheme = (ColorTheme)_uiService.Styles["ColorTheme"];
			}
			_selectionService = _host.GetService(typeof(ISelectionService)) as ISelectionService;
			// GridSettings2 is static, so this handler keeps the view reachable until Dispose
			// unsubscribes it.
			GridSettings2.PropertyChanged += Globals_PropertyChanged;
		}

		/// <summary>
		/// Gives the theme manager a single element, the panel background, applied through
		/// BackColor.
		/// </summary>
		public System.Collections.Generic.IEnumerable<ColorableElement> GetElements()
		{
			return new[]
			{
						new ColorableElement()
						{
							ControlType = ControlType.Panel,
							ElementType = ElementType.Background,
							ApplyColor = (color)=> this.BackColor = color
						}
			};
		}

		public System.Collections.Generic.IEnumerable<IColorableControl> GetChildControls()
		{
			return new IColorableControl[]
			{
				_verticalRuler,
				_horizontalRuler,
				_designSurfaceView
			};
		}

		public Action<IColorableControl> ReApplyColors { get; set; }

		/// <summary>
		/// Aligns the ruler borders with the surface's paper rectangle; called on every surface
		/// layout invalidation.
		/// </summary>
		private void InitRulerSettings()
		{
			_verticalRuler.BorderTop = _designSurfaceView.PaperRect.Top;
			_verticalRuler.BorderBottom = _designSurfaceView.PaperRect.Bottom;
			_horizontalRuler.BorderLeft = _designSurfaceView.PaperRect.Left;
			_horizontalRuler.BorderRight = _designSurfaceView.PaperRect.Right;
		}

		/// <summary>
		/// Unsubscribes from the rulers, the surface and the static settings before disposing
		/// children, and removes the decoration layer before the surface that created it is
		/// disposed.
		/// </summary>
		protected override void Dispose(bool a)
		{
			// The IsDisposed check makes a second call skip the managed cleanup and go straight to
			// base.Dispose.
			if (a && !IsDisposed)
			{
				if (components != null)
				{
					components.Dispose();
					components = null;
				}
				_verticalRuler.SizeBand -= verticalRuler_SizeBand;
				_verticalRuler.BandSizeEnd -= verticalRuler_BandSizeEnd;
				_verticalRuler.RulerSelection -= this.vertical_RulerSelection;
				_verticalRuler.RulerSelectionHide -= this.vertical_RulerSelectionHide;
				_horizontalRuler.CornerHit -= horizontalRuler_CornerHit;
				_horizontalRuler.RulerSelection -= this.horizontalRuler_RulerSelection;
				_horizontalRuler.RulerSelectionHide -= this.horizontalRuler_RulerSelectionHide;
				_designSurfaceView.MouseWheel -= this.designSurface_MouseWheel;
				_designSurfaceView.OnInvalidateLayout -= DesignSurfaceViewInvalidateLayout;
				GridSettings2.PropertyChanged -= Globals_PropertyChanged;
				if (_designSurfaceView != null)
				{
					if (_layer != null)
					{
						_designSurfaceView.RemoveDecorationLayer(_layer);
					}
					_designSurfaceView.Dispose();
					_designSurfaceView = null;
				}
				if (_verticalRuler != null)
				{
					_verticalRuler.Dispose();
					_verticalRuler = null;
				}
				if (_horizontalRuler != null)
				{
					_horizontalRuler.Dispose();
					_horizontalRuler = null;
				}
			}
			base.Dispose(a);
		}

		private void InitializeComponent()
		{
			Name = "ReportDesignerView";
			Size = new Size(616, 480);
		}
		#endregion

		/// <summary>
		/// Zoom is write-only; the stored _zoom also scales band sizes in UpdateVRulerBands and
		/// converts band lengths back to section heights in verticalRuler_BandSizeEnd.
		/// </summary>
		internal float Zoom
		{
			set
			{
				this._zoom = value;
				this._verticalRuler.Zoom = this._zoom;
				this._horizontalRuler.Zoom = this._zoom;
				_designSurfaceView.Zoom = _zoom;
			}
		}

		internal void SetColorTheme(ColorTheme theme)
		{
			_designSurfaceView.ColorTheme = _horizontalRuler.ColorTheme = _verticalRuler.ColorTheme = theme;
		}

		/// <summary>
		/// Only a different instance triggers work; assigning the same report again does not
		/// re-push it to the surface or reset the ruler.
		/// </summary>
		public SectionReport Report
		{
			get
			{
				return this._report;
			}
			set
			{
				if (!ReferenceEquals(this._report, value))
				{
					this._report = value;
					_designSurfaceView.Report = _report;
					// The horizontal ruler's right margin and range come from the page settings;
					// without them the ruler keeps its previous values.
					if (_report != null && _report.PageSettings != null)
					{
						HorizontalRuler.MarginRight = _report.PageSettings.Margins.Right;
						HorizontalRuler.Range = _report.PrintWidth;
					}
				}
			}
		}

		internal VRuler VerticalRuler
		{
			get
			{
				return this._verticalRuler;
			}
		}

		internal HRuler HorizontalRuler
		{
			get
			{
				return this._horizontalRuler;
			}
		}
		internal DesignSurfaceView DesignSurfaceView
		{
			get
			{
				return this._designSurfaceView;
			}
		}
		#region private methods

		/// <summary>
		/// Rulers take the negated scroll offset: scrolling down by 150 pixels gives
		/// ScrollPosition.Y 150 and ruler ScrollPos -150.
		/// </summary>
		private void designSurface_VertScrollValueChanged(object a, EventArgs b)
		{
			DesignSurfaceView designSurfaceView = (DesignSurfaceView)a;
			_verticalRuler.ScrollPos = -designSurfaceView.ScrollPosition.Y;
			_verticalRuler.Invalidate();
		}

		private void designSurface_HorzScrollValueChanged(object a, EventArgs b)
		{
			DesignSurfaceView designSurfaceView = (DesignSurfaceView)a;
			_horizontalRuler.ScrollPos = -designSurfaceView.ScrollPosition.X;
			_horizontalRuler.Invalidate();
		}

		/// <summary>
		/// The wheel scrolls one axis only, so the modifier keys decide whether the horizontal or
		/// the vertical ruler is resynced.
		/// </summary>
		private void designSurface_MouseWheel(object a, MouseEventArgs b)
		{
			if (!(a is DesignSurfaceView designSurfaceView))
			{
				return;
			}
			if (ScrollableTools.IsHorizontalScrollableByKeys(ModifierKeys))
			{
				_horizontalRuler.ScrollPos = -designSurfaceView.ScrollPosition.X;
				_horizontalRuler.Invalidate();
				return;
			}
			_verticalRuler.ScrollPos = -designSurfaceView.ScrollPosition.Y;
			_verticalRuler.Invalidate();
		}

		/// <summary>
		/// Handles two cases: a size-to-fit request, which indexes Sections by BandIndex directly,
		/// and a drag step, which indexes Sections by BandIndex - 1; an index of -1 in a drag is
		/// ignored.
		/// </summary>
		private void verticalRuler_SizeBand(object a, SizeBandEventArgs b)
		{
			if (_report == null)
			{
				return;
			}
			// Any in-place control editing is closed before the section is resized.
			if (_reportDesigner != null && _reportDesigner.HasEditModeControl)
			{
				_reportDesigner.ExitEditMode();
			}
			if (b.SizeToFit)
			{
				if (b.BandIndex >= 0 && b.BandIndex < _report.Sections.Count)
				{
					Section section = _report.Sections[b.BandIndex];
					if (IsDisabled(section))
					{
						return;
					}
					section.SizeToFit();
					return;
				}
			}
			else if (b.BandIndex == -1)
			{
				return;
			}
			else
			{
				Section section;
				section = _report.Sections[b.BandIndex - 1];
				if (IsDisabled(section))
				{
					return;
				}
				// The first drag event only records the pointer; later events shift startPoint and
				// endPoint by the vertical delta, e.g. last (100,200) and now (105,230) move both
				// points down 30.
				if (this.lastPosition == Point.Empty)
				{
					this.lastPosition = b.PointScreen;
					return;
				}
				if (lastPosition != b.PointScreen)
				{
					Point point = Point.Empty;
					point.X= b.PointScreen.X - lastPosition.X;
					point.Y= b.PointScreen.Y - lastPosition.Y;
					this.startPoint.Offset(0, point.Y);
					this.endPoint.Offset(0, point.Y);
					this.lastPosition = b.PointScreen;
				}
				return;
			}
		}
		
		/// <summary>
		/// A double-click sizes the band's section to fit; otherwise the drag is finished, the drag
		/// points are cleared and the band's final length becomes the section height.
		/// </summary>
		private void verticalRuler_BandSizeEnd(object a, BandSizeEndEventArgs b)
		{
			if (_report == null)
			{
				return;
			}
			if (_reportDesigner != null && _reportDesigner.HasEditModeControl)
			{
				_reportDesigner.ExitEditMode();
			}
			if (b.DoubleClick)
			{
				if (b.BandIndex >= 0 && b.BandIndex < _report.Sections.Count)
				{
					Section section = _report.Sections[b.BandIndex];
					if (!IsDisabled(section))
					{
						section.SizeToFit();
					}
				}
				return;
			}
			this.lastPosition = Point.Empty;
			this.startPoint = Point.Empty;
			this.endPoint = Point.Empty;
			if (!(a is VRuler verticalRuler))
			{
				return;
			}
			// The band index is one past the section it resizes, matching the BandIndex - 1 used
			// during the drag.
			BandInfo band = verticalRuler.Bands[b.BandIndex - 1];
			if (band == null)
			{
				return;
			}
			Section section2 = _report.Sections[b.BandIndex - 1];
			if (section2 == null)
			{
				return;
			}
			if (IsDisabled(section2))
			{
				return;
			}
			// Band lengths are stored zoomed, so dividing by _zoom gives report units: a band of
			// 3.0 at zoom 1.5 gives height 2.0.
			float num = band.Len / this._zoom;
			if (section2.Height != num)
			{
                SectionSurface sectionSurface = this.DesignSurfaceView.GetSectionSurface(section2);
				if (sectionSurface != null)
				{
					((ISectionItem)sectionSurface).UpdateHeight(num);
				}
			}
		}
        
		/// <summary>
		/// Expects every section to have a surface; the result of GetSectionSurface is dereferenced
		/// without a check.
		/// </summary>
		private bool IsDisabled(Section section)
		{
			return DesignSurfaceView.GetSectionSurface(section).IsDisabled;
		}

		/// <summary>
		/// A zero-height current selection marks the start of a drag: it records the start Y and
		/// spans X from the section's left edge to its right-most extent; later calls move only
		/// endPoint.Y and redraw the band.
		/// </summary>
		private void vertical_RulerSelection(object a, RulerSelectionEventArgs b)
		{
			if (this._report == null)
			{
				return;
			}
			if (b.CurrentSelection.Height == 0 )
			{
				Section section = this._report.Sections[b.BandIndex];
				Rectangle rect = Rectangle.Empty;
				foreach (SurfaceItemBase surfaceItemBase in this._designSurfaceView.Items)
				{
					if (surfaceItemBase.Section == section && surfaceItemBase is SectionSurface )
					{
						rect = this._designSurfaceView.DesignerToScreen(surfaceItemBase.Bounds);
						rect.Width = GetControlsMostRightX(surfaceItemBase);
						break;
					}
				}
				this.startPoint.Y = b.NewSelection.Location.Y;
				Rectangle rectangle = this._designSurfaceView.RectangleToScreen(rect);
				this.startPoint.X = rectangle.Left;
				this.endPoint.X = rectangle.Right;
				return;
			}
			// When the bottom stays put and the top moves, the drag is going upward, so the moving
			// edge is Top; otherwise it is Bottom.
			if (b.NewSelection.Bottom == b.CurrentSelection.Bottom && b.NewSelection.Top != b.CurrentSelection.Top)
			{
				this.endPoint.Y = b.NewSelection.Top;
			}
			else
			{
				this.endPoint.Y = b.NewSelection.Bottom;
			}
			this.DrawRubberBand(this.startPoint, this.endPoint);
		}

		/// <summary>
		/// On release it removes the rubber band and replaces the selection with the controls in
		/// the band's section that cross the dragged rectangle, converted from screen to client to
		/// section-local coordinates.
		/// </summary>
		private void vertical_RulerSelectionHide(object a, RulerSelectionEventArgs b)
		{
			if (this._report == null)
			{
				return;
			}
			this.HideRubberBand();
			Section section = this._report.Sections[b.BandIndex];
			if (IsDisabled(section))
			{
				return;
			}
			foreach (object obj in this._designSurfaceView.Items)
			{
				SurfaceItemBase surfaceItemBase = (SurfaceItemBase)obj;
				if (surfaceItemBase.Section == section && surfaceItemBase is SectionSurface)
				{
					this._designSurfaceView.ScreenToLocal(this.startPoint, surfaceItemBase);
					this._designSurfaceView.ScreenToLocal(this.endPoint, surfaceItemBase);
					Rectangle rectangle = GetBoundingRect(this.startPoint, this.endPoint);
					rectangle = this._designSurfaceView.RectangleToClient(rectangle);
					rectangle = this._designSurfaceView.ScreenToLocal(rectangle, surfaceItemBase);
					System.Collections.Generic.IList<IControlItem> controlsCrossing = (surfaceItemBase as SectionSurface).GetControlItemsCrossing(rectangle);
					this._designSurfaceView.SelectionService.SetSelected(controlsCrossing, SelectionTypes.Replace);
					break;
				}
			}
			this.lastPosition = Point.Empty;
			this.startPoint = Point.Empty;
			this.endPoint = Point.Empty;
		}

		/// <summary>
		/// Returns the screen X of the right-most control edge, at least the section's screen
		/// width; beyond that it is raised to the surface display width. For a width of 500 and a
		/// display width of 800, a right edge of 620 gives 800, 900 gives 900, and 300 gives 500.
		/// </summary>
		private int GetControlsMostRightX(SurfaceItemBase item)
		{
			// A null item throws instead of returning a width.
			if (item == null) 
				throw new ArgumentNullException ("item");
			var rtScreen = this._designSurfaceView.DesignerToScreen(item.Bounds);
			float num = 0f;
			foreach (ARControl aControl in item.Section.Controls)
			{
				float x = aControl.Location.X + aControl.Width;
				x = _designSurfaceView.ReportToDesignerX(x);
				var position = _designSurfaceView.DesignerToScreen(new PointF (x, 0));
				if (position.X > num)
				{
					num = position.X;
				}
			}
			if (num < rtScreen.Width) {
				num = rtScreen.Width;
			} else if(num > rtScreen.Width){
                if (num < this._designSurfaceView.DisplayRectangle.Width) {
					num = this._designSurfaceView.DisplayRectangle.Width;				
				}				
			}
			return (int)num;
		}

		/// <summary>
		/// A zero-width current selection starts the drag at the new selection's location and
		/// stretches it vertically over the surface's whole client area in screen coordinates;
		/// later calls move only endPoint.X.
		/// </summary>
		private void horizontalRuler_RulerSelection(object a, RulerSelectionEventArgs b)
		{
			if (b.CurrentSelection.Width == 0)
			{
				Rectangle rectangle = new Rectangle(Point.Empty, _designSurfaceView.ClientRectangle.Size);
				rectangle = _designSurfaceView.RectangleToScreen(rectangle);
				startPoint = b.NewSelection.Location;
				startPoint.Y = rectangle.Y;
				endPoint.Y = rectangle.Bottom;
				return;
			}
			// Mirrors the vertical case: when the right edge stays put and the left moves, the
			// drag is going left, so Left is the moving edge.
			if (b.NewSelection.Right == b.CurrentSelection.Right && b.NewSelection.Left != b.CurrentSelection.Left)
			{
				this.endPoint.X = b.NewSelection.Left;
			}
			else
			{
				this.endPoint.X = b.NewSelection.Right;
			}
			this.DrawRubberBand(this.startPoint, this.endPoint);
		}

		/// <summary>
		/// Selects controls in every enabled, expanded section that fall within the dragged column,
		/// replacing the current selection.
		/// </summary>
		private void horizontalRuler_RulerSelectionHide(object a, RulerSelectionEventArgs b)
		{
			this.HideRubberBand();
			Rectangle rectangle = GetBoundingRect(this.startPoint, this.endPoint);
			rectangle = this._designSurfaceView.RectangleToClient(rectangle);
			System.Collections.Generic.List<IControlItem> list = new System.Collections.Generic.List<IControlItem>();
			foreach (object obj in this._designSurfaceView.Items)
			{
				IDesignSurfaceItem designSurfaceItem = (IDesignSurfaceItem)obj;
				SectionSurface section = designSurfaceItem as SectionSurface;
				if (section != null && !section.IsDisabled && DesignSurfaceView.IsSectionExpanded(section))
				{
					Rectangle crossingRect = this._designSurfaceView.ScreenToLocal(rectangle, designSurfaceItem);
					// Only the X span is kept; Y 0 and a height of 10000 let the rectangle cover
					// the section's whole height.
					crossingRect = new Rectangle(crossingRect.X, 0, crossingRect.Width, 10000);
					list.AddRange(section.GetControlItemsCrossing(crossingRect));
				}
			}
			this._designSurfaceView.SelectionService.SetSelected(list, SelectionTypes.Replace);
			this.lastPosition = Point.Empty;
			this.startPoint = Point.Empty;
			this.endPoint = Point.Empty;
		}

		/// <summary>
		/// Converts the screen rectangle to surface client and then designer coordinates, creates
		/// the decoration layer on first use and clears it before adding, so only one dashed
		/// rectangle is shown.
		/// </summary>
		private void DrawRubberBand(Point a, Point b)
		{
			Rectangle rect = GetBoundingRect(a, b);
			rect = this.DesignSurfaceView.RectangleToClient(rect);
			rect = this.DesignSurfaceView.ScreenToDesigner(rect);
			if (_layer == null)
			{
				_layer = DesignSurfaceView.CreateDecorationLayer();
			}
			HideRubberBand();
			_layer.Add(new DashedRectangle(rect));
		}

		private void HideRubberBand()
		{
			if (_layer != null)
			{
				_layer.Clear();
			}
		}

		/// <summary>
		/// Normalizes two corners in any order: (10,50) and (4,20) give left 4, top 20, right 10,
		/// bottom 50.
		/// </summary>
		private static Rectangle GetBoundingRect(Point a, Point b)
		{
            var x1 = Math.Min(a.X, b.X);
            var x2 = Math.Max(a.X, b.X);
            var y1 = Math.Min(a.Y, b.Y);
            var y2 = Math.Max(a.Y, b.Y);
            return Rectangle.FromLTRB(x1, y1, x2, y2);
		}

		#endregion

		/// <summary>
		/// Clicking the ruler corner repaints the surface and selects the designer's own component.
		/// </summary>
		private void horizontalRuler_CornerHit(object a, EventArgs b)
		{
			_designSurfaceView.Invalidate();
			_selectionService.SetSelectedComponents(new IComponent[] { _reportDesigner.Component }, SelectionTypes.Replace);
		}

		/// <summary>
		/// Reacts only to the listed global setting names; any other property change is ignored.
		/// </summary>
		private void Globals_PropertyChanged(object a, PropertyChangedEventArgs b)
		{
			switch (b.PropertyName)
			{
				case "DesignUnits":
					if (_selectionService != null)
					{
						// A change of design units reselects the report, replacing the current
						// selection.
						_selectionService.SetSelectedComponents(new object[] { _report }, SelectionTypes.Replace);
					}
					break;
				case "GridMode":
				case "DrawGrid":
					if (_reportDesigner != null)
					{
						_reportDesigner.UpdateViewGrid();
					}
					if (_designSurfaceView != null)
					{
						_designSurfaceView.Refresh();
					}
					break;
				case "RulerUnits":
					// Ruler units follow DesignUnits: Metric gives centimeters, anything else
					// inches.
					_horizontalRuler.Units = _verticalRuler.Units = (GridSettings2.DesignUnits == MeasurementUnits.Metric ? Units.Centimeters : Units.Inches);
					if (_designSurfaceView != null)
					{
						_designSurfaceView.Refresh();
					}
					break;
				case "GridX":
				case "GridY":
					if (_designSurfaceView != null)
					{
						_designSurfaceView.Refresh();
					}
					break;
			}
		}

		/// <summary>
		/// Rebuilds the vertical ruler's bands, one per section in section order, each scaled by
		/// the current zoom.
		/// </summary>
		private void UpdateVRulerBands()
		{
			if (_report == null)
			{
				return;
			}
			VerticalRuler.Bands.Clear();
			for (int i = 0; i < _report.Sections.Count; i++)
			{
				PointF pointF = PointF.Empty;
				pointF.X = 0f;
				Section section = _report.Sections[i];
				float sectionHeight = section.Height;
				// Negative heights and collapsed sections both give a zero-length band.
				if (sectionHeight < 0.0)
				{
					sectionHeight = 0f;
				}
				if (!DesignSurfaceView.IsSectionExpanded(section))
				{
					sectionHeight = 0f;
				}
				// Title height defaults to 20 when a section has no title item.
				float titleHeight = 20f;
				var sectionTitle = DesignSurfaceView.GetSectionTitle(section);
				if (sectionTitle != null)
				{
					titleHeight = sectionTitle.Bounds.Height;
				}
				// pointF.Y is always 0 here, so the offset is -titleHeight / dpiY * zoom: a title
				// of 20 with a dpiY of 96 at zoom 1 gives about -0.208.
				BandInfo band = new BandInfo(titleHeight * this._zoom, (pointF.Y - titleHeight) / GridSettings2.dpiY * this._zoom, sectionHeight * this._zoom);
				VerticalRuler.Bands.Insert(i, band);
			}
		}

		/// <summary>
		/// Layout changes update ruler borders first, then rebuild the bands, then resync both
		/// scroll positions before repainting the rulers and their children.
		/// </summary>
		private void DesignSurfaceViewInvalidateLayout(object a, EventArgs b)
		{
			InitRulerSettings();
			UpdateVRulerBands();
			_verticalRuler.ScrollPos = -_designSurfaceView.ScrollPosition.Y;
			_horizontalRuler.ScrollPos = -_designSurfaceView.ScrollPosition.X;
			_horizontalRuler.Invalidate(true);
			_verticalRuler.Invalidate(true);
		}

		private float _zoom = 1f;
		private readonly ReportDesigner _reportDesigner;
		private VRuler _verticalRuler;
		private HRuler _horizontalRuler;
		private DesignSurfaceView _designSurfaceView;
		private SectionReport _report;
		private readonly IDesignerHost _host;
		private readonly ISelectionService _selectionService;
		private readonly IUIService _uiService;
		private IInheritanceService _inheritanceService;
		/// <summary>
		/// Each view gets a number from a static counter, starting at 0 in construction order.
		/// </summary>
		private readonly int _instanceId = ReportDesignerView.__instanceCount++;
		private static int __instanceCount;
		/// <summary>
		/// Screen-space corners of the ruler rubber band; startPoint is fixed when a ruler drag
		/// begins and endPoint follows the pointer.
		/// </summary>
		private Point startPoint = Point.Empty;
		private Point endPoint = Point.Empty;
		/// <summary>
		/// Previous pointer position of a vertical-ruler band drag; Point.Empty means no drag step
		/// has been seen yet.
		/// </summary>
		private Point lastPosition = Point.Empty;
		private Container components;
		/// <summary>
		/// Created lazily by DrawRubberBand and removed from the surface in Dispose.
		/// </summary>
		private IDecorationLayer _layer;

		/// <summary>
		/// Looked up from the host on first access and cached; a null result is looked up again on
		/// each later access.
		/// </summary>
		internal IInheritanceService InheritanceService
		{
			get
			{
				if (_inheritanceService == null)
				{
					_inheritanceService = _host.GetService(typeof(IInheritanceService)) as IInheritanceService;
				}
				return _inheritanceService;
			}
		}
	}
}
