/*
 * A wizard page shows one root node named after the assembly, with one checkable child per class,
 * and the root's checkbox removed. The adapter keeps the model's SelectedClasses in step with the
 * checked children. Each check rebuilds the whole list from the children, and a model change
 * unchecks every child and then checks those whose text matches.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ClassSelectionView : PanelBase
    {
        TableLayoutPanel _tableLayoutPanel;
        TreeView _treeView1;

        ClassDataSourceModel _viewModel;

        public ClassSelectionView(ClassDataSourceModel viewModel, ControlFactory factory) : base(factory)
        {
            // Must run first: the tree view is created here and used by the following lines.
            InitializeComponent();
            _viewModel = viewModel;
            _treeView1.BeginUpdate();
            _treeView1.Nodes.Add(viewModel.AssemblyName);
            foreach (var k in viewModel.Classes)
            {
                _treeView1.Nodes[0].Nodes.Add(k);
            }
            // Runs after the root exists, since it targets Nodes[0].
            TreeViewNativeMethods.RemoveCheckBox(_treeView1, _treeView1.Nodes[0]);
            _treeView1.ExpandAll();
            _treeView1.EndUpdate();

            // Bound last, because the adapter reads Nodes[0] and needs it filled.
            BindToModel();
        }

        protected void InitializeComponent()
        {

            this.SuspendLayout();
            _tableLayoutPanel = new TableLayoutPanel();

            _tableLayoutPanel.Dock = DockStyle.Fill;
            _tableLayoutPanel.ColumnCount = 1;
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            _tableLayoutPanel.RowCount = 2;
            _tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 10 });
            _tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 90 });

            var label = ControlFactory.Header(DataBindingWizardResources.ChooseDataClasses);
            label.Dock = DockStyle.Fill;
            label.AutoSize = true;
            _tableLayoutPanel.Controls.Add(label, 0, 0);

            _treeView1 = new TreeView();
            _treeView1.Dock = DockStyle.Fill;
            _treeView1.CheckBoxes = true;

            _tableLayoutPanel.Controls.Add(_treeView1, 0, 1);

            this.Controls.Add(_tableLayoutPanel);
            this.ResumeLayout(true);

        }

        public void BindToModel()
        {

            _viewModel.TwoWayBind(_treeView1, m => m.SelectedClasses, (m, v) => m.SelectedClasses = v, new TreeViewCheckedClassesAdapter(_treeView1));

        }

    }

    internal sealed class TreeViewCheckedClassesAdapter : ControlAdapter<List<string>>
    {
        private readonly TreeView _treeView;
        private readonly DisposableCollection _disposables = new DisposableCollection();

        public TreeViewCheckedClassesAdapter(TreeView treeView)
        {
            if (treeView == null) throw new ArgumentNullException("treeView");
            _treeView = treeView;
            _treeView.AfterCheck += OnSelectionChanged;
            _disposables.Add(() => _treeView.AfterCheck -= OnSelectionChanged);
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // Only direct children of the root count, collected in tree order.
            List<string> lstSelected = new List<string>();
            foreach (TreeNode t in _treeView.Nodes[0].Nodes)
            {
                if (t.Checked)
                    lstSelected.Add(t.Text);
            }
            OnContentChanged(lstSelected);
        }

        protected override void SetValueImpl(List<string> value)
        {
            TreeNodeCollection nodesRecursive = _treeView.Nodes[0].Nodes;
            // Each change to Checked raises AfterCheck, so OnSelectionChanged runs and reports the
            // list as it stands at that moment.
            foreach (TreeNode t in nodesRecursive)
            {
                t.Checked = false;
            }

            // A name that matches no node is ignored, and a name given twice only checks its node
            // twice.
            foreach (var x in value)
            {
                foreach (TreeNode t in nodesRecursive)
                {
                    if (t.Text == x)
                        t.Checked = true;
                }
            }
        }

        public override void Dispose()
        {
            _disposables.Dispose();
        }
    }

}
