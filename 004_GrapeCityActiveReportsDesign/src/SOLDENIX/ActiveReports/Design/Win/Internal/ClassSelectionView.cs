/*
 * Shows the classes of one assembly as checkable children under a single root node named for the
 * assembly, and binds the checked set to the view model's selected classes.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ClassSelectionView : BindingPanelBase
    {
        public ClassSelectionView(ClassViewModel viewModel, BindingContext context) : base(context)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _treeView1.BeginUpdate();
            _treeView1.Nodes.Add(viewModel.AssemblyName);
            foreach (var item in viewModel.Classes)
            {
                _treeView1.Nodes[0].Nodes.Add(item);
            }

            // The root keeps no check box, so only class nodes can be checked.
            TreeNodeHelper.RemoveCheckBox(_treeView1, _treeView1.Nodes[0]);
            _treeView1.ExpandAll();
            _treeView1.EndUpdate();
            // Binding comes last because the adapter reads Nodes[0], which must already exist.
            BindToModel();
        }

        protected void InitializeComponent()
        {
            SuspendLayout();
            _tableLayoutPanel = new TableLayoutPanel();
            _tableLayoutPanel.Dock = DockStyle.Fill;
            _tableLayoutPanel.ColumnCount = 1;
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            _tableLayoutPanel.RowCount = 2;
            _tableLayoutPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.Percent, Height = 10 });
            _tableLayoutPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.Percent, Height = 90 });
            var titleLabel = Ui.Header(DataBindingWizardResources.ChooseDataClasses);
            titleLabel.Dock = DockStyle.Fill;
            titleLabel.AutoSize = true;
            _tableLayoutPanel.Controls.Add(titleLabel, 0, 0);
            _treeView1 = new TreeView();
            _treeView1.Dock = DockStyle.Fill;
            _treeView1.CheckBoxes = true;
            _tableLayoutPanel.Controls.Add(_treeView1, 0, 1);
            Controls.Add(_tableLayoutPanel);
            ResumeLayout(true);
        }

        public void BindToModel()
        {
            _viewModel.TwoWayBind(_treeView1, m => m.SelectedClasses, (m, value) => m.SelectedClasses = value, new TreeViewClassAdapter(_treeView1));
        }
    }
}
