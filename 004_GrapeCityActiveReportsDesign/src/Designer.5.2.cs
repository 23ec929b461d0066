/*
 * Builds the designer's main menu and formatting toolbar items and keeps them in step with the
 * designer's actions. Each item is made by a factory helper that stores a DesignerAction name as a
 * string in its Tag. UpdateToolBars later walks every tracked tool strip, including nested
 * drop-downs, parses those tags back into actions and asks the designer whether each is enabled,
 * visible or checked, or what value it shows. Color, font, style and zoom controls work the other
 * way, passing the control's value to the designer's ExecuteAction. Dispose unhooks the
 * command-state event and per-strip events, empties _toolStrips and disposes the zoom combo.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Export.Html.Section;
using GrapeCity.ActiveReports.Export.Pdf.Section;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Design.AI;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DDRIO = GrapeCity.ActiveReports.Design.DdrDesigner.Controls.IO;
using Icon = GrapeCity.ActiveReports.Design.Win.Internal.Icon;

namespace GrapeCity.ActiveReports.Design
{
    /// <summary>
    /// Defines the report designer.
    /// </summary>
    /// <example>
    /// This sample demonstrates how to use report designer.
    /// <code lang="CS">
    /// using System;
    /// using GrapeCity.ActiveReports; // to use base report components
    /// using GrapeCity.ActiveReports.Extensibility; // to use base section components
    /// using GrapeCity.ActiveReports.Design; // to use report designer
    /// using System.ComponentModel; // to use MemberDescriptor
    /// using System.ComponentModel.Design; // to use Component and DesignerHost
    /// 
    /// public class ReportNet1 : GrapeCity.ActiveReports.SectionReport
    /// {
    ///     public ReportNet1()
    ///     {
    ///         InitializeReport();
    ///     }
    /// 
    ///     #region ActiveReport Designer generated code
    /// 
    ///     private GrapeCity.ActiveReports.SectionReportModel.TextBox textBox1;
    /// 
    ///     private void InitializeComponent()
    ///     {
    ///         this.Detail = new GrapeCity.ActiveReports.SectionReportModel.Detail();
    ///         this.PageFooter = new GrapeCity.ActiveReports.SectionReportModel.PageFooter();
    ///         this.textBox1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
    ///         // 
    ///         // Detail
    ///         // 
    ///         this.Detail.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
    ///         this.textBox1});
    ///         this.Detail.Height = 0.2F;
    ///         this.Detail.Name = "Detail";
    ///         // 
    ///         // PageFooter
    ///         // 
    ///         this.PageFooter.Height = 1F;
    ///         this.PageFooter.Name = "PageFooter";
    ///         // 
    ///         // textBox1
    ///         // 
    ///         this.textBox1.Height = 0.2F;
    ///         this.textBox1.Interactivity.Action = null;
    ///         this.textBox1.Left = 0F;
    ///         this.textBox1.MultiLine = false;
    ///         this.textBox1.Name = "textBox1";
    ///         this.textBox1.OutputFormat = "@";
    ///         this.textBox1.Text = "Hello, World!";
    ///         this.textBox1.Top = 0F;
    ///         this.textBox1.Width = 4F;
    ///         // 
    ///         // ReportNet1
    ///         // 
    ///         this.MasterReport = false;
    ///         this.Sections.Add(this.Detail);
    ///         this.Sections.Add(this.PageFooter);
    /// 
    ///         this.StyleSheet.Add(Metadata.CreateStyle("font-family: \"Times New Roman\"; font-size: 10pt; font-weight: normal; font-style: normal; "+
    ///         "text-decoration: none; text-align: left; vertical-align: top; color: Black; background-color: Transparent; border-width: 0twip; "+
    ///         "border-style: None; border-color: Silver; white-space: normal; ddo-char-set: 1", "Normal"));
    ///         this.StyleSheet.Add(Metadata.CreateStyle("font-size: 16pt; font-weight: bold", "Heading1"));
    ///         ((System.ComponentModel.ISupportInitialize)(this.textBox1)).EndInit();        
    ///     }
    /// 
    ///     #endregion
    /// }
    /// 
    /// public class ReportLoader
    /// {
    ///     public void LoadReport(Designer designer)
    ///     {
    ///         // Load empty section report 
    ///         designer.LoadReport(new ReportNet1());
    ///     }
    /// }
    /// </code>
    /// </example>
    public partial class Designer : UserControl, IUIService, IARDesignerService
    {
        #region ToolStrip interaction

        internal sealed partial class ToolStripHandler : IDisposable
        {
            #region Menu

            /// <summary>
            /// Returns three top-level menus: File, Edit and Report. Menu items only carry shortcut
            /// keys and an action tag here; no click handler is attached.
            /// </summary>
            static IEnumerable<ToolStripItem> CreateMenuItems(Designer designer)
            {
                // New, Open and Save get the Ctrl+N, Ctrl+O and Ctrl+S shortcuts.
                var fileMenu = new ToolStripMenuItem(CommonResources.cbFile, null, new[]{
                    NewMenuItem(CommonResources.cbNew, Win.Internal.CommonCommandImages.cmdidNew, DesignerAction.NewReport, Keys.Control | Keys.N),
                    NewMenuItem(CommonResources.cbOpen, Win.Internal.CommonCommandImages.cmdidOpen, DesignerAction.FileOpen, Keys.Control | Keys.O),
                    NewMenuItem(CommonResources.cbSave, Win.Internal.CommonCommandImages.cmdidSave, DesignerAction.FileSave, Keys.Control | Keys.S),
                });
                // Undo and Redo, the clipboard commands and Select All are split into groups by
                // separators. Delete is given Keys.None, so it has no shortcut of its own.
                var editMenu = new ToolStripMenuItem(CommonResources.cbEdit, null, new[]{
                    NewMenuItem(CommonResources.cbUndo, Win.Internal.CommonCommandImages.cmdidUndo, DesignerAction.EditUndo, Keys.Control | Keys.Z),
                    NewMenuItem(CommonResources.cbRedo, Win.Internal.CommonCommandImages.cmdidRedo, DesignerAction.EditRedo, Keys.Control | Keys.Y),
                    NewSeparator,
                    NewMenuItem(CommonResources.cbCut, Win.Internal.CommonCommandImages.cmdidCut, DesignerAction.EditCut, Keys.Control | Keys.X),
                    NewMenuItem(CommonResources.cbCopy, Win.Internal.CommonCommandImages.cmdidCopy, DesignerAction.EditCopy, Keys.Control | Keys.C),
                    NewMenuItem(CommonResources.cbPaste, Win.Internal.CommonCommandImages.cmdidPaste, DesignerAction.EditPaste, Keys.Control | Keys.V),
                    NewMenuItem(CommonResources.cbDelete, Win.Internal.CommonCommandImages.CmdCommonDelete, DesignerAction.EditDelete, Keys.None),
                    NewSeparator,
                    NewMenuItem(CommonResources.cbSelectAll, Win.Internal.CommonCommandImages.CmdSelectAll, DesignerAction.SelectAll, Keys.Control | Keys.A),
                });
                // Built from whatever report is loaded at call time, so its slicer and page header
                // and footer entries match that report.
                var reportMenu = GetReportToolstrip(designer);
                return new[]
                {
                    fileMenu,
                    editMenu,
                    reportMenu, 
                };
            }

            /// <summary>
            /// Entries that do not apply are left as null placeholders, and the final Where drops
            /// them. If the loaded report is not a PageReport, report and rDesigner are null. In
            /// that case slicersEnabled is false and isWebViewer is false, so the slicers entry is
            /// left out while Page Header and Page Footer stay. For a report whose ViewerType is
            /// WebForm, both page header and footer entries are left out.
            /// </summary>
            internal static ToolStripMenuItem GetReportToolstrip(Designer designer)
            {
                // The as cast gives null for any other report kind, and ?. carries that null
                // through instead of throwing.
                var report = (designer.Report as PageReport)?.Report;
                var rDesigner = report == null
                    ? null
                    : designer.DesignerHost?.GetDesigner(report) as ReportDesigner;
                // Defaults to false when no ReportDesigner is found for the report.
                var slicersEnabled = rDesigner?.SlicersEnabled ?? false;
                // A null ViewerType compared with WebForm gives false, so the header and footer
                // entries stay when no report designer is found.
                var isWebViewer = rDesigner?.Report?.ViewerType == ViewerType.WebForm;
                // The nulls are removed before the array reaches the ToolStripMenuItem
                // constructor, so only real items are added to the menu.
                return new ToolStripMenuItem(CommonResources.MainMenuReport, null, new ToolStripItem[]{
                        NewMenuItem(CommonResources.ReportMenuConvertToMaster, Win.Internal.CommonCommandImages.CmdReportConvertToMaster, DesignerAction.ConvertToMaster, Keys.None),
                        NewMenuItem(CommonResources.ReportMenuReportParams, Win.Internal.CommonCommandImages.bmpidReportParams, DesignerAction.ReportParams, Keys.None),
                        NewMenuItem(CommonResources.ReportMenuReportImages, Win.Internal.ExplorerIconSet.CmdEmbeddedImages, DesignerAction.ReportImages, Keys.None),
                        NewMenuItem(CommonResources.ReportMenuReportProperties, Win.Internal.CommonCommandImages.bmpidReportProperties, DesignerAction.ReportProperties, Keys.None),
                        slicersEnabled ? NewMenuItem(CommonResources.ReportMenuReportSlicers, Win.Internal.CommonCommandImages.CmdReportSlicers, DesignerAction.ReportSlicers, Keys.None) : null,
                        NewMenuItem(CommonResources.ReportMenuReportParts, Win.Internal.CommonCommandImages.bmpidReportParts, DesignerAction.ReportParts, Keys.None),
                        NewMenuItem(CommonResources.ReportMenuStyleSheetEditor, Win.Internal.CommonCommandImages.CmdStyleSheetEditor, DesignerAction.StyleSheetEditor, Keys.None),
                        NewMenuItem(CommonResources.ReportMenuSetMasterReport, Win.Internal.CommonCommandImages.CmdSetMasterReport, DesignerAction.SetMasterReport, Keys.None),
                        NewSeparator,
                        NewSubMenu(CommonResources.ReportMenuView, CreateViewSubMenu()),
                        NewSeparator,
                        isWebViewer ? null : NewMenuItem(CommonResources.ReportMenuPageHeader, Win.Internal.CommonCommandImages.bmpidReportPageHeader, DesignerAction.PageHeader, Keys.None),
                        isWebViewer ? null : NewMenuItem(CommonResources.ReportMenuPageFooter, Win.Internal.CommonCommandImages.bmpidReportPageFooter, DesignerAction.PageFooter, Keys.None),
                        NewMenuItem(CommonResources.ReportMenuAddReportSection, Win.Internal.CommonCommandImages.bmpidReportSectionAdd, DesignerAction.ReportSection, Keys.None),
                    }.Where(x => x != null).ToArray());
            }

            /// <summary>
            /// Makes fresh items on every call for switching between the designer, script and
            /// preview tabs.
            /// </summary>
            static ToolStripItem[] CreateViewSubMenu() => new ToolStripItem[]{
                    NewMenuItem(CommonResources.DesignerTabPage, Win.Internal.DesignerIconSet.CmdDesignerTab, DesignerAction.EditDesigner, Keys.None),
                    NewMenuItem(CommonResources.ScriptTabPage, Win.Internal.DesignerIconSet.CmdCodeTab, DesignerAction.EditScript, Keys.None),
                    NewMenuItem(CommonResources.PreviewTabPage, Win.Internal.DesignerIconSet.CmdPreviewTab, DesignerAction.EditPreview, Keys.None),
                };

            #endregion

            #region Toolbars

            /// <summary>
            /// Creates the zoom drop-down list and keeps it in _zoomToolStrip so Dispose can
            /// release it. Its width fits the widest zoom string plus a DPI-scaled margin. For
            /// example, a widest string of 40 px at 96 DPI gives 40 + 0.175 × 96 = 56.8, which
            /// rounds up to 57.
            /// </summary>
            ToolStripComboBox CreateZoomCombo()
            {
                var zoomCombo = new ToolStripComboBox
                {
                    AccessibleName = CommonResources.Zoom,
                    Sorted = false,
                    AutoSize = false,
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Font = DefaultFontFactory.ApplicationDefaultFont,
                };
                // With the tag set, UpdateToolBars can write the designer's current zoom back into
                // the combo through the ToolStripComboBox branch of UpdateActionItem.
                SetItemTag(zoomCombo, DesignerAction.ZoomValue);
                // Sorted is false, so the entries keep the order of ZoomConverter.ValueStrings.
                zoomCombo.Items.AddRange(Win.Internal.ZoomConverter.ValueStrings.ToArray<object>());
                // A null entry is measured as an empty string, so it adds only the margin.
                zoomCombo.Width = (int)Math.Ceiling(Win.Internal.ZoomConverter.ValueStrings.Max(s => TextRenderer.MeasureText(s ?? string.Empty, zoomCombo.Font).Width + 0.175f * DpiScaling.GetDpiX(_designer)));
                // Both a new selection and the Enter key send the ZoomValue action to the
                // designer.
                zoomCombo.SelectedIndexChanged += ZoomComboSelectedIndexChanged;
                zoomCombo.KeyDown += ZoomComboKeyDown;
                _zoomToolStrip = zoomCombo;
                return zoomCombo;
            }

            /// <summary>
            /// On Enter, the combo's current Text is sent as the zoom value and the toolbars are
            /// refreshed so every item shows the result. The text is then reselected for the next
            /// entry.
            /// </summary>
            void ZoomComboKeyDown(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter)
                {
                    var zoomToolStripComboBox = (ToolStripComboBox)sender;
                    _designer.ExecuteAction(DesignerAction.ZoomValue, zoomToolStripComboBox.Text);
                    UpdateToolBars();
                    zoomToolStripComboBox.SelectAll();
                }
            }

            /// <summary>
            /// Passes the selected item object itself, not its text, then refreshes the toolbars so
            /// they match the new zoom.
            /// </summary>
            void ZoomComboSelectedIndexChanged(object sender, EventArgs e)
            {
                var value = ((ToolStripComboBox)sender).SelectedItem;
                _designer.ExecuteAction(DesignerAction.ZoomValue, value);
                UpdateToolBars();
            }

            /// <summary>
            /// Lists the formatting toolbar: style, font name and font size pickers, bold, italic
            /// and underline toggles, fore and back colors, four text alignments, and RTF bullets
            /// and indents. The picker sizes are given at a 96-DPI base and scaled to the
            /// designer's DPI. "Arial" and 10 are only the starting values of the font pickers.
            /// </summary>
            IEnumerable<ToolStripItem> CreateToolsFontSettings(IServiceProvider host)
                => new List<ToolStripItem>(new ToolStripItem[]{
                    NewStyleNameButton(CommonResources.cbStyleNamesCombo, string.Empty, DpiScaling.Scale(_designer, new Size(120, 22)), DesignerAction.FormatStyle),
                    NewFontButton<Controls.FontFamilyNameEditor>(CommonResources.cbFontNamesCombo, "Arial", DpiScaling.Scale(_designer, new Size(160, 22)), DesignerAction.FormatFontName),
                    NewFontButton<Controls.FontFamilySizeEditor>(CommonResources.cbFontSizesCombo, 10, DpiScaling.Scale(_designer, new Size(50, 22)), DesignerAction.FormatFontSize),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbBold, ToolbarIcons.CmdBold, DesignerAction.FormatFontBold),
                    NewEnabledButton(CommonResources.cbItalic, ToolbarIcons.CmdItalic, DesignerAction.FormatFontItalic),
                    NewEnabledButton(CommonResources.cbUnderline, ToolbarIcons.CmdUnderline, DesignerAction.FormatFontUnderline),

                    NewSeparator,
                    NewColorButton(CommonResources.cbForeColor, ToolbarIcons.CmdForeColor, DesignerAction.FormatForeColor, host),
                    NewColorButton(CommonResources.cbBackColor, ToolbarIcons.CmdBackColor, DesignerAction.FormatBackColor, host),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbAlignLeft, ToolbarIcons.CmdTextAlignLeft, DesignerAction.FormatTextAlignLeft),
                    NewEnabledButton(CommonResources.cbAlignCenter, ToolbarIcons.CmdTextAlignCenter, DesignerAction.FormatTextAlignCenter),
                    NewEnabledButton(CommonResources.cbAlignRight, ToolbarIcons.CmdTextAlignRight, DesignerAction.FormatTextAlignRight),
                    NewEnabledButton(CommonResources.cbAlignJustify, ToolbarIcons.CmdTextAlignJustify, DesignerAction.FormatTextAlignJustify),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbBullets, ToolbarIcons.CmdBullets, DesignerAction.FormatRTFBullets),
                    NewEnabledButton(CommonResources.cbIndent, ToolbarIcons.CmdIndent, DesignerAction.FormatRTFIndent),
                    NewEnabledButton(CommonResources.cbOutdent, ToolbarIcons.CmdOutdent, DesignerAction.FormatRTFOutdent),
                });

            #endregion

            /// <summary>
            /// Stores the tag as a string, usually an enum name. UpdateToolBars parses only names
            /// that match a DesignerAction. A null tag would throw here, because ToString is called
            /// on it.
            /// </summary>
            static void SetItemTag(ToolStripItem control, object tag) => control.Tag = tag.ToString();

            /// <summary>
            /// Overload for menu items that have no shortcut keys.
            /// </summary>
            static ToolStripItem NewMenuItem(string text, Image image, object tag)
            {
                var item = new ToolStripMenuItem(text, image);
                SetItemTag(item, tag);
                return item;
            }

            /// <summary>
            /// The click handler argument is null, so the item only raises the ToolStrip's own
            /// events.
            /// </summary>
            static ToolStripItem NewMenuItem(string text, Image image, object tag, Keys acceleratorKeys)
            {
                var item = new ToolStripMenuItem(text, image, null, acceleratorKeys);
                SetItemTag(item, tag);
                return item;
            }

            /// <summary>
            /// Uses the icon image size nearest to _imageSize as the menu image.
            /// </summary>
            static ToolStripItem NewMenuItem(string text, Icon icon, object tag, Keys acceleratorKeys)
            {
                Image image = icon.GetNearestImage(_imageSize);
                var item = new ToolStripMenuItem(text, image, null, acceleratorKeys);
                SetItemTag(item, tag);
                return item;
            }

            /// <summary>
            /// The parent gets no tag, so the first pass of UpdateToolBars skips it; its Enabled
            /// state comes from its children in the second pass.
            /// </summary>
            static ToolStripItem NewSubMenu(string text, ToolStripItem[] items)
            {
                var submenu = new ToolStripMenuItem(text);
                submenu.DropDownItems.AddRange(items);
                return submenu;
            }

            /// <summary>
            /// Starting state only; UpdateToolBars overwrites Enabled for any tagged item.
            /// </summary>
            static ToolStripItem NewDisabledButton(string text, Image image, DesignerAction command)
                => NewButton(text, image, command, false);

            /// <summary>
            /// Same as the Image overload, after choosing the icon size nearest to _imageSize.
            /// </summary>
            static ToolStripItem NewDisabledButton(string text, Icon icon, DesignerAction command)
            {
                Image image = icon.GetNearestImage(_imageSize);
                return NewButton(text, image, command, false);
            }

            /// <summary>
            /// Image-only buttons keep their text on the item without drawing it. The enabled flag
            /// is only a starting state, since UpdateActionItem later sets Enabled, Visible and
            /// Checked from the designer.
            /// </summary>
            static ToolStripItem NewButton(string text, Image image, DesignerAction command, bool enabled)
            {
                var item = new ToolStripButton(text, image);
                SetItemTag(item, command);
                item.DisplayStyle = ToolStripItemDisplayStyle.Image;
                item.Enabled = enabled;
                item.DoubleClickEnabled = true;
                return item;
            }

            /// <summary>
            /// Starts enabled until the first UpdateToolBars call sets the real state.
            /// </summary>
            static ToolStripItem NewEnabledButton(string text, Image image, DesignerAction command)
                => NewButton(text, image, command, true);

            /// <summary>
            /// Same as the Image overload, after choosing the icon size nearest to _imageSize.
            /// </summary>
            static ToolStripItem NewEnabledButton(string text, Icon icon, DesignerAction command)
            {
                Image image = icon.GetNearestImage(_imageSize);
                return NewButton(text, image, command, true);
            }

            /// <summary>
            /// The color drop-down receives the host service provider. Each change of its selected
            /// value runs the command through ExecuteActionItem, which reads the chosen Color. The
            /// lambda captures both the item and the command, so every button reports its own
            /// action.
            /// </summary>
            ToolStripItem NewColorButton(string text, Image image, DesignerAction command, IServiceProvider host)
            {
                var item = new Controls.ToolStripDropDownColorButton(host) { Text = text, Image = image };
                SetItemTag(item, command);
                item.DisplayStyle = ToolStripItemDisplayStyle.Image;
                item.SelectedValueChanged += (_, __) => ExecuteActionItem(command, item);
                return item;
            }

            /// <summary>
            /// Same as the Image overload, except that it first picks the icon size nearest to
            /// _imageSize.
            /// </summary>
            ToolStripItem NewColorButton(string text, Icon icon, DesignerAction command, IServiceProvider host)
            {
                Image image = icon.GetNearestImage(_imageSize);
                var item = new Controls.ToolStripDropDownColorButton(host) { Text = text, Image = image };
                SetItemTag(item, command);
                item.DisplayStyle = ToolStripItemDisplayStyle.Image;
                item.SelectedValueChanged += (_, __) => ExecuteActionItem(command, item);
                return item;
            }

            /// <summary>
            /// A new editor of type T is made for each button, for example FontFamilyNameEditor for
            /// the font name picker. When the value changes, ExecuteActionItem reads it through
            /// GetToolStripValue. That gives null unless the button is a ToolStripDropDownButtonEx.
            /// </summary>
            ToolStripItem NewFontButton<T>(string text, object initialValue, Size size, DesignerAction command) where T : Controls.BaseFontEditor, new()
            {
                var item = new Controls.ToolStripFontButton(new T()) { Text = text, Value = initialValue, Size = size };
                SetItemTag(item, command);
                item.DisplayStyle = ToolStripItemDisplayStyle.Image;
                item.SelectedValueChanged += (_, __) => ExecuteActionItem(command, item);
                return item;
            }

            /// <summary>
            /// Unlike the font pickers, the style editor button is also given the owning Designer.
            /// </summary>
            ToolStripItem NewStyleNameButton(string text, object initialValue, Size size, DesignerAction command)
            {
                var item = new Controls.ToolStripStyleNameButton(new Controls.StyleNameEditor(), _designer) { Text = text, Value = initialValue, Size = size };
                SetItemTag(item, command);
                item.DisplayStyle = ToolStripItemDisplayStyle.Image;
                item.SelectedValueChanged += (_, __) => ExecuteActionItem(command, item);
                return item;
            }

            /// <summary>
            /// Each access returns a new separator. A ToolStripItem can belong to only one owner,
            /// so one instance could not serve several menus.
            /// </summary>
            static ToolStripItem NewSeparator => new ToolStripSeparator();

            /// <summary>
            /// Chooses what value goes with the action. Style, font name, font size and zoom pass
            /// the control's raw value. The two color actions pass a Color, or Color.Empty when the
            /// item is not a drop-down button. Every other action passes null.
            /// </summary>
            void ExecuteActionItem(DesignerAction tag, ToolStripItem item)
            {
                object value = null;
                switch (tag)
                {
                    case DesignerAction.FormatStyle:
                    case DesignerAction.FormatFontName:
                    case DesignerAction.FormatFontSize:
                    case DesignerAction.ZoomValue:
                        value = GetToolStripValue(item);
                        break;
                    case DesignerAction.FormatForeColor:
                    case DesignerAction.FormatBackColor:
                        value = GetToolStripValue<Color>(item, Color.Empty);
                        break;
                }

                _designer.ExecuteAction(tag, value);
            }

            /// <summary>
            /// Every tagged item gets Enabled and Visible from the designer. The type checks are
            /// separate ifs, not else branches, so an item that matches several types receives each
            /// matching update: Checked for buttons and menu items, Value for drop-down buttons,
            /// Text for combos.
            /// </summary>
            void UpdateActionItem(DesignerAction tag, ToolStripItem stripItem)
            {
                stripItem.Enabled = _designer.QueryActionEnabled(tag);
                stripItem.Visible = _designer.QueryActionVisible(tag);

                if (stripItem is ToolStripButton toolStripButton)
                {
                    toolStripButton.Checked = _designer.QueryActionChecked(tag);
                }

                if (stripItem is ToolStripMenuItem toolStripMenuItem)
                {
                    toolStripMenuItem.Checked = _designer.QueryActionChecked(tag);
                }

                if (stripItem is Controls.ToolStripDropDownButtonEx dropDownItem)
                {
                    dropDownItem.Value = _designer.QueryActionValue(tag);
                }

                if (stripItem is ToolStripComboBox comboBox)
                {
                    // A null or non-string value clears the combo text instead of failing.
                    comboBox.Text = _designer.QueryActionValue(tag) as string ?? string.Empty;
                }
            }

            /// <summary>
            /// Items that are not ToolStripDropDownButtonEx give defaultValue. Otherwise the stored
            /// Value is cast to T.
            /// </summary>
            static T GetToolStripValue<T>(ToolStripItem item, T defaultValue)
            {
                if (item is not Controls.ToolStripDropDownButtonEx dropDownItem)
                {
                    return defaultValue;
                }

                return (T)dropDownItem.Value;
            }

            /// <summary>
            /// Untyped form that gives null for items that are not ToolStripDropDownButtonEx.
            /// </summary>
            static object GetToolStripValue(ToolStripItem item)
                => GetToolStripValue<object>(item, null);

            /// <summary>
            /// Flattens a strip into one sequence. Plain top-level items, separators included, are
            /// yielded as they are. Each drop-down is walked breadth-first, yielding nested
            /// ToolStripDropDownItem children only, so separators inside menus are skipped. For
            /// example, the File menu yields File, then New, Open and Save.
            /// </summary>
            internal static IEnumerable<ToolStripItem> GetItems(ToolStrip strip)
            {
                foreach (ToolStripItem item in strip.Items)
                {
                    if (item is not ToolStripDropDownItem dropDown)
                    {
                        yield return item;
                        continue;
                    }

                    var dropDowns = new List<ToolStripDropDownItem>();

                    while (dropDown != null)
                    {
                        yield return dropDown;
                        dropDown.DropDownItems.OfType<ToolStripDropDownItem>().ForEach(dropDowns.Add);
                        // On the first pass the top item was never added, so Remove does nothing.
                        // After that it drops the item just yielded, which makes the list work as
                        // a FIFO queue.
                        dropDowns.Remove(dropDown);
                        dropDown = dropDowns.FirstOrDefault();
                    }
                }
            }

            /// <summary>
            /// Strips that have been disposed are dropped from tracking first, then all items are
            /// flattened into one array. The first pass updates every item whose tag names a
            /// DesignerAction. The second pass runs over parents in reverse breadth-first order, so
            /// nested submenus are settled before their parents. A parent is enabled only if at
            /// least one child is enabled. For example, the View submenu takes its state from the
            /// three tab items, and the Report menu then counts View among its children.
            /// </summary>
            public void UpdateToolBars()
            {
                // The list is copied with ToList before any removal, because changing _toolStrips
                // while it is being enumerated would throw.
                _toolStrips.Where(strip => strip.IsDisposed)
                    .ToList()
                    .ForEach(strip => _toolStrips.Remove(strip));

                var items = _toolStrips.SelectMany(GetItems).ToArray();

                foreach (ToolStripItem item in items)
                {
                    // Items whose tag is missing, not a string, empty or not a DesignerAction name
                    // are skipped, which covers separators, submenus and top-level menus.
                    if (!(item.Tag is string tag) || string.IsNullOrEmpty(tag) || !Enum.IsDefined(typeof(DesignerAction), tag))
                    {
                        continue;
                    }

                    var desAction = (DesignerAction)Enum.Parse(typeof(DesignerAction), tag);
                    UpdateActionItem(desAction, item);
                }
                foreach (ToolStripDropDownItem topItem in items.Reverse().OfType<ToolStripDropDownItem>().Where(i => i.HasDropDownItems))
                {
                    if (topItem.DropDownItems.OfType<ToolStripItem>().Any())
                    {
                        topItem.Enabled = topItem.DropDownItems.OfType<ToolStripItem>().Any(tsi => tsi.Enabled);
                    }
                }
            }

            /// <summary>
            /// The command-state handler is removed first, so no state change reaches the handler
            /// during teardown. Events are removed only from strips that are not yet disposed. The
            /// strips themselves are not disposed here; only the zoom combo is. A second call finds
            /// the list empty and the combo null, so it only repeats the event removal, which has
            /// no effect.
            /// </summary>
            public void Dispose()
            {
                _commandsStatus.CommandsStateChanged -= OnCommandsStateChanged;

                _toolStrips.Where(strip => !strip.IsDisposed)
                    .ForEach(UnsubscribeEvents);

                _toolStrips.Clear();

                if (_zoomToolStrip != null && !_zoomToolStrip.IsDisposed)
                {
                    _zoomToolStrip.Dispose();
                    _zoomToolStrip = null;
                }
            }
            #region DropDownButtons
            /// <summary>
            /// Passes the strip's top-level drop-down items on to the overload of GetDropDowns that
            /// takes a sequence.
            /// </summary>
            static List<ToolStripDropDownItem> GetDropDowns(ToolStrip strip) =>
                GetDropDowns(strip.Items.OfType<ToolStripDropDownItem>());
            #endregion
        }
        #endregion
    }
}
