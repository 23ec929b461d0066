/*
 * Lays out one radio button per label entry, in the dictionary's enumeration order, and keeps each
 * entry's key in its button's Tag. Checking a button raises TypeChanged with that key.
 * SelectedRadioButton reads or sets the checked button by key.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls
{
	internal partial class RadioButtonsGroup<TKey> : ItemBasePage
	{
		public event Action<TKey> TypeChanged;

		public RadioButtonsGroup(IServiceProvider serviceProvider, IDictionary<TKey, string> labels) : base(serviceProvider, "")
		{
			_labels = labels;
			InitializeComponents();
		}

		public TKey SelectedRadioButton
		{
			get => (TKey)_buttons.FirstOrDefault(a => a.Checked).Tag;
			set
			{
				foreach (var radio in _buttons)
				{
					// Equals compares the boxed Tag by value, and a key with no button leaves
					// every button unchecked.
					radio.Checked = Equals(radio.Tag, value);
				}
			}
		}

		private void InitializeComponents()
		{
			_buttons = new List<RadioButtonEx>();
			using (new SuspendLayoutTransaction(this))
			{
				int i = 0;
				var buttons = new Control[_labels.Count];
				foreach (KeyValuePair<TKey, string> item in _labels)
				{
					var button = new RadioButtonEx(ServiceProvider)
					{
						Text = item.Value,
						Dock = DockStyle.Top,
						Tag = item.Key
					}.Assign(a =>
					{
						a.CheckedChanged += OnStateChanged;
					});

					_buttons.Add(button);
					buttons[i++] = button;
				}
				Controls.Add(Stack(buttons: buttons));

				AutoSize = true;
			}
		}

		private void OnStateChanged(object sender, EventArgs e)
		{
			if (sender is RadioButtonEx button &&
				button.Checked)
			{
				TypeChanged?.Invoke((TKey)button.Tag);
			}
		}
	}
}
