/*
 * Edits one ColumnGrouping2 view model: header text, alignment, format, sorting and five summary
 * check boxes. The controls are built once in the constructor, and each OnSetViewModel call
 * refills the combo boxes from the new model, adds two-way bindings, and enables only the
 * summaries that fit the field type. BindToModel must run before UpdateSummaries, because
 * UpdateSummaries reads the _viewModel field that BindToModel sets. A null model clears the three
 * combo box selections but leaves the text box, check boxes and their enabled states as they were.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TableColumnsPanel : ViewModelEditorBase<ColumnGrouping2>
	{
		private TextBox _headerTextTextbox;
		private ComboBox _alignmentComboBox;
		private ComboBox _formatComboBox;
		private ComboBox _sortingComboBox;
		private CheckBox _sumCheckBox;
		private CheckBox _countCheckBox;
		private CheckBox _minCheckBox;
		private CheckBox _averageCheckBox;
		private CheckBox _maxCheckBox;
		/// <summary>
		/// The current model, kept so UpdateSummaries can read its field type flags; null when no
		/// model is set.
		/// </summary>
		private ColumnGrouping2 _viewModel;
		public TableColumnsPanel(DesignControlFactory ui) : base(ui)
		{
			// Only builds controls; nothing is bound until a model is set through OnSetViewModel.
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
			// Tab indexes run 1 to 4 down the editor rows and continue at 5 in the summaries
			// panel, so tabbing follows the visual order.
			_headerTextTextbox = DesignControlFactory.TextBox(false);
			_headerTextTextbox.Name = "DefaultFocus";
			_headerTextTextbox.TabIndex = 1;
			_alignmentComboBox = DesignControlFactory.ComboBox(false, false);
			_alignmentComboBox.TabIndex = 2;
			_formatComboBox = DesignControlFactory.ComboBox(false, false);
			_formatComboBox.TabIndex = 3;
			_sortingComboBox = DesignControlFactory.ComboBox(false, false);
			// Sorting items are shown by their Name property, while format and alignment take
			// plain names.
			_sortingComboBox.DisplayMember = "Name";
			_sortingComboBox.TabIndex = 4;
			var summariesPanel = CreateSummariesPanel();

			// Each inner array is one row: a label in the auto-sized first column and its editor
			// in the second, which takes the remaining width.
			var form = DesignControlFactory.TableLayoutEditors(new[]{
				DesignControlFactory.ColumnAuto(),
				DesignControlFactory.ColumnPercent(100)
			}, new Control[][] {
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.TableColumnsHeaderTextLabel), _headerTextTextbox},
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.TableColumnsAlignmentLabel), _alignmentComboBox},
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.TableColumnsFormatLabel), _formatComboBox},
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.SortingLabel), _sortingComboBox},
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.TableColumnsSummariesLabel), summariesPanel}
			});
			form.Dock = DockStyle.Fill;
			return form;
		}

		private TableLayoutPanel CreateSummariesPanel()
		{
			_sumCheckBox = DesignControlFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsSumCheckbox, DockStyle.Fill);
			_sumCheckBox.TabIndex = 5;
			_countCheckBox = DesignControlFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsCountCheckbox, DockStyle.Fill);
			_countCheckBox.TabIndex = 6;
			_minCheckBox = DesignControlFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsMinCheckbox, DockStyle.Top);
			_minCheckBox.TabIndex = 7;
			_averageCheckBox = DesignControlFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsAverageCheckbox, DockStyle.Fill);
			_averageCheckBox.TabIndex = 8;
			_maxCheckBox = DesignControlFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsMaxCheckbox, DockStyle.Top);
			_maxCheckBox.TabIndex = 9;

			// Sum, count and min are placed in row 0 at columns 0, 1 and 2; average and max in row
			// 1 at columns 0 and 1.
			return DesignControlFactory.DefaultTableLayout(2, _ => DesignControlFactory.DefaultRowStyle, columnStyles =>
			{
				columnStyles.Add(DesignControlFactory.ColumnPercent(30));
				columnStyles.Add(DesignControlFactory.ColumnPercent(70));
			}, new (Control control, int row, int column)[]
			{
				(_sumCheckBox,		0, 0),
				(_countCheckBox,	0, 1),
				(_minCheckBox,		0, 2),
				(_averageCheckBox,	1, 0),
				(_maxCheckBox,		1, 1),
			});
		}

		protected override void OnSetViewModel(ColumnGrouping2 viewModel)
		{
			BindToModel(viewModel);
			UpdateSummaries();
		}

		private void UpdateSummaries()
		{
			if (_viewModel == null)
				return;
			// Numeric fields enable all five summaries, date fields enable min, max and count, and
			// any other field type enables only count.
			_maxCheckBox.Enabled = _viewModel.IsNumericFieldType || _viewModel.IsDateFieldType;
			_sumCheckBox.Enabled = _viewModel.IsNumericFieldType;
			_minCheckBox.Enabled = _viewModel.IsNumericFieldType || _viewModel.IsDateFieldType;
			_averageCheckBox.Enabled = _viewModel.IsNumericFieldType;
			// Count is never disabled, since it applies to any field type.
			_countCheckBox.Enabled = true;
		}

		private void BindToModel(ColumnGrouping2 viewModel)
		{
			_viewModel = viewModel;
			if (viewModel != null)
			{
				// Items are replaced before the bindings are added, and index 0 is chosen whenever
				// the list is non-empty, so every combo box has entries and a selection when
				// binding starts.
				_sortingComboBox.Items.Clear();
				_sortingComboBox.Items.AddRange(viewModel.SortingValues.Cast<object>().ToArray());
				if (_sortingComboBox.Items.Count > 0)
				{
					_sortingComboBox.SelectedIndex = 0;
				}
				_formatComboBox.Items.Clear();
				// FormatNames and AlignmentNames are added as they are, while SortingValues are
				// cast to objects first.
				_formatComboBox.Items.AddRange(viewModel.FormatNames);
				if (_formatComboBox.Items.Count > 0)
				{
					_formatComboBox.SelectedIndex = 0;
				}
				_alignmentComboBox.Items.Clear();
				_alignmentComboBox.Items.AddRange(viewModel.AlignmentNames);
				if (_alignmentComboBox.Items.Count > 0)
				{
					_alignmentComboBox.SelectedIndex = 0;
				}
				AddBindings(
				   viewModel.TwoWayBind(_sortingComboBox, m => m.SortingValue, (m, cb) => m.SortingValue = cb, new ComboBoxValueAdapter<SortingOption>(_sortingComboBox)),
				   viewModel.TwoWayBind(_formatComboBox, m => m.FormatType, (m, cb) => m.FormatType = cb, new ComboBoxValueAdapter<string>(_formatComboBox)),
				   viewModel.TwoWayBind(_alignmentComboBox, m => m.AlignmentType, (m, cb) => m.AlignmentType = cb, new ComboBoxValueAdapter<string>(_alignmentComboBox)),
				   viewModel.TwoWayBind(_headerTextTextbox, m => m.HeaderText, (m, cb) => m.HeaderText = cb, new TextBoxAdapter(_headerTextTextbox)),
				   viewModel.TwoWayBind(_sumCheckBox, m => m.IncludeSum, (m, cb) => m.IncludeSum = cb, new CheckBoxAdapter(_sumCheckBox)),
				   viewModel.TwoWayBind(_countCheckBox, m => m.IncludeCount, (m, cb) => m.IncludeCount = cb, new CheckBoxAdapter(_countCheckBox)),
				   viewModel.TwoWayBind(_minCheckBox, m => m.IncludeMin, (m, cb) => m.IncludeMin = cb, new CheckBoxAdapter(_minCheckBox)),
				   viewModel.TwoWayBind(_averageCheckBox, m => m.IncludeAverage, (m, cb) => m.IncludeAverage = cb, new CheckBoxAdapter(_averageCheckBox)),
				   viewModel.TwoWayBind(_maxCheckBox, m => m.IncludeMax, (m, cb) => m.IncludeMax = cb, new CheckBoxAdapter(_maxCheckBox))
				);
			}
			else
			{
				// Only the combo boxes are reset; header text and check box values stay as they
				// were.
				_sortingComboBox.SelectedItem = null;
				_formatComboBox.SelectedItem = null;
				_alignmentComboBox.SelectedItem = null;
			}
		}
	}
}
