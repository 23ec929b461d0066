/*
 * Routes clicks from managed tool strips, including items nested in drop-down menus at any depth,
 * to designer actions. SubscribeEvents attaches one handler to the strip and to each nested
 * drop-down, and UnsubscribeEvents detaches that handler in the same way. If a clicked item's Tag
 * names a DesignerAction member, that action runs, unless it is in the set of actions the item
 * handles itself. Either way, the toolbars are refreshed afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design
{
	partial class Designer
	{
		internal sealed partial class ToolStripHandler : IDisposable
		{
			#region fields
			/// <summary>
			/// Icon size is scaled from 16 pixels at 96 DPI, so 144 DPI gives 24.
			/// </summary>
			private static int _imageSize = (int)(16 * (float)DpiScaler.DpiForm / 96);
			#endregion fields
			/// <summary>
			/// Collects drop-down items level by level: first those in items, then, recursively,
			/// those among their children, stopping at the first level that has none.
			/// </summary>
			private static List<ToolStripDropDownItem> GetDropDowns(IEnumerable<ToolStripDropDownItem> items)
			{
				IEnumerable<ToolStripDropDownItem> dds = items.Where(
					item => item.HasDropDownItems);
				var ddsList = dds.ToList();
				if (dds.Any())
				{
					ddsList.AddRange(GetDropDowns(dds.SelectMany(dd => dd.DropDownItems.OfType<ToolStripDropDownItem>())));
				}
				return ddsList;
			}

			private static IEnumerable<ToolStripItem> GetItems(ToolStrip strip)
			{
				if (strip != null)
				{
					foreach (ToolStripItem item in strip.Items)
					{
						yield return item;
						if (item is ToolStripDropDownItem dd && dd.HasDropDownItems)
						{
							foreach (ToolStripItem ddItem in GetItems(dd.DropDown))
							{
								yield return ddItem;
							}
						}
					}
				}
			}

			private void SubscribeEvents(ToolStrip strip)
			{
				strip.ItemClicked += ToolStripItemClicked;
				GetDropDowns(strip).ForEach(s =>
				{
					s.DropDownItemClicked += ToolStripItemClicked;
				});
			}

			private void UnsubscribeEvents(ToolStrip strip)
			{
				strip.ItemClicked -= ToolStripItemClicked;
				GetDropDowns(strip).ForEach(s =>
				{
					s.DropDownItemClicked -= ToolStripItemClicked;
				});
			}

			private void ToolStripItemClicked(object sender, ToolStripItemClickedEventArgs e)
			{
				ToolStripItem item = e.ClickedItem;
				if (item.Tag == null)
				{
					return;
				}
				// Tags that are not strings naming a DesignerAction member are ignored.
				if (!(item.Tag is string actionname) || string.IsNullOrEmpty(actionname) || !Enum.IsDefined(typeof(DesignerAction), actionname))
				{
					return;
				}
				var action = (DesignerAction)Enum.Parse(typeof(DesignerAction), actionname);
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

			private void OnCommandsStateChanged(object sender, EventArgs e)
			{
				// Any exception from the refresh is discarded here, so it never reaches the
				// sender.
				try
				{
					UpdateToolBars();
				}
				catch (Exception)
				{
				}
			}

			#region Test support
			internal IList<ToolStrip> ManagedToolStripsForTests => _toolStrips;
			#endregion Test support
		}
	}
}
