/*
 * Picks which of four parameter editor controls is shown. Each editor's binding passes its own key
 * as the converter parameter. Convert returns Visible only when that key matches the editor kind
 * given by the bound parameter view model's RepresentedWith value, and Collapsed otherwise.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Converters
{
	/// <summary>
	/// Convert <see cref="ParameterViewModel"/> instance to visibility value.
	/// </summary>
	public class ParameterViewToVisibilityConverter : IValueConverter
	{
		#region constants 

		/// <summary>
		/// These keys are compared with the ConverterParameter text using ordinal, case-sensitive
		/// equality, so "SimpleEditor" never matches "simpleEditor".
		/// </summary>
		private const string SimpleEditorParam = "simpleEditor";
		private const string ComboBoxEditorParam = "comboBoxEditor";
		private const string MultiValueEditorParam = "multivalueEditor";
		private const string MultiLineEditorParam = "multilineEditor";

		#endregion

		#region Implementation of IValueConverter

		/// <inheritdoc/>
		public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// Every binding must supply a ConverterParameter, because it is read before value is
			// checked; a null parameter throws even when value is null.
			string param = parameter!.ToString()!;
			ParameterViewModel? parameterViewModel = value as ParameterViewModel;

			// Inputs that are not a parameter view model, including null during binding setup,
			// yield UnsetValue, so the target uses its fallback or default value.
			if (parameterViewModel == null)
			{
				return DependencyProperty.UnsetValue;
			}

			// Example: a MultiValue parameter gives Visible for the editor bound with
			// "multivalueEditor" and Collapsed for the editor bound with "comboBoxEditor".
			switch (parameterViewModel.RepresentedWith)
			{
				case VisualRepresentation.SingleValue:
					return SimpleEditorParam == param ? Visibility.Visible : Visibility.Collapsed;

				case VisualRepresentation.SelectOneFromMany:
					return ComboBoxEditorParam == param ? Visibility.Visible : Visibility.Collapsed;

				case VisualRepresentation.MultiValue:
					return MultiValueEditorParam == param ? Visibility.Visible : Visibility.Collapsed;

				case VisualRepresentation.MultiLine:
					return MultiLineEditorParam == param ? Visibility.Visible : Visibility.Collapsed;
			}

			// Reached only for a RepresentedWith value outside the four handled cases; debug
			// builds stop here, and release builds return UnsetValue.
			Debug.Assert(false);

			return DependencyProperty.UnsetValue;
		}

		/// <inheritdoc/>
		public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}

		#endregion
	}
}
