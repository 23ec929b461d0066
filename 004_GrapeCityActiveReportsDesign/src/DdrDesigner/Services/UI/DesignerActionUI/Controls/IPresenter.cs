/*
 * Presenter behind an edit control view. SetValueFromUI takes the view and a value passed by ref,
 * so it may replace that value, and reports failure through an out flag. ConvertFromSafely reports
 * problems through an out message, and the other members give the label, service provider, UI type
 * editor call and the type converter's standard values.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal interface IPresenter
    {
        bool SetValueFromUI(IEditControlView sender, ref object? newValue, out bool errorOccurred);

        object ConvertFromSafely(object value, out string? errorMessage);

        object ConvertToSafely(object value, Type destinationType);

        string GetUILabel();

        void SetErrorMessage(Exception ex);

        void SetErrorMessage(string message);

        IServiceProvider GetServiceProvider();

        object UITypeEditorEditValue(IServiceProvider serviceProvider, object value);

        TypeConverter.StandardValuesCollection GetStandardValues();

        bool GetStandardValuesExclusive();

        bool GetStandardValuesSupported();
    }
}
