/*
 * Routes clicks on a toolbar and on the drop-downs returned by GetDropDowns to a single handler,
 * which reads each clicked item's Tag as the name of a DesignerAction and runs that action.
 * Toolbar state is refreshed after every recognised action and after command-state changes.
 * SubscribeEvents and UnsubscribeEvents attach and detach the same handler method, so they must be
 * called on the same toolbar for the detach to take effect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design
{
    /// <summary>
    /// A designer controll for editing ActiveReports reports.
    /// </summary>
    [LocalizedDescription("Desc_Designer")]
    [ToolboxBitmap(typeof(CommonResources), "CommonResources.Designer.bmp")]
    [ToolboxItem(true)]
    [LicenseProvider(typeof(ActiveReportsLicenseProvider))]
    public partial class Designer : UserControl, IUIService, IARDesignerService
    {
        internal sealed partial class ToolStripHandler : IDisposable
        {
            private void SubscribeEvents(ToolStrip toolbar)
            {
                toolbar.ItemClicked += ToolStripItemClicked;

                var dropDowns = GetDropDowns(toolbar);
                // Drop-down item clicks are not raised through the toolbar's ItemClicked, so each
                // drop-down gets its own subscription.
                dropDowns.ForEach(dd => dd.DropDownItemClicked += ToolStripItemClicked);
            }

            private void UnsubscribeEvents(ToolStrip toolbar)
            {
                toolbar.ItemClicked -= ToolStripItemClicked;

                var dropDowns = GetDropDowns(toolbar);
                dropDowns.ForEach(dd =>
                {
                    dd.DropDownItemClicked -= ToolStripItemClicked;
                });
            }

            private void ToolStripItemClicked(object sender, ToolStripItemClickedEventArgs e)
            {
                var clickedItem = e.ClickedItem;
                // A null Tag, or a Tag that is not a string, means the item carries no action and
                // the click is ignored.
                if (clickedItem.Tag == null)
                    return;

                var str = clickedItem.Tag as string;
                // IsDefined checks names case-sensitively, which guarantees that the Parse below
                // cannot throw; a Tag such as "Foo" that names no member is ignored.
                if (string.IsNullOrEmpty(str) || !Enum.IsDefined(typeof(DesignerAction), str))
                {
                    return;
                }

                var action = (DesignerAction)(Enum.Parse(typeof(DesignerAction), str));
                // Actions in this collection only trigger a toolbar refresh and are never passed
                // to ExecuteActionItem.
                if (_designerActionsHandledByToolStripItem.Contains(action))
                {
                    UpdateToolBars();
                    return;
                }


                ExecuteActionItem(action, clickedItem);
                UpdateToolBars();
            }

            private void OnCommandsStateChanged(object sender, EventArgs e)
            {
                // Any exception from the refresh is swallowed so that it does not propagate out of
                // the command-state event.
                try
                {
                    UpdateToolBars();
                }
                catch (Exception)
                {
                }
            }

            internal IList<ToolStrip> ManagedToolStripsForTests => _toolStrips;
        }
    }
}
