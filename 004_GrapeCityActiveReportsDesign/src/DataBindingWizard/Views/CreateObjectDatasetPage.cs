/*
 * Builds the wizard page where the user ticks data classes from one assembly. The constructor
 * fills a TreeView with a single root node for the assembly and one child per class name. It then
 * strips the root's checkbox with a native tree-view message and binds the checked children two
 * ways to the view model's SelectedClasses. TreeViewSelectionAdapter turns AfterCheck events into
 * a list of checked child texts. It applies a list back by unchecking every child and rechecking
 * the ones whose text matches. Both directions read only Nodes[0].Nodes, so the root must exist
 * before the adapter is used.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    using DisposablesCollection = GrapeCity.Viewer.Common.DisposablesCollection;
    internal class CreateObjectDatasetPage : DataWizardPanel
    {
        private TableLayoutPanel _tableLayoutPanel;
        private TreeView _treeView1;
        private ObjectCreateDatasetViewModel _viewModel;

        public CreateObjectDatasetPage(ObjectCreateDatasetViewModel viewModel, DataWizardUiFactory ui) : base(ui)
        {
            //it is important first to initialize the control and after that to set the data source of her to InitializeComponent
            InitializeComponent();
            _viewModel = viewModel;

            // BeginUpdate and EndUpdate bracket the filling so the tree redraws once instead of
            // once per added node.
            _treeView1.BeginUpdate();
            _treeView1.Nodes.Add(viewModel.AssemblyName);
            foreach (var className in viewModel.Classes)
            {
                _treeView1.Nodes[0].Nodes.Add(className);
            }
            // Runs after the children are added and before binding. It needs the root's native
            // handle, and it leaves the root without a checkbox while every class node keeps one.
            TreeNodeCheckBoxRemover.RemoveCheckBox(_treeView1, _treeView1.Nodes[0]);
            _treeView1.ExpandAll();
            _treeView1.EndUpdate();
            // Binding comes last, so any value pushed from the model finds the class nodes already
            // in place.
            BindToModel();
        }

        protected void InitializeComponent()
        {
            SuspendLayout();
            _tableLayoutPanel = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1
            };
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            _tableLayoutPanel.RowCount = 2;
            _tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 10f });
            _tableLayoutPanel.RowStyles.Add(new RowStyle() { SizeType = SizeType.Percent, Height = 90f });
            var header = DataWizardUiFactory.Header(DataBindingWizardResources.ChooseDataClasses);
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
            // Model changes reach the tree through the adapter's SetValueImpl, and check changes
            // reach the model through the setter lambda.
            _viewModel.TwoWayBind(_treeView1, m => m.SelectedClasses, (t, v) => t.SelectedClasses = v
            , new TreeViewSelectionAdapter(_treeView1));
        }
    }

    internal sealed class TreeViewSelectionAdapter : ControlAdapter<List<string>>
    {
        private readonly TreeView _treeView;
        private readonly DisposablesCollection _disposables = new DisposablesCollection();

        public TreeViewSelectionAdapter(TreeView treeView)
        {
            if (treeView == null) throw new System.ArgumentNullException("treeView");
            _treeView = treeView;
            _treeView.AfterCheck += OnSelectionChanged;
            // Registering the unsubscribe here lets Dispose detach the AfterCheck handler.
            _disposables.Add(() => _treeView.AfterCheck -= OnSelectionChanged);
        }

        private void OnSelectionChanged(object sender, System.EventArgs e)
        {
            List<string> nodes = new List<string>();
            // Only direct children of the root are read. For classes A, B and C with only B
            // checked, the list sent is ["B"].
            foreach (TreeNode node in _treeView.Nodes[0].Nodes)
            {
                if (node.Checked == true)
                {
                    nodes.Add(node.Text);
                }
            }
            OnContentChanged(nodes);
        }

        /// <summary>
        /// Unchecks everything first, so classes missing from the list end up unchecked. Each
        /// Checked assignment raises AfterCheck, which runs OnSelectionChanged with the list as it
        /// stands at that moment.
        /// </summary>
        protected override void SetValueImpl(List<string> nodes)
        {
            var allNodes = _treeView.Nodes[0].Nodes;
            foreach (var i in allNodes)
            {
                ((TreeNode)i).Checked = false;
            }

            // Names with no matching node are skipped, and every child whose text equals a name is
            // checked.
            foreach (var item in nodes)
            {
                foreach (TreeNode i in allNodes)
                {
                    if (i.Text == item)
                    {
                        i.Checked = true;
                    }
                }
            }
        }

        public override void Dispose()
        {
            _disposables.Dispose();
        }
    }

    /// <summary>
    /// Hides a tree node's checkbox by clearing its state image, which is where a TreeView with
    /// CheckBoxes keeps the box.
    /// </summary>
    internal static class TreeNodeCheckBoxRemover
    {
        public const int TVIF_STATE = 0x8;
        public const int TVIS_STATEIMAGEMASK = 0xF000;
        public const int TV_FIRST = 0x1100;                 // Tree-View messages
        public const int TVM_SETITEM = TV_FIRST + 63;

        // SendMessage allows you to send messages to Windows and get a response back
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Field order must match the native TVITEM layout, because the struct is marshalled field
        /// by field into the buffer sent with the message.
        /// </summary>
        public struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;
            [MarshalAs(UnmanagedType.LPTStr)]
            public String lpszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }

        public static void RemoveCheckBox(TreeView tree, TreeNode node)
        {
            var tvItem = new TVITEM();
            tvItem.hItem = node.Handle;
            tvItem.mask = TVIF_STATE;
            // The stateMask limits the change to the state-image bits, and a state of 0 removes
            // the image and with it the checkbox. The text field is ignored because the mask has
            // no text flag.
            tvItem.stateMask = TVIS_STATEIMAGEMASK;
            tvItem.state = 0;

            // The native message takes a pointer, so the struct is copied into unmanaged memory.
            // The finally block frees that memory even if sending throws.
            var lParam = Marshal.AllocHGlobal(Marshal.SizeOf(tvItem));
            try
            {
                Marshal.StructureToPtr(tvItem, lParam, false);
                SendMessage(tree.Handle, TVM_SETITEM, IntPtr.Zero, lParam);
            }
            finally
            {
                Marshal.FreeHGlobal(lParam);
            }
        }
    }
}
