/*
 * Edits a string parameter in one text box that is two-way bound to StringValue. It uses a
 * ColorableTextBox when IsRunningInsideVisualStudio returns true and a plain TextBox otherwise,
 * and it gives multiline parameters a tall, scrolling box. Ctrl+V, Ctrl+C and Ctrl+X are handled
 * at the control level and act on the whole text, not on the selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Views.ParameterViews
{
  internal class TextParameterControl : ParameterControlBase, IColorableControl
  {
    public TextParameterControl( ParameterViewModel model ) : base( model )
    {
    }

    /// <summary>
    /// These keys are seen before the text box handles them. Returning true marks them as handled,
    /// so the box's own clipboard handling never runs.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (keyData == (Keys.V | Keys.Control))
      {
        //paste
        _tbValue.Text = System.Windows.Forms.Clipboard.GetText();
        return true;
      }

      if (keyData == (Keys.C | Keys.Control))
      {
        //copy
        if (!string.IsNullOrEmpty(_tbValue.Text))
          System.Windows.Forms.Clipboard.SetText(_tbValue.Text);
        return true;
      }

      if (keyData == (Keys.X | Keys.Control))
      {
        //cut
        if (!string.IsNullOrEmpty(_tbValue.Text))
          System.Windows.Forms.Clipboard.SetText(_tbValue.Text);
        // Cut clears the text even when there was nothing to copy.
        _tbValue.Text = "";
        return true;
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override IDisposable BindContentControls(ParameterViewModel model, Panel contentPanel)
    {
      // A null delegate or a false result both select the plain TextBox.
      _tbValue = model.IsRunningInsideVisualStudio?.Invoke() == true
        ? new ColorableTextBox() {Dock = DockStyle.Fill, Margin = new Padding(0)}
        : new TextBox() {Dock = DockStyle.Fill, Margin = new Padding(0)};

      if (model.MultiLine)
      {
        _tbValue.Multiline = true;
        // Sets a minimum height of MULTILINE_HEIGHT (100 pixels) and keeps the current width.
        _tbValue.MinimumSize = new Size(_tbValue.Width, MULTILINE_HEIGHT);
        _tbValue.ScrollBars = ScrollBars.Vertical;
      }
      contentPanel.Controls.Add(_tbValue);

      // The returned binding is added to the base class's disposables and released with the
      // control.
      return model.TwoWayBind(_tbValue, m => m.StringValue, (by, cc) => by.StringValue = cc,
        new TextBoxAdapter(_tbValue, false));
    }

    public IEnumerable<ColorableElement> GetElements()
    {
      return _tbValue.GetComponentElements<TextBox>();
    }

    public IEnumerable<IColorableControl> GetChildControls()
    {
      return Enumerable.Empty<IColorableControl>();
    }

    public Action<IColorableControl> ReApplyColors { get; set; }

    private TextBox _tbValue;
  }
}
