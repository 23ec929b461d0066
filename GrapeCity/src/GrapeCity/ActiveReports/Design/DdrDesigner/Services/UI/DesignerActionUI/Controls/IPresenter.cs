/*
 * Presenter behind an edit control view. It pushes values from the UI, converts values both ways
 * without throwing and supplies the label and error messages. It also provides a service provider,
 * UITypeEditor editing and the TypeConverter standard values.
 */
#nullable disable
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

internal interface IPresenter
{
	/// <summary>
	/// value is passed by ref, so the caller's value can be replaced. Success is reported
	/// separately through valueChangedSuccessfully.
	/// </summary>
	bool SetValueFromUI(IEditControlView editControlView, ref object value, out bool valueChangedSuccessfully);

	/// <summary>
	/// Conversion failures come back as text in errMsg rather than as an exception.
	/// </summary>
	object ConvertFromSafely(object value, out string errMsg);

	object ConvertToSafely(object value, Type destinationType);

	string GetUILabel();

	void SetErrorMessage(Exception exception);

	void SetErrorMessage(string errorMessage);

	IServiceProvider GetServiceProvider();

	object UITypeEditorEditValue(IServiceProvider serviceProvider, object requestValue);

	TypeConverter.StandardValuesCollection GetStandardValues();

	bool GetStandardValuesExclusive();

	bool GetStandardValuesSupported();
}
