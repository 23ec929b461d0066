/*
 * Shows a header and a checkable tree of the model's classes under a root named after its
 * assembly, then binds the checked classes to SelectedClasses.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ClassSelectionView : BindingPanelBase
	{
		private TableLayoutPanel _tableLayoutPanel;
		private TreeView _treeView1;

		private DataSetSourceModel _viewModel;
		public ClassSelectionView(DataSetSourceModel viewModel, ControlFactory service) : base(service)
		{
			InitializeComponent();


			_viewModel = viewModel;
			_treeView1.BeginUpdate();
			_treeView1.Nodes.Add(viewModel.AssemblyName);
			foreach (var cl in viewModel.Classes)
			{
				_treeView1.Nodes[0].Nodes.Add(cl);
			}
			// The root's checkbox is hidden so only class nodes can be checked.
			TreeViewNativeMethods.RemoveCheckBox(_treeView1, _treeView1.Nodes[0]);
			_treeView1.ExpandAll();
			_treeView1.EndUpdate();
			// Binding comes after the tree is filled because the adapter reads Nodes[0].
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
			var header = ControlFactory.Header(DataBindingWizardResources.ChooseDataClasses);
			header.Dock = DockStyle.Fill;
			header.AutoSize = true;
			_tableLayoutPanel.Controls.Add(header, 0, 0);

			_treeView1 = new TreeView();
			_treeView1.Dock = DockStyle.Fill;
			_treeView1.CheckBoxes = true;
			_tableLayoutPanel.Controls.Add(_treeView1, 0, 1);
			Controls.Add(_tableLayoutPanel);
			ResumeLayout(true);
		}

		public void BindToModel()
		{
			_viewModel.TwoWayBind(_treeView1, m => m.SelectedClasses, (m, val) => m.SelectedClasses = val, new ClassCheckAdapter(_treeView1));
		}
	}
}
