/*
 * Builds the designer's menus and its formatting and zoom toolbar items, and links each one to a
 * DesignerAction. Every item gets its action name as a string in Tag through SetItemTag.
 * Value-carrying items (zoom combo, color, font and style-name buttons) call
 * _designer.ExecuteAction themselves when their value changes. ExecuteActionItem sends an action
 * with the value read from an item, and UpdateActionItem copies the designer's enabled, visible,
 * checked and value state back onto an item. The Report menu is built from the current report's
 * designer, so its contents change with the slicer setting and the viewer type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The Designer control.
	/// </summary>
	[LocalizedDescription("Desc_Designer")]
	[ToolboxBitmap(typeof(Resources.CommonResources), "CommonResources.Designer.bmp")]
	[LicenseProvider(typeof(DesignerLicenseProvider))]
	[ToolboxItem(true)]
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		internal sealed partial class ToolStripHandler : IDisposable
		{
			/// <summary>
			/// Builds the top-level File, Edit and Report menus. The leaf items get no click
			/// handler here, only their action in Tag, so whatever dispatches them has to read the
			/// action from Tag.
			/// </summary>
			private static IEnumerable<ToolStripItem> CreateMenuItems(Designer designer)
			{
				var file = new ToolStripMenuItem(Resources.CommonResources.cbFile, null, new ToolStripItem[]{
					NewMenuItem(Resources.CommonResources.cbNew, Resources.Images.CmdNewReport, DesignerAction.NewReport, Keys.Control | Keys.N),
					NewMenuItem(Resources.CommonResources.cbOpen, Resources.Images.CmdOpen, DesignerAction.FileOpen, Keys.Control | Keys.O),
					NewMenuItem(Resources.CommonResources.cbSave, Resources.Images.CmdSave, DesignerAction.FileSave, Keys.Control | Keys.S) });

				var edit = new ToolStripMenuItem(Resources.CommonResources.cbEdit, null, new[]
				{
					NewMenuItem(Resources.CommonResources.cbUndo, Resources.Images.CmdUndo, DesignerAction.EditUndo, Keys.Control | Keys.Z),
					NewMenuItem(Resources.CommonResources.cbRedo, Resources.Images.CmdRedo, DesignerAction.EditRedo, Keys.Control | Keys.Y),
					NewSeparator,
					NewMenuItem(Resources.CommonResources.cbCut, Resources.Images.CmdCut, DesignerAction.EditCut, Keys.Control | Keys.X),
					NewMenuItem(Resources.CommonResources.cbCopy, Resources.Images.CmdCopy, DesignerAction.EditCopy, Keys.Control | Keys.C),
					NewMenuItem(Resources.CommonResources.cbPaste, Resources.Images.CmdPaste, DesignerAction.EditPaste, Keys.Control | Keys.V),
					NewMenuItem(Resources.CommonResources.cbDelete, Resources.Images.CmdDelete, DesignerAction.EditDelete),
					NewSeparator,
					NewMenuItem(Resources.CommonResources.cbSelectAll, Resources.Images.CmdSelectAll, DesignerAction.SelectAll, Keys.Control | Keys.A)
				});

				var report = GetReportToolstrip(designer);

				return new[] { file, edit, report };
			}

			internal static ToolStripMenuItem GetReportToolstrip(Designer designer)
			{
				// Only a PageReport yields a model report. For any other report, report is null,
				// so reportDesigner, useSlicers and isEmbedded become null, false and false, and
				// the menu shows everything except Slicers.
				var report = (designer.Report as PageReport)?.Report;
				// The as cast yields null when the host returns no designer or a designer of
				// another type, which the fallbacks below treat like a missing report.
				var reportDesigner = report != null ? designer.DesignerHost?.GetDesigner(report) as DdrDesigner.Designers.ReportDesigner : null;
				var useSlicers = reportDesigner?.SlicersEnabled ?? false;
				var isEmbedded = reportDesigner?.Report?.ViewerType == PageReportModel.ViewerType.Embedded;
				// Conditional entries become null and are removed by the Where before ToArray. For
				// example, an embedded report with slicers disabled drops 3 of the 14 entries,
				// leaving 11 items.
				return new ToolStripMenuItem(Resources.CommonResources.MainMenuReport, null, new[]
				{
					NewMenuItem(Resources.CommonResources.ReportMenuConvertToMaster, null, DesignerAction.ConvertToMaster),
					NewMenuItem(Resources.CommonResources.ReportMenuReportParams, Resources.Images.CmdReportParams, DesignerAction.ReportParams),
					NewMenuItem(Resources.CommonResources.ReportMenuReportImages, Resources.Images.CmdEmbededImages, DesignerAction.ReportImages),
					NewMenuItem(Resources.CommonResources.ReportMenuReportProperties, Resources.Images.CmdReportProperties, DesignerAction.ReportProperties),
					useSlicers ? NewMenuItem(Resources.CommonResources.ReportMenuReportSlicers, Resources.Images.CmdReportSlicers, DesignerAction.ReportSlicers) : null,
					NewMenuItem(Resources.CommonResources.ReportMenuReportParts, Resources.Images.CmdReportParts, DesignerAction.ReportParts),
					NewMenuItem(Resources.CommonResources.ReportMenuStyleSheetEditor, Resources.Images.CmdStyleSheetEditor, DesignerAction.StyleSheetEditor),
					NewMenuItem(Resources.CommonResources.ReportMenuSetMasterReport, null, DesignerAction.SetMasterReport),
					NewSeparator,
					NewSubMenu(Resources.CommonResources.ReportMenuView, CreateViewSubMenu()),
					NewSeparator,
					isEmbedded ? null : NewMenuItem(Resources.CommonResources.ReportMenuPageHeader, Resources.Images.CmdPageHeader, DesignerAction.PageHeader),
					isEmbedded ? null : NewMenuItem(Resources.CommonResources.ReportMenuPageFooter, Resources.Images.CmdPageFooter, DesignerAction.PageFooter),
					NewMenuItem(Resources.CommonResources.ReportMenuAddReportSection, Resources.Images.CmdAdd, DesignerAction.ReportSection)
				}.Where(f => f != null).ToArray());
			}

			/// <summary>
			/// A new array is returned on each call, so every Report menu gets its own View items
			/// for switching between the designer, script and preview tabs.
			/// </summary>
			private static ToolStripItem[] CreateViewSubMenu()
			{
				return new[]
				{
					NewMenuItem(Resources.CommonResources.DesignerTabPage, Resources.Images.CmdDesignerTab, DesignerAction.EditDesigner),
					NewMenuItem(Resources.CommonResources.ScriptTabPage, Resources.Images.CmdCodeTab, DesignerAction.EditScript),
					NewMenuItem(Resources.CommonResources.PreviewTabPage, Resources.Images.CmdPreviewTab, DesignerAction.EditPreview)
				};
			}

			/// <summary>
			/// DropDown style lets the user type a zoom value as well as pick a preset. The combo
			/// is also stored in _zoomToolStrip.
			/// </summary>
			private ToolStripComboBox CreateZoomCombo()
			{
				var zoomCombo = new ToolStripComboBox
				{
					AccessibleName = Resources.CommonResources.Zoom,
					Sorted = false,
					AutoSize = false,
					DropDownStyle = ComboBoxStyle.DropDown,
					Font = DefaultFontFactory.ApplicationDefaultFont,
				};
				SetItemTag(zoomCombo, DesignerAction.ZoomValue);
				zoomCombo.Items.AddRange(PercentConverter.ValueStrings.ToArray());
				// Width is the widest preset text plus 0.175 times DpiScaler.DpiX, rounded up. For
				// example, with DpiX at 96 the padding is 16.8, so a widest text of 40 pixels
				// gives Ceiling(56.8) = 57. Null texts are measured as empty.
				zoomCombo.Width = (int)Math.Ceiling(PercentConverter.ValueStrings.Max(text => TextRenderer.MeasureText(text ?? string.Empty, zoomCombo.Font).Width + 0.175f * DpiScaler.DpiX));
				// Zoom is applied in two ways: picking a preset raises SelectedIndexChanged, and
				// typing a value and pressing Enter raises KeyDown.
				zoomCombo.SelectedIndexChanged += ZoomComboSelectedIndexChanged;
				zoomCombo.KeyDown += ZoomComboKeyDown;
				_zoomToolStrip = zoomCombo;
				return zoomCombo;
			}

			private void ZoomComboKeyDown(object sender, KeyEventArgs e)
			{
				// Only Enter commits typed text, so partial input while typing does not change the
				// zoom.
				if (e.KeyCode != Keys.Enter) return;
				var zoomCombo = (ToolStripComboBox)sender;
				// The raw text is passed on as typed, and any parsing is up to ExecuteAction.
				// SelectAll afterwards highlights the text so the next typed value replaces it.
				_designer.ExecuteAction(DesignerAction.ZoomValue, zoomCombo.Text);
				UpdateToolBars();
				zoomCombo.SelectAll();
			}

			private void ZoomComboSelectedIndexChanged(object sender, EventArgs e)
			{
				var zoomCombo = (ToolStripComboBox)sender;
				// SelectedItem is one of the preset strings, or null when the selection is cleared
				// to index -1. Either value is passed straight to the action.
				var value = zoomCombo.SelectedItem;
				_designer.ExecuteAction(DesignerAction.ZoomValue, value);
				UpdateToolBars();
			}

			/// <summary>
			/// The style, font-name and font-size buttons start at an empty style, "Arial" and 10,
			/// with sizes scaled to the current DPI. The plain buttons carry only their action in
			/// Tag, while the value buttons execute their action on change.
			/// </summary>
			private IEnumerable<ToolStripItem> CreateToolsFontSettings(IServiceProvider serviceProvider)
			{
				return new List<ToolStripItem>()
				{
					NewStyleNameButton(Resources.CommonResources.cbStyleNamesCombo, string.Empty, new Size(120, 22).ScaleToCurrentDpi(), DesignerAction.FormatStyle),
					NewFontButton<FontFamilyNameEditor>(Resources.CommonResources.cbFontNamesCombo, "Arial", new Size(160, 22).ScaleToCurrentDpi(), DesignerAction.FormatFontName),
					NewFontButton<FontFamilySizeEditor>(Resources.CommonResources.cbFontSizesCombo, 10, new Size(50, 22).ScaleToCurrentDpi(), DesignerAction.FormatFontSize),
					NewSeparator,
					NewEnabledButton(Resources.CommonResources.cbBold, Resources.Images.CmdBold, DesignerAction.FormatFontBold),
					NewEnabledButton(Resources.CommonResources.cbItalic, Resources.Images.CmdItalic, DesignerAction.FormatFontItalic),
					NewEnabledButton(Resources.CommonResources.cbUnderline, Resources.Images.CmdUnderline, DesignerAction.FormatFontUnderline),
					NewSeparator,
					NewColorButton(Resources.CommonResources.cbForeColor, Resources.Images.CmdForeColor, DesignerAction.FormatForeColor, serviceProvider),
					NewColorButton(Resources.CommonResources.cbBackColor, Resources.Images.CmdBackColor, DesignerAction.FormatBackColor, serviceProvider),
					NewSeparator,
					NewEnabledButton(Resources.CommonResources.cbAlignLeft, Resources.Images.CmdTextAlignLeft, DesignerAction.FormatTextAlignLeft),
					NewEnabledButton(Resources.CommonResources.cbAlignCenter, Resources.Images.CmdTextAlignCenter, DesignerAction.FormatTextAlignCenter),
					NewEnabledButton(Resources.CommonResources.cbAlignRight, Resources.Images.CmdTextAlignRight, DesignerAction.FormatTextAlignRight),
					NewEnabledButton(Resources.CommonResources.cbAlignJustify, Resources.Images.CmdTextAlignJustify, DesignerAction.FormatTextAlignJustify),
					NewSeparator,
					NewEnabledButton(Resources.CommonResources.cbBullets, Resources.Images.CmdBullets, DesignerAction.FormatRTFBullets),
					NewEnabledButton(Resources.CommonResources.cbIndent, Resources.Images.CmdIndent, DesignerAction.FormatRTFIndent),
					NewEnabledButton(Resources.CommonResources.cbOutdent, Resources.Images.CmdOutdent, DesignerAction.FormatRTFOutdent),
				};
			}

			/// <summary>
			/// Tag holds action.ToString(), the enum member name for a DesignerAction, so code
			/// reading Tag gets a string, not the enum value.
			/// </summary>
			private static void SetItemTag(ToolStripItem tsmi, object action)
			{
				tsmi.Tag = action.ToString();
			}

			private static ToolStripItem NewMenuItem(string label, Image image, object action)
			{
				// The EventHandler cast selects the constructor overload that takes a click
				// handler. A bare null would also match the overload taking a ToolStripItem array
				// and would be ambiguous.
				var tsmi = new ToolStripMenuItem(label, image, (EventHandler)null);
				SetItemTag(tsmi, action);
				return tsmi;
			}

			private static ToolStripItem NewMenuItem(string label, Image image, object action, Keys keys)
			{
				var tsmi = new ToolStripMenuItem(label, image, null, keys);
				SetItemTag(tsmi, action);
				return tsmi;
			}

			/// <summary>
			/// The submenu parent itself gets no Tag; only its child items carry actions.
			/// </summary>
			private static ToolStripItem NewSubMenu(string label, ToolStripItem[] items)
			{
				var tsddi = new ToolStripMenuItem(label);
				tsddi.DropDownItems.AddRange(items);
				return tsddi;
			}

			private static ToolStripItem NewDisabledButton(string toolTip, Image image, DesignerAction action)
			{
				return NewButton(toolTip, image, action, false);
			}

			private static ToolStripItem NewButton(string toolTip, Image image, DesignerAction action, bool enabled)
			{
				// With DisplayStyle set to Image, the text passed as toolTip is not drawn and
				// serves as the button's tooltip. DoubleClickEnabled lets the button raise
				// double-click events.
				var tsmi = new ToolStripButton(toolTip, image);
				SetItemTag(tsmi, action);
				tsmi.DisplayStyle = ToolStripItemDisplayStyle.Image;
				tsmi.Enabled = enabled;
				tsmi.DoubleClickEnabled = true;
				return tsmi;
			}

			private static ToolStripItem NewEnabledButton(string toolTip, Image image, DesignerAction action)
			{
				return NewButton(toolTip, image, action, true);
			}

			private ToolStripItem NewColorButton(string toolTip, Image image, DesignerAction action, IServiceProvider service)
			{
				// The handler unboxes Value to Color, so Value must hold a Color whenever
				// SelectedValueChanged fires.
				var newEditorButton = new ToolStripDropDownColorButton(service) { Text = toolTip, Image = image };
				SetItemTag(newEditorButton, action);
				newEditorButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
				newEditorButton.SelectedValueChanged += (sender, e) => { _designer.ExecuteAction(action, (Color)newEditorButton.Value); };
				return newEditorButton;
			}

			private ToolStripItem NewFontButton<T>(string toolTip, object value, Size size, DesignerAction action) where T : BaseFontEditor, new()
			{
				// The new() constraint lets each font button create its own editor instance of T.
				var fontButton = new ToolStripFontButton(new T()) { Text = toolTip, Value = value, Size = size };
				SetItemTag(fontButton, action);
				fontButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
				fontButton.SelectedValueChanged += (sender, e) => { _designer.ExecuteAction(action, fontButton.Value); };
				return fontButton;
			}

			private ToolStripItem NewStyleNameButton(string toolTip, object value, Size size, DesignerAction action)
			{
				// Unlike the font buttons, the style-name button is also given the designer.
				var styleNameButton = new ToolStripStyleNameButton(new Controls.StyleNameEditor(), _designer) { Text = toolTip, Value = value, Size = size };
				SetItemTag(styleNameButton, action);
				styleNameButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
				styleNameButton.SelectedValueChanged += (sender, e) => { _designer.ExecuteAction(action, styleNameButton.Value); };
				return styleNameButton;
			}

			/// <summary>
			/// Each access returns a new separator. A ToolStripItem can belong to only one owner,
			/// so sharing one instance would move it between menus.
			/// </summary>
			private static ToolStripItem NewSeparator
			{
				get
				{
					return new ToolStripSeparator();
				}
			}

			private void ExecuteActionItem(DesignerAction action, ToolStripItem item)
			{
				// ToolStripItem does not support common value-change notification, need special cases here
				object value = null;
				// Only value-carrying actions read a value from the item; every other action is
				// executed with null. When the item is not a ToolStripDropDownButtonEx, color
				// actions get Color.Empty and the font, style and zoom actions get null.
				switch (action)
				{
					case DesignerAction.FormatFontName:
					case DesignerAction.FormatFontSize:
					case DesignerAction.FormatStyle:
					case DesignerAction.ZoomValue:
						value = GetToolStripValue(item);
						break;
					case DesignerAction.FormatForeColor:
					case DesignerAction.FormatBackColor:
						value = GetToolStripValue(item, Color.Empty);
						break;
				}
				_designer.ExecuteAction(action, value);
			}

			private void UpdateActionItem(DesignerAction action, ToolStripItem item)
			{
				// Enabled and Visible are set for every item. The casts below are independent, so
				// an item matching more than one type gets each matching update.
				item.Enabled = _designer.QueryActionEnabled(action);
				item.Visible = _designer.QueryActionVisible(action);

				var tsb = item as ToolStripButton;
				if (tsb != null)
				{
					tsb.Checked = _designer.QueryActionChecked(action);
				}

				var tsm = item as ToolStripMenuItem;
				if (tsm != null)
				{
					tsm.Checked = _designer.QueryActionChecked(action);
				}

				var dbe = item as ToolStripDropDownButtonEx;
				if (dbe != null)
				{
					dbe.Value = _designer.QueryActionValue(action);
				}

				var zcb = item as ToolStripComboBox;
				if (zcb != null)
				{
					// A query result that is not a string shows as empty text instead of leaving
					// the old zoom text in place.
					zcb.Text = _designer.QueryActionValue(action) as string ?? string.Empty;
				}
			}

			private static T GetToolStripValue<T>(ToolStripItem item, T defaultValue)
			{
				// Falls back to defaultValue for any item that is not a ToolStripDropDownButtonEx.
				// Otherwise Value is cast to T, so for a value type such as Color it must hold a
				// boxed instance of that type.
				var tsx = item as ToolStripDropDownButtonEx;
				if (tsx == null)
					return defaultValue;
				return (T)tsx.Value;
			}

			private static object GetToolStripValue(ToolStripItem item)
			{
				return GetToolStripValue<object>(item, null);
			}

			/// <summary>
			/// OfType turns the non-generic item collection into a typed sequence. The sequence is
			/// lazy, so it reflects the items present when it is enumerated.
			/// </summary>
			internal static IEnumerable<ToolStripItem> GetItems(ToolStrip toolstrip) => toolstrip.Items.OfType<ToolStripItem>();
		}
	}
}
