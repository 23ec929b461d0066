/*
 * Strips the checkbox image from a single node of a WinForms TreeView. It sends a native
 * TVM_SETITEM message whose item changes only the state-image bits.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	internal static class TreeViewNative
	{
		/// <summary>
		/// The field order and types must match the native tree-view item structure, because it is
		/// copied byte for byte into unmanaged memory.
		/// </summary>
		public struct TVITEM
		{
			public int mask;

			public IntPtr hItem;

			public int state;

			public int stateMask;

			[MarshalAs(UnmanagedType.LPTStr)]
			public string lpszText;

			public int cchTextMax;

			public int iImage;

			public int iSelectedImage;

			public int cChildren;

			public IntPtr lParam;
		}

		public const int TV_FIRST = 4352;

		public const int TVM_SETITEM = 4415;

		public const int TVIF_STATE = 8;

		public const int TVIS_STATEIMAGEMASK = 61440;

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Uses both handles, so the tree and node must already exist natively. The unmanaged
		/// buffer is freed even if the send throws.
		/// </summary>
		public static void RemoveCheckBox(TreeView tree, TreeNode node)
		{
			var item = new TVITEM();
			item.hItem = node.Handle;
			item.mask = TVIF_STATE;
			item.stateMask = TVIS_STATEIMAGEMASK;
			// TVIF_STATE with the TVIS_STATEIMAGEMASK mask limits the change to the state image,
			// and zero clears it.
			item.state = 0;

			IntPtr lparam = Marshal.AllocHGlobal(Marshal.SizeOf(item));
			try
			{
				Marshal.StructureToPtr(item, lparam, false);
				SendMessage(tree.Handle, TVM_SETITEM, IntPtr.Zero, lparam);
			}
			finally
			{
				Marshal.FreeHGlobal(lparam);
			}
		}
	}
}
