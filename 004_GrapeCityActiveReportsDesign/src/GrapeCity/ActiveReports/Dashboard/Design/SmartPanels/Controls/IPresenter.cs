/*
 * Declares the presenter behind an edit control view. It accepts values from the UI, converts them
 * both ways, and supplies a label, error text and a service provider. It also runs type editor
 * editing and reports standard values.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls
{
	internal interface IPresenter
	{
		/// <summary>
		/// The new value is passed by ref, so the presenter can replace it. Errors come back
		/// through the out flag, separately from the boolean result.
		/// </summary>
		bool SetValueFromUI(IEditControlView sender, ref object newValue, out bool errorOccurred);

		/// <summary>
		/// Conversion failure is reported through the out error message.
		/// </summary>
		object ConvertFromSafely(object value, out string errorMessage);

		object ConvertToSafely(object value, Type destinationType);

		string GetUILabel();

		void SetErrorMessage(string message);

		IServiceProvider GetServiceProvider();

		object UITypeEditorEditValue(IServiceProvider serviceProvider, object value);

		TypeConverter.StandardValuesCollection GetStandardValues();

		bool GetStandardValuesExclusive();

		bool GetStandardValuesSupported();
	}
}
