/*
 * Edits a date parameter of a ParameterViewModel through a templated DatePicker and keeps the
 * picker's text box in one fixed pattern. OnApplyTemplate hooks the picker and its inner text box,
 * works out that pattern and loads the parameter's initial value. After that, handlers reformat
 * the text on selection change, focus loss and Enter. DataContext must be a ParameterViewModel
 * whenever the template is applied and whenever the selection changes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
    [DesignTimeVisible(false)]
    [TemplatePart(Name = DatePicker, Type = typeof(System.Windows.Controls.DatePicker))]
    public class DateParameterEditor : Control
    {
        private const string DatePicker = "DatePicker";
        private string _dateTimePattern = null!;
        private DatePickerTextBox _datePickerTextBox = null!;

        public DateParameterEditor()
        {
            DefaultStyleKey = typeof(DateParameterEditor);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (!(GetTemplateChild(DatePicker) is System.Windows.Controls.DatePicker datePicker)) return;
            datePicker.SelectedDateChanged += OnSelectedDateChanged;
            datePicker.LostFocus += OnLostFocus;
            datePicker.IsEnabledChanged += OnIsEnabledChanged;
            // Applying the picker's own template first makes its PART_TextBox findable by name.
            datePicker.ApplyTemplate();
            _datePickerTextBox = datePicker.Template.FindName("PART_TextBox", datePicker) as DatePickerTextBox;
            _datePickerTextBox!.PreviewKeyDown += OnPreviewKeyDown;
            var parameter = (ParameterViewModel) DataContext;
            var dateTimeFormatInfo = CultureInfo.CurrentCulture.DateTimeFormat;
            var isDateOnly = parameter.DateOnly;
            // For example, in en-US with an empty DisplayFormat and DateOnly false, the pattern is
            // "M/d/yyyy h:mm:ss tt". With DateOnly true it is "M/d/yyyy".
            _dateTimePattern = !string.IsNullOrWhiteSpace(parameter.DisplayFormat)
                ? parameter.DisplayFormat
                : isDateOnly
                    ? dateTimeFormatInfo.ShortDatePattern
                    : dateTimeFormatInfo.ShortDatePattern + " " + dateTimeFormatInfo.LongTimePattern;
            if (parameter.Value != null)
            {
                // The stored value is converted using the invariant culture. For date-only
                // parameters the time part is dropped.
                datePicker.SelectedDate = isDateOnly
                    ? Convert.ToDateTime(parameter.Value, CultureInfo.InvariantCulture).Date
                    : Convert.ToDateTime(parameter.Value, CultureInfo.InvariantCulture);
                SetDateTimeString(datePicker);
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            SetDateTimeString((System.Windows.Controls.DatePicker) sender);
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter is handled. Marking it handled stops further processing of that key.
            if (e.Key != Key.Enter)
                return;
            e.Handled = true;
            var textBox = (TextBox) sender;
            var datePicker = (System.Windows.Controls.DatePicker) textBox.TemplatedParent;
            // Parsing uses the current culture. If parsing fails, the selection stays the same and
            // the text is rewritten from it, which discards the typed text.
            if (DateTime.TryParse(textBox.Text, out var dateTime))
                datePicker.SelectedDate = dateTime;
            SetDateTimeString(datePicker);
        }

        private void SetDateTimeString(System.Windows.Controls.DatePicker datePicker)
        {
            // With no selection, the text box is left as it is.
            if (datePicker.SelectedDate.HasValue)
                _datePickerTextBox.Text = datePicker.SelectedDate.Value.ToString(_dateTimePattern);
        }

        private void OnSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            var datePicker = (System.Windows.Controls.DatePicker) sender;
            var parameter = (ParameterViewModel) DataContext;
            // A non-nullable parameter cannot be cleared; the date is reset to now. That
            // assignment raises this event again, and the nested call finds a value and formats
            // it.
            if (datePicker.SelectedDate == null && !parameter.Nullable)
                datePicker.SelectedDate = DateTime.Now;
            SetDateTimeString(datePicker);
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var datePicker = (System.Windows.Controls.DatePicker) sender;
            // The picker is moved to the visual state matching its enabled flag so its template
            // shows it as enabled or disabled.
            VisualStateManager.GoToState(datePicker, datePicker.IsEnabled ? "Normal" : "Disabled", true);
        }
    }
}
