/*
 * A WinForms panel for editing one tablix column grouping: the group-by field, the sort order and
 * four layout check boxes. The constructor keeps the shared groupings view model, builds a
 * two-column table of labelled editors, and listens to the grouping list so that emptying it
 * unchecks every check box. When a grouping is set, OnSetViewModel refills both combo boxes, sets
 * which check boxes are enabled, and registers two-way bindings plus a listener on the groupings
 * collection. Expand/collapse is enabled only when the selected grouping is not the last of two or
 * more.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.DataBindingWizard;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
    using GrapeCity.ActiveReports.Viewer.Common.Internal;
    using GrapeCity.Viewer.Common.Model;

    /// <content>
    /// Provides tablix column grouping controls
    /// </content>
    internal partial class ColumnGroupingsView : ViewModelHostBase<ColumnGrouping2>
    {
        public ColumnGroupingsView(ControlFactory bindingContext, TablixColumnGroupingsViewModel tablixColumnGroupingsViewModel)
            : base(bindingContext)
        {
            // The field must be assigned before InitializeComponent, because SubscribeToEvents
            // dereferences it; in the other order the subscription would hit a null field.
            this._tablixColumnGroupingsViewModel = tablixColumnGroupingsViewModel;
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Margin = Padding.Empty;
            this.Padding = Padding.Empty;
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            var layout = this.CreateLayout();

            this.SubscribeToEvents();

            this.Controls.Add(layout);

            this.ResumeLayout(true);
        }

        private void SubscribeToEvents()
        {
            // Every change to the grouping list, including removals, runs Items_ListChanged.
            this._tablixColumnGroupingsViewModel.Groupings.Items.ListChanged += this.Items_ListChanged;
        }

        private void Items_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Only an empty list resets the controls, and only the check boxes; the combo boxes
            // keep their current items.
            if (this._tablixColumnGroupingsViewModel.Groupings.Items.Count <= 0)
            {
                this._includeTotalRows.Checked = false;
                this._displayTotalRowsFirst.Checked = false;
                this._startOnNewPage.Checked = false;
                this._isExpandCollapse.Checked = false;
            }
        }

        private TableLayoutPanel CreateLayout()
        {
            // Each row puts a label in the auto-width first column and an editor in the second
            // column, which takes the remaining width. The last three check boxes pass null in the
            // label slot, so only the first one carries the Layout caption.
            var tableLayout = ControlFactory.TableLayoutEditors(
                new ColumnStyle[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100) },
                new Control[][]
                {
                    new Control[] { ControlFactory.Label(DataBindingWizardResources.GroupByCaption), this._groupbyComboBox = ControlFactory.ComboBox(false, false) },
                    new Control[] { ControlFactory.Label(DataBindingWizardResources.SortingCaption), this._sortingComboBox = ControlFactory.ComboBox(false, false) },
                    new Control[] { ControlFactory.Label(DataBindingWizardResources.LayoutCaption), this._includeTotalRows = Ui.CheckBox(DataBindingWizardResources.IncludeTotalRowsCaption) },
                    new Control[] { null, this._displayTotalRowsFirst = Ui.CheckBox(DataBindingWizardResources.DisplayTotalRowsFirstCaption) },
                    new Control[] { null, this._startOnNewPage = Ui.CheckBox(DataBindingWizardResources.StartOnNewPageCaption) },
                    new Control[] { null, this._isExpandCollapse = Ui.CheckBox(DataBindingWizardResources.ExpandCollapseCaption) },
                    new Control[] { null, ControlFactory.RowGap(0) },
                });

            // The sorting combo shows each item's Name property rather than its ToString text.
            this._sortingComboBox.DisplayMember = "Name";

            return tableLayout;
        }

        private void UpdatedCheckBoxStates(ColumnGrouping2 viewModel)
        {
            // Display total rows first is editable only while a total row is included;
            // start-on-new-page follows IsPageSettingsAllowed.
            this._displayTotalRowsFirst.Enabled = viewModel.IncludeTotalRow;
            this._startOnNewPage.Enabled = viewModel.IsPageSettingsAllowed;
        }

        private void UpdateExpandCollapseState()
        {
            // Without this guard, Last() on an empty list would throw InvalidOperationException.
            if (this._tablixColumnGroupingsViewModel.Groupings == null || !this._tablixColumnGroupingsViewModel.Groupings.Items.Any())
            {
                return;
            }

            var isLastGroupingItem = this._tablixColumnGroupingsViewModel.Groupings.SelectedItem == this._tablixColumnGroupingsViewModel.Groupings.Items.Last();
            // With three groupings and the first one selected, the check box is enabled. With the
            // third selected, it is disabled. A single grouping is also the last one, so it is
            // disabled too.
            var isExpandCollapseEnabled = !isLastGroupingItem && this._tablixColumnGroupingsViewModel.Groupings.Items.Count > 1;
            this._isExpandCollapse.Enabled = isExpandCollapseEnabled;

            if (isLastGroupingItem)
            {
                // The view model is cleared as well, so a hidden expand/collapse setting cannot
                // stay on for the last grouping.
                this._tablixColumnGroupingsViewModel.Groupings.SelectedItem.IsExpandCollapse = false;
            }
        }

        /// <inheritdoc />
        protected override void OnSetViewModel(ColumnGrouping2 viewModel)
        {
            this.SuspendLayout();

            if (viewModel != null)
            {
                this._groupbyComboBox.Items.Clear();
                // The group-by list is rebuilt from the names of the selected fields. Selecting
                // index 0 means the combo never starts blank when fields exist.
                this._groupbyComboBox.Items.AddRange(this.ViewModel.SelectedFields.Select(g => g.Name).ToArray());

                if (this._groupbyComboBox.Items.Count > 0)
                {
                    this._groupbyComboBox.SelectedIndex = 0;
                }

                this._sortingComboBox.Items.Clear();
                // The sorting values are cast to object to fit the combo's AddRange signature.
                this._sortingComboBox.Items.AddRange(viewModel.SortingValues.Cast<object>().ToArray());
                if (this._sortingComboBox.Items.Count > 0)
                {
                    this._sortingComboBox.SelectedIndex = 0;
                }

                // The initial enabled states are set before the bindings are added; after that,
                // the binding callbacks keep them current.
                this.UpdatedCheckBoxStates(viewModel);
                this.UpdateExpandCollapseState();

                this.AddBindings(
                    this._tablixColumnGroupingsViewModel.Groupings.Listen<ModelCollection<ColumnGrouping2>>(
                        m =>
                        {
                            // This reruns the last-item check whenever the groupings collection
                            // reports a change, such as the selection moving.
                            this.UpdateExpandCollapseState();
                        }),

                    viewModel.TwoWayBind(
                        this._groupbyComboBox,
                        m => m.GroupName,
                        (n, b) =>
                        {
                            n.GroupName = b;
                            // Picking a field stores it as both the group name and the source
                            // field name.
                            n.SourceFieldName = b;
                        },
                        new ComboBoxTextAdapter(this._groupbyComboBox)),

                    viewModel.TwoWayBind(
                        this._sortingComboBox,
                        m => m.SortingValue,
                        (o, b) => o.SortingValue = b,
                        new ComboBoxValueAdapter<SortingOption>(this._sortingComboBox)),

                    viewModel.TwoWayBind(
                        this._includeTotalRows,
                        m => m.IncludeTotalRow,
                        (a, b) =>
                        {
                            a.IncludeTotalRow = b;
                            // Toggling Include total rows at once enables or disables Display
                            // total rows first.
                            this.UpdatedCheckBoxStates(viewModel);
                        },
                        new CheckBoxAdapter(this._includeTotalRows)),

                    viewModel.TwoWayBind(
                        this._isExpandCollapse,
                        m => m.IsExpandCollapse,
                        (t, b) => t.IsExpandCollapse = b,
                        new CheckBoxAdapter(this._isExpandCollapse)),

                    viewModel.TwoWayBind(
                        this._displayTotalRowsFirst,
                        m => m.DisplayTotalRowFirst,
                        (x, b) => x.DisplayTotalRowFirst = b,
                        new CheckBoxAdapter(this._displayTotalRowsFirst)),

                    viewModel.TwoWayBind(
                        this._startOnNewPage,
                        m => m.StartEachGroupOnNewPage,
                        (cx, b) => cx.StartEachGroupOnNewPage = b,
                        new CheckBoxAdapter(this._startOnNewPage)));
            }
            else
            {
                // A null view model clears the selections but leaves the old items in both lists.
                this._groupbyComboBox.SelectedItem = null;
                this._sortingComboBox.SelectedItem = null;
            }

            this.ResumeLayout(true);
        }
    }
}
