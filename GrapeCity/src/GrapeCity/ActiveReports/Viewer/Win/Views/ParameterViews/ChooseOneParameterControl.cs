/*
 * Edits a single-choice report parameter with a drop-down list. The list's items are the model's
 * Options, and the selected item stands for the model's Value. The nested adapter converts between
 * the selected index and the option values. It caches the last value so that a selection survives
 * each refill of the options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Views.ParameterViews
{
	internal class ChooseOneParameterControl : ParameterControlBase, IColorableControl
	{
		public ChooseOneParameterControl(ParameterViewModel model) : base(model)
		{
		}

		private ComboBox _cbValues;

		protected override IDisposable BindContentControls(ParameterViewModel model, Panel host)
		{
			// A colorable combo box is used only when the model reports running inside Visual
			// Studio. The flat-EUD check is passed as a delegate, so the combo box can query it
			// later instead of using a fixed value.
			_cbValues = (model.IsRunningInsideVisualStudio?.Invoke() ?? false) ?
				new ColorableComboBox(() => model.IsRunningInsideFlatEUD?.Invoke() ?? false) { Dock = DockStyle.Fill, Margin = new Padding(0), DropDownStyle = ComboBoxStyle.DropDownList } :
				new ComboBox { Dock = DockStyle.Fill, Margin = new Padding(0), DropDownStyle = ComboBoxStyle.DropDownList };
			_cbValues.EnabledChanged += (_, __) => ReApplyColors?.Invoke(this);
			_cbValues.AccessibleName = "ChooseOneParameter";
			host.Controls.Add(_cbValues);
			// The host panel is sized to exactly one combo box row.
			host.Height = _cbValues.Height;
			
			var adapter = new ComboBoxIndexAdapter(_cbValues);
			var result = new DisposablesCollection();

			result.Add(model.TwoWayBind(_cbValues, m => m.Value, (ce, cg) => ce.Value = cg, adapter));
			// Refilling the items clears the selection. SetLastValue then re-selects the cached
			// value if it appears among the new options.
			result.Add(model.Bind<ParameterViewModel, IList<ParameterOptionViewModel>, ComboBox>(m => m.Options, _cbValues,
				(ci, cp) =>
				{
					FillValidValues(ci, cp);
					adapter.SetLastValue();
				}));
			return result;
		}

		public IEnumerable<ColorableElement> GetElements()
		{
			return _cbValues.GetComponentElements();
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		public Action<IColorableControl> ReApplyColors { get; set; }

		private static void FillValidValues(ComboBox comboBox, IEnumerable<ParameterOptionViewModel> src)
		{
			comboBox.BeginUpdate();
			comboBox.Items.Clear();
			foreach (ParameterOptionViewModel item in src)
			{
				comboBox.Items.Add(item);
			}
			comboBox.EndUpdate();
		}

		/// <summary>
		/// Maps the combo box's selected index to and from the Value of the
		/// ParameterOptionViewModel at that index.
		/// </summary>
		private class ComboBoxIndexAdapter : ControlAdapter<object>
		{
			private readonly ComboBox _cb;
			private object _cachedValue;

			public ComboBoxIndexAdapter(ComboBox comboBox)
			{
				_cb = comboBox;
				_cb.SelectedIndexChanged += IndexChanged;
			}

			private void IndexChanged(object sender, object e)
			{
				// An index of -1 occurs after items are cleared or a null value is set. It is
				// ignored so that the model's value is not pushed back as empty.
				if (_cb.SelectedIndex != -1)
				{
					OnContentChanged(((ParameterOptionViewModel)_cb.Items[_cb.SelectedIndex]).Value);
				}
			}

			protected override void SetValueImpl(object value)
			{
				// The value is cached before matching, so a value that matches no current option
				// can still be selected once SetLastValue runs after a refill.
				_cachedValue = value;
				if (value == null)
				{
					_cb.SelectedIndex = -1;
					return;
				}
				// This is a linear search using Equals on each option's Value. If nothing matches,
				// the current selection is left as it was.
				for (var i = 0; i < _cb.Items.Count; i++)
				{
					if (value.Equals(((ParameterOptionViewModel)_cb.Items[i]).Value))
					{
						// Assignment is skipped when the matching item is already selected.
						if (_cb.SelectedIndex == i)
						{
							return;
						}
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
			/// Detaches the handler so the combo box no longer calls back into this adapter.
			/// </summary>
			public override void Dispose()
			{
				_cb.SelectedIndexChanged -= IndexChanged;
			}
		}
	}
}
