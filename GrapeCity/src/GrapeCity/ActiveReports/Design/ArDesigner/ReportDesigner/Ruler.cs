/*
 * A ruler control that stores scale, selection, highlight and color state pushed into it, and
 * paints its background. The Units setter picks the tick spacing, while ColorTheme and GetElements
 * write the color fields. Selection repaints synchronously on every assignment, which the drag
 * trackers rely on while they run. The trackers call OnRulerSelection and OnRulerSelectionHide,
 * which forward screen rectangles and a band index to the RulerSelection and RulerSelectionHide
 * handlers. Corner, Range, ScrollPos, Zoom and DynaSize only store values and request no repaint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;


namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner {
  internal class Ruler : Control, IColorableControl {

    /// <summary>
    /// One highlighted stretch given by start and length, fixed at construction.
    /// </summary>
    internal class HighlightRange {
      public readonly float Start;
      public readonly float Length;

      public HighlightRange(float start, float length) {
        Start = start;
        Length = length;
      }
    }

    /// <summary>
    /// Highlights paired with the caller's index. ShowHighlight appends without checking for a
    /// repeated index, and only HideHighlight removes entries, all at once.
    /// </summary>
    protected readonly List<KeyValuePair<int, HighlightRange>> _hightlightAreas = new List<KeyValuePair<int, HighlightRange>>();

    //Ruler
    protected float m_fZoomFactor = 1.0f;
    /// <summary>
    /// These tick defaults equal the values the Units setter assigns for Inches, which is also the
    /// initial unit.
    /// </summary>
    protected int m_nLargeTickPerTick = 4;
    protected int m_nTicksPerUnit = 8;
    protected int m_nUnitsIncrement = 1;
    protected Units m_puUnits = Units.Inches;
    //Misc
    protected float m_fCorner = 0;
    protected float m_fRange = 0;
    protected float m_fScrollAmount = 0;
    protected Color backColor = SystemColors.Control;
    protected Color marginColor = SystemColors.AppWorkspace;
    protected Color rulerBackColor = SystemColors.ControlLightLight;
    protected Color selectionColor = SystemColors.ControlDark;
    protected Color guideColor = SystemColors.ControlDark;
    protected Color textColor = SystemColors.ControlText;
    /// <summary>
    /// Raised through OnRulerSelection with the previous and new selection rectangles and a band
    /// index.
    /// </summary>
    internal EventHandler<RulerSelectionEventArgs> RulerSelection;
    /// <summary>
    /// Raised through OnRulerSelectionHide with empty rectangles and a band index.
    /// </summary>
    internal EventHandler<RulerSelectionEventArgs> RulerSelectionHide;

    RectangleF rcSelection = RectangleF.Empty;
    protected bool m_bDynaSize = false;
    protected RulerGuides m_theVerticalGuides = new RulerGuides();


    public Ruler() {
      // ResizeRedraw repaints the whole control when it is resized, and DoubleBuffer draws off
      // screen before showing the result.
      SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

      this.Font = new Font("Tahoma", 7);
    }

    /// <summary>
    /// Each ApplyColor only writes a color field and calls no Invalidate, so the new color shows on
    /// the next paint.
    /// </summary>
    public IEnumerable<ColorableElement> GetElements() {
      return new[] {
        new ColorableElement {
          ControlType = ControlType.Ruler,
          ElementType = ElementType.Background,
          ApplyColor = a => backColor = a
          },
        new ColorableElement {
          ControlType = ControlType.Ruler,
          ElementType = ElementType.Border,
          ApplyColor = a => guideColor = a
        },
        new ColorableElement {
          ControlType = ControlType.Ruler,
          ElementType = ElementType.Text,
          ApplyColor = a =>  textColor = a
        },
        new ColorableElement {
          ControlType = ControlType.Ruler,
          ElementType = ElementType.Shadow,
          ApplyColor = a => selectionColor = a
        },
        new ColorableElement {
          ControlType = ControlType.RulerInner,
          ElementType = ElementType.Background,
          ApplyColor = a => rulerBackColor = a
        },
        new ColorableElement {
          ControlType = ControlType.RulerOuter,
          ElementType = ElementType.Background,
          ApplyColor = a => marginColor = a
        }
      };
    }

    public IEnumerable<IColorableControl> GetChildControls() {
      // An empty array: the ruler exposes no nested colorable controls.
      return new IColorableControl[0];
    }
    public Action<IColorableControl> ReApplyColors { get; set; }
    protected GrapeCity.ActiveReports.Toolbar.ColorTheme colorTheme;
    [DefaultValue(GrapeCity.ActiveReports.Toolbar.ColorTheme.Normal)]
    public GrapeCity.ActiveReports.Toolbar.ColorTheme ColorTheme {
      get { return colorTheme; }
      set {
        // Assigning the current theme again returns early, without repainting.
        if (colorTheme == value) return;
        this.colorTheme = value;
        switch (this.colorTheme) {
          case GrapeCity.ActiveReports.Toolbar.ColorTheme.SystemTheme:

            // Three LightLight passes lighten the active caption color in steps for the
            // background. The margin color gets one LightLight and then one Light.
            backColor = ControlPaint.LightLight(SystemColors.ActiveCaption);
            backColor = ControlPaint.LightLight(backColor);
            backColor = ControlPaint.LightLight(backColor);
            marginColor = ControlPaint.LightLight(SystemColors.ActiveCaption);
            marginColor = ControlPaint.Light(marginColor);
            rulerBackColor = SystemColors.ControlLightLight;
            break;
          case GrapeCity.ActiveReports.Toolbar.ColorTheme.Normal:
            // Normal restores the same values as the field initializers.
            backColor = SystemColors.Control;
            marginColor = SystemColors.AppWorkspace;
            rulerBackColor = SystemColors.ControlLightLight;
            break;
        }
        // Theme values other than the two cases change no color but still repaint.
        this.Invalidate();
      }
    }

    public RectangleF Selection {
      get { return rcSelection; }
      // Invalidate followed by Update repaints synchronously, so each drag step is drawn before
      // the setter returns.
      set {
        rcSelection = value;
        Invalidate();
        Update();
      }
    }

    public bool DynaSize {
      get {
        return m_bDynaSize;
      }
      set {
        m_bDynaSize = value;
      }
    }

    public Units Units {
      get {
        return m_puUnits;
      }
      set {
        // A unit not listed below keeps the previous tick values but still repaints.
        m_puUnits = value;
        switch (m_puUnits) {
          case Units.Centimeters:
            // Centimeters: four ticks per unit, a large tick every two ticks, and a unit increment
            // of 1.
            m_nTicksPerUnit = 4;
            m_nLargeTickPerTick = 2;
            m_nUnitsIncrement = 1;
            break;
          case Units.Inches:
            m_nTicksPerUnit = 8;
            // spaces between big marks
            m_nLargeTickPerTick = 4;
            // spaces between small marks
            m_nUnitsIncrement = 1;
            break;
          case Units.Document:
            // Document: the Inches tick layout, with a unit increment of 300.
            m_nTicksPerUnit = 8;
            // spaces between big marks
            m_nLargeTickPerTick = 4;
            // spaces between small marks
            m_nUnitsIncrement = 300;
            break;
          case Units.Pixels:
            m_nTicksPerUnit = 8;
            // spaces between big marks
            m_nLargeTickPerTick = 4;
            // spaces between small marks
            m_nUnitsIncrement = (int)GridSettings2.dpiX;
            break;
          default:
            break;
        }
        Invalidate();
      }
    }

    /// <summary>
    /// Corner, Range, ScrollPos and Zoom only store values. A caller must invalidate the ruler to
    /// see the change drawn.
    /// </summary>
    public float Corner {
      get {
        return m_fCorner;
      }
      set {
        m_fCorner = value;
      }
    }

    public float Range {
      get {
        return m_fRange;
      }
      set {
        m_fRange = value;
      }
    }

    public float ScrollPos {
      get {
        return m_fScrollAmount;
      }
      set {
        m_fScrollAmount = value;
      }
    }

    public float Zoom {
      get {
        return this.m_fZoomFactor;
      }
      set {
        this.m_fZoomFactor = value;
      }
    }

    public void ShowHighlight(int index, float start, float length) {
      // Each call appends a new pair even when the index is already present, then repaints.
      _hightlightAreas.Add(new KeyValuePair<int, HighlightRange>(index, new HighlightRange(start, length)));
      Invalidate();
    }

    public void HideHighlight() {
      _hightlightAreas.Clear();
      Invalidate();
    }

    internal void OnRulerSelection(Rectangle srcSelection, Rectangle dstSelection, int band) {
      // Copying the handler to a local means a handler removed between the null check and the call
      // cannot cause a null reference.
      EventHandler<RulerSelectionEventArgs> eh = RulerSelection;

      if (eh != null) {
        eh(this, new RulerSelectionEventArgs(srcSelection, dstSelection, band));
      }
    }

    internal void OnRulerSelectionHide(int band) {
      EventHandler<RulerSelectionEventArgs> eh = RulerSelectionHide;

      if (eh != null) {
        // Empty rectangles mark the end of a selection; only the band index carries information.
        eh(this, new RulerSelectionEventArgs(Rectangle.Empty, Rectangle.Empty, band));
      }
    }

    #region Events

    // Summary:
    //     Paints the control. To be overridden in inherited classes.
    //
    // Parameters:
    //   e:
    //     Object that contains the event data.
    protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);
      
      // Fills the whole client area with backColor and disposes the brush when done.
      using (SolidBrush brush = new SolidBrush(backColor)) {
        e.Graphics.FillRectangle(brush, ClientRectangle);
      }
    }

    #endregion
  }
}
