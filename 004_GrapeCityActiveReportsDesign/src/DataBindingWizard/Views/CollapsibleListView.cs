using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	/// <summary>
	/// This is an extension to the to the ListView that supports collapsable state for groups.
	/// The collapsable property work regardless of focus.
	/// Usage: Call SetGroupState with the group Index and the state to set it to.
	/// </summary>
	internal class CollapsibleListView : ListView
	{
		private const int ListViewMessageStartId = 4096;
		private const int SetGroupInfoMessageId = 4243;
		private const int LeftButtonUpMessageId = 514;

		public void SetGroupState(int groupIndex, GroupState state)
		{
			// Negative indexes are ignored. An index past Groups.Count throws from the Groups
			// indexer. Off Windows (no user32 list view groups) the groups keep their state.
			if (groupIndex < 0 || Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return;
			}

			var id = GetGroupId(groupIndex);
			var group = LvGroup.CreateStateGroup(id, state);
			IntPtr ptrGroup = IntPtr.Zero;
			try
			{
				// CbSize is the marshalled size of LvGroup. The buffer is freed in finally even if
				// SendMessage throws.
				ptrGroup = Marshal.AllocHGlobal(group.CbSize);
				Marshal.StructureToPtr(group, ptrGroup, false);
				// Reading Handle creates the window handle if it doesn't exist yet.
				SendMessage(Handle, SetGroupInfoMessageId, id, ptrGroup);
			}
			finally
			{
				if (ptrGroup != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(ptrGroup);
				}
			}
		}

		/// <summary>
		/// For left-button-up the message goes to DefWndProc and then to base.WndProc, so it is
		/// handled twice. Other messages go only through base.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == LeftButtonUpMessageId)
				DefWndProc(ref m);
			base.WndProc(ref m);
		}

		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			// Redraws the whole client area after a resize, not only the newly exposed part.
			Invalidate();
		}

		[DllImport("user32.dll")]
		private static extern int SendMessage(IntPtr window, int message, int wParam, IntPtr lParam);

		/// <summary>
		/// The native call needs the group's ID, not its position in Groups. The ID comes from the
		/// non-public "ID" property through reflection.
		/// </summary>
		private int GetGroupId(int groupIndex)
		{
			var group = Groups[groupIndex];
			return (int)group.GetType().GetProperty("ID", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(group);
		}

		[Flags]
		public enum GroupState
		{
			// Determine whether a group is collapsed.
			Unknown = -1,
			Normal = 0,
			Collapsed = 0x00000001,
			// Windows Vista and earlier: There is no get support for this flag.
			Collapsible = 0x00000008
		}
		private enum GroupInfoMask
		{
			None = 0x0000,
			State = 0x00000004
		}

		private enum GroupStateMask
		{
			Normal = 0x00000000,
			Collapsed = 0x00000001,
			Hidden = 0x00000002
		}

		/// <summary>
		/// Field order and types must match the native layout exactly, because CbSize and
		/// StructureToPtr depend on it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct LvGroup
		{
			public int CbSize;
			public GroupInfoMask Mask;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string PszHeader;
			public int CchHeader;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string PszFooter;
			public int CchFooter;
			public int IGroupId;
			public GroupStateMask StateMask;
			public GroupState State;
			public uint UAlign;

			public IntPtr PszSubtitle;
			public uint CchSubtitle;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string PszTask;
			public uint CchTask;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string PszDescriptionTop;
			public uint CchDescriptionTop;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string PszDescriptionBottom;
			public uint CchDescriptionBottom;

			public int ITitleImage;
			public int IExtendedImage;
			public int IFirstItem; // Read only
			public IntPtr CItems; // Read only
			public IntPtr PszSubsetTitle; // NULL if group is not subset
			public IntPtr CchSubsetTitle;

			/// <summary>
			/// Callers pass the group ID here. Only the State mask bit is set, and the other fields
			/// keep their defaults.
			/// </summary>
			public static LvGroup CreateStateGroup(int groupIndex, GroupState state)
			{
				var group = new LvGroup
				{
					CbSize = Marshal.SizeOf(typeof(LvGroup)),
					Mask = GroupInfoMask.State,
					IGroupId = groupIndex,
					StateMask = (GroupStateMask)(GroupState.Collapsed | GroupState.Collapsible),
					State = state
				};
				return group;
			}
		}
	}
}
