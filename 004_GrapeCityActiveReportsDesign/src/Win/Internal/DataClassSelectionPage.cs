/*
 * Shows the chosen assembly as a single root node with its classes as checkable children, and
 * keeps the checked set in step with the view model's SelectedClasses. ClassTreeAdapter rebuilds
 * the whole list from the children's checked state on every AfterCheck. When the model sets the
 * list, it unchecks every child and then checks the matches. Page and adapter both read Nodes[0],
 * so the tree must be filled before BindToModel attaches the adapter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using ClassSelectionModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ObjectCreateDatasetViewModel;
    using DisposableCollection = GrapeCity.ActiveReports.QueryDesigner.Joins.DisposableCollection;

    class DataClassSelectionPage : BindableControl
    {
        private ClassSelectionModel _viewModel;

        public DataClassSelectionPage(ClassSelectionModel viewModel, DesignControlFactory ui) : base(ui)
        {
            InitializeComponent();

            _viewModel = viewModel;
            // Redrawing is suspended until EndUpdate while the root node and every class node are
            // added.
            _treeView1.BeginUpdate();

            _treeView1.Nodes.Add(viewModel.AssemblyName);
            foreach (var @class in viewModel.Classes)
            {
                _treeView1.Nodes[0].Nodes.Add(@class);
            }
            // The root's checkbox is removed so that only class nodes can be checked.
            TreeViewNative.RemoveCheckBox(_treeView1, _treeView1.Nodes[0]);
            _treeView1.ExpandAll();
            _treeView1.EndUpdate();
            BindToModel();
        }

        protected void InitializeComponent()
        {
            SuspendLayout();
            //
            // _tableLayoutPanel
            //
            _tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1
            };
            _tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            _tableLayoutPanel.RowCount = 2;
            _tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle { SizeType = System.Windows.Forms.SizeType.Percent, Height = 10f });
            _tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle { SizeType = System.Windows.Forms.SizeType.Percent, Height = 90f });

            var header = DesignControlFactory.Header(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.ChooseDataClasses);
            header.Dock = DockStyle.Fill;
            header.AutoSize = true;
            _tableLayoutPanel.Controls.Add(header, 0, 0);

            _treeView1 = new System.Windows.Forms.TreeView();
            _treeView1.Dock = DockStyle.Fill;
            _treeView1.CheckBoxes = true;

            _tableLayoutPanel.Controls.Add(_treeView1, 0, 1);
            Controls.Add(_tableLayoutPanel);
            ResumeLayout(true);
        }

        public void BindToModel()
        {
            _viewModel.TwoWayBind(_treeView1, m => m.SelectedClasses, (t, v) => t.SelectedClasses = v, new ClassTreeAdapter(_treeView1));
        }

        private TableLayoutPanel _tableLayoutPanel;
        private TreeView _treeView1;
    }

    internal sealed class ClassTreeAdapter : ControlAdapter<List<string>>
    {
        private readonly TreeView _treeView;

        private readonly DisposableCollection _disposables = new DisposableCollection();

        public ClassTreeAdapter(TreeView treeView)
        {
            if (treeView == null)
            {
                throw new ArgumentNullException(nameof(treeView));
            }

            _treeView = treeView;
            _treeView.AfterCheck += OnSelectionChanged;
            _disposables.Add(() =>
            {
                _treeView.AfterCheck -= OnSelectionChanged;
            });
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // The list follows tree order, not click order. For example, classes A, B and C with C
            // and A checked give ["A", "C"].
            List<string> returnValue = new List<string>();
            foreach (TreeNode node in _treeView.Nodes[0].Nodes)
            {
                if (node.Checked)
                {
                    returnValue.Add(node.Text);
                }
            }
            OnContentChanged(returnValue);
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="nodes">The value.</param>
        protected override void SetValueImpl(List<string> nodes)
        {
            var treeNods = _treeView.Nodes[0].Nodes;
            // Every child is unchecked first, so classes absent from the list end up unchecked.
            // Each Checked change raises AfterCheck, which runs OnSelectionChanged.
            foreach (var node in treeNods)
                ((TreeNode)node).Checked = false;
            foreach (string @class in nodes)
            {
                // Every node whose text matches is checked, including duplicates. A name with no
                // matching node is ignored.
                foreach (TreeNode node in treeNods)
                {
                    if (node.Text == @class)
                    {
                        node.Checked = true;
                    }
                }
            }
        }

        public override void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
