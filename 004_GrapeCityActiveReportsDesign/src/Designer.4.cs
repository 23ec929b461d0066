/*
 * Builds the report designer's menus and toolbars and keeps them in step with the designer's
 * state. Every item stores its DesignerAction as a string in Tag. The colour, font, style and zoom
 * controls turn user input into a value and pass it to Designer.ExecuteAction. UpdateToolBars goes
 * the other way: it walks the tracked strips, parses each tag back into a DesignerAction and asks
 * the designer whether that action is enabled, visible, checked, or what its value is. Dispose
 * detaches from _commandsStatus, unsubscribes the strips and disposes the zoom combo kept in
 * _zoomToolStrip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using Icon = GrapeCity.ActiveReports.Design.Win.Internal.Icon;
using ViewerType = GrapeCity.ActiveReports.PageReportModel.ViewerType;

namespace GrapeCity.ActiveReports.Design
{
    /// <summary>
    /// The report Designer control.
    /// </summary>
    public partial class Designer : UserControl, IUIService, IARDesignerService
    {
        internal sealed partial class ToolStripHandler : IDisposable
        {
            /// <summary>
            /// Builds the top-level File, Edit and Report menus in that order. Delete is given
            /// Keys.None, so it is the only Edit entry without a shortcut. The Report menu depends
            /// on the loaded report, so it is built from the designer's current state.
            /// </summary>
            private static IEnumerable<ToolStripItem> CreateMenuItems(Designer designer)
            {
                var mnuFile = new ToolStripMenuItem(CommonResources.cbFile, null, new[]
                    {
                        NewMenuItem(CommonResources.cbNew, CommandIcons.cmdidNew, DesignerAction.NewReport, Keys.Control | Keys.N),
                        NewMenuItem(CommonResources.cbOpen, CommandIcons.cmdidOpen, DesignerAction.FileOpen, Keys.Control | Keys.O),
                        NewMenuItem(CommonResources.cbSave, CommandIcons.cmdidSave, DesignerAction.FileSave, Keys.Control | Keys.S),
                    });
                var mnuEdit = new ToolStripMenuItem(CommonResources.cbEdit, null, new[]
                    {
                        NewMenuItem(CommonResources.cbUndo, CommandIcons.cmdidUndo, DesignerAction.EditUndo, Keys.Control | Keys.Z),
                        NewMenuItem(CommonResources.cbRedo, CommandIcons.cmdidRedo, DesignerAction.EditRedo, Keys.Control | Keys.Y),
                        NewSeparator,
                        NewMenuItem(CommonResources.cbCut, CommandIcons.cmdidCut, DesignerAction.EditCut, Keys.Control | Keys.X),
                        NewMenuItem(CommonResources.cbCopy, CommandIcons.cmdidCopy, DesignerAction.EditCopy, Keys.Control | Keys.C),
                        NewMenuItem(CommonResources.cbPaste, CommandIcons.cmdidPaste, DesignerAction.EditPaste, Keys.Control | Keys.V),
                        NewMenuItem(CommonResources.cbDelete, CommandIcons.CmdCommonDelete, DesignerAction.EditDelete, Keys.None),
                        NewSeparator,
                        NewMenuItem(CommonResources.cbSelectAll, CommandIcons.CmdSelectAll, DesignerAction.SelectAll, Keys.Control | Keys.A),
                    });
                // The Report menu is built from the report loaded at this moment, so its optional
                // entries reflect the report as it is when the menus are created.
                var mnuReport = GetReportToolstrip(designer);
                return new ToolStripItem[] { mnuFile, mnuEdit, mnuReport };
            }

            /// <summary>
            /// Looks up the PageReport's inner report and asks the designer host for its
            /// ReportDesigner. If Report is not a PageReport or there is no host, the designer is
            /// null: Slicers is left out and the page header and footer entries stay. Optional
            /// entries are written as null and removed by the Where filter before ToArray, so the
            /// menu never holds null items.
            /// </summary>
            internal static ToolStripMenuItem GetReportToolstrip(Designer designer)
            {
                var report = (designer.Report as PageReport)?.Report;
                var reportDesigner = report == null ? null : designer.DesignerHost?.GetDesigner(report) as ReportDesigner;
                var slicersEnabled = reportDesigner?.SlicersEnabled ?? false;
                // Comparing the nullable result with ViewerType.PageReport gives false when any
                // link in the chain is null. In that case the page header and footer entries are
                // kept.
                var isSection = reportDesigner?.Report?.ViewerType == ViewerType.PageReport;
                var mnuReport = new ToolStripMenuItem(CommonResources.MainMenuReport, null, new ToolStripItem[]
                    {
                        NewMenuItem(CommonResources.ReportMenuConvertToMaster, CommandIcons.CmdReportConvertToMaster, DesignerAction.ConvertToMaster, Keys.None),
                        NewMenuItem(CommonResources.ReportMenuReportParams, CommandIcons.bmpidReportParams, DesignerAction.ReportParams, Keys.None),
                        NewMenuItem(CommonResources.ReportMenuReportImages, ReportCommands.CmdEmbeddedImages, DesignerAction.ReportImages, Keys.None),
                        NewMenuItem(CommonResources.ReportMenuReportProperties, CommandIcons.bmpidReportProperties, DesignerAction.ReportProperties, Keys.None),
                        slicersEnabled ? NewMenuItem(CommonResources.ReportMenuReportSlicers, CommandIcons.CmdReportSlicers, DesignerAction.ReportSlicers, Keys.None) : null,
                        NewMenuItem(CommonResources.ReportMenuReportParts, CommandIcons.bmpidReportParts, DesignerAction.ReportParts, Keys.None),
                        NewMenuItem(CommonResources.ReportMenuStyleSheetEditor, CommandIcons.CmdStyleSheetEditor, DesignerAction.StyleSheetEditor, Keys.None),
                        NewMenuItem(CommonResources.ReportMenuSetMasterReport, CommandIcons.CmdSetMasterReport, DesignerAction.SetMasterReport, Keys.None),
                        NewSeparator,
                        NewSubMenu(CommonResources.ReportMenuView, CreateViewSubMenu()),
                        NewSeparator,
                        isSection ? null : NewMenuItem(CommonResources.ReportMenuPageHeader, CommandIcons.bmpidReportPageHeader, DesignerAction.PageHeader, Keys.None),
                        isSection ? null : NewMenuItem(CommonResources.ReportMenuPageFooter, CommandIcons.bmpidReportPageFooter, DesignerAction.PageFooter, Keys.None),
                        NewMenuItem(CommonResources.ReportMenuAddReportSection, CommandIcons.bmpidReportSectionAdd, DesignerAction.ReportSection, Keys.None)
                    }.Where(x => x != null).ToArray());
                return mnuReport;
            }

            /// <summary>
            /// Builds the View submenu, which switches between the designer, script and preview
            /// tabs. This submenu sits one level below the Report menu.
            /// </summary>
            private static ToolStripItem[] CreateViewSubMenu()
            {
                return new ToolStripItem[]
                    {
                        NewMenuItem(CommonResources.DesignerTabPage, TabCommands.CmdDesignerTab, DesignerAction.EditDesigner, Keys.None),
                        NewMenuItem(CommonResources.ScriptTabPage, TabCommands.CmdCodeTab, DesignerAction.EditScript, Keys.None),
                        NewMenuItem(CommonResources.PreviewTabPage, TabCommands.CmdPreviewTab, DesignerAction.EditPreview, Keys.None),
                    };
            }

            /// <summary>
            /// Creates an editable zoom combo whose list keeps the ZoomValues order because Sorted
            /// is false. AutoSize is off so the computed Width holds. The width is the widest zoom
            /// string plus 0.175 of the horizontal DPI. For example, at 96 DPI the padding is 16.8
            /// px, so a 40 px widest string gives 56.8, rounded up to 57. The combo is kept in
            /// _zoomToolStrip so Dispose can release it.
            /// </summary>
            private ToolStripComboBox CreateZoomCombo()
            {
                var zoomCombo = new ToolStripComboBox
                {
                    AccessibleName = CommonResources.Zoom,
                    Sorted = false,
                    AutoSize = false,
                    DropDownStyle = ComboBoxStyle.DropDown,
                    Font = DefaultFontFactory.ApplicationDefaultFont
                };
                // The tag is stored as the enum name, so UpdateToolBars can parse it back and fill
                // the combo text from QueryActionValue.
                SetItemTag(zoomCombo, DesignerAction.ZoomValue);
                zoomCombo.Items.AddRange(ZoomValues.ValueStrings.ToArray());
                // Null entries are measured as empty strings, so a null in ZoomValues.ValueStrings
                // cannot break the width calculation.
                zoomCombo.Width = (int)Math.Ceiling(ZoomValues.ValueStrings.Max(s =>
                    TextRenderer.MeasureText(s ?? string.Empty, zoomCombo.Font).Width + 0.175f * DpiScaler.GetDpiX(_designer)));
                zoomCombo.SelectedIndexChanged += ZoomComboSelectedIndexChanged;
                zoomCombo.KeyDown += ZoomComboKeyDown;
                _zoomToolStrip = zoomCombo;
                return zoomCombo;
            }

            /// <summary>
            /// Only Enter commits a typed zoom. The raw text string goes to ExecuteAction, and the
            /// designer decides how to read it. UpdateToolBars then rewrites the combo text from
            /// the designer's value. SelectAll highlights that text so the next typing replaces it.
            /// </summary>
            private void ZoomComboKeyDown(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter)
                {
                    var combo = (ToolStripComboBox)sender;
                    _designer.ExecuteAction(DesignerAction.ZoomValue, combo.Text);
                    UpdateToolBars();
                    combo.SelectAll();
                }
            }

            /// <summary>
            /// Picking from the list sends the selected item object rather than the edited text,
            /// then refreshes every toolbar so other items reflect the new zoom.
            /// </summary>
            private void ZoomComboSelectedIndexChanged(object sender, EventArgs e)
            {
                var combo = (ToolStripComboBox)sender;
                var value = combo.SelectedItem;
                _designer.ExecuteAction(DesignerAction.ZoomValue, value);
                UpdateToolBars();
            }

            /// <summary>
            /// Builds the formatting toolbar: the style, font name and font size pickers with
            /// DPI-scaled sizes and the initial values "Arial" and 10, then groups of
            /// bold/italic/underline, colour, alignment and RTF list buttons. Separators divide the
            /// groups. The value pickers run their action whenever their value changes. The toggle
            /// buttons start enabled until UpdateToolBars applies the designer's state.
            /// </summary>
            private IEnumerable<ToolStripItem> CreateToolsFontSettings(IServiceProvider host)
            {
                return new List<ToolStripItem>
                {
                    NewStyleNameButton(CommonResources.cbStyleNamesCombo, string.Empty,
                        DpiScaler.Scale(_designer, new Size(120, 22)), DesignerAction.FormatStyle),
                    NewFontButton<FontFamilyNameEditor>(CommonResources.cbFontNamesCombo, "Arial",
                        DpiScaler.Scale(_designer, new Size(160, 22)), DesignerAction.FormatFontName),
                    NewFontButton<FontFamilySizeEditor>(CommonResources.cbFontSizesCombo, 10,
                        DpiScaler.Scale(_designer, new Size(50, 22)), DesignerAction.FormatFontSize),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbBold, DesignerCommands.CmdBold, DesignerAction.FormatFontBold),
                    NewEnabledButton(CommonResources.cbItalic, DesignerCommands.CmdItalic, DesignerAction.FormatFontItalic),
                    NewEnabledButton(CommonResources.cbUnderline, DesignerCommands.CmdUnderline, DesignerAction.FormatFontUnderline),
                    NewSeparator,
                    NewColorButton(CommonResources.cbForeColor, DesignerCommands.CmdForeColor, DesignerAction.FormatForeColor, host),
                    NewColorButton(CommonResources.cbBackColor, DesignerCommands.CmdBackColor, DesignerAction.FormatBackColor, host),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbAlignLeft, DesignerCommands.CmdTextAlignLeft, DesignerAction.FormatTextAlignLeft),
                    NewEnabledButton(CommonResources.cbAlignCenter, DesignerCommands.CmdTextAlignCenter, DesignerAction.FormatTextAlignCenter),
                    NewEnabledButton(CommonResources.cbAlignRight, DesignerCommands.CmdTextAlignRight, DesignerAction.FormatTextAlignRight),
                    NewEnabledButton(CommonResources.cbAlignJustify, DesignerCommands.CmdTextAlignJustify, DesignerAction.FormatTextAlignJustify),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbBullets, DesignerCommands.CmdBullets, DesignerAction.FormatRTFBullets),
                    NewEnabledButton(CommonResources.cbIndent, DesignerCommands.CmdIndent, DesignerAction.FormatRTFIndent),
                    NewEnabledButton(CommonResources.cbOutdent, DesignerCommands.CmdOutdent, DesignerAction.FormatRTFOutdent),
                };
            }

            /// <summary>
            /// Tags are always kept as strings, so a DesignerAction becomes its enum name.
            /// UpdateToolBars relies on that name to recover the action. The tag argument must not
            /// be null because ToString is called on it.
            /// </summary>
            private static void SetItemTag(ToolStripItem control, object tag)
            {
                control.Tag = tag.ToString();
            }

            /// <summary>
            /// Creates a menu item with an image and a tag but no click handler and no shortcut.
            /// </summary>
            private static ToolStripItem NewMenuItem(string text, Image image, object tag)
            {
                var item = new ToolStripMenuItem(text, image);
                SetItemTag(item, tag);
                return item;
            }

            /// <summary>
            /// Same as the overload above, but also assigns the shortcut keys. Keys.None leaves the
            /// item without a shortcut.
            /// </summary>
            private static ToolStripItem NewMenuItem(string text, Image image, object tag, Keys acceleratorKeys)
            {
                var item = new ToolStripMenuItem(text, image, null, acceleratorKeys);
                SetItemTag(item, tag);
                return item;
            }

            /// <summary>
            /// Icon overload: picks the icon image closest to _imageSize before building the same
            /// kind of item.
            /// </summary>
            private static ToolStripItem NewMenuItem(string text, Icon icon, object tag, Keys acceleratorKeys)
            {
                var image = icon.GetNearestImage(_imageSize);
                var item = new ToolStripMenuItem(text, image, null, acceleratorKeys);
                SetItemTag(item, tag);
                return item;
            }

            /// <summary>
            /// Submenus get no tag, so UpdateToolBars skips them in its per-action pass. Their
            /// Enabled state comes only from the parent pass at its end.
            /// </summary>
            private static ToolStripItem NewSubMenu(string text, ToolStripItem[] items)
            {
                var item = new ToolStripMenuItem(text);
                item.DropDownItems.AddRange(items);
                return item;
            }

            /// <summary>
            /// Builds a button that starts disabled; the Image overload passes the image through
            /// unchanged.
            /// </summary>
            private static ToolStripItem NewDisabledButton(string text, Image image, DesignerAction command)
            {
                return NewButton(text, image, command, false);
            }

            /// <summary>
            /// Icon overload: converts the icon to its nearest image at _imageSize before creating
            /// the disabled button.
            /// </summary>
            private static ToolStripItem NewDisabledButton(string text, Icon icon, DesignerAction command)
            {
                var image = icon.GetNearestImage(_imageSize);
                return NewButton(text, image, command, false);
            }

            /// <summary>
            /// Shared button factory. It shows only the image and allows double clicks. The initial
            /// Enabled value lasts only until UpdateToolBars queries the designer.
            /// </summary>
            private static ToolStripItem NewButton(string text, Image image, DesignerAction command, bool enabled)
            {
                var item = new ToolStripButton(text, image);
                SetItemTag(item, command);
                item.DisplayStyle = ToolStripItemDisplayStyle.Image;
                item.Enabled = enabled;
                item.DoubleClickEnabled = true;
                return item;
            }

            /// <summary>
            /// Builds a button that starts enabled; the Image overload passes the image through
            /// unchanged.
            /// </summary>
            private static ToolStripItem NewEnabledButton(string text, Image image, DesignerAction command)
            {
                return NewButton(text, image, command, true);
            }

            /// <summary>
            /// Icon overload: converts the icon to its nearest image at _imageSize before creating
            /// the enabled button.
            /// </summary>
            private static ToolStripItem NewEnabledButton(string text, Icon icon, DesignerAction command)
            {
                var image = icon.GetNearestImage(_imageSize);
                return NewButton(text, image, command, true);
            }

            /// <summary>
            /// Colour picker button backed by the host's services. The lambda captures command and
            /// the button, so each button reports its own action with its chosen colour through
            /// ExecuteActionItem.
            /// </summary>
            private ToolStripItem NewColorButton(string text, Image image, DesignerAction command, IServiceProvider host)
            {
                var newEditorButton = new ToolStripDropDownColorButton(host) { Text = text, Image = image };
                SetItemTag(newEditorButton, command);
                newEditorButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
                newEditorButton.SelectedValueChanged += (_, __) =>
                {
                    ExecuteActionItem(command, newEditorButton);
                };
                return newEditorButton;
            }

            /// <summary>
            /// Icon overload of the colour button. It converts the icon to its nearest image at
            /// _imageSize, then wires the button the same way as the Image overload.
            /// </summary>
            private ToolStripItem NewColorButton(string text, Icon icon, DesignerAction command, IServiceProvider host)
            {
                var image = icon.GetNearestImage(_imageSize);
                var newEditorButton = new ToolStripDropDownColorButton(host) { Text = text, Image = image };
                SetItemTag(newEditorButton, command);
                newEditorButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
                newEditorButton.SelectedValueChanged += (_, __) =>
                {
                    ExecuteActionItem(command, newEditorButton);
                };
                return newEditorButton;
            }

            /// <summary>
            /// Creates a fresh editor of type T for each button, so the name and size pickers never
            /// share editor state. Each value change runs the button's command with the button's
            /// current Value.
            /// </summary>
            private ToolStripItem NewFontButton<T>(string text, object initialValue, Size size, DesignerAction command) where T : BaseFontEditor, new()
            {
                var comboFonts = new T();
                var fontButton = new ToolStripFontButton(comboFonts) { Text = text, Value = initialValue, Size = size };
                SetItemTag(fontButton, command);
                fontButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
                fontButton.SelectedValueChanged += (_, __) =>
                {
                    ExecuteActionItem(command, fontButton);
                };
                return fontButton;
            }

            /// <summary>
            /// Style picker. Unlike the font buttons it also receives the designer, and it starts
            /// with the value it is given, an empty string from CreateToolsFontSettings.
            /// </summary>
            private ToolStripItem NewStyleNameButton(string text, object initialValue, Size size, DesignerAction command)
            {
                var comboFonts = new StyleNameEditor();
                var fontButton = new ToolStripStyleNameButton(comboFonts, _designer) { Text = text, Value = initialValue, Size = size };
                SetItemTag(fontButton, command);
                fontButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
                fontButton.SelectedValueChanged += (_, __) =>
                {
                    ExecuteActionItem(command, fontButton);
                };
                return fontButton;
            }

            /// <summary>
            /// Each read returns a new separator, so the same property can be used several times in
            /// one list without sharing an item between owners.
            /// </summary>
            private static ToolStripItem NewSeparator => new ToolStripSeparator();

            /// <summary>
            /// Works out the argument for a designer action. Style, font name, font size and zoom
            /// read the item's Value, or null if the item is not a ToolStripDropDownButtonEx. The
            /// colour actions use Color.Empty as their fallback. Every other action runs with a
            /// null value.
            /// </summary>
            private void ExecuteActionItem(DesignerAction tag, ToolStripItem item)
            {
                object value = null;
                switch (tag)
                {
                    case DesignerAction.FormatStyle: // StyleNameEditor
                    case DesignerAction.FormatFontName: // FontFamilyName
                    case DesignerAction.FormatFontSize: // FontFamilySizeEditor
                    case DesignerAction.ZoomValue: // ToolStripComboBox
                        value = GetToolStripValue(item);
                        break;
                    case DesignerAction.FormatBackColor:
                    case DesignerAction.FormatForeColor:
                        value = GetToolStripValue(item, Color.Empty);
                        break;
                }
                _designer.ExecuteAction(tag, value);
            }

            /// <summary>
            /// Applies the designer's answers to one item. Enabled and Visible are set for every
            /// item. After that, only the first matching type is updated: buttons and menu items
            /// get Checked, drop-down editors get Value, and combo boxes get Text, with a
            /// non-string value shown as empty.
            /// </summary>
            private void UpdateActionItem(DesignerAction tag, ToolStripItem stripItem)
            {
                stripItem.Enabled = _designer.QueryActionEnabled(tag);
                stripItem.Visible = _designer.QueryActionVisible(tag);
                if (stripItem is ToolStripButton button)
                {
                    button.Checked = _designer.QueryActionChecked(tag);
                }
                else if (stripItem is ToolStripMenuItem menuItem)
                {
                    menuItem.Checked = _designer.QueryActionChecked(tag);
                }
                else if (stripItem is ToolStripDropDownButtonEx dropDown)
                {
                    dropDown.Value = _designer.QueryActionValue(tag);
                }
                else if (stripItem is ToolStripComboBox comboBox)
                {
                    comboBox.Text = _designer.QueryActionValue(tag) as string ?? string.Empty;
                }
            }

            /// <summary>
            /// Returns the drop-down's Value cast to T. Any item that is not a
            /// ToolStripDropDownButtonEx gets defaultValue.
            /// </summary>
            private static T GetToolStripValue<T>(ToolStripItem item, T defaultValue)
            {
                return item is ToolStripDropDownButtonEx dropDownItem ? (T)dropDownItem.Value : defaultValue;
            }

            private static object GetToolStripValue(ToolStripItem item)
            {
                return GetToolStripValue<object>(item, null);
            }

            /// <summary>
            /// Lazily yields each top-level item and then the direct children of each drop-down
            /// item. This goes only one level deep: the View submenu is yielded under the Report
            /// menu, but its own entries are not.
            /// </summary>
            internal static IEnumerable<ToolStripItem> GetItems(ToolStrip strip)
            {
                foreach (ToolStripItem item in strip.Items)
                {
                    yield return item;
                    if (!(item is ToolStripDropDownItem control))
                        continue;
                    var dropDownItems = control.DropDownItems;
                    foreach (ToolStripItem dropDownItem in dropDownItems)
                    {
                        yield return dropDownItem;
                    }
                }
            }

            /// <summary>
            /// Refreshes every tracked strip. Disposed strips are dropped first; ToList takes a
            /// copy so _toolStrips is not changed while it is being enumerated. Only tags that are
            /// exact DesignerAction names pass the IsDefined check and are updated.
            /// </summary>
            public void UpdateToolBars()
            {
                _toolStrips.Where(strip => strip.IsDisposed).ToList().ForEach(strip => _toolStrips.Remove(strip));
                var items = _toolStrips.SelectMany(GetItems).ToArray();
                foreach (var toolStripItem in items)
                {
                    if (!(toolStripItem.Tag is string tag && !string.IsNullOrEmpty(tag) && Enum.IsDefined(typeof(DesignerAction), tag)))
                    {
                        continue;
                    }
                    var action = (DesignerAction)Enum.Parse(typeof(DesignerAction), tag);
                    UpdateActionItem(action, toolStripItem);
                }
                // Update enabled status of the parent buttons
                var parents =
                    items.OfType<ToolStripDropDownItem>().Reverse().Where(i => i.HasDropDownItems).ToArray();
                foreach (var toolStripDropDownItem in parents.Where(p => p.DropDownItems.OfType<ToolStripItem>().Any()))
                {
                    // A parent stays enabled only while at least one of its direct children is
                    // enabled.
                    toolStripDropDownItem.Enabled = toolStripDropDownItem.DropDownItems.OfType<ToolStripItem>().Any(tsi => tsi.Enabled);
                }
            }

            /// <summary>
            /// Stops listening to command state changes and unsubscribes each strip that is not yet
            /// disposed. It then forgets all strips and disposes the zoom combo if it is still
            /// alive, clearing the field so it is not released twice.
            /// </summary>
            public void Dispose()
            {
                _commandsStatus.CommandsStateChanged -= OnCommandsStateChanged;
                CollectionExtensions2.ForEach(_toolStrips.Where(strip => !strip.IsDisposed), UnsubscribeEvents);
                _toolStrips.Clear();
                if (_zoomToolStrip != null && !_zoomToolStrip.IsDisposed)
                {
                    _zoomToolStrip.Dispose();
                    _zoomToolStrip = null;
                }
            }

            /// <summary>
            /// Takes the strip's top-level drop-down items and hands them to the other GetDropDowns
            /// overload.
            /// </summary>
            private static List<ToolStripDropDownItem> GetDropDowns(ToolStrip strip)
            {
                return GetDropDowns(strip.Items.OfType<ToolStripDropDownItem>());
            }
        }
    }
}
