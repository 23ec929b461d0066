/*
 * Shows a drop-down of annotation tool buttons and keeps them in step with a ToolbarViewModel.
 * Each button's Tag holds its AnnotationKind. BindToModel checks the button that matches the
 * model's current kind, enables or disables the drop-down, and turns button clicks into changes of
 * the model's kind. SetMode switches between modern images, sizes and renderer and classic
 * resource-driven styling. In modern mode, CreateParams and WndProc give the window a shadow or a
 * DWM frame, depending on whether desktop composition is on.
 */
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.Viewer.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
  internal class ToolStripAnnotationDropDown : ToolStripDropDown
  {
    private IContainer components;
    private ToolStripButton tbTextAnnotation;
    private ToolStripButton tbCircleAnnotation;
    private ToolStripButton tbSquareAnnotation;
    private ToolStripButton tbArrowAnnotation;
    private ToolStripButton tbLineAnnotation;
    private ToolStripButton tbBalloonAnnotation;
    private ToolStripButton tbImageAnnotation;
    /// <summary>
    /// Holds the same seven buttons as Items, but in a different order; binding and click handling
    /// use this list.
    /// </summary>
    private readonly List<ToolStripButton> _buttons;
    /// <summary>
    /// Subscriptions created by BindToModel, disposed in Dispose.
    /// </summary>
    private List<IDisposable> _bindings = new List<IDisposable>();
    private UITheme _mode;
    /// <summary>
    /// Set each time CreateParams is read in modern mode, and read by WndProc on WM_NCPAINT.
    /// </summary>
    private bool m_aeroEnabled;

    public ToolStripAnnotationDropDown()
    {
      this.InitializeComponent();
      // Setting the mode here, before any handle exists, lets CreateParams see it when the window
      // is first created.
      this.SetMode(UITheme.Modern);
      this.Font = DefaultFontFactory.ApplicationDefaultFont;
      this.DropShadowEnabled = false;
      this.tbArrowAnnotation.Tag = AnnotationKind.Arrow;
      this.tbCircleAnnotation.Tag = AnnotationKind.Circle;
      this.tbLineAnnotation.Tag = AnnotationKind.Line;
      this.tbSquareAnnotation.Tag = AnnotationKind.Square;
      this.tbTextAnnotation.Tag = AnnotationKind.Text;
      this.tbImageAnnotation.Tag = AnnotationKind.Image;
      this.tbBalloonAnnotation.Tag = AnnotationKind.Balloon;
      _buttons = new List<ToolStripButton>
      {
        tbArrowAnnotation,
        tbCircleAnnotation,
        tbLineAnnotation,
        tbSquareAnnotation,
        tbTextAnnotation,
        tbBalloonAnnotation,
        tbImageAnnotation
      };
    }

    public void BindToModel(ToolbarViewModel model)
    {
      _bindings.Add(model.Bind(m => m.CurrentAnnotationKind, this, (a, b) =>
      {
        // Only the button whose Tag equals the new kind stays checked; when the kind is None,
        // every button is unchecked.
        _buttons.ForEach(button => button.Checked = (AnnotationKind)button.Tag == b);
      }));
      _bindings.Add(model.Bind(m => m.AnnotationButtonsAvailable, this, (a, b) =>
      {
        a.Enabled = b;
      }));

      var setAnnotationKind = new EventHandler((btn, _) =>
      {
        var kind = (AnnotationKind)((ToolStripButton)btn).Tag;
        // Clicking the active tool switches it off. For example, clicking Circle while Circle is
        // current sets None, and clicking it again sets Circle.
        model.CurrentAnnotationKind = model.CurrentAnnotationKind == kind ? AnnotationKind.None : kind;
      });
      _buttons.ForEach(btn => btn.Click += setAnnotationKind);
      // Disposing this wrapper removes the click handler from every button, so disposing the
      // bindings also disconnects the clicks.
      _bindings.Add(new EventHandlerWrapper(() =>
      {
        _buttons.ForEach(btn => btn.Click -= setAnnotationKind);
      }));
    }

    public void SetMode(UITheme mode)
    {
      _mode = mode;
      if (mode == UITheme.Modern)
      {
        tbBalloonAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Balloon_modern;
        tbTextAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Text_modern;
        tbCircleAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Circle_modern;
        tbSquareAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Square_modern;
        tbArrowAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Arrow_modern;
        tbLineAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Line_modern;
        tbBalloonAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Balloon_modern;
        tbImageAnnotation.Image = Properties.Resources.CmdIcon_ImageAnnotation_modern;
        foreach (var item in this.Items)
        {
          var button = item as ToolStripButton;
          if (button is not null)
          {
            button.AutoSize = false;
            // The 32x32 size and the image are scaled for DPI, and ImageScaling is None, so the
            // scaled image is drawn as it is.
            button.Size = Internal.DpiHelper.Scale(new System.Drawing.Size(32, 32));
            button.ImageScaling = ToolStripItemImageScaling.None;
            button.Image = Internal.DpiHelper.ScaleImage(button.Image);
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            button.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            button.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);

          }
        }
        Renderer = new ModernToolStripRenderer();
      }
      else
      {
        foreach (var item in this.Items)
        {
          var button = item as ToolStripButton;
          if (button is not null)
          {
            button.AutoSize = true;
            // Reapplying the designer resources restores each button's classic properties, looked
            // up by the button's Name.
            var res = new System.ComponentModel.ComponentResourceManager(typeof(ToolStripAnnotationDropDown));
            res.ApplyResources(button, button.Name);
            button.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            button.Margin = new System.Windows.Forms.Padding(0, 1, 0, 2);
            button.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
          }
        }
        // These images are set after the loop, so they replace any image that ApplyResources set.
        this.tbBalloonAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Balloon;
        this.tbTextAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Text;
        this.tbCircleAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Circle;
        this.tbSquareAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Square;
        this.tbArrowAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Arrow;
        this.tbLineAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Line;
        this.tbBalloonAnnotation.Image = Properties.Resources.CmdIcon_Annotation_Balloon;
        this.tbImageAnnotation.Image = Properties.Resources.ImageAnnotation;
        this.Renderer = new ToolStripProfessionalRenderer();
      }
    }

    protected override CreateParams CreateParams
    {
      get
      {
        // Classic mode uses the default window parameters. Because CreateParams is read when the
        // handle is created, a mode change takes effect only on windows created afterwards.
        if(_mode == UITheme.Classic)
          return base.CreateParams;
        m_aeroEnabled = CheckAeroEnabled();
        CreateParams cp = base.CreateParams;
        if (!m_aeroEnabled)
          cp.ClassStyle |= WinUtils.CS_DROPSHADOW;

        return cp;
      }
    }

    private bool CheckAeroEnabled()
    {
      // Only NT-platform systems with major version 6 or later are queried; every other system
      // counts as having composition off.
      if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6)
      {
        int enabled = 0;

        WinUtils.DwmIsCompositionEnabled(ref enabled);
        return (enabled == 1) ? true : false;
      }
      return false;
    }

    protected override void WndProc(ref Message m)
    {
      switch (_mode)
      {
        case UITheme.Classic:
          break;
        case UITheme.Modern:
          switch (m.Msg)
          {
            case WinUtils.WM_NCPAINT:
              if (m_aeroEnabled)
              {
                // These values and the 2-pixel margins on each side go to DWM every time the
                // non-client area is painted, only while composition was found to be on.
                int val = 3;
                WinUtils.DwmSetWindowAttribute(this.Handle, 33, ref val, 4);
                WinUtils.MARGINS m_aero = new WinUtils.MARGINS()
                {
                  bottomHeight = 2,
                  leftWidth = 2,
                  rightWidth = 2,
                  topHeight = 2
                };
                WinUtils.DwmExtendFrameIntoClientArea(this.Handle, ref m_aero);
              }
              break;

          }
          break;
      }
      // Every message, in either mode, still reaches the default handling after any DWM calls.
      base.WndProc(ref m);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (_bindings != null)
        {
          for (var t = 0; t < _bindings.Count; t++)
          {
            // Entries are set to null after disposal, and the null-conditional call skips them, so
            // a second Dispose does nothing more to them.
            _bindings[t]?.Dispose();
            _bindings[t] = null;
          }
        }
        components?.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolStripAnnotationDropDown));
      this.tbBalloonAnnotation = new System.Windows.Forms.ToolStripButton();
      this.tbImageAnnotation = new System.Windows.Forms.ToolStripButton();
      this.tbTextAnnotation = new System.Windows.Forms.ToolStripButton();
      this.tbCircleAnnotation = new System.Windows.Forms.ToolStripButton();
      this.tbSquareAnnotation = new System.Windows.Forms.ToolStripButton();
      this.tbArrowAnnotation = new System.Windows.Forms.ToolStripButton();
      this.tbLineAnnotation = new System.Windows.Forms.ToolStripButton();
      this.SuspendLayout();
      // 
      // tbBalloonAnnotation
      // 
      this.tbBalloonAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tbBalloonAnnotation.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_Annotation_Balloon;
      resources.ApplyResources(this.tbBalloonAnnotation, "tbBalloonAnnotation");
      this.tbBalloonAnnotation.Name = "tbBalloonAnnotation";
      // 
      // tbImageAnnotation
      // 
      this.tbImageAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tbImageAnnotation.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.ImageAnnotation;
      resources.ApplyResources(this.tbImageAnnotation, "tbImageAnnotation");
      this.tbImageAnnotation.Name = "tbImageAnnotation";
      // 
      // tbTextAnnotation
      // 
      this.tbTextAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tbTextAnnotation.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_Annotation_Text;
      resources.ApplyResources(this.tbTextAnnotation, "tbTextAnnotation");
      this.tbTextAnnotation.Name = "tbTextAnnotation";
      // 
      // tbCircleAnnotation
      // 
      this.tbCircleAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tbCircleAnnotation.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_Annotation_Circle;
      resources.ApplyResources(this.tbCircleAnnotation, "tbCircleAnnotation");
      this.tbCircleAnnotation.Name = "tbCircleAnnotation";
      // 
      // tbSquareAnnotation
      // 
      this.tbSquareAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tbSquareAnnotation.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_Annotation_Square;
      resources.ApplyResources(this.tbSquareAnnotation, "tbSquareAnnotation");
      this.tbSquareAnnotation.Name = "tbSquareAnnotation";
      // 
      // tbArrowAnnotation
      // 
      this.tbArrowAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tbArrowAnnotation.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_Annotation_Arrow;
      resources.ApplyResources(this.tbArrowAnnotation, "tbArrowAnnotation");
      this.tbArrowAnnotation.Name = "tbArrowAnnotation";
      // tbLineAnnotation
      // 
      this.tbLineAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tbLineAnnotation.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_Annotation_Line;
      resources.ApplyResources(this.tbLineAnnotation, "tbLineAnnotation");
      this.tbLineAnnotation.Name = "tbLineAnnotation";
      // 
      // ToolStripAnnotationDropDown
      // 
      this.Items.AddRange(new ToolStripItem[]
      {
        this.tbTextAnnotation,
        this.tbCircleAnnotation,
        this.tbSquareAnnotation,
        this.tbArrowAnnotation,
        this.tbBalloonAnnotation,
        this.tbLineAnnotation,
        this.tbImageAnnotation
      });
      this.ResumeLayout(false);

    }
  }
}
