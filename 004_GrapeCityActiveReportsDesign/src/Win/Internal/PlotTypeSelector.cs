/*
 * A ListView that sets the native collapsed and collapsible state of a group. It does so by
 * marshalling a group-info structure into unmanaged memory and sending it in a window message. The
 * native group ID is read from ListViewGroup's non-public ID property, because the message expects
 * that ID rather than the group's position. The view also routes left-button-up messages through
 * the default window procedure before normal handling, and repaints fully on resize.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class PlotTypeSelector : ListView
	{
		[Flags]
		public enum GroupState
		{
			Unknown = -1,

			/// <summary>
			/// Normal.
			/// </summary>
			Normal = 0,

			/// <summary>
			/// Collapsed.
			/// </summary>
			Collapsed = 0x00000001,

			/// <summary>
			/// Collapse button is shown, if group is collapsible.
			/// </summary>
			Collapsible = 0x00000008,
		}

		private enum GroupInfoMask
		{
			None = 0,
			State = 0x00000004,
		}

		private enum GroupStateMask
		{
			Normal = 0,
			Collapsed = 0x00000001,
			Hidden = 0x00000002,
		}

		/// <summary>
		/// 0x1000 is LVM_FIRST, so +147 is LVM_SETGROUPINFO; 0x0202 is WM_LBUTTONUP.
		/// </summary>
		private const Int32 ListViewMessageStartId = 0x1000;
		private const Int32 SetGroupInfoMessageId = ListViewMessageStartId + 147;
		private const Int32 LeftButtonUpMessageId = 0x0202;

		/// <summary>
		/// The struct is copied field by field into native memory, so field order and types must
		/// match the native LVGROUP layout.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct ListViewGroupInfo
		{
			public Int32 CbSize;
			public GroupInfoMask Mask;

			[MarshalAs(UnmanagedType.LPWStr)]
			public String PszHeader;

			public Int32 CchHeader;

			[MarshalAs(UnmanagedType.LPWStr)]
			public String PszFooter;

			public Int32 CchFooter;

			public Int32 IGroupId;

			public GroupStateMask StateMask;

			public GroupState State;

			public UInt32 UAlign;

			public IntPtr PszSubtitle;

			public UInt32 CchSubtitle;

			[MarshalAs(UnmanagedType.LPWStr)]
			public String PszTask;

			public UInt32 CchTask;

			[MarshalAs(UnmanagedType.LPWStr)]
			public String PszDescriptionTop;

			public UInt32 CchDescriptionTop;

			[MarshalAs(UnmanagedType.LPWStr)]
			public String PszDescriptionBottom;

			public UInt32 CchDescriptionBottom;

			public Int32 ITitleImage;

			public Int32 IExtendedImage;

			public Int32 IFirstItem;

			public IntPtr CItems;

			public IntPtr PszSubsetTitle;
			public IntPtr CchSubsetTitle;

			/// <summary>
			/// The State mask tells the control to read only the state fields. StateMask covers the
			/// Collapsed and Collapsible bits (0x1 | 0x8 = 0x9), so other state bits are left as
			/// they are.
			/// </summary>
			public static ListViewGroupInfo CreateStateGroup(Int32 groupIndex, GroupState state)
			{
				return new ListViewGroupInfo()
				{
					CbSize = Marshal.SizeOf(typeof(ListViewGroupInfo)),
					Mask = GroupInfoMask.State,
					IGroupId = groupIndex,
					StateMask = (GroupStateMask)(GroupState.Collapsed | GroupState.Collapsible),
					State = state,
				};
			}
		}

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern Int32 SendMessage(IntPtr window, Int32 message, Int32 wParam, IntPtr lParam);

		public void SetGroupState(Int32 groupIndex, GroupState state)
		{
			// A negative index is ignored; an index past Groups.Count throws from the Groups
			// indexer.
			if (groupIndex < 0)
				return;

			Int32 groupId = GetGroupId(groupIndex);

			ListViewGroupInfo lvg = ListViewGroupInfo.CreateStateGroup(groupId, state);
			IntPtr lpLVGROUP = IntPtr.Zero;
			try
			{
				// The buffer is CbSize bytes and is freed in finally even if marshalling or
				// sending throws; false is passed because the buffer holds no earlier structure to
				// delete.
				lpLVGROUP = Marshal.AllocHGlobal(lvg.CbSize);
				Marshal.StructureToPtr(lvg, lpLVGROUP, false);

				SendMessage(Handle, SetGroupInfoMessageId, groupId, lpLVGROUP);
			}
			finally
			{
				if (lpLVGROUP != IntPtr.Zero)
					Marshal.FreeHGlobal(lpLVGROUP);
			}
		}

		protected override void WndProc(ref Message m)
		{
			// A left-button-up goes to the default window procedure first and then also to
			// base.WndProc.
			if (m.Msg == LeftButtonUpMessageId)
				DefWndProc(ref m);

			base.WndProc(ref m);
		}

		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			Invalidate();
		}

		private Int32 GetGroupId(Int32 groupIndex)
		{
			ListViewGroup group = Groups[groupIndex];
			// Reads the group's non-public ID through reflection, because the native message
			// expects that ID, not the group's index.
			PropertyInfo idProperty = group.GetType().GetProperty("ID", BindingFlags.Instance | BindingFlags.NonPublic);

			return (Int32)idProperty.GetValue(group);
		}
	}
}
