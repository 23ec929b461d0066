/*
 * A ListView subclass that adds some handling of native list view groups. On a left button up
 * message it runs the default window procedure before the base handling, and it repaints the whole
 * control after each client size change. It also builds native group info structs that carry a
 * group state, with group ids read by reflection.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class GroupedListView : ListView
    {
        public GroupedListView()
        {
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == LeftButtonUpMessageId)
            {
                // The message then still reaches base.WndProc below, so both handlers see it.
                DefWndProc(ref m);
            }
            base.WndProc(ref m);
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            Invalidate();
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private partial struct NativeGroupInfo
        {
            /// <summary>
            /// CbSize is the marshalled size of the struct, and the Mask marks State as the only
            /// field to apply.
            /// </summary>
            public static NativeGroupInfo CreateStateGroup(int groupId, GroupState state)
            {
                return new NativeGroupInfo
                {
                    CbSize = Marshal.SizeOf(typeof(NativeGroupInfo)),
                    Mask = GroupInfoMask.State,
                    IGroupId = groupId,
                    State = state
                };
            }
        }

        private int GetGroupId(int index)
        {
            ListViewGroup group = Groups[index];
            // ListViewGroup has no public ID, so the non-public instance property is read by
            // reflection; an out-of-range index or a missing property throws.
            return (int) group.GetType().GetProperty("ID",
                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .GetValue(group);
        }
    }
}
