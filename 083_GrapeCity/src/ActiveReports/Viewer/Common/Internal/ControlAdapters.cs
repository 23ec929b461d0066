using GrapeCity.Viewer.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// <para/>
    /// Не используйте этот класс! Он находится в разработке
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ComboBoxTextAdapter : ControlAdapter<string>
    {
        private readonly ComboBox _cb;
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public ComboBoxTextAdapter(ComboBox textBox)
        {
            if (textBox == null)
            {
                throw new ArgumentNullException(nameof(textBox));
            }
            _cb = textBox;
            // Both events are handled because typing raises TextChanged while picking from the
            // list raises SelectedValueChanged; the same text may be reported twice.
            _cb.TextChanged += OnTextChanged;
            _cb.SelectedValueChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            OnContentChanged(_cb.Text);
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(string value)
        {
            if (_cb.Text != value)
            {
                _cb.Text = value;
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _cb.TextChanged -= OnTextChanged;
            _cb.SelectedValueChanged -= OnTextChanged;
        }
    }

    /// <summary>
    /// <para/>
    /// Не используйте этот класс! Он находится в разработке
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ListBoxAdapter : ControlAdapter<int?>
    {
        private readonly ListBox _listBox;
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public ListBoxAdapter(ListBox listBox)
        {
            if (listBox == null)
            {
                throw new ArgumentNullException(nameof(listBox));
            }
            _listBox = listBox;
            _listBox.SelectedIndexChanged += OnSelectedIndexChanged;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            int selectedIndex = _listBox.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected; that is reported as null rather than
            // as an index.
            OnContentChanged(selectedIndex != -1 ? selectedIndex : (int?)null);
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(int? value)
        {
            // A null value maps to -1, which clears the selection.
            var idx = value.GetValueOrDefault(-1);
            if (idx != _listBox.SelectedIndex)
            {
                _listBox.SelectedIndex = idx;
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _listBox.SelectedIndexChanged -= OnSelectedIndexChanged;
        }
    }

    /// <summary>
    /// <para/>
    /// Не используйте этот класс! Он находится в разработке
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ListBoxTextAdapter : ControlAdapter<string>
    {
        private readonly ListBox _listBox;
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public ListBoxTextAdapter(ListBox listBox)
        {
            if (listBox == null)
            {
                throw new ArgumentNullException(nameof(listBox));
            }
            _listBox = listBox;
            _listBox.SelectedValueChanged += _listBox_SelectedValueChanged;
        }

        private void _listBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // An empty selection reports null; otherwise the item's ToString text is reported.
            OnContentChanged(_listBox.SelectedItem?.ToString());
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(string value)
        {
            // The current item is compared only as a string, so a selected item of another type
            // never counts as equal and the assignment always happens.
            if (value != _listBox.SelectedItem as string)
            {
                _listBox.SelectedItem = value;
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _listBox.SelectedValueChanged -= _listBox_SelectedValueChanged;
        }
    }
    /// <summary>
    /// Не используйте этот класс! Он находится в разработке
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class CheckBoxAdapter : ControlAdapter<bool>
    {
        private readonly CheckBox _box;
        /// <summary>
        /// When set, unchecking the box is not reported, so only a change to checked reaches the
        /// model.
        /// </summary>
        private readonly bool _ignoreUncheckedState;
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public CheckBoxAdapter(CheckBox box) : this(box, false) { }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public CheckBoxAdapter(CheckBox box, bool ignoreUncheckedState)
        {
            if (box == null)
            {
                throw new ArgumentNullException(nameof(box));
            }
            _ignoreUncheckedState = ignoreUncheckedState;
            _box = box;
            _box.CheckedChanged += OnCheckedChanged;
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            // With _ignoreUncheckedState the model only ever receives true from this handler.
            if (_ignoreUncheckedState && !_box.Checked)
            {
                return;
            }
            OnContentChanged(_box.Checked);
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(bool value)
        {
            if (_box.Checked != value)
            {
                _box.Checked = value;
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _box.CheckedChanged -= OnCheckedChanged;
        }
    }

    /// <summary>
    /// Не используйте этот класс! Он находится в разработке
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class CheckBoxStringAdapter : ControlAdapter<string>
    {
        private readonly CheckBox _box;
        private readonly bool _ignoreUncheckedState;
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public CheckBoxStringAdapter(CheckBox box) : this(box, false) { }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public CheckBoxStringAdapter(CheckBox box, bool ignoreUncheckedState)
        {
            if (box == null)
            {
                throw new ArgumentNullException(nameof(box));
            }
            _ignoreUncheckedState = ignoreUncheckedState;
            _box = box;
            _box.CheckedChanged += OnCheckedChanged;
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            if (_ignoreUncheckedState && !_box.Checked)
            {
                return;
            }
            // Reported as bool.ToString text, "True" or "False".
            OnContentChanged(_box.Checked.ToString());
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(string value)
        {
            // Text that bool.TryParse rejects, including null, leaves the box unchanged.
            if (bool.TryParse(value, out var bValue))
            {
                if (_box.Checked != bValue)
                {
                    _box.Checked = bValue;
                }
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _box.CheckedChanged -= OnCheckedChanged;
        }
    }

    /// <summary>
    /// Не используйте этот класс! Он находится в разработке
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class RadioButtonAdapter : ControlAdapter<bool>
    {
        private readonly RadioButton _button;
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public RadioButtonAdapter(RadioButton button)
        {
            if (button == null)
            {
                throw new ArgumentNullException(nameof(button));
            }
            _button = button;
            _button.CheckedChanged += OnCheckedChanged;
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(bool value)
        {
            if (_button.Checked != value)
            {
                _button.Checked = value;
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _button.CheckedChanged -= OnCheckedChanged;
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            OnContentChanged(_button.Checked);
        }
    }


    /// <summary>
    /// Не используйте этот класс! Он находится в разработке
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ToolStripButtonAdapter<T> : ControlAdapter<T>
    {
        private readonly ToolStripButton _button;
        private readonly Func<ToolStripButton, T> _getValue;
        private readonly Action<T> _setValue;

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public ToolStripButtonAdapter(ToolStripButton button, Func<ToolStripButton, T> getValue, Action<T> setValue)
        {
            // Neither delegate nor the button is checked for null here; the button is used right
            // away.
            _getValue = getValue;
            _setValue = setValue;
            _button = button;
            _button.Click += OnBtnClick;
        }

        /// <summary>
        /// Only a click reports a value, read from the button through the supplied getter.
        /// </summary>
        private void OnBtnClick(object sender, EventArgs e)
        {
            OnContentChanged(_getValue(_button));
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(T value)
        {
            // Pushing a model value to the button is left entirely to the supplied setter, with no
            // equality check.
            _setValue(value);
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _button.Click -= OnBtnClick;
        }
    }


    /// <summary>
    /// Not for public usage. The class is under development and not released, breaking changes are possible without any tips
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RadioAdapter : ControlAdapter<object>
    {
        private readonly RadioButton _rb;
        private readonly object _checkedValue;
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public RadioAdapter(RadioButton rb, object checkedValue)
        {
            if (rb == null)
            {
                throw new ArgumentNullException(nameof(rb));
            }
            _rb = rb;
            _checkedValue = checkedValue;
            rb.CheckedChanged += CbOnCheckedChanged;
        }

        private void CbOnCheckedChanged(object sender, EventArgs args)
        {
            // Only the button being checked reports; the button losing its check stays silent so
            // the newly checked button in the group supplies the value.
            if (_rb.Checked)
            {
                OnContentChanged(_checkedValue);
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(object value)
        {
            // Any value other than _checkedValue unchecks this button.
            var check = object.Equals(value, _checkedValue);
            if (_rb.Checked != check)
            {
                _rb.Checked = check;
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _rb.CheckedChanged -= CbOnCheckedChanged;
        }
    }

    /// <summary>
    /// Not for public usage. The class is under development and not released, breaking changes are possible without any tips
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RadioAdapterBool : ControlAdapter<bool>
    {
        private readonly RadioButton _rb;
        private readonly bool _checkedValue;
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public RadioAdapterBool(RadioButton rb, bool checkedValue)
        {
            if (rb == null)
            {
                throw new ArgumentNullException(nameof(rb));
            }
            _rb = rb;
            _checkedValue = checkedValue;
            rb.CheckedChanged += CbOnCheckedChanged;
        }

        private void CbOnCheckedChanged(object sender, EventArgs args)
        {
            if (_rb.Checked)
            {
                OnContentChanged(_checkedValue);
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(bool value)
        {
            var check = object.Equals(value, _checkedValue);
            if (_rb.Checked != check)
            {
                _rb.Checked = check;
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _rb.CheckedChanged -= CbOnCheckedChanged;
        }
    }

    /// <summary>
    /// Not for public usage. The class is under development and not released, breaking changes are possible without any tips
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RadioConditionAdapter<T> : ControlAdapter<T>
    {
        private readonly RadioButton _rb;
        private readonly Func<T, bool> _checkedConverter;
        private readonly Func<bool, T> _convertToValue;
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public RadioConditionAdapter(RadioButton rb, Func<T, bool> checkedConverter, Func<bool, T> convertToValue)
        {
            _rb = rb ?? throw new ArgumentNullException(nameof(rb));
            _checkedConverter = checkedConverter ?? throw new ArgumentNullException(nameof(checkedConverter));
            _convertToValue = convertToValue ?? throw new ArgumentNullException(nameof(convertToValue));
            rb.CheckedChanged += CbOnCheckedChanged;
        }

        private void CbOnCheckedChanged(object sender, EventArgs args)
        {
            // Unchecking is not reported; another button in the group reports the new value.
            if (!_rb.Checked)
            {
                return;
            }
            // Since Checked is true here, the converter is always called with true.
            var val = _convertToValue(_rb.Checked);
            OnContentChanged(val);
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(T value)
        {
            var check = _checkedConverter(value);
            if (_rb.Checked == check)
            {
                return;
            }
            _rb.Checked = check;
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _rb.CheckedChanged -= CbOnCheckedChanged;
        }
    }

    /// <summary>
    /// Not for public usage. The class is under development and not released, breaking changes are possible without any tips
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DateTimePickerAdapter : ControlAdapter<object>
    {
        private readonly DateTimePicker _control;
        /// <summary>
        /// Shown in the picker when the model value is null or is not a DateTime.
        /// </summary>
        private readonly DateTime _nullValueSubstiute;
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public DateTimePickerAdapter(DateTimePicker control, DateTime nullValue)
        {
            _control = control;
            _nullValueSubstiute = nullValue;
            _control.ValueChanged += ValueChangedHandler;
        }

        private void ValueChangedHandler(object a, object __)
        {
            OnContentChanged(_control.Value);
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(object value)
        {
            try
            {
                // A null value and a non-DateTime value both fall back to _nullValueSubstiute; a
                // value outside the picker's range is not caught here.
                _control.Value = value == null ? _nullValueSubstiute : (DateTime)value;
            }
            catch (InvalidCastException)
            {
                _control.Value = _nullValueSubstiute;
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _control.ValueChanged -= ValueChangedHandler;
        }
    }

    /// <summary>
    /// Не используйте этот класс! Он находится в разработке
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ComboBoxValueAdapter<T> : ControlAdapter<T>
    {
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public ComboBoxValueAdapter(ComboBox cb)
        {
            _cb = cb;
            _cb.SelectedValueChanged += ValueChanged;

        }

        private void ValueChanged(object a, EventArgs __)
        {
            // The selected item is cast directly to T, so the list items must be of type T. Mono's combo box clears
            // its selection (raising this event) when it is set to an item it does not hold, where .NET keeps it:
            // no value of a value type T is taken from that.
            if (_cb.SelectedItem == null && default(T) != null)
                return;
            OnContentChanged((T)_cb.SelectedItem);
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(T val)
        {
            // An item the list does not hold is not set: .NET's combo box ignores it, Mono's clears its selection and
            // the cleared selection would come back to the model (null for a string).
            if (!Equals(val, _cb.SelectedItem) && (val == null || _cb.Items.Contains(val)))
            {
                _cb.SelectedItem = val;
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _cb.SelectedValueChanged -= ValueChanged;
        }

        private readonly ComboBox _cb;
    }

    /// <summary>
    /// Не используйте этот класс! Он находится в разработке
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ComboBoxConverterAdapter<T> : ControlAdapter<T>
    {
        private readonly ComboBox _comboBox;
        private readonly Func<T, object> _converterToItem;
        /// <summary>
        /// The flag returned with the converted value lets the converter veto a report, for items
        /// that map to no model value.
        /// </summary>
        private readonly Func<object, (T value, bool ignoreValue)> _converterFromItem;
        private readonly Func<object, T, bool> _equals;
        private readonly DisposablesCollection _disposables = new DisposablesCollection();

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public ComboBoxConverterAdapter(ComboBox comboBox, Func<T, object> converterToItem, Func<object, (T value, bool ignoreValue)> converterFromItem, Func<object, T, bool> equals) : this(comboBox, converterToItem, converterFromItem)
        {
            _equals = equals ?? throw new ArgumentNullException(nameof(equals));
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public ComboBoxConverterAdapter(ComboBox comboBox, Func<T, object> converterToItem, Func<object, (T value, bool ignoreValue)> converterFromItem)
        {
            if (comboBox == null)
            {
                throw new ArgumentNullException(nameof(comboBox));
            }
            _comboBox = comboBox;
            _converterToItem = converterToItem == null ? throw new ArgumentNullException(nameof(converterToItem)) : converterToItem;
            _converterFromItem = converterFromItem ?? throw new ArgumentNullException(nameof(converterFromItem));

            _disposables.Add(() =>
            {
                _comboBox.SelectedValueChanged -= OnSelectionChanged;
            });

            _comboBox.SelectedValueChanged += OnSelectionChanged;

        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // A cleared selection is not reported, so the model keeps its last value.
            if (_comboBox.SelectedItem == null)
            {
                return;
            }

            var (value, ignoreValue) = _converterFromItem(_comboBox.SelectedItem);
            if (ignoreValue)
            {
                return;
            }

            OnContentChanged(value);
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose() => _disposables.Dispose();

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(T value)
        {
            var itemValue = _converterToItem(value);
            bool eq = false;
            // With a custom comparer the selected item is compared with the model value itself;
            // otherwise with the item built by _converterToItem.
            if (_equals != null)
            {
                eq = _equals(_comboBox.SelectedItem, value);
            }
            else
            {
                eq = Equals(_comboBox.SelectedItem, itemValue);
            }
            if (!eq)
            {
                _comboBox.SelectedItem = itemValue;
            }
        }
    }

    internal class ComboBoxSelectedValueAdapter<T> : ControlAdapter<T>
    {
        public ComboBoxSelectedValueAdapter(ComboBox cb)
        {
            _cb = cb;
            _cb.SelectedValueChanged += ValueChanged;

        }

        private void ValueChanged(object a, EventArgs __)
        {
            // A null SelectedValue is reported as default(T).
            OnContentChanged((T)(_cb.SelectedValue ?? default(T)));
        }

        protected override void SetValueImpl(T val)
        {
            // The check compares with SelectedItem while the assignment sets SelectedValue.
            if (!Equals(val, _cb.SelectedItem))
            {
                _cb.SelectedValue = val;
            }
        }

        public override void Dispose()
        {
            _cb.SelectedValueChanged -= ValueChanged;
        }

        private readonly ComboBox _cb;
    }

    internal class NumericUpDownAdapter : ControlAdapter<decimal>
    {
        public NumericUpDownAdapter(NumericUpDown cb)
        {
            _cb = cb;
            _cb.ValueChanged += ValueChanged;
        }

        private void ValueChanged(object a, EventArgs __)
        {
            OnContentChanged(_cb.Value);
        }

        protected override void SetValueImpl(decimal val)
        {
            // Assigning a value outside Minimum..Maximum throws ArgumentOutOfRangeException; it is
            // swallowed and the control keeps its current value.
            try
            {
                if (val != _cb.Value)
                {
                    _cb.Value = val;
                }
            }
            catch(ArgumentOutOfRangeException) { }
        }


        public override void Dispose()
        {
            _cb.ValueChanged -= ValueChanged;
        }

        private readonly NumericUpDown _cb;
    }

    /// <summary>
    /// Not for public usage. The class is under development and not released, breaking changes are possible without any tips
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SplitContainerAdapter : ControlAdapter<int>
    {
        private readonly SplitContainer _splitContainer;

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public SplitContainerAdapter(SplitContainer splitContainer)
        {
            _splitContainer = splitContainer;
            _splitContainer.SplitterMoved += SplitContainer_SplitterMoved;
        }

        /// <summary>
        /// Reports only when the splitter has been moved, not on every drag step.
        /// </summary>
        private void SplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            OnContentChanged(_splitContainer.SplitterDistance);
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(int value)
        {
            // No equality check or range guard: a distance the container rejects throws to the
            // caller.
            _splitContainer.SplitterDistance = value;
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _splitContainer.SplitterMoved -= SplitContainer_SplitterMoved;
        }
    }

    /// <summary>
    /// Не используйте этот класс! Он находится в разработке
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class DateTimeTabControlAdapter : ControlAdapter<bool>
    {
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public const int SpecificDatePageIndex = 0;
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public const int RelativeDatePageIndex = 1;
        private readonly TabControl _tabControl;
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public DateTimeTabControlAdapter(TabControl tabControl)
        {
            if (tabControl == null)
            {
                throw new ArgumentNullException(nameof(tabControl));
            }
            _tabControl = tabControl;
            _tabControl.SelectedIndexChanged += TabControlOnSelectedIndexChanged;
        }

        private void TabControlOnSelectedIndexChanged(object sender, EventArgs args)
        {
            // Any index other than 1, including -1 when no page is selected, is reported as false.
            var current = _tabControl.SelectedIndex == RelativeDatePageIndex;
            OnContentChanged(current);
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(bool value)
        {
            int newIndex = value ? RelativeDatePageIndex : SpecificDatePageIndex;
            if (object.Equals(_tabControl.SelectedIndex, newIndex))
            {
                return;
            }
            _tabControl.SelectedIndex = newIndex;
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            _tabControl.SelectedIndexChanged -= TabControlOnSelectedIndexChanged;
        }
    }

    /// <summary>
    /// Not for public usage. The class is under development and not released, breaking changes are possible without any tips
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ContentChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public ContentChangedEventArgs(T value)
        {
            Value = value;
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public T Value { get; private set; }
    }

    /// <summary>
    /// Not for public usage. The class is under development and not released, breaking changes are possible without any tips
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ControlsBindExtensions
    {
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public static IDisposable TwoWayBind<TModel>(this TModel model, RadioButton ctrl, System.Linq.Expressions.Expression<Func<TModel, bool>> propertyGetter, Action<TModel, bool> propertySetter, bool checkedValue) where TModel : INotifyPropertyChanged
        {
            // Each overload builds the matching adapter and passes it to the shared TwoWayBind;
            // the returned IDisposable ends the binding.
            return ctrl.TwoWayBind(model, propertyGetter, propertySetter, new RadioAdapterBool(ctrl, checkedValue));
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public static IDisposable TwoWayBind<TModel>(this TModel model, TextBox ctrl, System.Linq.Expressions.Expression<Func<TModel, string>> propertyGetter, Action<TModel, string> propertySetter) where TModel : INotifyPropertyChanged
        {
            return ctrl.TwoWayBind(model, propertyGetter, propertySetter, new TextBoxAdapter(ctrl));
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public static IDisposable TwoWayBind<TModel>(this TModel model, TextBox ctrl, System.Linq.Expressions.Expression<Func<TModel, string>> propertyGetter) where TModel : INotifyPropertyChanged
        {
            // The setter is derived from the getter expression, so the expression must describe a
            // settable property.
            var setter = propertyGetter.ConvertToSetter<TModel, string>();
            return ctrl.TwoWayBind(model, propertyGetter, setter, new TextBoxAdapter(ctrl));
        }

        /// <summary>
        /// Not for public usage. The class is under development and not released, breaking changes are possible without any tips
        /// </summary>
        public static IDisposable LazyTwoWayBind<TModel>(this TModel model, TextBox ctrl, System.Linq.Expressions.Expression<Func<TModel, string>> propertyGetter, Action<TModel, string> propertySetter, TimeSpan? delay = null) where TModel : INotifyPropertyChanged
        {
            // A null delay uses the adapter's default of 500 ms.
            var adapter = delay == null ? new LazyTextBoxAdapter(ctrl) :
                                          new LazyTextBoxAdapter(ctrl, delay.Value);
            return ctrl.TwoWayBind(model, propertyGetter, propertySetter, adapter);
        }
    }

    /// <summary>
    /// Не используйте этот класс! Он находится в разработке
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "<Ожидание>")]
    public sealed class RadioButtonsContainerAdapter<T> : ControlAdapter<T> where T : Enum
    {
        private readonly Dictionary<T, RadioButton> _buttons;
        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public RadioButtonsContainerAdapter(Control container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            // Example: with three radio buttons, enum values 0, 1 and 2 are mapped in Controls
            // order; enum members with other numbers match no button.
            _buttons = container.Controls.OfType<RadioButton>().Select((button, index) => (button, index)).ToDictionary(value => (T)Enum.ToObject(typeof(T), value.index), value => value.button);

            foreach (var val in _buttons)
            {
                // The enum value is stored in Tag so the handler can read it back; this overwrites
                // any existing Tag.
                val.Value.Tag = val.Key;
                val.Value.CheckedChanged += OnCheckedChanged;
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        public override void Dispose()
        {
            foreach (var val in _buttons.Values)
            {
                val.CheckedChanged -= OnCheckedChanged;
            }
        }

        /// <summary>
        /// <para/>
        /// Не используйте этот класс! Он находится в разработке
        /// </summary>
        protected override void SetValueImpl(T value)
        {
            // A value with no matching button is ignored and the current check stays.
            if (_buttons.TryGetValue(value, out var button))
            {
                if (!button.Checked)
                {
                    // Only checking is done here; unchecking the other buttons is left to the
                    // radio group's own behaviour.
                    button.Checked = true;
                }
            }
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            if (sender is RadioButton button)
            {
                // Only the newly checked button reports, so each change in the group reports once.
                if (button.Checked)
                {
                    OnContentChanged((T)button.Tag);
                }
            }
        }
    }
}
