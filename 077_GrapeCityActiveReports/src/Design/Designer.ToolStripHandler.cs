/*
 * Builds the designer's menus and tool strip items, tags each item with the name of a
 * DesignerAction, and keeps those items in step with the designer. Clicks on managed strips reach
 * ToolStripItemClicked, which parses the tag back into an action, runs it through
 * ExecuteActionItem and then calls UpdateToolBars. UpdateToolBars asks the designer for each
 * tagged item's enabled, visible, checked and current value state. Font, style, color and zoom
 * items carry their own change handlers that run their action directly. The _toolStrips list and
 * _zoomToolStrip are shared state, and Dispose detaches the command-state and click handlers and
 * disposes the zoom combo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using WinColor = System.Drawing.Color;
using Image = System.Drawing.Image;

namespace GrapeCity.ActiveReports.Design
{
	public partial class Designer : UserControl,
						IUIService,
						IARDesignerService
	{
		internal sealed partial class ToolStripHandler : IDisposable
		{
			/// <summary>
			/// Leaves out the slicers entry unless the report designer reports SlicersEnabled, and
			/// leaves out the page header and footer entries when the report's viewer type is
			/// Dashboard.
			/// </summary>
			internal static ToolStripMenuItem GetReportToolstrip(Designer designer)
			{
                // When the designer's report is not a PageReport, reportDesigner stays null, so
                // slicersEnabled and isDashboard both end up false.
                var report = (designer.Report as PageReport)?.Report;
                var reportDesigner = report != null ? designer.DesignerHost?.GetDesigner(report) as ReportDesigner : null;
                var slicersEnabled = reportDesigner?.SlicersEnabled ?? false;
                var isDashboard = (reportDesigner?.Report?.ViewerType == ViewerType.Dashboard);

				// The conditional entries are null when switched off, and Where drops them, so
				// those commands are absent from the menu rather than hidden.
				return new ToolStripMenuItem(CommonResources.MainMenuReport, null, new[]{
						NewMenuItem(CommonResources.ReportMenuConvertToMaster,null,DesignerAction.ConvertToMaster),
						NewMenuItem(CommonResources.ReportMenuReportParams,Resources.Images.CmdReportParams,DesignerAction.ReportParams),
						NewMenuItem(CommonResources.ReportMenuReportImages,Resources.Images.CmdEmbededImages,DesignerAction.ReportImages),
						NewMenuItem(CommonResources.ReportMenuReportProperties,Resources.Images.CmdReportProperties,DesignerAction.ReportProperties),
						slicersEnabled ? NewMenuItem(CommonResources.ReportMenuReportSlicers,Resources.Images.CmdReportSlicers,DesignerAction.ReportSlicers) : null,
						NewMenuItem(CommonResources.ReportMenuReportParts, Resources.Images.CmdReportParts, DesignerAction.ReportParts),
						NewMenuItem(CommonResources.ReportMenuStyleSheetEditor, Resources.Images.CmdStyleSheetEditor, DesignerAction.StyleSheetEditor),
						NewMenuItem(CommonResources.ReportMenuSetMasterReport,null,DesignerAction.SetMasterReport),
						NewSeparator,
						NewSubMenu(CommonResources.ReportMenuView, CreateViewSubMenu()),
						NewSeparator,
						!isDashboard ? NewMenuItem(CommonResources.ReportMenuPageHeader,Resources.Images.CmdPageHeader,DesignerAction.PageHeader) : null,
						!isDashboard ? NewMenuItem(CommonResources.ReportMenuPageFooter,Resources.Images.CmdPageFooter,DesignerAction.PageFooter) : null,
						NewMenuItem(CommonResources.ReportMenuAddReportSection,Resources.Images.CmdAdd,DesignerAction.ReportSection)
					}.Where((e) => e != null).ToArray());
			}

			/// <summary>
			/// Holds the three entries that switch between the designer, script and preview tabs.
			/// </summary>
			private static ToolStripItem[] CreateViewSubMenu()
			{
				return new[]
				       {
					       NewMenuItem(CommonResources.DesignerTabPage, Resources.Images.CmdDesignerTab, DesignerAction.EditDesigner),
					       NewMenuItem(CommonResources.ScriptTabPage, Resources.Images.CmdCodeTab, DesignerAction.EditScript),
					       NewMenuItem(CommonResources.PreviewTabPage, Resources.Images.CmdPreviewTab, DesignerAction.EditPreview),
				       };
			}

			/// <summary>
			/// The combo is editable (DropDown style), so the user can either pick a listed zoom
			/// level or type one, and the instance is kept in _zoomToolStrip so Dispose can release
			/// it.
			/// </summary>
			private ToolStripComboBox CreateZoomCombo()
			{
				var combo = new ToolStripComboBox
				            {
					            AccessibleName = CommonResources.Zoom,
					            Sorted = false,
					            AutoSize = false,
					            DropDownStyle = ComboBoxStyle.DropDown,
					            Font = DefaultFontFactory.ApplicationDefaultFont
				            };

				// The ZoomValue tag lets UpdateToolBars find the combo and write the designer's
				// current zoom string into its Text.
				SetItemTag(combo, DesignerAction.ZoomValue);
				combo.Items.AddRange(ZoomLevels.ValueStrings.ToArray());
				// Width is the widest zoom string plus 0.175 of the DPI value as padding; at 96
				// DPI the padding is 16.8 px, so a 40 px wide string gives 56.8, rounded up to 57.
				combo.Width = (int)Math.Ceiling(ZoomLevels.ValueStrings.Max(a => TextRenderer.MeasureText(a ?? string.Empty, combo.Font).Width + 0.175f * DpiScaler.DpiX));

				combo.SelectedIndexChanged += ZoomComboSelectedIndexChanged;
				combo.KeyDown += ZoomComboKeyDown;

				_zoomToolStrip = combo;
				return combo;
			}

			/// <summary>
			/// Only Return commits typed text; the raw text goes to the designer, and SelectAll
			/// makes the next keystrokes replace it.
			/// </summary>
			private void ZoomComboKeyDown(object a, KeyEventArgs b)
			{
				if (b.KeyCode != Keys.Return) return;
				var combo = (ToolStripComboBox)a;
				_designer.ExecuteAction(DesignerAction.ZoomValue, combo.Text);
				UpdateToolBars();
				combo.SelectAll();
			}

			/// <summary>
			/// Passes the chosen list entry, one of the ZoomLevels strings, as the zoom value.
			/// </summary>
			private void ZoomComboSelectedIndexChanged(object a, EventArgs b)
			{
				var selectedItem = ((ToolStripComboBox)a).SelectedItem;
				_designer.ExecuteAction(DesignerAction.ZoomValue, selectedItem);
				UpdateToolBars();
			}

			/// <summary>
			/// Sizes are scaled to the current DPI, the font editors start at Arial and 10, and the
			/// color buttons receive the service provider for their drop-downs.
			/// </summary>
			private IEnumerable<ToolStripItem> CreateToolsFontSettings(IServiceProvider a)
			{
				return new List<ToolStripItem>(new ToolStripItem[]
				       {
					       NewStyleNameButton(CommonResources.cbStyleNamesCombo,string.Empty, DpiScaler.ScaleToCurrentDpi(new Size(120, 22)),DesignerAction.FormatStyle),
					       NewFontButton<FontFamilyNameEditor>(CommonResources.cbFontNamesCombo,@"Arial",    DpiScaler.ScaleToCurrentDpi(new Size(160, 22)),DesignerAction.FormatFontName),
					       NewFontButton<FontFamilySizeEditor>(CommonResources.cbFontSizesCombo,10,           DpiScaler.ScaleToCurrentDpi(new Size(50, 22)),DesignerAction.FormatFontSize),
					       NewSeparator,
					       NewEnabledButton(CommonResources.cbBold, Resources.Images.CmdBold,DesignerAction.FormatFontBold),
					       NewEnabledButton(CommonResources.cbItalic, Resources.Images.CmdItalic,DesignerAction.FormatFontItalic),
					       NewEnabledButton(CommonResources.cbUnderline, Resources.Images.CmdUnderline,DesignerAction.FormatFontUnderline),
					       NewSeparator,
					       NewColorButton(CommonResources.cbForeColor, Resources.Images.CmdForeColor,DesignerAction.FormatForeColor,a),
					       NewColorButton(CommonResources.cbBackColor, Resources.Images.CmdBackColor,DesignerAction.FormatBackColor,a),
					       NewSeparator,
					       NewEnabledButton(CommonResources.cbAlignLeft, Resources.Images.CmdTextAlignLeft,DesignerAction.FormatTextAlignLeft),
					       NewEnabledButton(CommonResources.cbAlignCenter, Resources.Images.CmdTextAlignCenter,DesignerAction.FormatTextAlignCenter),
					       NewEnabledButton(CommonResources.cbAlignRight, Resources.Images.CmdTextAlignRight,DesignerAction.FormatTextAlignRight),
					       NewEnabledButton(CommonResources.cbAlignJustify, Resources.Images.CmdTextAlignJustify,DesignerAction.FormatTextAlignJustify),
					       NewSeparator,
					       NewEnabledButton(CommonResources.cbBullets, Resources.Images.CmdBullets,DesignerAction.FormatRTFBullets),
					       NewEnabledButton(CommonResources.cbIndent, Resources.Images.CmdIndent,DesignerAction.FormatRTFIndent),
					       NewEnabledButton(CommonResources.cbOutdent, Resources.Images.CmdOutdent,DesignerAction.FormatRTFOutdent),
				       });
			}

			/// <summary>
			/// The tag holds the action's enum name; UpdateToolBars and ToolStripItemClicked parse
			/// it back with Enum.Parse, and items whose tag is not a defined DesignerAction name
			/// are ignored by both.
			/// </summary>
			private static void SetItemTag(ToolStripItem a, object b)
			{
				a.Tag = b.ToString();
			}

			private static ToolStripItem NewMenuItem(string a, Image b, object c)
			{
				var menuItem = new ToolStripMenuItem(a, b);
				SetItemTag(menuItem, c);
				return menuItem;
			}

			/// <summary>
			/// No click handler is attached; clicks are routed through the strip's ItemClicked or
			/// DropDownItemClicked events instead.
			/// </summary>
			private static ToolStripItem NewMenuItem(string a, Image b, object c, Keys d)
			{
				var menuItem = new ToolStripMenuItem(a, b, null, d);
				SetItemTag(menuItem, c);
				return menuItem;
			}

			/// <summary>
			/// A submenu gets no tag, so clicking it runs no action, and UpdateToolBars derives its
			/// Enabled state from its children.
			/// </summary>
			private static ToolStripItem NewSubMenu(string a, ToolStripItem[] b)
			{
				var subMenu = new ToolStripMenuItem(a);
				subMenu.DropDownItems.AddRange(b);
				return subMenu;
			}

			private static ToolStripItem NewDisabledButton(string a, Image b, DesignerAction c)
			{
				return NewButton(a, b, c, false);
			}

			private static ToolStripItem NewButton(string a, Image b, DesignerAction c, bool d)
			{
				var button = new ToolStripButton(a, b);
				SetItemTag(button, c);
				button.DisplayStyle = ToolStripItemDisplayStyle.Image;
				button.Enabled = d;
				button.DoubleClickEnabled = true;
				return button;
			}

			private static ToolStripItem NewEnabledButton(string a, Image b, DesignerAction c)
			{
				return NewButton(a, b, c, true);
			}

			/// <summary>
			/// The action is copied into a local captured by the change handler, which runs it with
			/// the button's current color.
			/// </summary>
			private ToolStripItem NewColorButton(string a, Image b, DesignerAction c, IServiceProvider d)
			{
				var command = c;
				var newEditorButton = new ToolStripDropDownColorButton(d) { Text = a, Image = b };
				SetItemTag(newEditorButton, command);
				newEditorButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
				newEditorButton.SelectedValueChanged += (e, f) => ExecuteActionItem(command, newEditorButton);
				return newEditorButton;
			}

			private ToolStripItem NewFontButton<T>(string a, object b, Size c, DesignerAction d)
				where T : BaseFontEditor, new()
			{
				var command = d;
				var fontButton = new ToolStripFontButton(new T()) { Text = a, Value = b, Size = c };
				SetItemTag(fontButton, command);
				fontButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
				fontButton.SelectedValueChanged += (e, f) => ExecuteActionItem(command, fontButton);
				return fontButton;
			}

			/// <summary>
			/// Unlike the font buttons, the style-name button is handed the designer itself along
			/// with its editor.
			/// </summary>
			private ToolStripItem NewStyleNameButton(string a, object b, Size c, DesignerAction d)
			{
				var command = d;
				var styleNameButton = new ToolStripStyleNameButton(new StyleNameEditor(), _designer) { Text = a, Value = b, Size = c };
				SetItemTag(styleNameButton, command);
				styleNameButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
				styleNameButton.SelectedValueChanged += (e, f) => ExecuteActionItem(command, styleNameButton);
				return styleNameButton;
			}

			/// <summary>
			/// Returns a new separator on each read, so every place it is used gets its own
			/// instance.
			/// </summary>
			private static ToolStripItem NewSeparator
			{
				get { return new ToolStripSeparator(); }
			}

			/// <summary>
			/// Chooses the argument per action: style, font name, font size and zoom pass the
			/// drop-down button's Value, or null if the item is not a ToolStripDropDownButtonEx;
			/// the two colors fall back to WinColor.Empty; every other action passes null.
			/// </summary>
			private void ExecuteActionItem(DesignerAction a, ToolStripItem b)
			{
				object value = null;
				
				switch (a)
				{
					// Style Name
					case DesignerAction.FormatStyle:
					// Font Name
					case DesignerAction.FormatFontName:
					// Font Size
					case DesignerAction.FormatFontSize:
					case DesignerAction.ZoomValue:
						value = GetToolStripValue(b);
						break;
					// Case of Color item
					case DesignerAction.FormatForeColor:
					case DesignerAction.FormatBackColor:
						value = GetToolStripValue(b, WinColor.Empty);
						break;
				}

				_designer.ExecuteAction(a, value);
			}

			/// <summary>
			/// Enabled and Visible are set for every tagged item; Checked only for buttons and menu
			/// items, Value for drop-down editors, and Text for combos, where a non-string value
			/// becomes an empty string.
			/// </summary>
			private void UpdateActionItem(DesignerAction a, ToolStripItem b)
			{
				b.Enabled = _designer.QueryActionEnabled(a);
				b.Visible = _designer.QueryActionVisible(a);

				var button = b as ToolStripButton;
				if (button != null)
					button.Checked = _designer.QueryActionChecked(a);
				var item = b as ToolStripMenuItem;
				if (item != null)
					item.Checked = _designer.QueryActionChecked(a);
				var dropDownButton = b as ToolStripDropDownButtonEx;
				if (dropDownButton != null)
				{
					dropDownButton.Value = _designer.QueryActionValue(a);
				}
				
				var comboBox = b as ToolStripComboBox;

				if (comboBox != null)
				{
					comboBox.Text = (_designer.QueryActionValue(a) as string) ?? string.Empty;
				}
			}

			/// <summary>
			/// Returns the supplied default when the item is not a ToolStripDropDownButtonEx;
			/// otherwise casts its Value to T.
			/// </summary>
			private static T GetToolStripValue<T>(ToolStripItem a, T b)
			{
				var dropDownButton = a as ToolStripDropDownButtonEx;
				return dropDownButton == null ? b : (T)dropDownButton.Value;
			}

			private static object GetToolStripValue(ToolStripItem a)
			{
				return GetToolStripValue<object>(a, null);
			}

			/// <summary>
			/// Goes only one level deep: for a menu strip holding the Report menu it yields Report
			/// and its entries, including the View submenu, but not the View submenu's three tab
			/// entries.
			/// </summary>
			internal static IEnumerable<ToolStripItem> GetItems(ToolStrip a)
			{
				foreach (ToolStripItem item in a.Items)
				{
					yield return item;

					var dropDown = item as ToolStripDropDownItem;
					if (dropDown == null || !dropDown.HasDropDownItems) continue;

					foreach (var child in dropDown.DropDownItems.OfType<ToolStripItem>())
						yield return child;
				}
			}

			public void UpdateToolBars()
			{
				// ToList takes a snapshot first so disposed strips can be removed without changing
				// the list while it is being enumerated.
				_toolStrips.Where(a => a.IsDisposed).ToList().ForEach(a => _toolStrips.Remove(a));

				var items = _toolStrips.SelectMany(GetItems).ToArray();

				foreach (var t in items)
				{
					var tag = t.Tag as string;
					// Untagged items such as separators and submenus are skipped here.
					if (string.IsNullOrEmpty(tag)) continue;
					if (!Enum.IsDefined(typeof(DesignerAction), tag)) continue;

					var command = (DesignerAction)Enum.Parse(typeof(DesignerAction), tag);
					UpdateActionItem(command, t);
				}

				// Reversing puts child drop-downs before their parents, and each parent with
				// children becomes enabled when at least one child is currently enabled.
				foreach (var t1 in items.AsEnumerable().Reverse().OfType<ToolStripDropDownItem>().Where(a => a.HasDropDownItems))
				{
					if (t1.DropDownItems.OfType<ToolStripItem>().Any())
					{
						t1.Enabled = t1.DropDownItems.OfType<ToolStripItem>().Any(a => a.Enabled);
					}
				}
			}

			public void Dispose()
			{
				_commandsStatus.CommandsStateChanged -= OnCommandsStateChanged;

				// Only strips that are still alive are unsubscribed, then the list is emptied.
				_toolStrips.Where(a => !a.IsDisposed).ForEach(UnsubscribeEvents);
				_toolStrips.Clear();

				if (_zoomToolStrip != null && !_zoomToolStrip.IsDisposed)
				{
					_zoomToolStrip.Dispose();
					_zoomToolStrip = null;
				}
				
			}
			
			/// <summary>
			/// Unlike GetItems, this collects drop-down items that have children at every depth.
			/// </summary>
			private static List<ToolStripDropDownItem> GetDropDowns(ToolStrip a)
			{
				return GetDropDowns(a.Items.OfType<ToolStripDropDownItem>());
			}

			private static List<ToolStripDropDownItem> GetDropDowns(IEnumerable<ToolStripDropDownItem> a)
			{
				// Recursion stops at the first level where no drop-down has children.
				var items = a.Where(d => d.HasDropDownItems);
				var result = items.ToList();
				if (items.Any())
					result.AddRange(GetDropDowns(items.SelectMany(e => e.DropDownItems.OfType<ToolStripDropDownItem>())));
				return result;
			}

			/// <summary>
			/// Hooking DropDownItemClicked on every nested drop-down lets clicks on menu entries at
			/// any depth reach ToolStripItemClicked.
			/// </summary>
			private void SubscribeEvents(ToolStrip a)
			{
				a.ItemClicked += ToolStripItemClicked;
				GetDropDowns(a).ForEach(b => b.DropDownItemClicked += ToolStripItemClicked);
			}

			/// <summary>
			/// Walks the same drop-down structure as SubscribeEvents so the same handlers are
			/// removed.
			/// </summary>
			private void UnsubscribeEvents(ToolStrip a)
			{
				a.ItemClicked -= ToolStripItemClicked;
				GetDropDowns(a).ForEach(b => b.DropDownItemClicked -= ToolStripItemClicked);
			}

			private void ToolStripItemClicked(object a, ToolStripItemClickedEventArgs b)
			{
				var item = b.ClickedItem;
				
				// Items without a string tag that names a DesignerAction are ignored.
				if (item.Tag == null) return;
				var tag = item.Tag as string;
				if (string.IsNullOrEmpty(tag)) return;
				if (!Enum.IsDefined(typeof(DesignerAction), tag)) return;

				var designerAction = (DesignerAction)Enum.Parse(typeof(DesignerAction), tag);

				// Actions in _designerActionsHandledByToolStripItem are run by the item's own
				// value-change handler, so here the toolbars are only refreshed and the action is
				// not run a second time.
				if (!_designerActionsHandledByToolStripItem.Contains(designerAction))
				{
					ExecuteActionItem(designerAction, item);
					UpdateToolBars();
				}
				else
				{
					UpdateToolBars();
				}
			}

			/// <summary>
			/// Any exception thrown while refreshing is caught and discarded, so it does not escape
			/// the command-state notification.
			/// </summary>
			private void OnCommandsStateChanged(object a, EventArgs b)
			{
				try
				{
					UpdateToolBars();
				}
				catch (Exception)
				{
				}
			}

			/// <summary>
			/// Returns the live list, so tests see strips being added and pruned as they happen.
			/// </summary>
			internal IList<ToolStrip> ManagedToolStripsForTests
			{
				get { return _toolStrips; }
			}
		}
	}
}
