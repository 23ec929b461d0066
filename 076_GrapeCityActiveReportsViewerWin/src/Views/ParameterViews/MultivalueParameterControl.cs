/*
 * Shows a parameter's options as a checked list and keeps each check mark in step with the
 * option's Selected flag in both directions. The base constructor calls BindContentControls, which
 * builds the list and refills it whenever the Options collection changes. It also watches each
 * option's Selected value, and a check by the user writes back to the option. All bindings,
 * handler subscriptions and the tooltip go into one collection that the base disposes with the
 * control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Viewer.Win.Views.ParameterViews
{
	internal class MultivalueParameterControl : ParameterControlBase, IColorableControl
	{
		private ToolTip _toolTip;
		private Panel _panel;
		private CheckedListBox _clbValues;
		/// <summary>
		/// Index of the item whose text the tooltip last showed, or -1 for none yet. Field
		/// initializers run before the base constructor, so this is already -1 when
		/// BindContentControls runs.
		/// </summary>
		private int _currentItemIndex = -1;

		public MultivalueParameterControl(ParameterViewModel model)
			: base(model)
		{
		}

		protected override IDisposable BindContentControls(ParameterViewModel model, Panel contentHolder)
		{
			var margin = new Padding(0);

			_clbValues = new CheckedListBox
			{
				Margin = margin,
				CheckOnClick = true,
				Dock = DockStyle.Fill,
				AccessibleName = "MultiValueParameters"
			};
			_clbValues.ItemCheck += HandleItemCheckChange;
			_clbValues.MouseMove += HandleMouseMove;

			// The minimum height is MULTILINE_HEIGHT + 18, which is 118 pixels, so several rows
			// stay visible.
			_panel = new Panel { Dock = DockStyle.Fill, MinimumSize = new Size(100, MULTILINE_HEIGHT + 18) };
			_panel.Controls.Add(_clbValues);
			contentHolder.Controls.Add(_panel);

			_toolTip = new ToolTip();

			var d = new DisposablesCollection();
			d.Add(model.Bind(m => m.Options, _clbValues, FillValues));
			d.Add(() => _clbValues.ItemCheck -= HandleItemCheckChange);
			d.Add(() => _clbValues.MouseMove -= HandleMouseMove);
			d.Add(_toolTip);

			// For each option, a change to Selected in the model is mirrored onto the list by
			// SetChecked.
			d.Add(model.Observe(m => m.Options, options => options.ObserveList(o => o.Observe(_ => _.Selected, null, b => SetChecked(o, b, _clbValues)))));

			return d;
		}

		public IEnumerable<ColorableElement> GetElements()
		{
			return _panel.GetComponentElements().Concat(_clbValues.GetComponentElements());
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		private static void HandleItemCheckChange(object s, ItemCheckEventArgs e)
		{
			bool isSelected = e.NewValue == CheckState.Checked;

			var list = (CheckedListBox)s;
			var option = (ParameterOptionViewModel)list.Items[e.Index];
			option.Selected = isSelected;
		}

		private static void FillValues(CheckedListBox clb, IList<ParameterOptionViewModel> options)
		{
			clb.BeginUpdate();
			clb.Items.Clear();
			foreach (var option in options)
			{
				clb.Items.Add(option, option.Selected);
			}
			clb.EndUpdate();
		}

		private void HandleMouseMove(object sender, MouseEventArgs e)
		{
			var listbox = (CheckedListBox)sender;
			var itemIndex = listbox.IndexFromPoint(e.X, e.Y);

			// The tooltip text is reset only when the pointer moves onto a different item, not on
			// every move within the same row.
			if (itemIndex != _currentItemIndex)
			{
				if (itemIndex >= 0)
				{
					_currentItemIndex = itemIndex;
					var parameterText = listbox.GetItemText(listbox.Items[_currentItemIndex]);
					_toolTip.SetToolTip(listbox, parameterText);
				}
			}

			if (itemIndex < 0)
			{
				_toolTip.Hide(listbox);
			}
		}

		private static void SetChecked(ParameterOptionViewModel option, bool isChecked, CheckedListBox checkedListBox)
		{
			// The row is updated only when the item at option.Index is this same option, so a
			// change arriving while the list holds other items cannot check the wrong row.
			if (Equals(option, checkedListBox.Items[option.Index]))
			{
				checkedListBox.SetItemChecked(option.Index, isChecked);
			}
		}
	}
}
