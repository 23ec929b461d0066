/*
 * Builds a vertical stack of radio buttons, one per entry of the labels dictionary in its
 * enumeration order, each tagged with its key. When a button becomes checked, TypeChanged reports
 * that button's key, and SelectedRadioButton reads or sets the selection by key.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls
{
    using GrapeCity.ActiveReports.Design.Controls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    internal partial class RadioButtonsGroup<TKey> : ItemBasePage
    {
        private readonly IDictionary<TKey, string> _labels;
        private List<RadioButtonEx> _buttons;

        public RadioButtonsGroup(IServiceProvider serviceProvider, IDictionary<TKey, string> labels)
            : base(serviceProvider, "")
        {
            _labels = labels;
            InitializeComponents();
        }

        public TKey SelectedRadioButton
        {
            // Reads the Tag of the first checked button and casts it back to the key type.
            get => (TKey)_buttons.FirstOrDefault(x => x.Checked).Tag;
            set
            {
                foreach (var button in _buttons)
                {
                    // Sets every button in one pass: the button whose tag matches is checked and
                    // all others are cleared, so a key with no matching tag clears them all.
                    button.Checked = Equals(button.Tag, value);
                }
            }
        }

        private void InitializeComponents()
        {
            _buttons = new List<RadioButtonEx>();
            using (new SuspendLayoutTransaction(this))
            {
                int i = 0;
                var layoutButtons = new Control[_labels.Count];
                foreach (var l in _labels)
                {
                    var l_ = l;
                    var btn = new RadioButtonEx(ServiceProvider)
                    {
                        Text = l_.Value,
                        Dock = DockStyle.Top,
                        Tag = l_.Key,
                    };
                    btn.CheckedChanged += OnStateChanged;
                    _buttons.Add(btn);
                    layoutButtons[i++] = btn;
                }

                // All buttons go into a single stacked child control, which is the only control
                // this group adds.
                Controls.Add(Stack(1, true, layoutButtons));
                AutoSize = true;
            }
        }

        private void OnStateChanged(object sender, EventArgs args)
        {
            if (!(sender is RadioButtonEx cb))
            {
                return;
            }

            // Unchecking also raises CheckedChanged, so only the button that became checked
            // reports its key and each switch fires TypeChanged once.
            if (cb.Checked)
            {
                TypeChanged?.Invoke((TKey)cb.Tag);
            }
        }

        public event Action<TKey> TypeChanged;
    }
}
