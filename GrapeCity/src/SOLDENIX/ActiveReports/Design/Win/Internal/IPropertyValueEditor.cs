/*
 * Editing contract for one property value in the designer. It applies a value from the UI and
 * reports cancellation, converts values with ConvertFromSafely reporting errors through an out
 * string, and supplies the label, error message, services, UI type editor result and standard
 * values.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IPropertyValueEditor
	{
		bool SetValueFromUI(IDisplayedValueHolder holder, ref object value, out bool cancelled);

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
}
