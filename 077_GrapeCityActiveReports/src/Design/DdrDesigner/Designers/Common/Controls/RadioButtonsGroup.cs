/*
 * Builds one radio button per label entry and stores the entry's key in the button's Tag. When a
 * button becomes checked, it reports that key through TypeChanged. SelectedRadioButton maps a key
 * back to the check state of the buttons.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls
{
    internal class RadioButtonsGroup<TKey> : ItemBasePage
    {
        private List<RadioButtonEx> _buttons;

        private readonly IDictionary<TKey, string> _labels;

        public event System.Action<TKey> TypeChanged;

        public RadioButtonsGroup(System.IServiceProvider serviceProvider, IDictionary<TKey, string> labels) : base(serviceProvider, "")
        {
            _labels = labels;
            InitializeComponents();
        }

        public TKey SelectedRadioButton
        {
            // Expects a checked button; the first checked button's Tag is cast back to the key
            // type.
            get { return (TKey)_buttons.FirstOrDefault(a => a.Checked).Tag; }
            set
            {
                foreach (RadioButtonEx ctrl in _buttons)
                {
                    // object.Equals also handles null tags and values, and only the button whose
                    // tag equals the value ends up checked.
                    ctrl.Checked = Equals(ctrl.Tag, value);
                }
            }
        }

        private void InitializeComponents()
        {
            _buttons = new List<RadioButtonEx>();
            using (new SuspendLayoutTransaction(this))
            {
                int idx = 0;
                Control[] buttons = new Control[_labels.Count];
                foreach (var pair in _labels)
                {
                    var button = new RadioButtonEx(ServiceProvider)
                    {
                        Text = pair.Value,
                        Dock = DockStyle.Top,
                        Tag = pair.Key
                    };
                    button.CheckedChanged += OnStateChanged;
                    _buttons.Add(button);
                    buttons[idx++] = button;
                }

                Controls.Add(Stack(1, true, buttons));
                AutoSize = true;
            }
        }

        private void OnStateChanged(object sender, System.EventArgs e)
        {
            // Unchecking a button also raises CheckedChanged. Filtering on Checked means one
            // selection change raises TypeChanged once, for the newly checked key.
            if (sender is RadioButtonEx c)
            {
                if (c.Checked)
                {
                    TypeChanged?.Invoke((TKey)c.Tag);
                }
            }
        }
    }
}
