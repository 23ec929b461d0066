#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlDataProvider
{
  /// <summary>
  /// Radio buttons group with switching and defined with key-value mapping:
  /// In <see cref="RadioButtonEx"/>, <code>.Name</code> is a key and <code>.Text</code> is a value.
  /// </summary>
  /// <typeparam name="TKey">Type of radio button's name. Ex., <see cref="string"/> or <see cref="Enum"/>.</typeparam>
  internal class RadioButtonsGroup<TKey> : ItemBasePage
  {
    /// <summary>
    /// One radio button is created per label entry. The entry's key identifies the button, and its
    /// value is the button's text.
    /// </summary>
    private readonly IDictionary<TKey, string> _labels;
    private IDictionary<TKey, RadioButtonEx> _buttons;

    public RadioButtonsGroup(IServiceProvider provider, IDictionary<TKey, string> labels)
      : base(provider, "")
    {
      _labels = labels;
      InitializeComponents();
    }

    /// <summary>
    /// Gets or sets selected <see cref="RadioButtonEx"/>.
    /// </summary>
    public TKey SelectedRadioButton
    {
      get
      {
        // With no button checked, this returns default(TKey).
        return _buttons.FirstOrDefault(pair => pair.Value.Checked).Key;
      }
      set
      {
        // Checks the button whose key equals the value and unchecks all the others. An unknown key
        // leaves every button unchecked.
        foreach (var pair in _buttons)
          pair.Value.Checked = Equals(pair.Key, value);
      }
    }

    #region Implementation

    private void InitializeComponents()
    {
      _buttons = new Dictionary<TKey, RadioButtonEx>();

      using (new SuspendLayoutTransaction(this))
      {
        var controls = new List<Control>();

        foreach (var label in _labels)
        {
          var button = new RadioButtonEx(ServiceProvider) { Text = label.Value, Dock = DockStyle.Top };
          // CheckedChanged fires for the button being unchecked as well as the one being checked.
          // Only the checked one raises TypeChanged, so one switch gives one event. Setting
          // SelectedRadioButton raises it too.
          button.CheckedChanged += (s, e) => { if (((RadioButtonEx)s).Checked) TypeChanged?.Invoke(label.Key); };
          _buttons.Add(label.Key, button);
          controls.Add(button);
        }

        // The buttons are stacked in the dictionary's enumeration order.
        Controls.Add(Stack(1, true, controls.ToArray()));

        AutoSize = true;
      }
    }

    #endregion

    /// <summary>
    /// Event handler for <typeparamref name="TKey"/> changed user action.
    /// </summary>
    public event Action<TKey> TypeChanged;
  }
}
