/*
 * A WinForms control that shows a tablix's row groups and column groups in two HierarchyView panes
 * inside a main split container, with a toolbar button that switches the panes between stacked and
 * side-by-side layout. UpdateItems clears the selection and both views, then fills them from the
 * designer's row and column hierarchy members when a ViewModel exists. The SelectedItem setter
 * keeps one selection shared by both views. Theming works through GetElements, whose ApplyColor
 * delegates push colors onto panels, titles, icons and views, and through the optional InvertIcon
 * delegate, which recolors the embedded icons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.GroupEditor
{
  [ToolboxItem(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class FlatGroupEditor : GenericGroupEditor
  {
    /// <summary>
    /// Runs once before the type is first used, injecting embedded resources into
    /// FlatGroupEditorResources so the icon and tooltip properties read below can resolve.
    /// </summary>
    static FlatGroupEditor() => EmbeddedResourceManager.InjectTo(typeof (FlatGroupEditorResources));

    /// <summary>
    /// Releases the device context that OnPaint gets from GetDCEx; each one acquired must be
    /// released.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
    private static extern int ReleaseWindowDC(IntPtr hWnd, IntPtr hDC);

    /// <summary>
    /// Draws a one-pixel light gray rule under the mode toggle button, from 4 px inside the tool
    /// panel's left edge to 2 px inside its right edge. It paints on a device context obtained from
    /// the window handle, not on e.Graphics.
    /// </summary>
    private void OnPaint(object sender, PaintEventArgs e)
    {
      Color color = Color.FromArgb(224 /*0xE0*/, 224 /*0xE0*/, 224 /*0xE0*/);
      // The Window flag asks for a context that covers the whole window rectangle rather than only
      // the client area.
      IntPtr hdc = this.GetDCEx(this.Handle, IntPtr.Zero, (int) (DeviceContextValues.Window | DeviceContextValues.Cache | DeviceContextValues.LockWindowUpdate));
      try
      {
        using (Graphics dc = Graphics.FromHdc(hdc))
        {
          using (Pen pen = new Pen(color, 1f))
            dc.DrawLine(pen, new Point(this.toolPanel.Left + 4, this.modeToggleButton.Bottom), new Point(this.toolPanel.Right - 2, this.modeToggleButton.Bottom));
        }
      }
      finally
      {
        // Runs after the Graphics wrapper is disposed, and still runs if drawing throws, so the
        // handle is never left held.
        ReleaseWindowDC(this.Handle, hdc);
      }
    }

    protected override void UpdateItems()
    {
      // The field is cleared directly rather than through SelectedItem, so no selection-changed
      // notification fires here.
      this._selectedItem = (GroupItem2) null;
      this.RowGroupsView.Reset();
      this.ColGroupsView.Reset();
      this.HierarchyItems.Clear();
      // With no view model, both views stay empty after the resets above.
      if (this.ViewModel == null)
        return;
      this.RowGroupsView.LayoutItems(this.ViewModel.Designer.InternalDesigner.RowHierarchy.Members.ToList<TxMemberDesigner>());
      this.ColGroupsView.LayoutItems(this.ViewModel.Designer.InternalDesigner.ColumnHierarchy.Members.ToList<TxMemberDesigner>());
      // Schedules a repaint of the editor after both views are laid out again.
      this.Invalidate();
    }

    internal override GroupItem2 SelectedItem
    {
      get => this._selectedItem;
      set
      {
        // The old item is kept so each view can clear its highlight. The event is raised before
        // the views update, and it fires even when the same item is set again.
        GroupItem2 selectedItem = this._selectedItem;
        this._selectedItem = value;
        this.RaiseSelectionChanged();
        this.RowGroupsView.SelectionChanged(this._selectedItem, selectedItem);
        this.ColGroupsView.SelectionChanged(this._selectedItem, selectedItem);
      }
    }

    /// <summary>
    /// Without InvertIcon, the icon is DPI-scaled at its own size. With InvertIcon, the icon is
    /// recolored against the button's background instead.
    /// </summary>
    private void SetModeToggleButtonIcon()
    {
      if (this.InvertIcon == null)
        this.modeToggleButton.Image = (Image) (this.MainSplitContainer.Orientation == Orientation.Horizontal ? DpiScaler.ScaleToCurrentDpi((Image) FlatGroupEditorResources.HorizontalMode, ((Image) FlatGroupEditorResources.HorizontalMode).Size) : DpiScaler.ScaleToCurrentDpi((Image) FlatGroupEditorResources.VerticalMode, ((Image) FlatGroupEditorResources.VerticalMode).Size));
      else
        this.modeToggleButton.Image = (Image) (this.MainSplitContainer.Orientation == Orientation.Horizontal ? this.InvertIcon(FlatGroupEditorResources.VerticalMode, this.modeToggleButton.BackColor) : this.InvertIcon(FlatGroupEditorResources.HorizontalMode, this.modeToggleButton.BackColor));
      // A null split container falls back to the vertical-mode tooltip.
      this.toolTip.SetToolTip((Control) this.modeToggleButton, this.MainSplitContainer == null || this.MainSplitContainer.Orientation != Orientation.Horizontal ? FlatGroupEditorResources.VerticalModeTooltip : FlatGroupEditorResources.HorizontalModeTooltip);
    }

    /// <summary>
    /// Takes a bitmap and a background color and returns a bitmap. When it is null, InvertImages
    /// does nothing and SetModeToggleButtonIcon uses scaled icons.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

    /// <summary>
    /// Recolors both header icons against their own background colors, then refreshes the toggle
    /// icon the same way.
    /// </summary>
    protected override void InvertImages()
    {
      if (this.InvertIcon == null)
        return;
      this.RowGroupsIcon.Image = (Image) this.InvertIcon(FlatGroupEditorResources.RowGroup, this.RowGroupsIcon.BackColor);
      this.ColGroupsIcon.Image = (Image) this.InvertIcon(FlatGroupEditorResources.ColGroup, this.ColGroupsIcon.BackColor);
      this.SetModeToggleButtonIcon();
    }

    /// <summary>
    /// Lists the column view first, then the row view, as the child controls a theme should color.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override IEnumerable<IColorableControl> GetChildControls() => (IEnumerable<IColorableControl>) new HierarchyView[2]
    {
      this.ColGroupsView,
      this.RowGroupsView
    };

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override IEnumerable<ColorableElement> GetElements()
    {
      // Ten elements. Each ApplyColor uses chained assignment, so one color lands on several
      // controls. Elements 6 to 9 reuse the row ControlType values for the column pane, so a theme
      // color set for a type reaches both panes. The Border element sets the back color of both
      // group split containers and of the editor itself.
      ColorableElement[] elements = new ColorableElement[10];
      elements[0] = new ColorableElement()
      {
        ControlType = ControlType.RowGroupContainer,
        ElementType = ElementType.Background,
        ApplyColor = (Action<Color>) (a => this.RowGroupSplitContainer.Panel1.BackColor = this.RowGroupsIcon.BackColor = a)
      };
      elements[1] = new ColorableElement()
      {
        ControlType = ControlType.RowGroupContainer,
        ElementType = ElementType.Foreground,
        ApplyColor = (Action<Color>) (a => this.RowGroupSplitContainer.Panel1.ForeColor = this.RowGroupsTitle.ForeColor = a)
      };
      elements[2] = new ColorableElement()
      {
        ControlType = ControlType.RowGroupsView,
        ElementType = ElementType.Background,
        ApplyColor = (Action<Color>) (a => this.RowGroupSplitContainer.Panel2.BackColor = this.RowGroupsView.BackColor = a)
      };
      elements[3] = new ColorableElement()
      {
        ControlType = ControlType.RowGroupsView,
        ElementType = ElementType.Foreground,
        ApplyColor = (Action<Color>) (a => this.RowGroupSplitContainer.Panel2.ForeColor = this.RowGroupsView.ForeColor = a)
      };
      elements[4] = new ColorableElement()
      {
        ControlType = ControlType.RowGroupsView,
        ElementType = ElementType.Border,
        ApplyColor = (Action<Color>) (a => this.ColGroupSplitContainer.BackColor = this.RowGroupSplitContainer.BackColor = this.BackColor = a)
      };
      elements[5] = new ColorableElement()
      {
        ControlType = ControlType.Toolbar,
        ElementType = ElementType.Background,
        ApplyColor = (Action<Color>) (a => this.MainSplitContainer.BackColor = this.toolPanel.BackColor = a)
      };
      elements[6] = new ColorableElement()
      {
        ControlType = ControlType.RowGroupContainer,
        ElementType = ElementType.Background,
        ApplyColor = (Action<Color>) (a => this.ColGroupSplitContainer.Panel1.BackColor = this.ColGroupsIcon.BackColor = a)
      };
      elements[7] = new ColorableElement()
      {
        ControlType = ControlType.RowGroupContainer,
        ElementType = ElementType.Foreground,
        ApplyColor = (Action<Color>) (a => this.ColGroupSplitContainer.Panel1.ForeColor = this.ColGroupsTitle.ForeColor = a)
      };
      elements[8] = new ColorableElement()
      {
        ControlType = ControlType.RowGroupsView,
        ElementType = ElementType.Background,
        ApplyColor = (Action<Color>) (a => this.ColGroupSplitContainer.Panel2.BackColor = this.ColGroupsView.BackColor = a)
      };
      elements[9] = new ColorableElement()
      {
        ControlType = ControlType.RowGroupsView,
        ElementType = ElementType.Foreground,
        ApplyColor = (Action<Color>) (a => this.ColGroupSplitContainer.Panel2.ForeColor = this.ColGroupsView.ForeColor = a)
      };
      return (IEnumerable<ColorableElement>) elements;
    }

    /// <summary>
    /// The component container (which owns the tooltip) and the binding are released only on
    /// explicit disposal, before the base control is disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      if (disposing)
        this.ResetBinding();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls, suspends layout on every container, applies localized resources, nests
    /// the row and column split containers into the main one, then resumes layout. The 241 and 224
    /// grays are defaults that GetElements colors overwrite.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = (IContainer) new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof (FlatGroupEditor));
      this.toolPanel = new Panel();
      this.modeToggleButton = new HoverButton();
      this.RowGroupSplitContainer = new SplitContainer();
      this.RowGroupsIcon = new PictureBox();
      this.RowGroupsTitle = new Label();
      this.RowGroupsView = new HierarchyView();
      this.ColGroupSplitContainer = new SplitContainer();
      this.ColGroupsIcon = new PictureBox();
      this.ColGroupsTitle = new Label();
      this.ColGroupsView = new HierarchyView();
      this.MainSplitContainer = new SplitContainer();
      this.toolTip = new ToolTip(this.components);
      this.toolPanel.SuspendLayout();
      ((ISupportInitialize) this.RowGroupSplitContainer).BeginInit();
      this.RowGroupSplitContainer.Panel1.SuspendLayout();
      this.RowGroupSplitContainer.Panel2.SuspendLayout();
      this.RowGroupSplitContainer.SuspendLayout();
      ((ISupportInitialize) this.RowGroupsIcon).BeginInit();
      ((ISupportInitialize) this.ColGroupSplitContainer).BeginInit();
      this.ColGroupSplitContainer.Panel1.SuspendLayout();
      this.ColGroupSplitContainer.Panel2.SuspendLayout();
      this.ColGroupSplitContainer.SuspendLayout();
      ((ISupportInitialize) this.ColGroupsIcon).BeginInit();
      ((ISupportInitialize) this.MainSplitContainer).BeginInit();
      this.MainSplitContainer.Panel1.SuspendLayout();
      this.MainSplitContainer.Panel2.SuspendLayout();
      this.MainSplitContainer.SuspendLayout();
      this.SuspendLayout();
      this.toolPanel.BackColor = Color.FromArgb(241, 241, 241);
      this.toolPanel.Controls.Add((Control) this.modeToggleButton);
      resources.ApplyResources((object) this.toolPanel, "toolPanel");
      this.toolPanel.Name = "toolPanel";
      this.modeToggleButton.Active = false;
      this.modeToggleButton.ActiveColor = Color.Empty;
      this.modeToggleButton.ActiveFontColor = Color.Empty;
      resources.ApplyResources((object) this.modeToggleButton, "modeToggleButton");
      this.modeToggleButton.HoverColor = Color.Empty;
      this.modeToggleButton.HoverFontColor = Color.Empty;
      this.modeToggleButton.IsTextShown = true;
      this.modeToggleButton.Name = "modeToggleButton";
      this.modeToggleButton.NonActiveColor = Color.Empty;
      this.modeToggleButton.NonActiveFontColor = Color.Empty;
      this.modeToggleButton.TabStop = false;
      this.RowGroupSplitContainer.BackColor = Color.FromArgb(241, 241, 241);
      resources.ApplyResources((object) this.RowGroupSplitContainer, "RowGroupSplitContainer");
      this.RowGroupSplitContainer.FixedPanel = FixedPanel.Panel1;
      this.RowGroupSplitContainer.Name = "RowGroupSplitContainer";
      this.RowGroupSplitContainer.Panel1.BackColor = Color.FromArgb(224 /*0xE0*/, 224 /*0xE0*/, 224 /*0xE0*/);
      this.RowGroupSplitContainer.Panel1.Controls.Add((Control) this.RowGroupsIcon);
      this.RowGroupSplitContainer.Panel1.Controls.Add((Control) this.RowGroupsTitle);
      resources.ApplyResources((object) this.RowGroupSplitContainer.Panel2, "RowGroupSplitContainer.Panel2");
      this.RowGroupSplitContainer.Panel2.BackColor = Color.FromArgb(241, 241, 241);
      this.RowGroupSplitContainer.Panel2.Controls.Add((Control) this.RowGroupsView);
      resources.ApplyResources((object) this.RowGroupsIcon, "RowGroupsIcon");
      this.RowGroupsIcon.Name = "RowGroupsIcon";
      this.RowGroupsIcon.TabStop = false;
      resources.ApplyResources((object) this.RowGroupsTitle, "RowGroupsTitle");
      this.RowGroupsTitle.ForeColor = Color.Black;
      this.RowGroupsTitle.Name = "RowGroupsTitle";
      this.RowGroupsTitle.UseCompatibleTextRendering = true;
      this.RowGroupsView.BackColor = Color.FromArgb(241, 241, 241);
      this.RowGroupsView.Editor = (GenericGroupEditor) null;
      resources.ApplyResources((object) this.RowGroupsView, "RowGroupsView");
      this.RowGroupsView.IsRowGroups = true;
      this.RowGroupsView.Name = "RowGroupsView";
      this.RowGroupsView.ReApplyColors = (Action) null;
      this.ColGroupSplitContainer.BackColor = Color.FromArgb(241, 241, 241);
      resources.ApplyResources((object) this.ColGroupSplitContainer, "ColGroupSplitContainer");
      this.ColGroupSplitContainer.FixedPanel = FixedPanel.Panel1;
      this.ColGroupSplitContainer.Name = "ColGroupSplitContainer";
      this.ColGroupSplitContainer.Panel1.BackColor = Color.FromArgb(224 /*0xE0*/, 224 /*0xE0*/, 224 /*0xE0*/);
      this.ColGroupSplitContainer.Panel1.Controls.Add((Control) this.ColGroupsTitle);
      this.ColGroupSplitContainer.Panel1.Controls.Add((Control) this.ColGroupsIcon);
      resources.ApplyResources((object) this.ColGroupSplitContainer.Panel2, "ColGroupSplitContainer.Panel2");
      this.ColGroupSplitContainer.Panel2.BackColor = Color.FromArgb(241, 241, 241);
      this.ColGroupSplitContainer.Panel2.Controls.Add((Control) this.ColGroupsView);
      resources.ApplyResources((object) this.ColGroupsIcon, "ColGroupsIcon");
      this.ColGroupsIcon.Name = "ColGroupsIcon";
      this.ColGroupsIcon.TabStop = false;
      resources.ApplyResources((object) this.ColGroupsTitle, "ColGroupsTitle");
      this.ColGroupsTitle.ForeColor = Color.Black;
      this.ColGroupsTitle.Name = "ColGroupsTitle";
      this.ColGroupsTitle.UseCompatibleTextRendering = true;
      this.ColGroupsView.BackColor = Color.FromArgb(241, 241, 241);
      this.ColGroupsView.Editor = (GenericGroupEditor) null;
      resources.ApplyResources((object) this.ColGroupsView, "ColGroupsView");
      this.ColGroupsView.IsRowGroups = false;
      this.ColGroupsView.Name = "ColGroupsView";
      this.ColGroupsView.ReApplyColors = (Action) null;
      resources.ApplyResources((object) this.MainSplitContainer, "MainSplitContainer");
      this.MainSplitContainer.BackColor = Color.FromArgb(241, 241, 241);
      this.MainSplitContainer.Name = "MainSplitContainer";
      this.MainSplitContainer.Panel1.BackColor = Color.FromArgb(241, 241, 241);
      this.MainSplitContainer.Panel1.Controls.Add((Control) this.RowGroupSplitContainer);
      this.MainSplitContainer.Panel2.Controls.Add((Control) this.ColGroupSplitContainer);
      resources.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.FromArgb(241, 241, 241);
      this.Controls.Add((Control) this.MainSplitContainer);
      this.Controls.Add((Control) this.toolPanel);
      this.Name = nameof (FlatGroupEditor);
      this.toolPanel.ResumeLayout(false);
      this.RowGroupSplitContainer.Panel1.ResumeLayout(false);
      this.RowGroupSplitContainer.Panel2.ResumeLayout(false);
      ((ISupportInitialize) this.RowGroupSplitContainer).EndInit();
      this.RowGroupSplitContainer.ResumeLayout(false);
      ((ISupportInitialize) this.RowGroupsIcon).EndInit();
      this.ColGroupSplitContainer.Panel1.ResumeLayout(false);
      this.ColGroupSplitContainer.Panel2.ResumeLayout(false);
      ((ISupportInitialize) this.ColGroupSplitContainer).EndInit();
      this.ColGroupSplitContainer.ResumeLayout(false);
      ((ISupportInitialize) this.ColGroupsIcon).EndInit();
      this.MainSplitContainer.Panel1.ResumeLayout(false);
      this.MainSplitContainer.Panel2.ResumeLayout(false);
      ((ISupportInitialize) this.MainSplitContainer).EndInit();
      this.MainSplitContainer.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Repaints the editor first, then re-derives the recolored icons, then repaints each view so
    /// they pick up newly applied colors.
    /// </summary>
    private void RefreshColors()
    {
      this.Refresh();
      this.InvertImages();
      this.ColGroupsView.Refresh();
      this.RowGroupsView.Refresh();
    }

    private void AlignColGroupsView(object sender, EventArgs e) => this.ColGroupsView.Align();

    private void AlignRowGroupsView(object sender, EventArgs e) => this.RowGroupsView.Align();

    /// <summary>
    /// Flips the orientation and centers the splitter on the new axis. For example, a 600 px wide
    /// container switched to vertical gets a splitter distance of 300. It then updates the icon and
    /// tooltip to match.
    /// </summary>
    private void OnModeToggleButtonClick(object sender, EventArgs e)
    {
      if (this.MainSplitContainer.Orientation == Orientation.Horizontal)
      {
        this.MainSplitContainer.Orientation = Orientation.Vertical;
        this.MainSplitContainer.SplitterDistance = this.MainSplitContainer.Width / 2;
      }
      else
      {
        this.MainSplitContainer.Orientation = Orientation.Horizontal;
        this.MainSplitContainer.SplitterDistance = this.MainSplitContainer.Height / 2;
      }
      this.SetModeToggleButtonIcon();
    }
  }
}
