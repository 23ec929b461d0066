/*
 * Offers a horizontal touch menu with three mouse-mode items, Pan, Copy Select and Snapshot, bound
 * to a ToolbarViewModel. BindToModel gives each item two bindings: one checks the item when the
 * model's MouseMode equals that item's mode, and one calls SetMouseMode with that mode.
 * Unsubscribe disposes those bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
  internal class TouchModeContextMenu : HorizontalToolStrip
  {
    private IContainer components;
    private HorizontalMenuItem tsbPanMode;
    private HorizontalMenuItem tsbCopySelect;
    private HorizontalMenuItem tsbSnapshot;
    private List<IDisposable> _bindings = new List<IDisposable>();

    public TouchModeContextMenu()
    {
      InitializeComponent();
      this.Font = DefaultFontFactory.ApplicationDefaultFont;
    }

    public void BindToModel(ToolbarViewModel model)
    {
      // A null model is rejected before any binding is created.
      if (model == null)
        throw new ArgumentNullException("model");

      _bindings.AddRange(new IDisposable[]
      {
        tsbPanMode.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.Pan),
        tsbPanMode.Bind(model.SetMouseMode, MouseMode.Pan),

        tsbSnapshot.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.Snapshot),
        tsbSnapshot.Bind(model.SetMouseMode, MouseMode.Snapshot),

        tsbCopySelect.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.CopySelect),
        tsbCopySelect.Bind(model.SetMouseMode, MouseMode.CopySelect),
      });
    }

    public void Unsubscribe()
    {
      // Entries are disposed and set to null, but the list is not cleared, so a later BindToModel
      // appends after the null slots.
      for (var i = 0; i < _bindings.Count; ++i)
      {
        _bindings[i]?.Dispose();
        _bindings[i] = null;
      }
    }

    protected override void Dispose(bool disposing)
    {
      // Only components is released here; the model bindings are released through Unsubscribe.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TouchModeContextMenu));
      this.tsbPanMode = new HorizontalMenuItem();
      this.tsbCopySelect = new HorizontalMenuItem();
      this.tsbSnapshot = new HorizontalMenuItem();
      this.SuspendLayout();
      // 
      // tsbPanMode
      // 
      this.tsbPanMode.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModePan_24px;
      resources.ApplyResources(this.tsbPanMode, "tsbPanMode");
      this.tsbPanMode.Name = "tsbPanMode";
      // 
      // tsbCopySelect
      // 
      this.tsbCopySelect.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModeCopySelect_24px;
      resources.ApplyResources(this.tsbCopySelect, "tsbCopySelect");
      this.tsbCopySelect.Name = "tsbCopySelect";
      // 
      // tsbSnapshot
      // 
      this.tsbSnapshot.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModeSnapshot_24px;
      resources.ApplyResources(this.tsbSnapshot, "tsbSnapshot");
      this.tsbSnapshot.Name = "tsbSnapshot";
      // 
      // TouchModeContextMenu
      // 
      this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
      this.tsbPanMode,
            this.tsbCopySelect,
            this.tsbSnapshot});
      this.ResumeLayout(false);

    }
  }
}
