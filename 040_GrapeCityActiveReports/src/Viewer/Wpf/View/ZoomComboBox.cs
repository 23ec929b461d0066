/*
 * Shows and edits a zoom level through a templated ComboBox whose items are eight preset
 * percentages plus page-width and full-page entries. Value and ZoomMode hold the state, and their
 * change callbacks rewrite the box text and selection. Enter, a selection change or a mouse wheel
 * step parse the box text back into ZoomMode and a Value clamped to 0.1..8. A flag raised around
 * selection writes made from code stops those writes from being parsed back as user input. The box
 * is looked up in OnApplyTemplate; before that, property changes only store their values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;
using GrapeCity.Viewer.Common.Model;
using DrawingFont = System.Drawing.Font;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
    /// <summary>
    /// Control to display and change the zoom of ViewControl
    /// </summary>
    [TemplatePart(Name = ZoomBox, Type = typeof(ComboBox))]
    [System.ComponentModel.DesignTimeVisible(false)]
    public sealed class ZoomComboBox : Control
    {
        private const string ZoomBox = "ZoomBox";
        private const string ItemFormat = "p0";
        /// <summary>
        /// Takes the first run of digits only, so "150 %" yields 150, which ParseZoomInfoFromText
        /// divides by 100.
        /// </summary>
        private static readonly Regex GetNumericRegex = new Regex(@"\d+");
        /// <summary>
        /// Presets in ascending order, which GetLargerDefaultValueIndex relies on; the two ends
        /// equal MinZoomValue and MaxZoomValue, so any clamped out-of-range value lands on a
        /// preset.
        /// </summary>
        private static readonly double[] Defaults = new double[] { 0.1, 0.25, 0.50, 0.75, 1, 2, 4, 8 };
        private static readonly double MinZoomValue = 0.1;
        private static readonly double MaxZoomValue = 8;
        /// <summary>
        /// True while code changes SelectedIndex, so the SelectionChanged handler ignores that
        /// change.
        /// </summary>
        private bool _comboboxIndexInternalChanged;
        /// <summary>
        /// Item indexes of the page-width and full-page entries, recorded as they are added after
        /// the presets (8 and 9 with eight presets).
        /// </summary>
        private int _indexOfPageWidthItem;
        private int _indexOfFullPageItem;
        private ComboBox _combobox;

        /// <summary>
        /// Indicates the value of zoom which should be displayed on the control
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(ZoomComboBox), new PropertyMetadata(1d, OnValuePropertyChanged));

        private static void OnValuePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((ZoomComboBox)dependencyObject).UpdateComboboxText();
        }

        /// <summary>
        /// Indicates the value of zoom which should be displayed on the control
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Returns or sets the zoom mode.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register(nameof(ZoomMode), typeof(ZoomMode), typeof(ZoomComboBox), new PropertyMetadata(ZoomMode.None, OnZoomModePropertyChanged));

        private static void OnZoomModePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            ((ZoomComboBox)dependencyObject).UpdateComboboxText();
        }

        /// <summary>
        /// Returns or sets the zoom mode
        /// </summary>
        public ZoomMode ZoomMode
        {
            get { return (ZoomMode)GetValue(ZoomModeProperty); }
            set { SetValue(ZoomModeProperty, value); }
        }

        /// <summary>
        /// Creates and initializes new instance of <see cref="ZoomComboBox"/> class 
        /// </summary>
        public ZoomComboBox()
        {
            DefaultStyleKey = typeof(ZoomComboBox);
        }

        /// <summary>
        /// Index of the first preset strictly greater than value, or Defaults.Length when there is
        /// none; both 1 and 1.5 give 5, the index of the 2 preset.
        /// </summary>
        private static int GetLargerDefaultValueIndex(double value)
        {
            int count = Defaults.Length;
            for (int i = 0; i < count; i++)
            {
                if (Defaults[i] > value)
                    return i;
            }
            return count;
        }

        /// <summary>
        /// Returns whether the wheel event should be marked handled. Fit-mode text reselects its
        /// own item and returns false. A clamped value that is a preset goes into Value and counts
        /// as handled only when clamping changed it, e.g. "900%" becomes 8. Any other value moves
        /// to a neighbouring preset: for "150%" next is 5, so a positive delta selects index 4
        /// (100%) and a negative one index 5 (200%). The SelectionChanged handler then sets Value
        /// through SetZoomFromText.
        /// </summary>
        internal bool ProcessMouseWheel(int delta)
        {
            var text = _combobox.Text;
            var zoomMode = ParseZoomInfoFromText(text, out var zoomValue);
            var newZoomValue = Math.Max(MinZoomValue, zoomValue);
            newZoomValue = Math.Min(MaxZoomValue, newZoomValue);
            if (ZoomMode.FullPage == zoomMode)
            {
                _combobox.SelectedIndex = _indexOfFullPageItem;
                return false;
            }

            if (ZoomMode.PageWidth == zoomMode)
            {
                _combobox.SelectedIndex = _indexOfPageWidthItem;
                return false;
            }

            if (Defaults.Contains(newZoomValue))
            {
                Value = newZoomValue;
                if (newZoomValue != zoomValue)
                {
                    UpdateComboboxText();
                    return true;
                }
                return false;
            }

            // Here zoomValue lies strictly between 0.1 and 8, because out-of-range values clamp
            // onto a preset above, so next is 1..7 and both next - 1 and next are valid indexes.
            var next = GetLargerDefaultValueIndex(zoomValue);
            if (delta > 0)
            {
                _combobox.SelectedIndex = next - 1;
            }
            else if (delta < 0)
            {
                _combobox.SelectedIndex = next;
            }

            // With delta 0 no item is chosen, but the text is still rewritten from Value and the
            // event counts as handled.
            UpdateComboboxText();
            return true;
        }

        /// <summary>
        /// Builds the visual tree for the <see cref="ZoomComboBox"/> control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _combobox = GetTemplateChild(ZoomBox) as ComboBox;
            if (_combobox == null)
                return;
            // Items must exist before UpdateComboboxText looks up the current text among them and
            // before AdjustWidth measures them.
            UpdateComboboxItems();
            UpdateComboboxText();
            AdjustWidth(_combobox);
            _combobox.PreviewMouseWheel += (_, e) => e.Handled = ProcessMouseWheel(e.Delta );
            _combobox.PreviewKeyDown += (_, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    SetZoomFromText(_combobox.Text);
                    // Needed even when Value did not change, e.g. typing "100" at 100 % zoom, so
                    // the box shows the formatted text again.
                    UpdateComboboxText();
                }
            };
            _combobox.SelectionChanged += (_, e) =>
            {
                if (!_comboboxIndexInternalChanged)
                    SetZoomFromText(GetComboBoxItemContent(_combobox.SelectedItem) ?? _combobox.Text);
            };
        }

        /// <summary>
        /// Sizes the box to the widest item text, measured with a GDI font built from the box's
        /// font family and size, then adds horizontal padding and border. It needs at least one
        /// item, because Max throws on an empty list.
        /// </summary>
        private static void AdjustWidth(ComboBox comboBox)
        {
            var names = comboBox.Items.Cast<object>().Select(item => GetComboBoxItemContent(item)).ToList();
            using (DrawingFont font = new DrawingFont(comboBox.FontFamily.Source, (float)comboBox.FontSize))
            {
                double extraWidth = comboBox.Padding.Left + comboBox.Padding.Right;
                double borderWidth = comboBox.BorderThickness.Left + comboBox.BorderThickness.Right;
                comboBox.Width = Math.Round(
                    names.Max(s => System.Windows.Forms.TextRenderer.MeasureText(s ?? string.Empty, font).Width) + extraWidth + borderWidth);
            }
        }

        private static string GetComboBoxItemContent(object item)
        {
            if (item == null)
                return null;
            if (item is ComboBoxItem comboBoxItem)
            {
                if (comboBoxItem.Content != null)
                    return comboBoxItem.Content.ToString();
            }

            return item.ToString();
        }

        /// <summary>
        /// Returns PageWidth or FullPage when the text equals the matching resource string,
        /// ignoring case. Otherwise it returns None and sets zoomValue to the first digit run
        /// divided by 100 ("75 %" gives 0.75), or leaves it at the current Value when the text has
        /// no digits.
        /// </summary>
        private ZoomMode ParseZoomInfoFromText(string text, out double zoomValue)
        {
            zoomValue = Value;
            if (string.Equals(text, WpfResources.PageWidth, StringComparison.CurrentCultureIgnoreCase))
                return ZoomMode.PageWidth;
            if (string.Equals(text, WpfResources.FullPage, StringComparison.CurrentCultureIgnoreCase))
                return ZoomMode.FullPage;
            Match match = GetNumericRegex.Match(text);
            double number;
            if (match.Groups.Count > 0 && !string.IsNullOrEmpty(match.Groups[0].Value) && double.TryParse(match.Groups[0].Value, out number))
                zoomValue = number / 100;
            return ZoomMode.None;
        }

        internal void SetZoomTextOnly(string text)
        {
            _combobox.Text = text;
        }

        /// <summary>
        /// Fit-mode text only sets ZoomMode. Otherwise ZoomMode becomes None, and the value is
        /// clamped to 0.1..8 and stored only when it differs from Value rounded to 2 digits by
        /// ZoomUtilities.GetRoundZoom. A changed property runs its callback, which refreshes the
        /// box text.
        /// </summary>
        internal void SetZoomFromText(string text)
        {
            ZoomMode = ParseZoomInfoFromText(text, out var zoomValue);
            if (ZoomMode != ZoomMode.None)
                return;
            zoomValue = Math.Max(MinZoomValue, zoomValue);
            zoomValue = Math.Min(MaxZoomValue, zoomValue);
            if (ZoomUtilities.GetRoundZoom(Value, 2) != zoomValue)
                Value = zoomValue;
        }

        /// <summary>
        /// Each SelectedIndex write is wrapped in the internal flag so the resulting
        /// SelectionChanged does not parse the text back into Value.
        /// </summary>
        private void UpdateComboboxText()
        {
            if (_combobox == null)
                return;
            if (ZoomMode != ZoomMode.None)
            {
                _combobox.Text = ZoomMode == ZoomMode.FullPage ? WpfResources.FullPage : WpfResources.PageWidth;
                _comboboxIndexInternalChanged = true;
                _combobox.SelectedIndex = GetSelectedIndex(_combobox.Text);
                _comboboxIndexInternalChanged = false;
            }
            else
            {
                // p0 gives a whole percentage, e.g. 0.75 becomes "75 %" or "75%" depending on
                // culture; a value that is not a preset gets index -1.
                string str = Value.ToString(ItemFormat);
                _comboboxIndexInternalChanged = true;
                _combobox.SelectedIndex = GetSelectedIndex(str);
                _comboboxIndexInternalChanged = false;
                // The text is written after the selection, so the formatted value is what stays
                // shown, also for a zoom such as 1.5 that matches no item.
                _combobox.Text = str;
            }
        }

        private void UpdateComboboxItems()
        {
            // Clearing first keeps a reapplied template from duplicating items; the p0 strings
            // must match what UpdateComboboxText formats, or IndexOf finds nothing.
            _combobox.Items.Clear();
            foreach (double num in Defaults)
                _combobox.Items.Add(num.ToString(ItemFormat));
            _indexOfPageWidthItem = _combobox.Items.Add(WpfResources.PageWidth);
            _indexOfFullPageItem = _combobox.Items.Add(WpfResources.FullPage);
        }

        private int GetSelectedIndex(string text)
        {
            int index = -1;
            if (_combobox != null && _combobox.Items.Count > 0)
                index = _combobox.Items.IndexOf(text);
            return index;
        }
    }
}
