/*
 * Builds one radio button per entry of the label dictionary, stores each under its key, and
 * reports the chosen key through TypeChanged and SelectedRadioButton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using DockStyle = System.Windows.Forms.DockStyle;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlDataProvider
{
	internal partial class RadioButtonsGroup<TKey>: ItemBasePage
	{
		public event Action<TKey> TypeChanged;

		public RadioButtonsGroup(IServiceProvider serviceProvider, IDictionary<TKey, string> labels)
			: base(serviceProvider, "")
		{
			_labels = labels;
			InitializeComponents();
		}

		public TKey SelectedRadioButton
		{
			// Returns default(TKey) when no button is checked, because FirstOrDefault then yields
			// an empty pair.
			get { return _buttons.FirstOrDefault(__ => __.Value.Checked).Key; }
			set
			{
				foreach (var kvp in _buttons)
				{
					// Checking the matching button fires TypeChanged through its handler. A key
					// with no button leaves every button unchecked.
					kvp.Value.Checked = Equals(kvp.Key, value);
				}
			}
		}

		private void InitializeComponents()
		{
			_buttons = new Dictionary<TKey, RadioButtonEx>();

			using (new SuspendLayoutTransaction(this))
			{
				var controls = new List<Control>();

				foreach (var label in _labels)
				{
					var button = new RadioButtonEx(ServiceProvider)
					{
						Text = label.Value,
						Dock = DockStyle.Top,
					};

					button.CheckedChanged += (sender, args) =>
					{
						// Only the button being turned on reports, so switching from A to B raises
						// one TypeChanged(B) and nothing for A.
						if (((RadioButtonEx)sender).Checked)
						{
							TypeChanged?.Invoke(label.Key);
						}
					};
					_buttons.Add(label.Key, button);

					controls.Add(button);
				}

				Controls.Add(Stack(TabStop.ImpliedBySubordinates, true, controls.ToArray()));

				AutoSize = true;
			}
		}
	}
}
