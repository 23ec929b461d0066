/*
 * Connects property editing controls to their host. The host converts values, reports errors,
 * supplies standard values and runs UI type editors, while each displayed control holds its value,
 * value type, desired height and error state.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface IPropertyEditorHost
  {
    /// <summary>
    /// Returns a bool, reports cancellation separately through cancel, and may replace the value
    /// through the ref parameter.
    /// </summary>
    bool SetValueFromUI(IDisplayedValueControl control, ref object value, out bool cancel);
    object ConvertFromSafely(object value, out string error);
    object ConvertToSafely(object value, Type destinationType);
    string GetUILabel();
    void SetErrorMessage(string message);
    IServiceProvider GetServiceProvider();
    object UITypeEditorEditValue(IServiceProvider provider, object value);
    TypeConverter.StandardValuesCollection GetStandardValues();
    bool GetStandardValuesExclusive();
    bool GetStandardValuesSupported();
  }

  internal interface IDisplayedValueControl
  {
    object DisplayedUIValue { get; set; }
    Type DisplayedUIValueType { get; }
    Control Control { get; }
    int DesiredHeight { get; }
    ControlInfo ControlInfo { get; }
    void SetErrorState(bool hasError);
  }

}
