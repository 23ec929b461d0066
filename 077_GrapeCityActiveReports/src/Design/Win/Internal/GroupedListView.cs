/*
 * Extends ListView so a group's collapse state can be set by its index in Groups. SetGroupState
 * finds the group's internal ID by reflection and fills a native group-info structure with only
 * the state fields. It then copies that structure into unmanaged memory and sends it to the
 * control's window. Left-button-up messages go to the default window procedure before the normal
 * ListView handling, and every client-size change repaints the whole control.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class GroupedListView : ListView
  {
    private const int ListViewMessageStartId = 4096;
    private const int SetGroupInfoMessageId = 4243;
    private const int LeftButtonUpMessageId = 514;

    /// <summary>
    /// Negative indexes are ignored, while an index at or past Groups.Count throws from the Groups
    /// lookup. Reading Handle creates the window if it does not exist yet. The unmanaged buffer is
    /// freed in finally, even when marshalling or sending fails.
    /// </summary>
    public void SetGroupState(int index, GroupedListView.GroupState groupState)
    {
      if (index < 0)
        return;
      int groupId = this.GetGroupId(index);
      GroupedListView.GroupInfo lParam = GroupedListView.GroupInfo.CreateStateGroup(groupId, groupState);
      IntPtr buffer = IntPtr.Zero;
      try
      {
        buffer = Marshal.AllocHGlobal(lParam.CbSize);
        Marshal.StructureToPtr((object) lParam, buffer, false);
        GroupedListView.SendMessage(this.Handle, 4243, groupId, buffer);
      }
      finally
      {
        if (buffer != IntPtr.Zero)
          Marshal.FreeHGlobal(buffer);
      }
    }

    [DllImport("user32.dll", EntryPoint = "SendMessage")]
    private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

    protected override void WndProc(ref Message m)
    {
      if (m.Msg == LeftButtonUpMessageId)
        this.DefWndProc(ref m);
      base.WndProc(ref m);
    }

    protected override void OnClientSizeChanged(EventArgs e)
    {
      base.OnClientSizeChanged(e);
      this.Invalidate();
    }

    /// <summary>
    /// Maps a position in Groups to the group's non-public ID property, which is the id placed both
    /// in the message's wParam and in the structure.
    /// </summary>
    private int GetGroupId(int index)
    {
      ListViewGroup group = this.Groups[index];
      return (int) group.GetType().GetProperty("ID", BindingFlags.Instance | BindingFlags.NonPublic).GetValue((object) group);
    }

    [Flags]
    public enum GroupState
    {
      Unknown = -1,
      Normal = 0,
      Collapsed = 1,
      Collapsible = 8,
    }

    private enum GroupInfoMask
    {
      None = 0,
      State = 4,
    }

    private enum GroupStateMask
    {
      Normal = 0,
      Collapsed = 1,
      Hidden = 2,
    }

    /// <summary>
    /// Sequential layout with Unicode strings, so the fields line up with the native group-info
    /// structure. CbSize carries the marshalled size of the whole structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct GroupInfo
    {
      public int CbSize;
      public GroupedListView.GroupInfoMask Mask;
      [MarshalAs(UnmanagedType.LPWStr)]
      public string PszHeader;
      public int CchHeader;
      [MarshalAs(UnmanagedType.LPWStr)]
      public string PszFooter;
      public int CchFooter;
      public int IGroupId;
      public GroupedListView.GroupStateMask StateMask;
      public GroupedListView.GroupState State;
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
      public int IFirstItem;
      public IntPtr CItems;
      public IntPtr PszSubsetTitle;
      public IntPtr CchSubsetTitle;

      /// <summary>
      /// Only the size, mask, group id, state mask and state are set. Every other field stays zero or null.
      /// </summary>
      public static GroupedListView.GroupInfo CreateStateGroup(int groupId, GroupedListView.GroupState groupState)
      {
        // StateMask is Collapsed | Collapsible cast to GroupStateMask, which is 9. Only those two
        // bits of State are applied.
        return new GroupedListView.GroupInfo()
        {
          CbSize = Marshal.SizeOf(typeof (GroupedListView.GroupInfo)),
          Mask = GroupedListView.GroupInfoMask.State,
          IGroupId = groupId,
          StateMask = (GroupedListView.GroupStateMask) (GroupedListView.GroupState.Collapsed | GroupedListView.GroupState.Collapsible),
          State = groupState
        };
      }
    }
  }
}
