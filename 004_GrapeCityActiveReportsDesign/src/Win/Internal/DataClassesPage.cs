/*
 * Shows a checkable tree with the assembly name as its single root and each class as a child. The
 * checked children are kept in step with the view model's SelectedClasses.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class DataClassesPage : BindingPanel
    {
        public DataClassesPage(DataClassesViewModel viewModel, ControlFactory ui) : base(ui)
        {
            InitializeComponent();
            _viewModel = viewModel;
            // Batches the node inserts so the tree repaints once, at EndUpdate.
            _treeView1.BeginUpdate();
            _treeView1.Nodes.Add(viewModel.AssemblyName);
            foreach (string className in viewModel.Classes)
            {
                _treeView1.Nodes[0].Nodes.Add(className);
            }

            // Removes the root's checkbox so that only class nodes can be checked.
            TreeNodeHelper.RemoveCheckBox(_treeView1, _treeView1.Nodes[0]);
            _treeView1.ExpandAll();
            _treeView1.EndUpdate();
            // Binding must come after the tree is filled, because the adapter reads the children
            // of Nodes[0].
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
            _tableLayoutPanel.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            _tableLayoutPanel.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Percent, 90F));


            Label label1 = ControlFactory.Header(DataBindingWizardResources.ChooseDataClasses);
            label1.Dock = DockStyle.Fill;
            label1.AutoSize = true;
            _tableLayoutPanel.Controls.Add(label1, 0, 0);

            _treeView1 = new TreeView();
            _treeView1.Dock = DockStyle.Fill;
            _treeView1.CheckBoxes = true;

            _tableLayoutPanel.Controls.Add(_treeView1, 0, 1);
            Controls.Add(_tableLayoutPanel);
            ResumeLayout(true);

        }
        public void BindToModel()
        {
            _viewModel.TwoWayBind(
                _treeView1,
                m => m.SelectedClasses,
                (m, v) => m.SelectedClasses = v,
                new TreeViewSelectionAdapter(_treeView1)
            );
        }
    }
}
