/*
 * Hosts a report design surface with a vertical ruler docked on the left and a horizontal ruler on
 * top, and keeps both rulers in step with the surface's scrolling, zoom and layout. Ruler events
 * drive two features: dragging a band boundary on the vertical ruler resizes that section
 * (double-click fits it to its content), and dragging along either ruler draws a dashed rubber
 * band and then selects the control items it crosses. The fields startPoint, endPoint and
 * lastPosition hold screen coordinates shared across these handlers. A selection-start event sets
 * them, later drag events update them, and the hide or end events read them and reset them to
 * Point.Empty. Changes to global design settings refresh the ruler units, grid and surface, and
 * the control registers itself and its children for theming.
 */
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Viewer.Common.Tools;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
  /// <summary>
  /// Exposes its own back color and its three child controls through IColorableControl so a theme
  /// manager can recolor the whole view.
  /// </summary>
  internal class ReportDesignerViewControl : UserControl, IColorableControl
  {
    /// <summary>
    /// Fallback title height used by UpdateVRulerBands when GetSectionTitle returns null for a
    /// section.
    /// </summary>
    private const int SectionTitleDefaultHeight = 20;
    private const int OverlayOffset = 0;
    private readonly ReportDesigner _reportDesigner;
    private VRuler _verticalRuler;
    private HRuler _horizontalRuler;
    private DesignSurfaceView _designSurfaceView;
    private SectionReport _report;
    /// <summary>
    /// Host and services are resolved once in the constructor; any of the services may be null if
    /// the host does not provide them.
    /// </summary>
    private readonly IDesignerHost _host;
    private readonly ISelectionService _selectionService;
    private readonly IUIService _uiService;

    private IInheritanceService _inheritanceService;

    private System.ComponentModel.Container components;

    /// <summary>
    /// Resolved lazily on first read and cached; if the host has no such service the field stays
    /// null and the lookup is repeated on the next read.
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

    /// <summary>
    /// Current zoom factor; UpdateVRulerBands multiplies section heights by it and
    /// verticalRuler_BandSizeEnd divides band lengths by it.
    /// </summary>
    private float _zoom = 1.0f;
    private readonly int _instanceId = __instanceCount++;

    // Run-time variables:
    private Point startPoint = Point.Empty;
    /// <summary>
    /// Together with startPoint, the opposite corner of the rubber band in screen coordinates; both
    /// are Point.Empty when no ruler selection is active.
    /// </summary>
    private Point endPoint = Point.Empty;
    /// <summary>
    /// Screen point of the previous SizeBand event during a band drag; Point.Empty means the next
    /// event only records a position.
    /// </summary>
    private Point lastPosition = Point.Empty;

    /// <summary>
    /// Order matters: rulers are built inside Suspend/ResumeLayout, _host must be taken from the
    /// designer before the surface and services are resolved, and the surface is created before the
    /// Controls.AddRange call that docks everything.
    /// </summary>
    public ReportDesignerViewControl(ReportDesigner reportDesigner)
    {
      _reportDesigner = reportDesigner;
      InitializeComponent();
      SuspendLayout();

      _verticalRuler = new VRuler
      {
        Size = new Size(22, 22),
        Range = 11,
        MarginTop = 0,
        MarginBottom = 1,
        BorderTop = 0,
        BorderBottom = 0,
        Dock = DockStyle.Left,
      };
      _verticalRuler.SizeBand += verticalRuler_SizeBand;
      _verticalRuler.BandSizeEnd += verticalRuler_BandSizeEnd;
      _verticalRuler.RulerSelection += vertical_RulerSelection;
      _verticalRuler.RulerSelectionHide += vertical_RulerSelectionHide;
      _verticalRuler.TabIndex = 0;

      // Corner is given the same 22 pixels as the vertical ruler's width.
      _horizontalRuler = new HRuler
      {
        Size = new Size(22, 22),
        Corner = 22,
        Range = 6.5f,
        MarginLeft = 0,
        MarginRight = 1,
        BorderLeft = 0,
        BorderRight = 0,
        Dock = DockStyle.Top,
      };
      _horizontalRuler.CornerHit += horizontalRuler_CornerHit;
      _horizontalRuler.RulerSelection += horizontalRuler_RulerSelection;
      _horizontalRuler.RulerSelectionHide += horizontalRuler_RulerSelectionHide;
      _horizontalRuler.BorderLeft = 0;
      _horizontalRuler.TabIndex = 1;

      TabIndex = 2;
      ResumeLayout();
      // Any design unit other than inches maps to centimeters for both rulers.
      _verticalRuler.Units = _horizontalRuler.Units = CalroRenamics.Globalization.Globals.DesignUnits == Units.Inches ? Units.Inches : Units.Centimeters;

      _host = _reportDesigner.Host;
      _designSurfaceView = new DesignSurfaceView(_host)
      {
        Location = new Point(_verticalRuler.Width, _verticalRuler.Height),
        Dock = DockStyle.Fill,
      };
      _designSurfaceView.MouseWheel += designSurface_MouseWheel;
      // Both scroll handlers run on every Scroll event, each resyncing one ruler.
      _designSurfaceView.Scroll += designSurface_VertScrollValueChanged;
      _designSurfaceView.Scroll += designSurface_HorzScrollValueChanged;
      // Layout invalidation rebuilds the ruler borders and bands; see
      // DesignSurfaceViewInvalidateLayout.
      _designSurfaceView.OnInvalidateLayout += DesignSurfaceViewInvalidateLayout;

      // Theming is optional; without a theme manager the controls keep their own colors.
      var themeManager = _host.GetService(typeof(IThemeManager)) as IThemeManager;
      if (themeManager != null)
      {
        themeManager.AddControl(this);
        themeManager.AddControl(_designSurfaceView);
        themeManager.AddControl(_verticalRuler);
        themeManager.AddControl(_horizontalRuler);
      }

      // WinForms docks controls in reverse z-order, so the horizontal ruler (added last) takes the
      // full top strip, the vertical ruler then takes the left side below it, and the Fill surface
      // gets the remaining area.
      Controls.AddRange(new Control[]
      {
        _designSurfaceView,
        _verticalRuler,
        _horizontalRuler
      });
      _uiService = _host.GetService(typeof(IUIService)) as IUIService;
      // The style theme is applied to the rulers only here; the surface receives a theme through
      // SetColorTheme.
      if (_uiService != null && _uiService.Styles.Contains("ColorTheme"))
      {
        _horizontalRuler.ColorTheme = _verticalRuler.ColorTheme = (ColorTheme)_uiService.Styles["ColorTheme"];
      }

      _selectionService = _host.GetService(typeof(ISelectionService)) as ISelectionService;
      // Subscribes to a static event, so Dispose must unsubscribe or the static event keeps this
      // control reachable.
      CalroRenamics.Globalization.Globals.PropertyChanged += Globals_PropertyChanged;
    }

    public IEnumerable<ColorableElement> GetElements()
    {
      return new[]
      {
        new ColorableElement
        {
          // The single element applies the theme's back color to this control.
          ControlType = ControlType.ReportView,
          ElementType = ElementType.BackColor,
          ApplyColor = (color) => BackColor = color,
        }
      };
    }

    public IEnumerable<IColorableControl> GetChildControls()
    {
      return new IColorableControl[]
      {
        _verticalRuler, _horizontalRuler, _designSurfaceView
      };
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Action<IColorableControl> ReApplyColors { get; set; }

    /// <summary>
    /// Aligns the ruler borders with the paper rectangle edges so ruler scales line up with the
    /// paper on the surface.
    /// </summary>
    private void InitRulerSettings()
    {
      _verticalRuler.BorderTop = _designSurfaceView.PaperRect.Top;
      _verticalRuler.BorderBottom = _designSurfaceView.PaperRect.Bottom;

      _horizontalRuler.BorderLeft = _designSurfaceView.PaperRect.Left;
      _horizontalRuler.BorderRight = _designSurfaceView.PaperRect.Right;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The IsDisposed guard keeps a second Dispose call from unsubscribing and disposing the
        // children again.
        if (!IsDisposed)
        {
          if (components != null)
          {
            components.Dispose();
            components = null;
          }

          _verticalRuler.SizeBand -= verticalRuler_SizeBand;
          _verticalRuler.BandSizeEnd -= verticalRuler_BandSizeEnd;
          _verticalRuler.RulerSelection -= vertical_RulerSelection;
          _verticalRuler.RulerSelectionHide -= vertical_RulerSelectionHide;
          _horizontalRuler.CornerHit -= horizontalRuler_CornerHit;
          _horizontalRuler.RulerSelection -= horizontalRuler_RulerSelection;
          _horizontalRuler.RulerSelectionHide -= horizontalRuler_RulerSelectionHide;
          _designSurfaceView.MouseWheel -= designSurface_MouseWheel;
          _designSurfaceView.OnInvalidateLayout -= DesignSurfaceViewInvalidateLayout;
          CalroRenamics.Globalization.Globals.PropertyChanged -= Globals_PropertyChanged;
          if (_designSurfaceView != null)
          {
            // The decoration layer is removed from the surface before the surface itself is
            // disposed.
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
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.Name = "ReportDesignerView";
      this.Size = new System.Drawing.Size(616, 480);
    }

    #endregion

    /// <summary>
    /// Write-only; pushes the same factor to both rulers and the surface so tick marks and drawn
    /// content scale together.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    internal float Zoom
    {
      set
      {
        _zoom = value;
        _verticalRuler.Zoom = _zoom;
        _horizontalRuler.Zoom = _zoom;
        _designSurfaceView.Zoom = _zoom;
      }
    }
    internal void SetColorTheme(ColorTheme value)
    {
      _designSurfaceView.ColorTheme = _horizontalRuler.ColorTheme = _verticalRuler.ColorTheme = value;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SectionReport Report
    {
      get { return _report; }
      // Assigning the same instance does nothing; otherwise the surface gets the report, and if
      // PageSettings exists the horizontal ruler's range becomes PrintWidth and its right margin
      // the page's right margin.
      set
      {
        if (_report != value)
        {
          _report = value;
          _designSurfaceView.Report = _report;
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
      get { return _verticalRuler; }
    }
    internal HRuler HorizontalRuler
    {
      get { return _horizontalRuler; }
    }
    internal DesignSurfaceView DesignSurfaceView
    {
      get { return _designSurfaceView; }
    }

    private void designSurface_VertScrollValueChanged(object sender, EventArgs e)
    {
      var ds = (DesignSurfaceView)sender;
      // The ruler offset is the negated scroll position; scrolling the surface down 100 pixels
      // gives ScrollPos -100, shifting the ruler scale up with the content.
      _verticalRuler.ScrollPos = -ds.ScrollPosition.Y;
      _verticalRuler.Invalidate();
    }

    private void designSurface_HorzScrollValueChanged(object sender, EventArgs e)
    {
      var ds = (DesignSurfaceView)sender;
      _horizontalRuler.ScrollPos = -ds.ScrollPosition.X;
      _horizontalRuler.Invalidate();
    }

    private void designSurface_MouseWheel(object sender, MouseEventArgs e)
    {
      var ds = sender as DesignSurfaceView;
      if (sender == null)
      {
        return;
      }

      // With the horizontal-scroll modifier keys held, the wheel scrolls sideways, so only the
      // horizontal ruler is resynced; otherwise only the vertical one.
      if (ScrollableTools.IsHorizontalScrollableByKeys(ModifierKeys))
      {
        _horizontalRuler.ScrollPos = -ds.ScrollPosition.X;
        _horizontalRuler.Invalidate();
      }
      else
      {
        _verticalRuler.ScrollPos = -ds.ScrollPosition.Y;
        _verticalRuler.Invalidate();
      }
    }

    private void verticalRuler_SizeBand(object sender, SizeBandEventArgs e)
    {
      if (_report == null)
      {
        return;
      }

      // Leaves any in-place edit before a section is resized so the edit control does not overlap
      // the changing layout.
      if (_reportDesigner != null && _reportDesigner.HasEditModeControl)
      {
        _reportDesigner.ExitEditMode();
      }

      Section section;

      // The size-to-fit path indexes the section at BandIndex after a range check; the drag path
      // below indexes BandIndex - 1.
      if (e.SizeToFit)
      {

        if (e.BandIndex >= 0 && e.BandIndex < _report.Sections.Count)
        {
          section = _report.Sections[e.BandIndex];
          if (IsDisabled(section))
          {
            return;
          }

          section.SizeToFit();
        }
      }
      else
      {
        if (e.BandIndex != -1)
        {
          section = _report.Sections[e.BandIndex - 1];
          if (IsDisabled(section))
          {
            return;
          }

          // The first drag event only records the pointer; later events move startPoint and
          // endPoint vertically by the pointer's Y delta, e.g. lastPosition (200,300) then
          // (205,310) shifts both by 10 and ignores the X change.
          if (lastPosition == Point.Empty)
          {
            lastPosition = e.PointScreen;
            return;
          }

          if (lastPosition != e.PointScreen)
          {
            Point pos = Point.Empty;
            pos.X = e.PointScreen.X - lastPosition.X;
            pos.Y = e.PointScreen.Y - lastPosition.Y;

            startPoint.Offset(0, pos.Y);
            endPoint.Offset(0, pos.Y);
            lastPosition = e.PointScreen;
          }
        }
      }
    }

    private void verticalRuler_BandSizeEnd(object sender, BandSizeEndEventArgs e)
    {
      if (_report == null)
      {
        return;
      }

      if (_reportDesigner != null && _reportDesigner.HasEditModeControl)
      {
        _reportDesigner.ExitEditMode();
      }

      // A double-click fits the section to its content; any other end of drag applies the ruler
      // band's final length as the new section height.
      if (e.DoubleClick)
      {
        if (e.BandIndex >= 0 && e.BandIndex < _report.Sections.Count)
        {
          Section section = _report.Sections[e.BandIndex];
          if (!IsDisabled(section))
          {
            section.SizeToFit();
          }
        }
      }
      else
      {
        // Drag state is reset first, so it is cleared even when the checks below return early.
        lastPosition = Point.Empty;
        startPoint = Point.Empty;
        endPoint = Point.Empty;

        if (!(sender is VRuler ruler))
        {
          return;
        }

        var band = ruler.Bands[e.BandIndex - 1];
        if (band == null)
        {
          return;
        }

        var section = _report.Sections[e.BandIndex - 1];
        if (section == null)
        {
          return;
        }

        if (IsDisabled(section))
        {
          return;
        }

        // Band lengths are zoomed, so dividing by zoom gives report height, e.g. Len 150 at zoom
        // 1.5 gives 100; UpdateHeight is only called when this differs from the current height.
        float height = band.Len / _zoom;
        if (section.Height != height)
        {
          SectionSurface sectionSurface = DesignSurfaceView.GetSectionSurface(section);
          sectionSurface?.UpdateHeight(height);
        }
      }
    }

    private bool IsDisabled(Section section)
    {
      // Looks up the section's surface on the design surface and reports its disabled flag.
      return DesignSurfaceView.GetSectionSurface(section).IsDisabled;
    }

    /// <summary>
    /// Invoked when the vertical rulerHelper starts the selection.
    /// </summary>
    private void vertical_RulerSelection(object sender, RulerSelectionEventArgs e)
    {
      if (_report == null)
      {
        return;
      }

      // A zero-height current selection marks the start of a drag: the band spans from
      // startPoint.Y across the section's width, extended to its rightmost control, and nothing is
      // drawn yet.
      if (e.CurrentSelection.Height == 0)
      {
        Section sec = _report.Sections[e.BandIndex];

        Rectangle rc = Rectangle.Empty;
        foreach (SurfaceItemBase item in _designSurfaceView.Items)
        {
          // Finds the SectionSurface for the section; if none matches, rc stays empty.
          if (item.Section == sec && item is SectionSurface)
          {
            rc = _designSurfaceView.DesignerToScreen(item.Bounds);
            rc.Width = GetControlsMostRightX(item);
            break;
          }
        }

        startPoint.Y = e.NewSelection.Location.Y;
        Rectangle rect = _designSurfaceView.RectangleToScreen(rc);
        startPoint.X = rect.Left;
        endPoint.X = rect.Right;
        return;
      }
      else
      {

        // When only the top edge moved the pointer is dragging upward, so the band's far edge
        // follows the top; otherwise it follows the bottom.
        if (e.NewSelection.Bottom == e.CurrentSelection.Bottom && e.NewSelection.Top != e.CurrentSelection.Top)
        {
          endPoint.Y = e.NewSelection.Top;
        }
        else
        {
          endPoint.Y = e.NewSelection.Bottom;
        }
      }

      DrawRubberBand(startPoint, endPoint);
    }

    /// <summary>
    /// Invoked when the vertical rulerHelper hides the selection.
    /// </summary>
    private void vertical_RulerSelectionHide(object sender, RulerSelectionEventArgs e)
    {
      if (_report == null)
      {
        return;
      }

      // The band is removed before selecting, and the shared points are reset at the end whether
      // or not a section surface was found.
      HideRubberBand();

      var sec = _report.Sections[e.BandIndex];
      if (IsDisabled(sec))
      {
        return;
      }

      foreach (SurfaceItemBase item in _designSurfaceView.Items)
      {
        if (item.Section == sec && item is SectionSurface)
        {
          _designSurfaceView.ScreenToLocal(startPoint, item);
          _designSurfaceView.ScreenToLocal(endPoint, item);
          Rectangle rect = GetBoundingRect(startPoint, endPoint);
          rect = _designSurfaceView.RectangleToClient(rect);
          rect = _designSurfaceView.ScreenToLocal(rect, item);

          // Control items of this one section that cross the band replace the current selection.
          System.Collections.Generic.IList<IControlItem> controlItems = (item as SectionSurface).GetControlItemsCrossing(rect);

          _designSurfaceView.SelectionService.SetSelected(controlItems, SelectionTypes.Replace);
          break;
        }
      }
      lastPosition = Point.Empty;
      startPoint = Point.Empty;
      endPoint = Point.Empty;
    }

    ///<summary>
    /// Returns position of right side of the most right control in a section
    ///</summary>
    /// <param name="item">section</param>
    /// <returns>X of most right control in item or min width of item if controls width
    /// less than min item width</returns>
    private int GetControlsMostRightX(SurfaceItemBase item)
    {
      if (item == null)
      {
        throw new ArgumentNullException(nameof(item));
      }

      // Takes the largest right edge of the section's controls, converted from report units to
      // screen X, then widens it: below the section width it becomes the section width; above it
      // but below the display width it becomes the display width. E.g. section 600 and display
      // 900: edges 400, 700, 1000 give 600, 900, 1000.
      Rectangle itemRect = _designSurfaceView.DesignerToScreen(item.Bounds);
      float rightEdge = 0;
      foreach (ARControl c in item.Section.Controls)
      {
        float edge = c.Location.X + c.Width;
        edge = _designSurfaceView.ReportToDesignerX(edge);
        PointF t = _designSurfaceView.DesignerToScreen(new PointF(edge, 0));
        if (t.X > rightEdge)
        {
          rightEdge = t.X;
        }
      }
      if (rightEdge < itemRect.Width)
      {
        rightEdge = itemRect.Width;
      }
      else if (rightEdge > itemRect.Width)
      {
        if (rightEdge < _designSurfaceView.DisplayRectangle.Width)
        {
          rightEdge = _designSurfaceView.DisplayRectangle.Width;
        }
      }
      return (int)rightEdge;
    }

    /// <summary>
    /// Invoked when the horizontal rulerHelper starts the selection.
    /// </summary>
    private void horizontalRuler_RulerSelection(object sender, RulerSelectionEventArgs e)
    {

      // A zero-width current selection starts a drag; the band spans the surface's full client
      // height in screen coordinates, starting at the selection's X.
      if (e.CurrentSelection.Width == 0)
      {
        Rectangle rc = new Rectangle(Point.Empty, _designSurfaceView.ClientRectangle.Size);
        rc = _designSurfaceView.RectangleToScreen(rc);

        startPoint = e.NewSelection.Location;
        startPoint.Y = rc.Y;
        endPoint.Y = rc.Bottom;
        return;
      }
      else
      {

        // When only the left edge moved the pointer is dragging left, so the far edge follows
        // Left; otherwise it follows Right.
        if (e.NewSelection.Right == e.CurrentSelection.Right && e.NewSelection.Left != e.CurrentSelection.Left)
        {
          endPoint.X = e.NewSelection.Left;
        }
        else
        {
          endPoint.X = e.NewSelection.Right;
        }
      }

      DrawRubberBand(startPoint, endPoint);
    }

    /// <summary>
    /// Invoked when the horizontal rulerHelper hides the selection.
    /// </summary>
    private void horizontalRuler_RulerSelectionHide(object sender, RulerSelectionEventArgs e)
    {
      HideRubberBand();

      // Unlike the vertical ruler, selection here spans every enabled, expanded section and the
      // combined list replaces the selection.
      Rectangle rect = GetBoundingRect(startPoint, endPoint);
      rect = _designSurfaceView.RectangleToClient(rect);
      var controlItems = new List<IControlItem>();
      foreach (IDesignSurfaceItem item in _designSurfaceView.Items)
      {
        if (!(item is SectionSurface section) || section.IsDisabled || !DesignSurfaceView.IsSectionExpanded(section))
        {
          continue;
        }

        Rectangle r = _designSurfaceView.ScreenToLocal(rect, section);
        // Only the X range of the band matters; the local rectangle is stretched from 0 to 10000
        // in height so it crosses the whole section.
        r = new Rectangle(r.X, 0, r.Width, 10000);

        System.Collections.Generic.IList<IControlItem> items = section.GetControlItemsCrossing(r);
        controlItems.AddRange(items);
      }
      _designSurfaceView.SelectionService.SetSelected(controlItems, SelectionTypes.Replace);
      lastPosition = Point.Empty;
      startPoint = Point.Empty;
      endPoint = Point.Empty;
    }

    /// <summary>
    /// The screen-space band is normalized, then converted to surface client and designer
    /// coordinates before drawing.
    /// </summary>
    private void DrawRubberBand(Point start, Point end)
    {
      Rectangle rect = GetBoundingRect(start, end);
      rect = DesignSurfaceView.RectangleToClient(rect);
      rect = DesignSurfaceView.ScreenToDesigner(rect);

      // The layer is created once on first use and reused; it is cleared before each add so only
      // one dashed rectangle is ever shown.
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
    /// Decoration layer holding the rubber band; created lazily by DrawRubberBand and removed from
    /// the surface in Dispose.
    /// </summary>
    private IDecorationLayer _layer;

    /// <summary>
    /// Normalizes two corners in any order, e.g. (50,80) and (10,20) give left 10, top 20, right
    /// 50, bottom 80.
    /// </summary>
    private static Rectangle GetBoundingRect(Point p1, Point p2)
    {
      int left = Math.Min(p1.X, p2.X), right = Math.Max(p1.X, p2.X), top = Math.Min(p1.Y, p2.Y), bottom = Math.Max(p1.Y, p2.Y);

      return Rectangle.FromLTRB(left, top, right, bottom);
    }

    /// <summary>
    /// Clicking the ruler corner repaints the surface and selects the designer's root component,
    /// replacing the current selection.
    /// </summary>
    private void horizontalRuler_CornerHit(object sender, EventArgs e)
    {
      _designSurfaceView.Invalidate();
      _selectionService.SetSelectedComponents(new IComponent[] { _reportDesigner.Component }, SelectionTypes.Replace);
    }

    private void Globals_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Settings are matched by property name strings; unknown names are ignored.
      switch (e.PropertyName)
      {
        case "DesignUnits": // CalroRenamics.Globalization.Globals.DesignUnits:
          if (this._selectionService == null)
          {
            return;
          }

          // A change of design units replaces the current selection with the report itself.
          _selectionService.SetSelectedComponents(new object[] { _report }, SelectionTypes.Replace);
          break;

        case "DrawGrid": // CalroRenamics.Globalization.Globals.DrawGrid
        case "GridMode": // CalroRenamics.Globalization.Globals.GridMode
          if (_reportDesigner != null)
          {
            _reportDesigner.UpdateViewGrid();
          }

          if (_designSurfaceView == null)
          {
            break;
          }

          _designSurfaceView.Refresh();
          break;

        case "RulerUnits":// CalroRenamics.Globalization.Globals.RulerUnits
          // Ruler units are recomputed from DesignUnits the same way as in the constructor.
          _verticalRuler.Units = _horizontalRuler.Units = CalroRenamics.Globalization.Globals.DesignUnits == Units.Inches ? Units.Inches : Units.Centimeters;
          if (_designSurfaceView == null)
          {
            break;
          }

          _designSurfaceView.Refresh();
          break;

        case "GridX": // CalroRenamics.Globalization.Globals.GridX:
        case "GridY": // CalroRenamics.Globalization.Globals.GridY:
          if (_designSurfaceView != null)
          {
            _designSurfaceView.Refresh();
          }

          break;
      }

    }

    /// <summary>
    /// Rebuilds one band per section, in section order, from the current heights, expanded state,
    /// title heights and zoom.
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
        var topLeft = PointF.Empty;
        topLeft.X = 0;

        Section section = _report.Sections[i];
        float height = section.Height;
        // Negative heights clamp to 0, and collapsed sections contribute a height of 0 regardless
        // of their real height.
        if (height < 0)
        {
          height = 0;
        }

        if (!DesignSurfaceView.IsSectionExpanded(section))
        {
          height = 0;
        }

        float titleHeight = SectionTitleDefaultHeight;

        SectionTitleSurface sectionTitle = DesignSurfaceView.GetSectionTitle(section);
        if (sectionTitle != null)
        {
          titleHeight = sectionTitle.Bounds.Height;
        }

        // topLeft.Y is always 0, so the second argument is -titleHeight / dpiY * zoom; with title
        // height 20, dpiY 96 and zoom 1 it is about -0.208.
        var band = new BandInfo(titleHeight * _zoom,
                (topLeft.Y - titleHeight) / CalroRenamics.Globalization.Globals.dpiY * _zoom,
                height * _zoom);
        VerticalRuler.Bands.Insert(i, band);
      }
    }

    private void DesignSurfaceViewInvalidateLayout(object sender, EventArgs e)
    {
      // Borders and bands are rebuilt before the scroll positions are synced, then both rulers
      // repaint along with their children.
      InitRulerSettings();
      UpdateVRulerBands();
      _verticalRuler.ScrollPos = -_designSurfaceView.ScrollPosition.Y;
      _horizontalRuler.ScrollPos = -_designSurfaceView.ScrollPosition.X;
      _horizontalRuler.Invalidate(true);
      _verticalRuler.Invalidate(true);
    }

    private static int __instanceCount;
  }
}
