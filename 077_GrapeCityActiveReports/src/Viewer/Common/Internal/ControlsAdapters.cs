/*
 * Wraps Windows Forms controls as adapters that each expose one typed value. Each adapter
 * subscribes to a control event, usually in its constructor, turns the control's state into a
 * value passed to OnContentChanged, and writes incoming values back in SetValueImpl. Most adapters
 * write only when the value differs, so the control does not raise a change event for nothing.
 * Dispose detaches the handlers so the control stops reporting. ControlsBindExtensions builds an
 * adapter and passes it, with a model property getter and setter, to BindingExtensions.TwoWayBind,
 * returning its IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Win.Tools;
using GrapeCity.ActiveReports.Win.Viewer.Toolbar;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
  /// <summary>
  /// Reports the text box contents through a LazyAction built with the given delay, not directly
  /// from each event. Leave always triggers a report. TextChanged triggers one too unless the
  /// constructor is told not to subscribe.
  /// </summary>
  internal sealed class LazyTextBoxAdapter : ControlAdapter<string>
  {
    private readonly LazyAction _lazyUpdater;
    private readonly TextBox _textBox;
    private readonly DisposablesCollection _disposables = new DisposablesCollection();
    /// <summary>
    /// Set by Dispose and read inside the deferred callback and again inside the Invoke delegate,
    /// so it is volatile to make the write visible to whichever thread runs those checks.
    /// </summary>
    private volatile bool _disposed;
    /// <summary>
    /// Used by the one-argument constructor and by LazyTwoWayBind when no delay is given.
    /// </summary>
    private static readonly TimeSpan DefaultDelay = TimeSpan.FromMilliseconds(500);

    public LazyTextBoxAdapter(TextBox textBox)
      : this(textBox, true, DefaultDelay)
    {
    }

    public LazyTextBoxAdapter(TextBox textBox, TimeSpan delay)
      : this(textBox, true, delay)
    {
    }

    /// <summary>
    /// Each event subscription is paired with an unsubscribe action in _disposables, so Dispose
    /// detaches exactly the handlers that were attached. With subscribeToTextChange false, leaving
    /// the field is the only trigger.
    /// </summary>
    public LazyTextBoxAdapter(TextBox textBox, bool subscribeToTextChange, TimeSpan delay)
    {
      if (textBox == null)
      {
        throw new ArgumentNullException(nameof(textBox));
      }

      _textBox = textBox;
      _lazyUpdater = new LazyAction(delay);
      _disposables.Add(() =>
      {
        _textBox.Leave -= OnTextChanged;
      });
      _textBox.Leave += OnTextChanged;

      if (subscribeToTextChange)
      {
        _textBox.TextChanged += OnTextChanged;

        _disposables.Add(() =>
        {
          _textBox.TextChanged -= OnTextChanged;
        });
      }
    }

    /// <summary>
    /// Both TextChanged and Leave route here, so typing followed by tabbing out both go through the
    /// same _lazyUpdater.
    /// </summary>
    private void OnTextChanged(object sender, EventArgs e)
    {
      _lazyUpdater.Execute(() =>
      {
        // Invoke needs a created window handle, so a box without a handle, or one already
        // disposed, is skipped rather than marshalled to.
        if (_disposed || _textBox.IsDisposed || !_textBox.IsHandleCreated)
          return;
        // ObjectDisposedException and InvalidOperationException can come from Invoke when the
        // control is torn down during the call; they are swallowed and that update is dropped.
        try
        {
          // Invoke runs the delegate on the thread that owns the text box handle and waits for it,
          // so Text is read and OnContentChanged is raised on the UI thread.
          _textBox.Invoke((Action)(() =>
          {
            // Checked again because the adapter or the box may have been disposed between the
            // outer check and the marshalled call.
            if (!_disposed && !_textBox.IsDisposed)
              OnContentChanged(_textBox.Text);
          }));
        }
        catch (ObjectDisposedException)
        {
        }
        catch (InvalidOperationException)
        {
        }
      });
    }

    /// <summary>
    /// Assigning identical text would raise TextChanged and schedule another deferred report, so
    /// the assignment happens only when the text differs.
    /// </summary>
    protected override void SetValueImpl(string value)
    {
      if (_textBox.Text != value)
        _textBox.Text = value;
    }

    /// <summary>
    /// The flag is set before the handlers are detached, so a deferred callback that runs later
    /// returns without reporting.
    /// </summary>
    public override void Dispose()
    {
      _disposed = true;
      _disposables.Dispose();
    }
  }

  /// <summary>
  /// Reports Text on both TextChanged and SelectedValueChanged, so one selection in the list can
  /// report the same text twice.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class ComboBoxTextAdapter : ControlAdapter<string>
  {
    private readonly ComboBox _cb;

    public ComboBoxTextAdapter(ComboBox textBox)
    {
      if (textBox == null)
      {
        throw new ArgumentNullException(nameof(textBox));
      }
      _cb = textBox;
      _cb.TextChanged += OnTextChanged;
      _cb.SelectedValueChanged += OnTextChanged;
    }

    private void OnTextChanged(object sender, EventArgs e) => OnContentChanged(_cb.Text);

    protected override void SetValueImpl(string value)
    {
      if (_cb.Text != value)
        _cb.Text = value;
    }

    public override void Dispose()
    {
      _cb.TextChanged -= OnTextChanged;
      _cb.SelectedValueChanged -= OnTextChanged;
    }
  }

  /// <summary>
  /// Maps the combo box's displayed text to a member of enum T, either directly by name or through
  /// the DisplayMember and ValueMember properties of the list items.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class ComboBoxAdapter<T> : ControlAdapter<T> where T : Enum
  {
    private readonly ComboBox _cb;

    public ComboBoxAdapter(ComboBox cb)
    {
      if (cb == null)
      {
        throw new ArgumentNullException(nameof(cb));
      }
      _cb = cb;
      _cb.SelectedValueChanged += ValueChanged;
    }

    private void ValueChanged(object a, EventArgs __)
    {
      // Any failure here, whether from reflection, Enum.Parse or the cast, is swallowed, and the
      // change is simply not reported.
      try
      {
        // DisplayMember and ValueMember are read by reflection; the ?. chain yields null when the
        // property or its value is missing.
        var displayMemberName = _cb.GetType().GetProperty("DisplayMember")?.GetValue(_cb)?.ToString();
        var valueMemberName = _cb.GetType().GetProperty("ValueMember")?.GetValue(_cb)?.ToString();
        // Without a ValueMember, the text itself must be a member name: text "Left" reports
        // T.Left. Text that is not a name makes Enum.Parse throw, so nothing is reported.
        if (string.IsNullOrEmpty(valueMemberName))
        {
          OnContentChanged((T)Enum.Parse(typeof(T), _cb.Text));
        }
        else
        {
          if (_cb.Items != null)
          {
            // With a ValueMember, each item whose display property text equals the box text has
            // its value property parsed as T and reported. Two items with the same display text
            // therefore report twice.
            foreach (var item in _cb.Items)
            {
              var itemDisplayValue = item.GetType().GetProperty(displayMemberName)?.GetValue(item)?.ToString();
              if (itemDisplayValue != null && itemDisplayValue == _cb.Text)
              {
                var itemValue = item.GetType().GetProperty(valueMemberName)?.GetValue(item)?.ToString();
                OnContentChanged((T)Enum.Parse(typeof(T), itemValue));
              }
            }
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Reverse of ValueChanged: finds the text to show for an enum value.
    /// </summary>
    protected override void SetValueImpl(T value)
    {
      var displayMemberName = _cb.GetType().GetProperty("DisplayMember")?.GetValue(_cb)?.ToString();
      var valueMemberName = _cb.GetType().GetProperty("ValueMember")?.GetValue(_cb)?.ToString();
      // Without a ValueMember, the enum's name is written straight into Text.
      if (string.IsNullOrEmpty(valueMemberName))
      {
        if (_cb.Text != value?.ToString())
        {
          _cb.Text = value.ToString();
        }
      }

      // Items whose value property's string equals value.ToString() have their display text shown.
      // If several match, the last one's text remains.
      if (_cb.Items != null)
      {
        foreach (var item in _cb.Items)
        {
          var itemValue = item.GetType().GetProperty(valueMemberName)?.GetValue(item)?.ToString();
          if (itemValue == value?.ToString())
          {
            var itemText = item.GetType().GetProperty(displayMemberName)?.GetValue(item)?.ToString();
            _cb.Text = itemText;
          }
        }
      }
    }

    public override void Dispose() => _cb.SelectedValueChanged -= ValueChanged;
  }

  /// <summary>
  /// Maps the selected index to int?, with -1 (no selection) mapped to and from null. Selecting the
  /// third item reports 2, and setting null assigns -1 to clear the selection.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class ListBoxAdapter : ControlAdapter<int?>
  {
    private readonly ListBox _listBox;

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
      var index = _listBox.SelectedIndex;
      OnContentChanged(index != -1 ? (int?)index : null);
    }

    protected override void SetValueImpl(int? value)
    {
      var index = value ?? -1;
      if (index != _listBox.SelectedIndex)
        _listBox.SelectedIndex = index;
    }

    public override void Dispose() => _listBox.SelectedIndexChanged -= OnSelectedIndexChanged;
  }

  /// <summary>
  /// Reports the selected item's ToString(), or null when nothing is selected.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class ListBoxTextAdapter : ControlAdapter<string>
  {
    private readonly ListBox _listBox;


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
      OnContentChanged(_listBox.SelectedItem?.ToString());
    }

    protected override void SetValueImpl(string value)
    {
      if ((object)value != _listBox.SelectedItem)
        _listBox.SelectedItem = value;
    }

    public override void Dispose() => _listBox.SelectedValueChanged -= _listBox_SelectedValueChanged;
  }

  /// <summary>
  /// With ignoreUncheckedState true, only changes to checked are reported. Unchecking the box
  /// leaves the last reported true in place.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class CheckBoxAdapter : ControlAdapter<bool>
  {
    private readonly CheckBox _box;
    private readonly bool _ignoreUncheckedState;

    public CheckBoxAdapter(CheckBox box) : this(box, false)
    { }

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
      // Unchecking is dropped here when the flag is set.
      if (_ignoreUncheckedState && !_box.Checked)
      {
        return;
      }

      OnContentChanged(_box.Checked);
    }

    protected override void SetValueImpl(bool value)
    {
      if (_box.Checked != value)
        _box.Checked = value;
    }

    public override void Dispose() => _box.CheckedChanged -= OnCheckedChanged;
  }

  /// <summary>
  /// Same as CheckBoxAdapter but carries the state as text; bool.ToString gives "True" or "False".
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class CheckBoxStringAdapter : ControlAdapter<string>
  {
    private readonly CheckBox _box;
    private readonly bool _ignoreUncheckedState;

    public CheckBoxStringAdapter(CheckBox box) : this(box, false)
    { }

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

      OnContentChanged(_box.Checked.ToString());
    }

    protected override void SetValueImpl(string value)
    {
      // bool.TryParse ignores case, so "true" works. Null or other text such as "yes" fails to
      // parse and leaves the box unchanged.
      if (bool.TryParse(value, out var boolValue) && _box.Checked != boolValue)
        _box.Checked = boolValue;
    }

    public override void Dispose() => _box.CheckedChanged -= OnCheckedChanged;
  }

  /// <summary>
  /// Reports both states, so moving the selection inside a group reports false from one button and
  /// true from the one now checked.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class RadioButtonAdapter : ControlAdapter<bool>
  {
    private readonly RadioButton _button;

    public RadioButtonAdapter(RadioButton button)
    {
      if (button == null)
      {
        throw new ArgumentNullException(nameof(button));
      }
      _button = button;
      _button.CheckedChanged += OnCheckedChanged;
    }

    protected override void SetValueImpl(bool value)
    {
      if (_button.Checked != value)
        _button.Checked = value;
    }

    public override void Dispose() => _button.CheckedChanged -= OnCheckedChanged;

    private void OnCheckedChanged(object sender, EventArgs e)
    {
      OnContentChanged(_button.Checked);
    }
  }

  /// <summary>
  /// Each click reports whatever the caller's getValue reads from the button. Writing is left
  /// wholly to setValue, which receives only the value.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class ToolStripButtonAdapter<T> : ControlAdapter<T>
  {
    private readonly ToolStripButton _button;
    private readonly Func<ToolStripButton, T> _getValue;
    private readonly Action<T> _setValue;

    public ToolStripButtonAdapter(ToolStripButton button, Func<ToolStripButton, T> getValue, Action<T> setValue)
    {
      _getValue = getValue;
      _setValue = setValue;
      _button = button;
      _button.Click += OnBtnClick;
    }

    private void OnBtnClick(object sender, EventArgs e)
    {
      OnContentChanged(_getValue(_button));
    }

    protected override void SetValueImpl(T value)
    {
      _setValue(value);
    }

    public override void Dispose() => _button.Click -= OnBtnClick;
  }

  /// <summary>
  /// Ties one radio button to one value of a model property. Several adapters with distinct
  /// checkedValue objects on buttons of one group act as a selector. Only checking reports, because
  /// the newly checked button reports its own value.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class RadioAdapter : ControlAdapter<object>
  {
    private readonly RadioButton _rb;
    private readonly object _checkedValue;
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
      if (_rb.Checked)
      {
        OnContentChanged(_checkedValue);
      }
    }

    protected override void SetValueImpl(object value)
    {
      // object.Equals compares boxed values by value and treats two nulls as equal. With
      // checkedValue 2 (a boxed int), an incoming 2 checks the button and any other value unchecks
      // it.
      var bValue = object.Equals(value, _checkedValue);
      if (_rb.Checked != bValue)
        _rb.Checked = bValue;
    }

    public override void Dispose() => _rb.CheckedChanged -= CbOnCheckedChanged;
  }

  /// <summary>
  /// Bool version of RadioAdapter, used by the RadioButton overload of TwoWayBind. A "Yes" button
  /// with true and a "No" button with false cover one flag: model false checks No and unchecks Yes.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class RadioAdapterBool : ControlAdapter<bool>
  {
    private readonly RadioButton _rb;
    private readonly bool _checkedValue;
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

    protected override void SetValueImpl(bool value)
    {
      var bValue = object.Equals(value, _checkedValue);
      if (_rb.Checked != bValue)
        _rb.Checked = bValue;
    }

    public override void Dispose() => _rb.CheckedChanged -= CbOnCheckedChanged;
  }

  /// <summary>
  /// Uses caller-supplied converters in both directions: checkedConverter decides from a model
  /// value whether this button is checked, and convertToValue builds the value reported when it
  /// becomes checked.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class RadioConditionAdapter<T> : ControlAdapter<T>
  {
    private readonly RadioButton _rb;
    private readonly Func<T, bool> _checkedConverter;
    private readonly Func<bool, T> _convertToValue;

    public RadioConditionAdapter(RadioButton rb, Func<T, bool> checkedConverter, Func<bool, T> convertToValue)
    {
      _rb = rb ?? throw new ArgumentNullException(nameof(rb));
      _checkedConverter = checkedConverter ?? throw new ArgumentNullException(nameof(checkedConverter));
      _convertToValue = convertToValue ?? throw new ArgumentNullException(nameof(convertToValue));
      rb.CheckedChanged += CbOnCheckedChanged;
    }

    private void CbOnCheckedChanged(object sender, EventArgs args)
    {
      if (!_rb.Checked)
        return;

      // The guard above means _rb.Checked is true here, so convertToValue is only ever called with
      // true.
      var value = _convertToValue(_rb.Checked);
      OnContentChanged(value);
    }

    protected override void SetValueImpl(T value)
    {
      var checkedValue = _checkedConverter(value);
      if (_rb.Checked == checkedValue)
        return;

      _rb.Checked = checkedValue;
    }

    public override void Dispose() => _rb.CheckedChanged -= CbOnCheckedChanged;
  }

  /// <summary>
  /// Uses object so that a model can hold null. The picker itself always has a date, so null and
  /// unusable values are shown as the substitute date.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DateTimePickerAdapter : ControlAdapter<object>
  {
    private readonly DateTimePicker _control;
    private readonly DateTime _nullValueSubstiute;
    public DateTimePickerAdapter(DateTimePicker control, DateTime nullValue)
    {
      _control = control;
      _nullValueSubstiute = nullValue;
      _control.ValueChanged += ValueChangedHandler;
    }

    /// <summary>
    /// The second parameter is object rather than EventArgs; method group conversion still accepts
    /// this for the EventHandler delegate.
    /// </summary>
    private void ValueChangedHandler(object a, object __)
    {
      OnContentChanged(_control.Value);
    }

    protected override void SetValueImpl(object value)
    {
      try
      {
        // Null is shown as the substitute. A value that is not a DateTime, such as a string, fails
        // the unboxing cast and falls to the catch, which also shows the substitute.
        _control.Value = value == null ? _nullValueSubstiute : (DateTime)value;
      }
      catch (InvalidCastException)
      {
        _control.Value = _nullValueSubstiute;
      }
    }

    public override void Dispose() => _control.ValueChanged -= ValueChangedHandler;
  }

  /// <summary>
  /// Uses the selected list item itself as the value of type T.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class ComboBoxValueAdapter<T> : ControlAdapter<T>
  {
    private readonly ComboBox _cb;

    public ComboBoxValueAdapter(ComboBox cb)
    {
      _cb = cb;
      _cb.SelectedValueChanged += ValueChanged;
    }

    private void ValueChanged(object a, EventArgs __)
    {
      // The cast throws if SelectedItem is not a T. When a value type T has no selection, nothing
      // is reported.
      if (_cb.SelectedItem == null && default(T) != null)
        return;
      OnContentChanged((T)_cb.SelectedItem);
    }

    protected override void SetValueImpl(T val)
    {
      // Equals compares values rather than references, so an equal value already selected is not
      // assigned again.
      if (!Equals(val, _cb.SelectedItem))
        _cb.SelectedItem = val;
    }

    public override void Dispose() => _cb.SelectedValueChanged -= ValueChanged;
  }

  /// <summary>
  /// Uses SelectedValue, the ValueMember of the selected item, as the value of type T.
  /// </summary>
  internal class ComboBoxObjectValueAdapter<T> : ControlAdapter<T>
  {
    private readonly ComboBox _cb;

    public ComboBoxObjectValueAdapter(ComboBox cb)
    {
      _cb = cb;
      _cb.SelectedValueChanged += ValueChanged;
    }

    private void ValueChanged(object a, EventArgs __)
    {
      // A null SelectedValue is replaced by default(T): 0 boxed for int, null for reference types.
      OnContentChanged((T)(_cb.SelectedValue ?? default(T)));
    }

    protected override void SetValueImpl(T val)
    {
      if (!Equals(val, _cb.SelectedItem))
        _cb.SelectedValue = val;
    }

    public override void Dispose() => _cb.SelectedValueChanged -= ValueChanged;
  }

  /// <summary>
  /// Binds a NumericUpDown's decimal Value.
  /// </summary>
  internal class NudValueAdapter : ControlAdapter<decimal>
  {
    private readonly NumericUpDown _cb;

    public NudValueAdapter(NumericUpDown cb)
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
      // The Value setter throws ArgumentOutOfRangeException outside Minimum..Maximum. That is
      // caught, so with Maximum 100 an incoming 150 leaves the control at its previous value.
      try
      {
        if (val != _cb.Value)
          _cb.Value = val;
      }
      catch (ArgumentOutOfRangeException)
      {
        return;
      }
    }

    public override void Dispose() => _cb.ValueChanged -= ValueChanged;
  }

  /// <summary>
  /// Reports the splitter position after each SplitterMoved.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class SplitContainerAdapter : ControlAdapter<int>
  {
    private readonly SplitContainer _splitContainer;

    public SplitContainerAdapter(SplitContainer splitContainer)
    {
      _splitContainer = splitContainer;
      _splitContainer.SplitterMoved += SplitContainer_SplitterMoved;
    }

    private void SplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
    {
      OnContentChanged(_splitContainer.SplitterDistance);
    }
    protected override void SetValueImpl(int value)
    {
      // Assigned without comparing first, so every incoming value is written.
      _splitContainer.SplitterDistance = value;
    }

    public override void Dispose() => _splitContainer.SplitterMoved -= SplitContainer_SplitterMoved;
  }

  /// <summary>
  /// Maps a tab control to a bool: page index 1 means true and page index 0 means false. Any other
  /// selected index, such as 2, also reports false.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class DateTimeTabControlAdapter : ControlAdapter<bool>
  {
    public const int SpecificDatePageIndex = 0;
    public const int RelativeDatePageIndex = 1;

    private readonly TabControl _tabControl;

    /// <summary>
    /// Создает экземпляр <see cref="DateTimeTabControlAdapter"/> для указанного <see cref="TabControl"/>.
    /// </summary>
    /// <param name="tabControl"><see cref="TabControl"/>, к котором нужно обеспечить 2-стороннее связывание с моделью.</param>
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
      var isRelative = (_tabControl.SelectedIndex == DateTimeTabControlAdapter.RelativeDatePageIndex);
      OnContentChanged(isRelative);
    }

    protected override void SetValueImpl(bool value)
    {
      var selectedIndex = value ? DateTimeTabControlAdapter.RelativeDatePageIndex : DateTimeTabControlAdapter.SpecificDatePageIndex;
      // Returns early when the page is already selected, so SelectedIndexChanged is not raised
      // again.
      if (object.Equals(_tabControl.SelectedIndex, selectedIndex))
        return;

      _tabControl.SelectedIndex = selectedIndex;
    }

    public override void Dispose() => _tabControl.SelectedIndexChanged -= TabControlOnSelectedIndexChanged;

  }

  /// <summary>
  /// Содержит информацию об изменении состояния элемента управления.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class ContentChangedEventArgs<T> : EventArgs
  {
    /// <summary>
    /// Создает экземпляр <see cref="ContentChangedEventArgs{T}"/> с указанным значением.
    /// </summary>
    /// <param name="value">Значение, которое нужно установить в модель.</param>
    public ContentChangedEventArgs(T value)
    {
      Value = value;
    }

    /// <summary>
    /// Значение, которое устанавливается в модель.
    /// </summary>
    public T Value { get; private set; }
  }

  /// <summary>
  /// Each overload creates the matching adapter and passes it to BindingExtensions.TwoWayBind with
  /// the control, the model, the property getter expression and the setter; disposing the returned
  /// object ends the binding.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public static class ControlsBindExtensions
  {
    public static IDisposable TwoWayBind<TModel>(this TModel model, RadioButton ctrl, Expression<Func<TModel, bool>> propertyGetter, Action<TModel, bool> propertySetter,
                                                 bool checkedValue)
      where TModel : INotifyPropertyChanged
    {
      // checkedValue chooses which bool this particular button stands for; see RadioAdapterBool.
      return BindingExtensions.TwoWayBind<RadioButton, TModel, bool>(ctrl, model, propertyGetter, propertySetter, new RadioAdapterBool(ctrl, checkedValue));
    }

    public static IDisposable TwoWayBind<TModel>(this TModel model, TextBox ctrl, Expression<Func<TModel, string>> propertyGetter,
                                                 Action<TModel, string> propertySetter)
      where TModel : INotifyPropertyChanged
    {
      // Uses TextBoxAdapter, not the deferred LazyTextBoxAdapter used by LazyTwoWayBind.
      return BindingExtensions.TwoWayBind<TextBox, TModel, string>(ctrl, model, propertyGetter, propertySetter, new TextBoxAdapter(ctrl));
    }

    /// <summary>
    /// Осуществляет 2-стороннее связывание указанного <see cref="TextBox"/> и модели, на которой вызывается данный метод.
    /// Запись в модель происходит с задержкой после изменения текста, а также при уходе фокуса с текстового поля.
    /// </summary>
    /// <typeparam name="TModel">Тип модели данных.</typeparam>
    /// <param name="model">Модель данных, с которой нужно связать текстовое поле.</param>
    /// <param name="ctrl">Текстовое поле, которое нужно связать с моделью данных.</param>
    /// <param name="propertyGetter">Выражение, возвращающее свойство модели данных, с которым нужно обеспечить связывание.</param>
    /// <param name="propertySetter">Действие, присваивающее новое значение свойству модели данных.</param>
    /// <param name="delay">Задержка обработки события изменения данных в элементе управления</param>
    /// <returns>Экземпляр <see cref="IDisposable"/> для высвобождения привязки.</returns>
    public static IDisposable LazyTwoWayBind<TModel>(this TModel model, TextBox ctrl, Expression<Func<TModel, string>> propertyGetter,
                                                     Action<TModel, string> propertySetter, TimeSpan? delay = null)
      where TModel : INotifyPropertyChanged
    {
      // A null delay selects the constructor with the 500 ms default. Both constructor forms
      // subscribe to TextChanged and Leave.
      LazyTextBoxAdapter adapter = delay == null ? new LazyTextBoxAdapter(ctrl) : new LazyTextBoxAdapter(ctrl, delay.Value);
      return BindingExtensions.TwoWayBind<TextBox, TModel, string>(ctrl, model, propertyGetter, propertySetter, adapter);
    }
  }

  /// <summary>
  /// Maps the radio buttons directly inside a container to members of enum T by position.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class RadioButtonsContainerAdapter<T> : ControlAdapter<T>
    where T : Enum
  {
    private readonly Dictionary<T, RadioButton> _buttons;

    public RadioButtonsContainerAdapter(Control container)
    {
      if (container == null)
      {
        throw new ArgumentNullException(nameof(container));
      }

      // The i-th RadioButton in Controls order, counting only radio buttons, maps to the enum
      // value whose underlying number is i: the third radio button maps to 2. Indices are
      // distinct, so ToDictionary cannot meet duplicate keys.
      _buttons = container.Controls.OfType<RadioButton>()
                          .Select((button, index) => (button, index))
                          .ToDictionary(value => (T)Enum.ToObject(typeof(T), value.index), value => value.button);
      foreach (var pair in _buttons)
      {
        // Tag is overwritten with the enum value so OnCheckedChanged can read it back from the
        // sender.
        pair.Value.Tag = pair.Key;
        pair.Value.CheckedChanged += OnCheckedChanged;
      }
    }
    public override void Dispose()
    {
      foreach (var button in _buttons.Values)
        button.CheckedChanged -= OnCheckedChanged;
    }

    protected override void SetValueImpl(T value)
    {
      // Values with no button are ignored. Only the target button is checked here; unchecking its
      // siblings is left to the radio buttons themselves.
      if (_buttons.TryGetValue(value, out var button) && !button.Checked)
        button.Checked = true;
    }

    private void OnCheckedChanged(object sender, EventArgs e)
    {
      // Only the button that became checked reports, so switching the selection produces one
      // report, not one per button.
      var button = sender as RadioButton;
      if (button != null && button.Checked)
        OnContentChanged((T) button.Tag);
    }
  }
}
