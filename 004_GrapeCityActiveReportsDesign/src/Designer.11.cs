/*
 * Keeps the designer's managed tool strips in step with designer commands. Items are linked to
 * commands by a Tag string naming a DesignerAction. Clicks on top-level items and on nested
 * dropdown items both go to ToolStripItemClicked, which runs the action and then refreshes every
 * item through UpdateToolBars. A change in command state triggers the same refresh. Dispose
 * detaches these handlers from strips that are still alive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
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
	/// Report designer base of ActiveReports.
	/// </summary>
	[LicenseProvider(typeof(DesignerLicenseProvider))]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(CommonResources), "CommonResources.Designer.bmp")]
	[LocalizedDescription("Desc_Designer")]
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		internal sealed partial class ToolStripHandler : IDisposable
		{
			public void UpdateToolBars()
			{
				// ToList takes a snapshot first, so removing disposed strips doesn't change
				// _toolStrips while it is being enumerated.
				_toolStrips.Where(a => a.IsDisposed).ToList().ForEach(a => _toolStrips.Remove(a));
				// GetItems is lazy, so ToArray makes it walk the strips once and lets both loops
				// below share the result.
				var allItems = _toolStrips.SelectMany(GetItems).ToArray();

				foreach (var item in allItems)
				{
					var tag = item.Tag as string;
					// Enum.Parse throws on a name that isn't defined, so tags that don't name a
					// DesignerAction are skipped here.
					if (!string.IsNullOrEmpty(tag) && Enum.IsDefined(typeof(DesignerAction), tag))
					{
						var action = (DesignerAction)Enum.Parse(typeof(DesignerAction), tag);
						UpdateActionItem(action, item);
					}
				}

				// Update enabled state for dropdown, if it has subitems.
				foreach (var item in allItems.Reverse()
					.OfType<ToolStripDropDownItem>().Where(a => a.HasDropDownItems))
				{
					if (item.DropDownItems.OfType<ToolStripItem>().Any())
					{
						// The dropdown stays enabled only while at least one child is enabled.
						item.Enabled = item.DropDownItems.OfType<ToolStripItem>().Any(a => a.Enabled);
					}
				}
			}

			public void Dispose()
			{
				_commandsStatus.CommandsStateChanged -= OnCommandsStateChanged;
				// Strips that are already disposed are skipped.
				CollectionHelper.ForEach(_toolStrips.Where(a => !a.IsDisposed), UnsubscribeEvents);
				_toolStrips.Clear();
				if (_zoomToolStrip != null && !_zoomToolStrip.IsDisposed)
				{
					_zoomToolStrip.Dispose();
					_zoomToolStrip = null;
				}
			}

			private static List<ToolStripDropDownItem> GetDropDowns(ToolStrip a)
			{
				return GetDropDowns(a.Items.OfType<ToolStripDropDownItem>());
			}

			/// <summary>
			/// Searches one nesting level per call and recurses into the children of dropdowns that
			/// have items. It stops at the first level with no such dropdowns.
			/// </summary>
			private static List<ToolStripDropDownItem> GetDropDowns(IEnumerable<ToolStripDropDownItem> a)
			{
				var dropDowns = a.Where(d => d.HasDropDownItems);
				var list = dropDowns.ToList();
				if (dropDowns.Any())
					// recursive call for nested dropdowns
					list.AddRange(GetDropDowns(dropDowns.SelectMany(e =>
						e.DropDownItems.OfType<ToolStripDropDownItem>())));
				return list;
			}

			private void SubscribeEvents(ToolStrip a)
			{
				a.ItemClicked += ToolStripItemClicked;
				GetDropDowns(a).ForEach(b => { b.DropDownItemClicked += ToolStripItemClicked; });
			}

			private void UnsubscribeEvents(ToolStrip a)
			{
				a.ItemClicked -= ToolStripItemClicked;
				GetDropDowns(a).ForEach(b => { b.DropDownItemClicked -= ToolStripItemClicked; });
			}

			private void ToolStripItemClicked(object a, ToolStripItemClickedEventArgs b)
			{
				var item = b.ClickedItem;
				if (item.Tag == null)
					return;
				var tag = item.Tag as string;
				if (string.IsNullOrEmpty(tag) || !Enum.IsDefined(typeof(DesignerAction), tag))
					return;
				var action = (DesignerAction)Enum.Parse(typeof(DesignerAction), tag);
				// Actions in this set skip ExecuteActionItem, but the toolbars are refreshed
				// either way.
				if (!_designerActionsHandledByToolStripItem.Contains(action))
				{
					ExecuteActionItem(action, item);
					UpdateToolBars();
				}
				else
				{
					UpdateToolBars();
				}
			}

			private void OnCommandsStateChanged(object a, EventArgs b)
			{
				try
				{
					UpdateToolBars();
				}
				catch (Exception ex)
				{
					// The exception is swallowed and only written to debug output, so a failed
					// refresh doesn't propagate to whatever raised the event.
					Debug.WriteLine(ex.Message);
				}
			}

			internal IList<ToolStrip> ManagedToolStripsForTests => _toolStrips;

			/// <summary>
			/// Returns all <see cref="ToolStripItem"/>s linked with toolstrip including dropdowns
			/// </summary>
			private static IEnumerable<ToolStripItem> GetItems(ToolStrip strip)
			{
				// A null strip yields nothing. Otherwise the walk is depth-first, with each item
				// yielded before its children.
				if (strip == null)
					yield break;
				foreach (ToolStripItem item in strip.Items)
				{
					yield return item;
					var dropDown = item as ToolStripDropDownItem;
					if (dropDown != null && dropDown.HasDropDownItems)
					{
						foreach (var childItem in GetItems(dropDown.DropDown))
							yield return childItem;
					}
				}
			}
		}
	}
}
