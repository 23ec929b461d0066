/*
 * Edits one tablix value: the source field, aggregate, format and display type, each picked from a
 * combo box and bound two-way to a TablixValueViewModel. When a model is set, the combo boxes are
 * refilled and set to their first entries before the bindings are added. Choosing another field
 * writes its name to both GroupName and SourceFieldName, then rebuilds the aggregate list for that
 * model and reselects its current AggregateType.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using TablixValueViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TablixValueViewModel;
	internal class TablixValuesPanel : ViewModelEditorBase<TablixValueViewModel>
	{
		private ComboBox _fieldComboBox;
		private ComboBox _aggregateComboBox;
		private ComboBox _formatComboBox;
		private ComboBox _displayComboBox;
		public TablixValuesPanel(DesignControlFactory ui) : base(ui)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Margin = Padding.Empty;
			Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			DoubleBuffered = true;
			var form = CreateLayout();
			Controls.Add(form);
			ResumeLayout(true);
		}

		private TableLayoutPanel CreateLayout()
		{
			_fieldComboBox = DesignControlFactory.ComboBox(false, false);
			// Tab indexes 1 to 4 follow the four editor rows from top to bottom.
			_fieldComboBox.Name = "DefaultFocus";
			_fieldComboBox.TabIndex = 1;
			_aggregateComboBox = DesignControlFactory.ComboBox(false, false);
			_aggregateComboBox.TabIndex = 2;
			_formatComboBox = DesignControlFactory.ComboBox(false, false);
			_formatComboBox.TabIndex = 3;
			_displayComboBox = DesignControlFactory.ComboBox(false, false);
			_displayComboBox.TabIndex = 4;

			var form = DesignControlFactory.TableLayoutEditors(new[]{
				DesignControlFactory.ColumnAuto(),
				DesignControlFactory.ColumnPercent(100)
			}, new Control[][] {
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.TablixValuesField), _fieldComboBox},
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.TablixValuesAggregate), _aggregateComboBox},
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.TablixValuesFormat), _formatComboBox},
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.TablixValuesDisplayAs), _displayComboBox}
			});
			form.Dock = DockStyle.Fill;
			return form;
		}
		/// <summary>
		/// Refills the aggregate choices from the model and selects the position of its current
		/// AggregateType, found by CollectionHelper.IndexOf. It returns early if the combo box does
		/// not exist yet.
		/// </summary>
		private void UpdatedAggregates(TablixValueViewModel viewModel)
		{
			if (_aggregateComboBox == null)
				return;
			_aggregateComboBox.Items.Clear();
			_aggregateComboBox.Items.AddRange(viewModel.AggregateNames);
			_aggregateComboBox.SelectedIndex = CollectionHelper.IndexOf(viewModel.AggregateNames, viewModel.AggregateType);
		}
		protected override void OnSetViewModel(TablixValueViewModel viewModel)
		{
			if (viewModel != null)
			{
				_fieldComboBox.Items.Clear();
				// The field names come from the base class ViewModel property rather than the
				// viewModel parameter.
				_fieldComboBox.Items.AddRange(ViewModel.SelectedFields.Select(x => x.Name).ToArray());
				if (_fieldComboBox.Items.Count > 0)
				{
					_fieldComboBox.SelectedIndex = 0;
				}
				_formatComboBox.Items.Clear();
				_formatComboBox.Items.AddRange(viewModel.FormatNames);
				if (_formatComboBox.Items.Count > 0)
				{
					_formatComboBox.SelectedIndex = 0;
				}
				UpdatedAggregates(viewModel);
				// Runs after UpdatedAggregates, so a non-empty list always ends on the first
				// aggregate, whatever index UpdatedAggregates picked.
				if (_aggregateComboBox.Items.Count > 0)
				{
					_aggregateComboBox.SelectedIndex = 0;
				}
				_displayComboBox.Items.Clear();
				_displayComboBox.Items.AddRange(viewModel.DisplayTypeNames);
				if (_displayComboBox.Items.Count > 0)
				{
					_displayComboBox.SelectedIndex = 0;
				}
				AddBindings(
				   viewModel.TwoWayBind(_fieldComboBox, m => m.GroupName, (t, v) => { t.GroupName = v; t.SourceFieldName = v; UpdatedAggregates(t); }, new ComboBoxTextAdapter(_fieldComboBox)),
				   viewModel.TwoWayBind(_formatComboBox, m => m.FormatType, (m, cb) => m.FormatType = cb, new ComboBoxValueAdapter<string>(_formatComboBox)),
				   viewModel.TwoWayBind(_aggregateComboBox, m => m.AggregateType, (m, cb) => m.AggregateType = cb, new ComboBoxValueAdapter<string>(_aggregateComboBox)),
				   viewModel.TwoWayBind(_displayComboBox, m => m.DisplayType, (m, cb) => m.DisplayType = cb, new ComboBoxValueAdapter<string>(_displayComboBox))
				);
			}
			else
			{
				// All four selections are cleared when no model is set; the items themselves are
				// not removed.
				_aggregateComboBox.SelectedItem = null;
				_formatComboBox.SelectedItem = null;
				_displayComboBox.SelectedItem = null;
				_fieldComboBox.SelectedItem = null;
			}
		}
	}
}
