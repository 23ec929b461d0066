/*
 * Shows one radio button per entry of a key-to-label dictionary, stacked in one column. Each
 * button's Tag holds its key, so selection maps back to keys. SelectedRadioButton reads the
 * checked button's key, or checks the button whose key equals the assigned value. TypeChanged
 * fires with the key of the newly checked button.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlDataProvider
{
  internal class RadioButtonsGroup<TKey> : ItemBasePage
  {
    private readonly IDictionary<TKey, string> _labels;

    private List<RadioButtonEx> _buttons;

    public event Action<TKey> TypeChanged;

    public RadioButtonsGroup(IServiceProvider serviceProvider, IDictionary<TKey, string> labels) : base(
      serviceProvider, "")
    {
      _labels = labels;
      InitializeComponents();
    }

    public TKey SelectedRadioButton
    {
      // Needs a checked button: with none, FirstOrDefault returns null and reading Tag throws.
      get => (TKey)_buttons.FirstOrDefault(x => x.Checked).Tag;
      set
      {
        // Assigning a key that isn't in the dictionary unchecks every button; Equals compares
        // boxed keys by value.
        foreach (var button in _buttons)
          button.Checked = Equals(button.Tag, value);
      }
    }

    private void InitializeComponents()
    {
      _buttons = new List<RadioButtonEx>();
      using var transaction = new SuspendLayoutTransaction(this);
      // Buttons follow the dictionary's enumeration order and are gathered into an array for
      // Stack.
      var buttons = new Control[_labels.Count];
      var i = 0;
      foreach (var label in _labels)
      {
        var button = new RadioButtonEx(ServiceProvider) {Text = label.Value, Dock = DockStyle.Top, Tag = label.Key};
        button.CheckedChanged += OnStateChanged;
        _buttons.Add(button);
        buttons[i++] = button;
      }
      Controls.Add(Stack(1, true, buttons));
      AutoSize = true;
    }

    private void OnStateChanged(object sender, EventArgs args)
    {
      if (sender is RadioButtonEx i)
      {
        // CheckedChanged fires on both the button being unchecked and the one being checked; only
        // the checked one raises TypeChanged, so one selection gives one event.
        if (i.Checked)
          TypeChanged?.Invoke((TKey)i.Tag);
      }
    }
  }
}
