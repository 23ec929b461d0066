/*
 * Keeps a list of class names in step with the checked children of a TreeView's first root node,
 * and offers a native call that hides one node's checkbox. Each check change rebuilds the whole
 * list from node texts and reports it. A pushed list unchecks every child, then checks each child
 * whose text appears in it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ClassCheckAdapter : ControlAdapter<List<string>>
	{
		private readonly TreeView _treeView;
		private readonly DisposableList _disposables = new DisposableList();

		public ClassCheckAdapter(TreeView treeView)
		{
			if (treeView == null)
			{
				throw new ArgumentNullException(nameof(treeView));
			}
			_treeView = treeView;
			_treeView.AfterCheck += OnSelectionChanged;
			_disposables.Add(() => _treeView.AfterCheck -= OnSelectionChanged);
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			var result = new List<string>();
			// Only direct children of Nodes[0] count, so the tree must already have a root; the
			// root's own state is ignored.
			foreach (TreeNode node in _treeView.Nodes[0].Nodes)
			{
				if (node.Checked)
					result.Add(node.Text);
			}
			OnContentChanged(result);
		}
		protected override void SetValueImpl(List<string> value)
		{
			// Setting Checked raises AfterCheck, so OnSelectionChanged runs for each node whose
			// state changes here.
			var nodes = _treeView.Nodes[0].Nodes;
			foreach (var n in nodes)
			{
				((TreeNode)n).Checked = false;
			}
			// value must not be null; every node whose text equals an entry is checked, including
			// duplicates.
			foreach (var content in value)
			{
				foreach (TreeNode node in nodes)
				{
					if (node.Text == content)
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

	internal static class TreeViewNativeMethods
	{
		public const int TVIF_STATE = 0x8;
		public const int TVIS_STATEIMAGEMASK = 0xF000;
		public const int TV_FIRST = 0x1100;
		public const int TVM_SETITEM = TV_FIRST + 63;
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Zeroes the node's state image through TVM_SETITEM, which hides that node's checkbox
		/// only.
		/// </summary>
		public static void RemoveCheckBox(TreeView tvw, TreeNode node)
		{
			TreeViewItem tvi = new TreeViewItem();
			tvi.hItem = node.Handle;
			tvi.mask = TVIF_STATE;
			tvi.stateMask = TVIS_STATEIMAGEMASK;
			tvi.state = 0;
			// The unmanaged copy is freed in finally even if sending fails.
			IntPtr lParam = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(tvi));
			try
			{
				System.Runtime.InteropServices.Marshal.StructureToPtr(tvi, lParam, false);
				SendMessage(tvw.Handle, TVM_SETITEM, IntPtr.Zero, lParam);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(lParam);
			}
		}
		public struct TreeViewItem
		{
			public int mask;
			public IntPtr hItem;
			public int state;
			public int stateMask;
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
			public string lpszText;
			public int cchTextMax;
			public int iImage;
			public int iSelectedImage;
			public int cChildren;
			public IntPtr lParam;
		}
	}
}
