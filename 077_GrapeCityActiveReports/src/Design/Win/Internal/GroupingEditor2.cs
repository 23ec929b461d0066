/*
 * Builds the Series group box of the chart binding editor, with a group-by combo box, a sorting
 * combo box and, when the view model allows it, a column of layout-type radio buttons. The view
 * model is fixed at construction: InitializeComponent builds the controls from its field and
 * sorting lists, and BindToModel then binds each control two-way to its property.
 * IsLayoutTypeAvailable is read once when building and again when binding. Both reads must agree,
 * or binding would use a null _layoutType.
 */
using DesignMetrics = GrapeCity.ActiveReports.Design.Win.Internal.LayoutConstants;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GrapeCity.ActiveReports.Design.DataBindingWizard;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
    using GrapeCity.ActiveReports.Viewer.Common.Internal;
    using System.Linq;
    using System.Windows.Forms;

    internal class GroupingEditor2 : PanelBase
    {
        private readonly SeriesViewModel _viewModel;
        private System.Windows.Forms.ComboBox _groupBy;
        private System.Windows.Forms.ComboBox _sorting;
        /// <summary>
        /// Null unless the layout row was built.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel _layoutType;

        public GroupingEditor2(SeriesViewModel viewModel, ControlFactory parentView)
            : base(parentView)
        {
            _viewModel = viewModel;
            this.InitializeComponent();
            this.BindToModel();
        }

        /// <summary>
        /// Replaces the name given to the group-by box in InitializeComponent with DefaultFocus.
        /// </summary>
        public void SetFocusName()
        {
            if (_groupBy != null)
            {
                _groupBy.Name = "DefaultFocus";
            }
        }

        /// <summary>
        /// The inner table has three auto rows and three columns: a fixed 125-wide label column, an
        /// auto column for the editors and a fill column.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.Dock = System.Windows.Forms.DockStyle.Top;

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            _groupBy = this.CreateComboBox(_viewModel.Fields.Cast<object>().ToArray());
            _groupBy.Name = "Series_GroupBy_Name";
            _groupBy.AccessibleName = "Series_GroupBy";

            _sorting = this.CreateComboBox(_viewModel.SortingValues.Cast<object>().ToArray());
            _sorting.AccessibleName = "Series_Sorting";

            System.Windows.Forms.TableLayoutPanel layoutGroup = new System.Windows.Forms.TableLayoutPanel()
            {
                RowCount = 3,
                ColumnCount = 3,
                AutoSize = true,
                Dock = System.Windows.Forms.DockStyle.Top,
                Margin = System.Windows.Forms.Padding.Empty,
                Padding = System.Windows.Forms.Padding.Empty
            };

            layoutGroup.RowStyles.Add(ControlFactory.RowAuto());
            layoutGroup.RowStyles.Add(ControlFactory.RowAuto());
            layoutGroup.RowStyles.Add(ControlFactory.RowAuto());
            layoutGroup.ColumnStyles.Add(ControlFactory.Column(125));
            layoutGroup.ColumnStyles.Add(ControlFactory.ColumnAuto());
            layoutGroup.ColumnStyles.Add(ControlFactory.ColumnFill());

            layoutGroup.Controls.Add(this.CreateLabel(DataBindingWizardResources.GroupByCaption, DesignMetrics.GroupRadioButtonMargin), 0, 0);
            layoutGroup.Controls.Add(this.CreateLabel(DataBindingWizardResources.SortingCaption, DesignMetrics.GroupRadioButtonMargin), 0, 1);

            layoutGroup.Controls.Add(_groupBy, 1, 0);
            layoutGroup.Controls.Add(_sorting, 1, 1);

            if (_viewModel.IsLayoutTypeAvailable)
            {
                this.AddGroupingType(layoutGroup);
            }

            GroupBox gp = ControlFactory.Group(DataBindingWizardResources.SeriesTitle, layoutGroup);
            gp.Font = ControlFactory.TextFont;
            gp.Dock = System.Windows.Forms.DockStyle.Top;
            gp.AutoSize = true;
            this.Controls.Add(gp);

            this.ResumeLayout();
        }

        /// <summary>
        /// Fills row 2 of the outer table with a label and a nested panel of radio buttons that are
        /// later bound as one group.
        /// </summary>
        private void AddGroupingType(TableLayoutPanel layoutGroup)
        {
            layoutGroup.Controls.Add(CreateLabel(DataBindingWizardResources.LayoutTypeCaption, new System.Windows.Forms.Padding(1)), 0, 2);

            _layoutType = new System.Windows.Forms.TableLayoutPanel()
            {
                RowCount = 2,
                ColumnCount = 1,
                AutoSize = true,
                Dock = System.Windows.Forms.DockStyle.Top,
                Margin = System.Windows.Forms.Padding.Empty,
                Padding = new System.Windows.Forms.Padding(0, 0, 0, 4)
            };

            // Only two row styles are declared; the optional third button is placed at row 2.
            _layoutType.RowStyles.Add(ControlFactory.RowAuto());
            _layoutType.RowStyles.Add(ControlFactory.RowAuto());
            _layoutType.ColumnStyles.Add(ControlFactory.ColumnFill());

            System.Windows.Forms.RadioButton rbCluster = this.CreateRadioButton(DataBindingWizardResources.LayoutTypeCluster, DesignMetrics.GroupRadioButtonMargin);
            _layoutType.Controls.Add(rbCluster, 0, 0);

            System.Windows.Forms.RadioButton rbStack = this.CreateRadioButton(DataBindingWizardResources.LayoutTypeStack, DesignMetrics.GroupRadioButtonMargin);
            _layoutType.Controls.Add(rbStack, 0, 1);

            // The percentage-stack option exists only when the view model allows it, so the bound
            // group has two or three buttons.
            if (_viewModel.IsPercentageStackLayoutAvailable)
            {
                System.Windows.Forms.RadioButton rbPercentageStack = this.CreateRadioButton(DataBindingWizardResources.LayoutTypePercentageStack, DesignMetrics.GroupRadioButtonMargin);
                _layoutType.Controls.Add(rbPercentageStack, 0, 2);
            }

            layoutGroup.Controls.Add(_layoutType, 1, 2);
        }

        private System.Windows.Forms.Label CreateLabel(string text, System.Windows.Forms.Padding padding)
        {
            return ControlFactory.Label(text, px =>
            {
                px.Padding = padding;
                px.Dock = DockStyle.Top;
            });
        }

        private System.Windows.Forms.RadioButton CreateRadioButton(string text, System.Windows.Forms.Padding padding)
        {
            return ControlFactory.RadioButton(text, rb => { rb.Margin = System.Windows.Forms.Padding.Empty; rb.Padding = padding; rb.Dock = DockStyle.Top; });
        }

        /// <summary>
        /// Items are shown by their Name property, which Windows Forms replaces with ToString for
        /// items that have no such property.
        /// </summary>
        private System.Windows.Forms.ComboBox CreateComboBox(object[] items)
        {
            System.Windows.Forms.ComboBox cb = ControlFactory.ComboBox(false, false);
            cb.DisplayMember = "Name";
            cb.Width = 360;
            cb.Margin = DesignMetrics.GroupComboBoxMargin;
            cb.Dock = System.Windows.Forms.DockStyle.Top;
            cb.Items.AddRange(items);
            return cb;
        }

        private void BindToModel()
        {
            // Existing bindings are cleared first, so a repeated call does not leave duplicate
            // bindings.
            this.ClearBindings();
            this.AddBindings(
                _groupBy.TwoWayBind(_viewModel, vm => vm.GroupBy, (vm, v) => vm.GroupBy = v, new ComboBoxValueAdapter<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField>(_groupBy)),
                _sorting.TwoWayBind(_viewModel, vm => vm.SortingValue, (vm, v) => vm.SortingValue = v, new ComboBoxValueAdapter<SortingOption>(_sorting)));

            if (_viewModel.IsLayoutTypeAvailable)
            {
                this.AddBindings(_layoutType.TwoWayBind(_viewModel, vm => vm.LayoutType, (vm, vl) => vm.LayoutType = vl, new RadioButtonsContainerAdapter<LayoutType>(_layoutType)));
            }
        }
    }
}
