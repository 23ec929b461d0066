/*
 * Builds a group of radio buttons that edit one shadow property on one owner. Each option's Tag
 * holds the value written to the property when that option becomes checked.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.Windows.Forms;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
  internal class RadioButtonsGroupEditor : DesignerActionContainer
  {
    private readonly object _propertyOwner;
    private readonly ShadowProperty _property;

    public RadioButtonsGroupEditor(IServiceProvider a, object b, ShadowProperty c)
      : base(a)
    {
      this._propertyOwner = b;
      this._property = c;
    }

    public void AddOption(string text, object value)
    {
      RadioButtonEx option = new RadioButtonEx(this.ServiceProvider);
      option.Text = text;
      option.Tag = value;
      this.Controls.Add((Control) option);
      option.CheckedChanged += (EventHandler) ((a, b) =>
      {
        RadioButtonEx radioButtonEx = (RadioButtonEx) a;
        // Unchecking also raises CheckedChanged; returning early means only the newly checked
        // option writes its value.
        if (!radioButtonEx.Checked)
          return;
        this._property.SetValue(this._propertyOwner, radioButtonEx.Tag);
      });
      // Set after the handler is attached, so checking the option whose Tag equals the current
      // value writes that same value back once.
      option.Checked = object.Equals(option.Tag, this._property.GetValue(this._propertyOwner));
    }
  }
}
