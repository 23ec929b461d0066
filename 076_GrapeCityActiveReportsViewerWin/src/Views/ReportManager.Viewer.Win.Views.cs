/*
 * Builds the WinForms editors for report parameters: a true/false radio pair, a single-choice
 * drop-down, and a date/time picker that can also offer a relative-date tab. Each editor creates
 * its child controls in BindContentControls, links them to the ParameterViewModel through
 * TwoWayBind or Bind with a small adapter, and returns an IDisposable that gathers those bindings.
 * The editors also implement IColorableControl by exposing their inner controls' elements to
 * theming code. The ReApplyColors callback is assigned from outside; the drop-down editor invokes
 * it when its enabled state changes. ModernColors holds two RGB palette colors as static fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
    internal static class ModernColors
    {
        public static Color Main = Color.FromArgb(32, 95, 120);
        public static Color Secondary = Color.FromArgb(206, 220, 229);
    }
}
namespace GrapeCity.ActiveReports.Viewer.Win.Views.ParameterViews
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
    /// <summary>
    /// Edits a boolean parameter with two radio buttons that share the model's Value.
    /// </summary>
    internal class BoolParameterControl : ParameterControlBase, IColorableControl
    {
        private RadioButton _rbTrue;
        private RadioButton _rbFalse;

        public BoolParameterControl(ParameterViewModel model)
            : base(model)
        {
        }

        protected override IDisposable BindContentControls(ParameterViewModel model, Panel contentHolder)
        {
            _rbTrue = new RadioButton { Dock = DockStyle.Left, Text = Resources.True, AutoSize = true };
            _rbFalse = new RadioButton { Dock = DockStyle.Left, Text = Resources.False, AutoSize = true };
            // Both buttons dock Left, and WinForms docks the last-added control first, so _rbTrue
            // ends up at the left edge with _rbFalse to its right.
            contentHolder.Controls.AddRange(new Control[] { _rbFalse, _rbTrue });

            var disposable = new DisposablesCollection();
            // Both buttons bind to the same Value, and each RadioAdapter is given the boolean its
            // button stands for, so the pair together acts as one editor.
            disposable.Add(model.TwoWayBind(_rbTrue, m => m.Value, (m, v) => { m.Value = v; }, new RadioAdapter(_rbTrue, true)));
            disposable.Add(model.TwoWayBind(_rbFalse, m => m.Value, (m, v) => { m.Value = v; }, new RadioAdapter(_rbFalse, false)));
            return disposable;
        }

        /// <summary>
        /// The radio-button fields are only assigned in BindContentControls, so this must not run
        /// before binding has taken place.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            return _rbTrue.GetComponentElements().Concat(_rbFalse.GetComponentElements());
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl>? ReApplyColors { get; set; }
    }

    /// <summary>
    /// Edits a parameter whose value must be one of the model's Options, shown in a drop-down list
    /// that cannot be typed into.
    /// </summary>
    internal class ChooseOneParameterControl : ParameterControlBase, IColorableControl
    {
        private ComboBox _cbValues;

        public ChooseOneParameterControl(ParameterViewModel model)
            : base(model)
        {
        }

        protected override IDisposable BindContentControls(ParameterViewModel model, Panel contentHolder)
        {
            // A null IsRunningInsideVisualStudio delegate counts as false, which selects the plain
            // ComboBox. The flat-EUD delegate is passed on unevaluated, and a null delegate there
            // also yields false.
            _cbValues = model.IsRunningInsideVisualStudio?.Invoke() == true
                ? new ColorableComboBox(() => model.IsRunningInsideFlatEUD?.Invoke() ?? false)
                    { Dock = DockStyle.Fill, Margin = new Padding(0), DropDownStyle = ComboBoxStyle.DropDownList }
                : new ComboBox
                    { Dock = DockStyle.Fill, Margin = new Padding(0), DropDownStyle = ComboBoxStyle.DropDownList };

            // Changing the enabled state asks the owner to recolor this control, because disabled
            // and enabled combo boxes are themed differently.
            _cbValues.EnabledChanged += (sender, args) =>
            {
                ReApplyColors?.Invoke(this);
            };

            _cbValues.AccessibleName = "ChooseOneParameter";
            contentHolder.Controls.Add(_cbValues);
            // The holder panel takes the combo box's own height, so the parameter row stays one
            // line tall.
            contentHolder.Height = _cbValues.Height;

            var comboBoxIndexAdapter = new ComboBoxIndexAdapter(_cbValues);

            var disposable = new DisposablesCollection();
            disposable.Add(model.TwoWayBind(_cbValues, m => m.Value, (m, v) => { m.Value = v; }, comboBoxIndexAdapter));
            // FillValidValues clears the items, which drops the current selection. SetLastValue
            // then matches the cached model value against the new list, so a value that arrived
            // before its options is still selected afterwards.
            disposable.Add(model.Bind(m => m.Options, _cbValues, (comboBox, options) =>
            {
                FillValidValues(comboBox, options);
                comboBoxIndexAdapter.SetLastValue();
            }));
            return disposable;
        }

        public IEnumerable<ColorableElement> GetElements()
        {
            return _cbValues.GetComponentElements();
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl>? ReApplyColors { get; set; }

        /// <summary>
        /// BeginUpdate/EndUpdate stop the list from redrawing for each added option.
        /// </summary>
        private static void FillValidValues(ComboBox cb, IEnumerable<ParameterOptionViewModel> options)
        {
            cb.BeginUpdate();
            cb.Items.Clear();
            foreach (var option in options)
            {
                cb.Items.Add(option);
            }
            cb.EndUpdate();
        }

        /// <summary>
        /// Converts between the model's value and the combo box's selected index by matching
        /// against each ParameterOptionViewModel's Value.
        /// </summary>
        private class ComboBoxIndexAdapter : ControlAdapter<object>
        {
            private readonly ComboBox _cb;
            private object _cachedValue;

            public ComboBoxIndexAdapter(ComboBox cb)
            {
                _cb = cb;
                _cb.SelectedIndexChanged += IndexChanged;
            }

            /// <summary>
            /// An index of -1, which is what clearing the items produces, is not passed to the
            /// model, so reloading options does not wipe the parameter value.
            /// </summary>
            private void IndexChanged(object sender, object args)
            {
                if (_cb.SelectedIndex != -1)
                    OnContentChanged(((ParameterOptionViewModel)_cb.Items[_cb.SelectedIndex]).Value);
            }

            /// <summary>
            /// The value is cached before the search so SetLastValue can replay it after the items
            /// are reloaded. The search is linear and uses Equals. Example: item values [A, B, C],
            /// val B, current index 0, so the index becomes 1. If B is already selected, the loop
            /// breaks and no change event fires. If no item matches, the selection stays as it was.
            /// </summary>
            protected override void SetValueImpl(object val)
            {
                _cachedValue = val;
                if (val == null)
                {
                    _cb.SelectedIndex = -1;
                    return;
                }

                for (var i = 0; i < _cb.Items.Count; i++)
                {
                    if (val.Equals(((ParameterOptionViewModel)_cb.Items[i]).Value))
                    {
                        if (_cb.SelectedIndex == i)
                            break;

                        _cb.SelectedIndex = i;
                        return;
                    }
                }
            }

            internal void SetLastValue()
            {
                SetValueImpl(_cachedValue);
            }

            /// <summary>
            /// Detaches the handler attached in the constructor.
            /// </summary>
            public override void Dispose()
            {
                _cb.SelectedIndexChanged -= IndexChanged;
            }
        }
    }

    /// <summary>
    /// Edits a date or date/time parameter, either as a specific date or, when supported, as a
    /// relative date built from three parts.
    /// </summary>
    internal class DateTimeParameterControl : ParameterControlBase, IColorableControl
    {
        private DateTimePicker _dtpValue;

        /// <summary>
        /// The two heights differ by 44, which is the y offset of the third relative-date combo box
        /// and the delta used when switching tabs.
        /// </summary>
        private const int SpecificDateHeight = 47;
        private const int RelativeDateHeight = 91;

        public DateTimeParameterControl(ParameterViewModel model)
            : base(model)
        {
        }

        protected override IDisposable BindContentControls(ParameterViewModel model, Panel contentHolder)
        {
            var dtInfo = CultureInfo.CurrentCulture.DateTimeFormat;
            var tabPageMargin = new Padding(0);
            _dtpValue = model.IsRunningInsideVisualStudio?.Invoke() == true
                ? new ColorableDatePicker(() => model.IsRunningInsideFlatEUD?.Invoke() ?? false)
                    { Dock = DockStyle.Fill, Margin = new Padding(0), Format = DateTimePickerFormat.Custom }
                : new DateTimePicker
                    { Dock = DockStyle.Fill, Margin = new Padding(0), Format = DateTimePickerFormat.Custom };
            // A one-character DisplayFormat is treated as a standard format specifier and expanded
            // to the culture's first matching pattern; for example, "d" gives ShortDatePattern. An
            // unknown specifier throws, and the catch falls back to the short date. Longer strings
            // are used as custom formats. With no format set, date-only parameters show the short
            // date, and other parameters add the long time.
            if (!string.IsNullOrWhiteSpace(model.DisplayFormat))
            {
                if (model.DisplayFormat.Length == 1)
                {
                    try
                    {
                        var patterns = dtInfo.GetAllDateTimePatterns(model.DisplayFormat[0]);
                        _dtpValue.CustomFormat = patterns.FirstOrDefault() ?? dtInfo.ShortDatePattern;
                    }
                    catch
                    {
                        _dtpValue.CustomFormat = dtInfo.ShortDatePattern;
                    }
                }
                else
                {
                    _dtpValue.CustomFormat = model.DisplayFormat;
                }
            }
            else if (!model.DateOnly)
            {
                _dtpValue.CustomFormat = dtInfo.ShortDatePattern + " " + dtInfo.LongTimePattern;
            }
            else
            {
                _dtpValue.CustomFormat = dtInfo.ShortDatePattern;
            }

            if (model.SupportRelativeDate)
            {
                var specificValuePage = new TabPage { Text = Resources.SpecificDate, Margin = tabPageMargin };
                specificValuePage.Controls.Add(_dtpValue);

                var relativeValuePage = new TabPage { Text = Resources.RelativeDate, Margin = tabPageMargin };
                // The three part selectors stack at y 0, 22 and 44. They take the page width at
                // creation and are anchored left and right so they stretch with the page.
                var startDpCb = InitComboBox(RelativeDatePart.DateStartValues, new Point(0, 0), relativeValuePage.Width);
                var shiftDpCb = InitComboBox(RelativeDatePart.DateShiftValues, new Point(0, 22), relativeValuePage.Width);
                var rangeDpCb = InitComboBox(RelativeDatePart.DateRangeValues, new Point(0, 44), relativeValuePage.Width);
                relativeValuePage.Controls.AddRange(new Control[] { rangeDpCb, shiftDpCb, startDpCb });

                // The starting minimum height follows the model's current mode, so a parameter
                // that is already relative opens tall enough for all three selectors.
                var minSize = model.IsRelativeDate ? new Size(50, RelativeDateHeight) : new Size(50, SpecificDateHeight);

                var tabControl = new TabControl
                    { Dock = DockStyle.Fill, Margin = tabPageMargin, MinimumSize = minSize };

                tabControl.Controls.Add(specificValuePage);
                tabControl.Controls.Add(relativeValuePage);

                tabControl.SelectedIndexChanged += TabControlOnSelectedIndexChanged;

                contentHolder.Controls.Add(tabControl);

                var disposable = new DisposablesCollection();

                // The selected tab is bound to IsRelativeDate, so switching tabs changes the mode
                // in the model.
                disposable.Add(model.TwoWayBind(tabControl, m => m.IsRelativeDate, (m, v) => { m.IsRelativeDate = v; },
                    new DateTimeTabControlAdapter(tabControl)));
                // DateTime.Now is read once, here, at binding time.
                disposable.Add(model.TwoWayBind(_dtpValue, m => m.Value, (m, v) => { m.Value = v; },
                    new DateTimePickerAdapter(_dtpValue, DateTime.Now)));

                disposable.Add(model.TwoWayBind(startDpCb, m => m.StartDatePart, (m, v) => { m.StartDatePart = v; },
                    new ComboBoxValueAdapter<RelativeDatePart>(startDpCb)));
                disposable.Add(model.TwoWayBind(shiftDpCb, m => m.ShiftDatePart, (m, v) => { m.ShiftDatePart = v; },
                    new ComboBoxValueAdapter<RelativeDatePart>(shiftDpCb)));
                disposable.Add(model.TwoWayBind(rangeDpCb, m => m.RangeDatePart, (m, v) => { m.RangeDatePart = v; },
                    new ComboBoxValueAdapter<RelativeDatePart>(rangeDpCb)));

                // The handler is attached by method group, so the returned disposable must remove
                // it explicitly.
                disposable.Add(() => { tabControl.SelectedIndexChanged -= TabControlOnSelectedIndexChanged; });
                return disposable;
            }
            else
            {
                contentHolder.Controls.Add(_dtpValue);

                // Without relative-date support, the picker sits directly in the holder and the
                // single binding is returned.
                return model.TwoWayBind(_dtpValue, m => m.Value, (m, v) => {m.Value = v;} ,
                    new DateTimePickerAdapter(_dtpValue, DateTime.Now));
            }
        }

        public IEnumerable<ColorableElement> GetElements()
        {
            return _dtpValue.GetComponentElements();
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl>? ReApplyColors { get; set; }

        /// <summary>
        /// Index 1 is the relative tab. Moving to it raises the minimum height to 91 and grows the
        /// content panel by 44; moving back to index 0 sets 47 and shrinks the panel by 44. With
        /// only two tabs, each change reverses the previous one.
        /// </summary>
        private void TabControlOnSelectedIndexChanged(object sender, EventArgs args)
        {
            var tabControl = sender as TabControl;
            if (tabControl == null)
                return;

            if (tabControl.SelectedIndex == 1)
            {
                tabControl.MinimumSize = new Size(50, RelativeDateHeight);
                ChangeContentPanelHeight(44);
            }
            else
            {
                tabControl.MinimumSize = new Size(50, SpecificDateHeight);
                ChangeContentPanelHeight(-44);
            }
        }

        /// <summary>
        /// DropDownList limits input to the listed parts. The items are the RelativeDatePart values
        /// themselves, so the combo box displays each one's ToString text.
        /// </summary>
        private static ComboBox InitComboBox(IEnumerable<RelativeDatePart> values, Point location, int width)
        {
            var comboBox = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Location = location,
                Width = width,
                Anchor = AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left
            };

            foreach (var value in values)
            {
                comboBox.Items.Add(value);
            }

            return comboBox;
        }
    }
}
