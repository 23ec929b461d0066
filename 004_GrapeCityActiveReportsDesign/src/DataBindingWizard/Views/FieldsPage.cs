/*
 * Wizard page for choosing the fields of a data set. A combo box lists the view model's data sets,
 * and a checked list shows the fields of the current one, with a Select All item at index 0.
 * Choosing a data set clears the selection, except during the first automatic pick, and asks the
 * model to reload its fields. A binding on Fields rebuilds the list and re-checks SelectedFields.
 * Each check change is written back as a new SelectedFields list, and _needCheckSelectAll stops
 * the checks the page sets itself from re-entering the handler.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal class FieldsPage : DataWizardPanel
	{
		private readonly FieldsViewModel _viewModel;
		private ComboBox _querySelector;
		private CheckedListBox _checkedListBox;
		/// <summary>
		/// Set to false while this class changes checks itself, so the ItemCheck events raised by
		/// those SetItemChecked calls are ignored.
		/// </summary>
		private bool _needCheckSelectAll;
		private readonly string _title;
		/// <summary>
		/// True only around the first SelectedIndex assignment, so the initial data set load keeps
		/// any existing SelectedFields.
		/// </summary>
		private bool _isInitializingQuerySelector;

		public FieldsPage(FieldsViewModel viewModel, DataWizardUiFactory ui, string title)
			: base(ui)
		{
			_viewModel = viewModel;
			_title = title;
			InitializeComponent();
			BindToModel();
		}

		public FieldsPage(FieldsViewModel viewModel, IServiceProvider serviceProvider, string title)
			: this(viewModel, new DataWizardUiFactory(serviceProvider), title)
		{
		}

		public void BindToModel()
		{
			ClearBindings();
			Bindings.Add(_checkedListBox.Bind(_viewModel, m => m.Fields, (lst, strs) =>
			{
				lst.Items.Clear();
				if (strs != null)
				{
					DrawCheckBoxes(strs.Select(x => x.Name).ToArray());
				}
				// Each SetItemChecked call in SetCheckedState raises ItemCheck while the flag is
				// true, so the Select All item is brought into step with the restored checks.
				SetCheckedState();
			}));
		}

		private void SetCheckedState()
		{
			foreach (var field in _viewModel.SelectedFields)
			{
				// Linear search by name; -1 means the selected field is not in the current list,
				// and it is skipped.
				var index = -1;
				for (var i = 0; i < _checkedListBox.Items.Count; i++)
				{
					if (field.Name == (string)_checkedListBox.Items[i])
					{
						index = i;
						break;
					}
				}

				if (index > -1)
				{
					_checkedListBox.SetItemChecked(index, true);
				}
			}
		}

		private void OnCheckBoxItemChecked(object e, ItemCheckEventArgs a)
		{
			if (_needCheckSelectAll)
			{
				// During ItemCheck the item still reports its old state, so NewValue is the only
				// source of the state being applied.
				var currentCheckboxIndex = a.Index;
				var isChecked = a.NewValue == CheckState.Checked;
				if (currentCheckboxIndex > 0)
				{
					OnFieldChecked(currentCheckboxIndex, isChecked);
				}
				else
				{
					// "Select All" checkbox check state was changed
					_needCheckSelectAll = false;
					// update state of all checkboxes
					for (var i = 1; i < _checkedListBox.Items.Count; i++)
					{
						// These calls raise ItemCheck again, but the flag is false, so each
						// returns at once and the model is updated only once afterwards.
						_checkedListBox.SetItemChecked(i, isChecked);
					}

					_needCheckSelectAll = true;
				}

				// For index 0 the loop never meets currentCheckboxIndex, and every field box
				// already holds the new state; unchecking Select All with 3 fields therefore
				// yields an empty selection.
				UpdateSelectedFieldsInViewModel(currentCheckboxIndex, isChecked);
			}
		}

		private void UpdateSelectedFieldsInViewModel(int currentCheckboxIndex, bool isChecked)
		{
			// CheckedItems contains only old check state for clicked checkbox -
			// we need to update manually clicked checkbox in collection
			var checkedItems = new List<string>(_checkedListBox.CheckedItems.Count);
			for (int i = 1; i < _checkedListBox.Items.Count; i++)
			{
				if (i == currentCheckboxIndex)
				{
					if (isChecked) checkedItems.Add((string)_checkedListBox.Items[i]);
				}
				else if (_checkedListBox.GetItemChecked(i))
				{
					checkedItems.Add((string)_checkedListBox.Items[i]);
				}
			}

			// Filters Fields rather than converting the names, so the selection follows the order
			// of Fields and skips names that are not in it.
			_viewModel.SelectedFields = _viewModel.Fields.Where(x => checkedItems.Contains(x.Name)).ToList();
		}

		private void OnFieldChecked(int index, bool isChecked)
		{
			// fields selected if clicked checkbox checked and all other checked
			var allChecked = isChecked;
			if (allChecked)
			{
				for (var i = 1; i < _checkedListBox.Items.Count; i++)
				{
					// Example: fields at 1..3 with 1 and 2 checked, and 3 now being checked, keep
					// allChecked true, so Select All gets checked.
					if (i != index && !_checkedListBox.GetItemChecked(i)) { allChecked = false; break; }
				}
			}

			if (_checkedListBox.GetItemChecked(0) != allChecked)
			{
				_needCheckSelectAll = false;
				_checkedListBox.SetItemChecked(0, allChecked);
				_needCheckSelectAll = true;
			}
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96F, 96F);

			_needCheckSelectAll = true;
			_checkedListBox = DataWizardUiFactory.CheckedListBox(true, true);
			_checkedListBox.ItemCheck += OnCheckBoxItemChecked;
			_querySelector = CreateQuerySelector();
			_querySelector.Name = "DefaultFocus";

			var header = DataWizardUiFactory.Header(_title);
			header.Margin = new Padding(4, 0, 0, 0);
			var table = DataWizardUiFactory.TableLayoutEditors(
				new[] { DataWizardUiFactory.ColumnPercent(10), DataWizardUiFactory.ColumnFill() },
				new[]
				{
					new Control[] {DataWizardUiFactory.Label(DataBindingWizardResources.QueryCaption), _querySelector },
					new Control[] {DataWizardUiFactory.Label(DataBindingWizardResources.FieldsCaption), _checkedListBox },
				}
			);
			table.Dock = DockStyle.Fill;
			_querySelector.Margin = new Padding(3, DataWizardUiFactory.DefaultMarginValue, 3, DataWizardUiFactory.DefaultMarginValue);
			var vstack = DataWizardUiFactory.VStack(
				header,
				table);
			vstack.Dock = DockStyle.Fill;
			Controls.Add(vstack);

			ResumeLayout();
		}

		private ComboBox CreateQuerySelector()
		{
			var result = DataWizardUiFactory.ComboBox(false, false);
			if (_viewModel != null && _viewModel.DataSets != null)
			{
				result.Items.AddRange(_viewModel.DataSets.ToArray());
			}
			result.DisplayMember = "DataSetName";
			result.SelectedValueChanged += OnSelectDataSet;

			_isInitializingQuerySelector = true;
			// Setting SelectedIndex raises SelectedValueChanged synchronously, so the first data
			// set's fields load here, before BindToModel runs.
			if (result.Items.Count > 0) result.SelectedIndex = 0;
			_isInitializingQuerySelector = false;

			return result;
		}

		private void OnSelectDataSet(object sender, EventArgs e)
		{
			if (sender is ComboBox cb)
			{
				if (!_isInitializingQuerySelector)
				{
					_viewModel.SelectedFields = new List<ISchemaField>();
				}
				_viewModel.UpdateFieldsByDataSet(cb.SelectedItem as DataSetFieldsMapProvider.DataSetDescriptor);
			}
		}
		private void DrawCheckBoxes(string[] newItems)
		{
			// The Select All caption is always at index 0, which is why every field loop starts at
			// 1.
			var items = new List<string>(newItems.Length + 1) { DataBindingWizardResources.SelectAllCheckBoxCaption };
			items.AddRange(newItems);
			_checkedListBox.Items.AddRange(items.ToArray());
		}
	}
}
