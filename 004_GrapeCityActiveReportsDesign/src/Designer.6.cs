/*
 * Routes clicks from designer tool strips to designer actions. SubscribeEvents attaches one
 * handler to a strip and to every nested drop-down item that has children, which GetDropDowns
 * finds recursively. UnsubscribeEvents detaches the handler the same way, recomputing the
 * drop-down list when it is called. A clicked item whose Tag is a string naming a DesignerAction
 * member is parsed and executed through ExecuteActionItem, unless the item handles that action
 * itself. The toolbars are refreshed after every such click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Export.Html.Section;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Export.Xml.Section;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The designer to design.
	/// </summary>
	public partial class Designer : UserControl, System.Windows.Forms.Design.IUIService, IARDesignerService
	{
		/// <summary>
		/// Handles ToolStrips.
		/// </summary>
		internal sealed partial class ToolStripHandler : IDisposable
		{
#pragma warning disable CS0169
			// depends on current DPI settings of a user display
			private static int _imageSize = (int)(16f * DpiScaling.DpiForm / 96f);
#pragma warning restore

			/// <summary>
			/// Returns the given items that have child items, then their matching descendants level
			/// by level. For a File menu holding an Export submenu with children, the result is
			/// File then Export. The recursion ends at the first level with no such items.
			/// </summary>
			private static List<ToolStripDropDownItem> GetDropDowns(IEnumerable<ToolStripDropDownItem> items)
			{
				var withDropDownItems = items.Where(item => item.HasDropDownItems);
				var dropDowns = withDropDownItems.ToList();
				if (withDropDownItems.Any())
				{
					dropDowns.AddRange(
						GetDropDowns(
							withDropDownItems.SelectMany(dd => dd.DropDownItems.OfType<ToolStripDropDownItem>())));
				}

				return dropDowns;
			}

			private void SubscribeEvents(ToolStrip strip)
			{
				strip.ItemClicked += ToolStripItemClicked;

				var dropDowns = GetDropDowns(strip.Items.OfType<ToolStripDropDownItem>());
				dropDowns.ForEach(s => { s.DropDownItemClicked += ToolStripItemClicked; });
			}

			private void UnsubscribeEvents(ToolStrip strip)
			{
				strip.ItemClicked -= ToolStripItemClicked;

				var dropDowns = GetDropDowns(strip.Items.OfType<ToolStripDropDownItem>());
				dropDowns.ForEach(s => { s.DropDownItemClicked -= ToolStripItemClicked; });
			}

			private void ToolStripItemClicked(object sender, ToolStripItemClickedEventArgs e)
			{
				var toolStripItem = e.ClickedItem;

				if (toolStripItem.Tag == null)
				{
					return;
				}

				var action = toolStripItem.Tag as string;
				// Enum.IsDefined on a string matches member names exactly. A Tag with different
				// casing, or any Tag that is not a string, is ignored.
				if (string.IsNullOrEmpty(action) || !Enum.IsDefined(typeof(DesignerAction), action))
				{
					return;
				}

				var verb = (DesignerAction)Enum.Parse(typeof(DesignerAction), action);
				// Actions in this set are carried out by the item itself, so only the toolbar
				// state is refreshed.
				if (_designerActionsHandledByToolStripItem.Contains(verb))
				{
					UpdateToolBars();
					return;
				}

				ExecuteActionItem(verb, toolStripItem);
				UpdateToolBars();
			}

			private void OnCommandsStateChanged(object sender, EventArgs e)
			{
				// Any exception from the refresh is discarded, so a state-change notification
				// never throws back to its sender.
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

		private delegate DataSourceCredentials GetCredentialsDelegate(System.ComponentModel.Design.IServiceContainer serviceContainer, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IWin32Window owner, bool isRepeatedRequest);
	}
}
