/*
 * Edits a page report's style sheet in a modal dialog. The sheet is loaded from the report's
 * current source (an external file or a sheet embedded in the report). Its styles are wrapped in
 * StyleTypedDesigner objects, listed in a list box, and the single selected one is shown in a
 * property grid. Adding and deleting keep the StyleSheet, the designer list and the list box items
 * in the same order. OK writes a dirty sheet back to its current kind of source. Closing puts the
 * report's original StyleSheetSource and StyleSheetValue back, because OpenStyleSheet overwrites
 * them to load a sheet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using IServiceContainer = global::System.ComponentModel.Design.IServiceContainer;
    using PageReport = GrapeCity.ActiveReports.PageReportModel.Report;
    /// <summary>
    /// After any open or save, Source and Value hold the kind of source and the path or embedded
    /// name the editor ended on. The report itself is reset on close, so these two properties are
    /// the only record of the result.
    /// </summary>
    internal class StyleSheetEditorForm : Form
    {
        /// <summary>
        /// Wraps a location picked in a save dialog. SaveStyleSheet also wraps a known path in one,
        /// so both cases pass through the same null and empty check.
        /// </summary>
        private class SourceChoice
        {
            public string Value { get; private set; }
            public string Descriprion { get; private set; }

            public SourceChoice(string value, string description = "")
            {
                Value = value;
                Descriprion = description;
            }
        }

        /// <summary>
        /// List box entry for one style designer. The ListBox shows ToString, so the label is the
        /// style's current name.
        /// </summary>
        private class StyleListItem
        {
            private readonly StyleTypedDesigner _value;
            public StyleTypedDesigner Value
            {
                get
                {
                    return _value;
                }
            }

            public StyleListItem(StyleTypedDesigner value)
            {
                _value = value;
            }

            public override string ToString()
            {
                return Value.Style.Name;
            }
        }

        private enum SourceType { File, EmbeddedResource };

        private const SourceType DefaultSourceType = SourceType.File;
        /// <summary>
        /// Holds one designer per style, in the same order as the StyleSheet and as lbStyles.Items.
        /// Every add and delete must change all three together.
        /// </summary>
        private readonly StyleTypedDesignerList _styleDesigners = new StyleTypedDesignerList();
        private readonly IDesignerHost _designerHost;
        private readonly PageReport _report;
        /// <summary>
        /// Snapshot of the report's source and value taken before OpenStyleSheet overwrites them;
        /// StyleSheetEditorForm_FormClosed restores them.
        /// </summary>
        private readonly StyleSheetSource _srcSource;
        private readonly string _srcValue;
        /// <summary>
        /// Passed to ComponentUpdate while embedding, so the EmbeddedStyleSheets change is reported
        /// against that property.
        /// </summary>
        private readonly PropertyDescriptor _embeddedStyleSheetsDescriptor;
        private readonly ResourceLocator _resourceLocator;
        /// <summary>
        /// Kind of source that bOk_Click uses when it saves a dirty sheet. It is set on each open
        /// and on each successful save.
        /// </summary>
        private SourceType _currentStyleSheetSourceType;

        /// <summary>
        /// Shown as "*" in the title bar. Edits and component changes set it; opening and saving
        /// clear it.
        /// </summary>
        private bool IsDirty { get; set; }

        private StyleSheet StyleSheet { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public StyleSheetSource Source { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Value { get; private set; }

        /// <summary>
        /// Value is treated as an expression. If an evaluator service exists and returns a non-null
        /// result, that result's string is used; otherwise the raw Value is returned.
        /// </summary>
        private string EvaluatedValue
        {
            get
            {
                if (Value == null)
                    return null;

                var evaluator = _designerHost.GetService<IExpressionEvaluatorService>();
                var evaluated = evaluator == null ? null : evaluator.Evaluate((ExpressionInfo)Value);
                return evaluated != null ? evaluated.ToString() : Value;
            }
        }

        /// <summary>
        /// Runs once, before the first instance, so the style sheet resources are injected before
        /// the constructor reads them.
        /// </summary>
        static StyleSheetEditorForm()
        {
            EmbeddedResourceManager.InjectTo(typeof(CommonResources), typeof(StyleSheetResources));
        }

        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="report">ActiveReports PageReport object, the "owner" of the style sheet currently being edited.</param>
        public StyleSheetEditorForm(PageReport report, StyleSheetSource source, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value)
        {
            // Controls must exist before LocalizeComponent sets their texts.
            InitializeComponent();
            LocalizeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;

            _report = report;
            // Captured before OpenStyleSheet writes to the report, so the original values can be
            // restored on close.
            _srcSource = _report.StyleSheetSource;
            _srcValue = (string)_report.StyleSheetValue;

            _designerHost = report.Site.GetService<IDesignerHost>();
            _resourceLocator = _designerHost.GetService<ResourceLocator>();

            RegisterEvents();
            var propGrid = PropertyItemProvider.Create(report);
            _embeddedStyleSheetsDescriptor = propGrid.GetPropertyDescriptor("EmbeddedStyleSheets");

            try
            {
                // An empty expression becomes null. OpenStyleSheet returns false for a null or
                // blank value, so such a sheet starts dirty with a null Value. bOk_Click then
                // calls SaveStyleSheet with a null path, which opens the save dialog.
                var valueString = DesignerHelpers.IsEmptyExpression(value) ? null : value.ToString();
                var isDirty = !OpenStyleSheet(source, valueString);
                if (isDirty)
                    Value = null;
                IsDirty = isDirty;
                RefreshFormHeader();
            }
            catch
            {
                // If loading fails, the editor reopens with the same source and no value. It then
                // shows whatever the service yields for that, or a new empty sheet.
                MessageBox.Show(this, StyleSheetResources.LoadErrorMessage);
                OpenStyleSheet(Source, null);
            }
            lbStyles.Select();
        }

        #region Form Actions

        private void LocalizeComponent()
        {
            Text = CommonResources.StylesheetEditorTitle;

            bAdd.Text = CommonResources.AddStyle;
            bDelete.Text = CommonResources.RemoveStyle;
            bOk.Text = CommonResources.OK;
            bCancel.Text = CommonResources.Cancel;

            miEmbed.Text = CommonResources.MenuSaveStyleSheetToEmbedded;
            miOpenEmbedded.Text = CommonResources.MenuOpenEmbededStyleSheet;
            miOpenFromFile.Text = CommonResources.MenuOpenStyleSheetFromFile;
            miSaveToFile.Text = CommonResources.MenuSaveStyleSheetToFile;

            tsbOpen.Text = CommonResources.TooltipOpenStyleSheet;
            tsbSave.Text = CommonResources.TooltipSaveStyleSheet;
        }

        /// <summary>
        /// The dialog supplies name, parent and type. The new style is added to the sheet and
        /// wrapped in a sited designer named "Style" plus the count before adding: with 3 designers
        /// it becomes "Style3". It is then appended to the list and selected, which shows it in the
        /// property grid.
        /// </summary>
        private void AddNewStyle()
        {
            var dlg = new NewStyleDialog2(this.StyleSheet);
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                Style style = CreateStyle(dlg.StyleName, dlg.StyleParent, dlg.StyleType);
                this.StyleSheet.Add(style);
                this.IsDirty = true;

                var styleDesigner = new StyleTypedDesigner(style);
                styleDesigner.Site = new ItemSite(() => _report.Site, styleDesigner, "Style" + _styleDesigners.Count.ToString());
                this._styleDesigners.Add(styleDesigner);
                this.lbStyles.Items.Add(new StyleListItem(styleDesigner));
                // With MultiExtended selection, setting SelectedIndex adds to the existing
                // selection, so the selection is cleared first to leave only the new item
                // selected.
                this.lbStyles.SelectedItems.Clear();
                this.lbStyles.SelectedIndex = this.lbStyles.Items.Count - 1;
            }
        }

        private void DeleteSelectedStyles()
        {
            if (lbStyles.SelectedItems.Count == 0)
                return;

            int index = lbStyles.SelectedIndex;
            // The selection is copied to a list before removal, because removing items changes
            // lbStyles.SelectedItems while it is being read.
            var styles = lbStyles.SelectedItems.Cast<StyleListItem>().ToList();

            var header = StyleSheetResources.DeletionConfirmHeader;
            // One selected style is named in the prompt; several are reported by count.
            var message = styles.Count == 1
                        ? string.Format(StyleSheetResources.ItemDeletionConfirmMessage, styles[0].Value.Style.Name)
                        : string.Format(StyleSheetResources.ItemsDeletionConfirmMessage, styles.Count);
            if (MessageBox.Show(this, message, header, MessageBoxButtons.OKCancel) != DialogResult.OK)
                return;

            this.IsDirty = true;
            lbStyles.BeginUpdate();
            try
            {
                foreach (var styleListItem in styles)
                {
                    this._styleDesigners.Remove(styleListItem.Value);
                    this.StyleSheet.Remove(styleListItem.Value.Style);
                    lbStyles.Items.Remove(styleListItem);
                }
            }
            finally
            {
                lbStyles.EndUpdate();
            }

            if (this._styleDesigners.Count > 0)
                lbStyles.SelectedIndex = (lbStyles.Items.Count >= index && index != 0) ? index - 1 : 0;
        }

        /// <summary>
        /// Builds the style without the padding flag.
        /// </summary>
        private static Style CreateStyle(string name, Style parent, StyleType type)
        {
            var newStyle = new Style(name, parent, type, false);
            // Returns the style unchanged when it has a parent, or when its type is neither Text
            // nor TableOfContentLevel. A Text style with a parent therefore gets no padding of its
            // own.
            if (newStyle.ParentStyle != null || newStyle.Type != StyleType.Text && newStyle.Type != StyleType.TableOfContentLevel)
                return newStyle;

            // для текстовых стилей создаем отступы в 2 pt
            newStyle.PaddingLeft = "2pt";
            newStyle.PaddingRight = "2pt";
            newStyle.PaddingTop = "2pt";
            newStyle.PaddingBottom = "2pt";
            return newStyle;
        }

        #endregion


        #region Open/Save Style Sheet

        /// <summary>
        /// Picks a file or an embedded name. A cancelled or empty choice changes nothing, and a
        /// load error only shows a message.
        /// </summary>
        private void OpenStyleSheet(SourceType sourceType)
        {
            var src = ShowOpenDialog(sourceType);
            if (string.IsNullOrEmpty(src))
                return;

            try
            {
                OpenStyleSheet(GetStylesheetSource(sourceType), src);
            }
            catch (Exception)
            {
                MessageBox.Show(StyleSheetResources.LoadErrorMessage);
            }
        }

        /// <summary>
        /// Loads a sheet by writing source and value into the report and building a
        /// StyleSheetService from it. The loaded sheet, or a new empty one, is pushed into the
        /// design-time service when one is registered. Designers are rebuilt, the editor state is
        /// reset to clean, and the method returns true only when value is non-blank.
        /// </summary>
        private bool OpenStyleSheet(StyleSheetSource source, string value)
        {
            _report.StyleSheetSource = source;
            _report.StyleSheetValue = value;
            var styleSheetService = new StyleSheetService(_report, _resourceLocator, _designerHost, null);

            _currentStyleSheetSourceType = GetSourceType(source, value);
            this.StyleSheet = ((IStyleSheetService)styleSheetService).StyleSheet ?? new StyleSheet();
            if (_designerHost.GetService(typeof(IStyleSheetService)) is ReportStyleSheetService designTimeStyleSheetService)
            {
                designTimeStyleSheetService.SetStyleSheet(StyleSheet);
            }
            ReloadStyles();
            this.Source = source;
            this.Value = value;
            this.IsDirty = false;
            RefreshFormHeader();
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// With a null currentPath the user is asked for a location; otherwise the given path is
        /// reused without a dialog. Returns false on cancel, on an unknown kind or on an error, and
        /// bOk_Click then keeps the form open.
        /// </summary>
        private bool SaveStyleSheet(SourceType sourceType, string currentPath)
        {
            try
            {
                var dialogResult = currentPath == null ? ShowSaveDialog(sourceType) : new SourceChoice(currentPath);
                if (dialogResult == null || string.IsNullOrEmpty(dialogResult.Value))
                    return false;

                switch (sourceType)
                {
                    case SourceType.File:
                        SaveStyleSheetToFile(dialogResult.Value);
                        Value = dialogResult.Value;
                        break;
                    case SourceType.EmbeddedResource:
                        EmbedStyleSheet(dialogResult.Value);
                        Value = dialogResult.Value;
                        break;
                    default:
                        return false;
                }

                _currentStyleSheetSourceType = sourceType;
                Source = GetStylesheetSource(sourceType);
                // Cleared after the write, so any change notification raised while embedding
                // doesn't leave the header marked dirty.
                IsDirty = false;
                RefreshFormHeader();
                return true;
            }
            catch (Exception ex)
            {
                ArMessageBox.Show(this, ex.Message, StyleSheetResources.SaveStyleSheetError, CommonResources.ErrorCaption, MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// A relative path is resolved against the resource locator's base URI, while an absolute
        /// path overrides that base. FileMode.Create replaces an existing file.
        /// </summary>
        private void SaveStyleSheetToFile(string path)
        {
            var baseUri = _resourceLocator.BaseUri;
            var fileName = baseUri != null ? new Uri(baseUri, path).LocalPath : path;

            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                StyleSheet.Save(stream);
            }
        }

        /// <summary>
        /// An embedded sheet that already has this name gets its Data replaced by the serialized
        /// sheet, decoded from bytes with Encoding.Unicode. If no sheet has this name, a new entry
        /// is built from the StyleSheet and added.
        /// </summary>
        private void EmbedStyleSheet(string path)
        {
            var resourceName = path;

            using (new ComponentUpdate(_report, _embeddedStyleSheetsDescriptor))
            {
                var embeddedStyleSheet = _report.EmbeddedStyleSheets.FirstOrDefault(b => b.Name == resourceName);
                if (embeddedStyleSheet == null)
                {
                    embeddedStyleSheet = new EmbeddedStyleSheet(resourceName, StyleSheet);
                    _report.EmbeddedStyleSheets.Add(embeddedStyleSheet);
                }
                else
                {
                    using (var stream = new MemoryStream())
                    {
                        StyleSheet.Save(stream);
                        embeddedStyleSheet.Data = System.Text.Encoding.Unicode.GetString(stream.ToArray());
                    }
                }
            }
        }

        #endregion

        #region Show Dialogs
        /// <summary>
        /// Files are chosen with a SaveFileDialog owned by this form; embedded names come from a
        /// name dialog shown through IUIService. Returns null when the user cancels.
        /// </summary>
        private SourceChoice ShowSaveDialog(SourceType sourceType)
        {
            var uiService = _report.Site.GetService<IUIService>();

            switch (sourceType)
            {
                case SourceType.File:
                    using (var dialog = new SaveFileDialog() { Filter = StyleSheetResources.FilesFilter })
                        return (dialog.ShowDialog(this) == DialogResult.OK) ? new SourceChoice(dialog.FileName) : null;
                case SourceType.EmbeddedResource:
                    using (var dialog = new StyleSheetNameDialog(_report.EmbeddedStyleSheets, true)
                        {
                            Text = StyleSheetResources.QueryStylesheetNameHeader,
                            Message = StyleSheetResources.QueryStylesheetNameText
                        })
                        return (uiService.ShowDialog(dialog) == DialogResult.OK) ? new SourceChoice(dialog.StyleSheetName) : null;
            }
            return null;
        }

        /// <summary>
        /// Same split as ShowSaveDialog, but it returns the chosen path or embedded name as a
        /// string, or null when the user cancels.
        /// </summary>
        private string ShowOpenDialog(SourceType sourceType)
        {
            var uiService = _report.Site.GetService<IUIService>();

            switch (sourceType)
            {
                case SourceType.File:
                    using (var dialog = new OpenFileDialog() { Filter = StyleSheetResources.FilesFilter })
                        return (dialog.ShowDialog(this) == DialogResult.OK) ? dialog.FileName : null;
                case SourceType.EmbeddedResource:
                    using (var dialog = new StyleSheetNameDialog(_report.EmbeddedStyleSheets, false)
                    {
                        Text = StyleSheetResources.ChooseStylesheetHeader,
                        Message = StyleSheetResources.ChooseStylesheetText
                    })
                        return (uiService.ShowDialog(dialog) == DialogResult.OK) ? dialog.StyleSheetName : null;
            }
            return null;
        }
        #endregion

        #region Update UI

        /// <summary>
        /// Builds one designer per style in sheet order and names their sites Style0, Style1 and so
        /// on by the running count.
        /// </summary>
        private void ReloadStyles()
        {
            _styleDesigners.Clear();
            foreach (var styleDesigner in StyleSheet.Select(a => new StyleTypedDesigner(a)))
            {
                styleDesigner.Site = new ItemSite(() => _report.Site, styleDesigner, "Style" + _styleDesigners.Count.ToString());
                _styleDesigners.Add(styleDesigner);
            }
            RefreshListBox();
        }

        private void RefreshListBox()
        {
            lbStyles.BeginUpdate();
            try
            {
                // Selection is cleared before the items are cleared; selecting index 0 afterwards
                // shows the first style in the property grid.
                lbStyles.SelectedItems.Clear();
                lbStyles.Items.Clear();
                foreach (var style in _styleDesigners)
                {
                    lbStyles.Items.Add(new StyleListItem(style));
                }
                if (_styleDesigners.Count > 0)
                    lbStyles.SelectedIndex = 0;
            }
            finally
            {
                lbStyles.EndUpdate();
            }
        }
        #endregion

        /// <summary>
        /// Builds the title from the evaluated value. For a dirty external file at
        /// "dir/main.sheet", the name is "main.sheet" with modifier "*". An embedded sheet named
        /// "Corp" becomes "Corp" plus a space and the embedded suffix. An empty name falls back to
        /// the new-sheet text.
        /// </summary>
        private void RefreshFormHeader()
        {
            string name = string.Empty;
            string suffix = string.Empty;
            var modifier = IsDirty ? "*" : string.Empty;
            var evaluatedValue = this.EvaluatedValue;
            var currentSourceType = GetSourceType(Source, evaluatedValue);
            switch (currentSourceType)
            {
                case SourceType.File:
                    name = (evaluatedValue != null) ? new FileInfo(evaluatedValue).Name : string.Empty;
                    break;
                case SourceType.EmbeddedResource:
                    name = evaluatedValue ?? string.Empty;
                    suffix = StyleSheetResources.EmbeddedSuffix;
                    break;
            }
            if (string.IsNullOrEmpty(name))
                name = StyleSheetResources.NewStyleSheetText;
            if (!string.IsNullOrEmpty(suffix))
                name = name + ' ' + suffix;
            Text = string.Format(StyleSheetResources.StyleSheetEditorFormHeader, name, modifier);
        }

        /// <summary>
        /// Acts only when the renamed designer is the selected item. Assigning the item back to its
        /// own index makes the ListBox read ToString again and show the new name.
        /// </summary>
        private void ItemNameChanged(object sender, StyleTypedDesigner.NameChangeEventArgs e)
        {
            if ((lbStyles.SelectedItem as StyleListItem)?.Value != e.StyleTypedDesigner)
                return;

            lbStyles.BeginUpdate();
            lbStyles.Items[lbStyles.SelectedIndex] = lbStyles.SelectedItem;
            lbStyles.EndUpdate();
        }

        /// <summary>
        /// Any change reported by the designer host's change service marks the sheet dirty and
        /// updates the title.
        /// </summary>
        private void ComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            IsDirty = true;
            RefreshFormHeader();
        }

        #region UI Events Handlers
        /// <summary>
        /// The grid shows a style only when exactly one item is selected; a multiple or empty
        /// selection clears it. Delete stays enabled while anything is selected.
        /// </summary>
        private void lbStyles_SelectedIndexChanged(object sender, EventArgs e)
        {
            StyleTypedDesigner styleDesigner = null;
            if (lbStyles.SelectedItems.Count == 1 && lbStyles.SelectedItem != null)
            {
                styleDesigner = ((StyleListItem)lbStyles.SelectedItem).Value;
            }
            this.propertyGrid.SelectedObject = styleDesigner;
            bDelete.Enabled = lbStyles.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Insert adds a style and Delete removes the selection, mirroring the two buttons.
        /// </summary>
        private void lbStyles_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Insert:
                    AddNewStyle();
                    break;
                case Keys.Delete:
                    DeleteSelectedStyles();
                    break;
            }
        }

        private void miOpenFromFile_Click(object sender, EventArgs e) => OpenStyleSheet(SourceType.File);

        private void miOpenEmbedded_Click(object sender, EventArgs e) => OpenStyleSheet(SourceType.EmbeddedResource);

        private void miSaveToFile_Click(object sender, EventArgs e) => SaveStyleSheet(SourceType.File, null);

        private void miEmbed_Click(object sender, EventArgs e) => SaveStyleSheet(SourceType.EmbeddedResource, null);

        private void bAdd_Click(object sender, EventArgs e) => AddNewStyle();

        private void bDelete_Click(object sender, EventArgs e) => DeleteSelectedStyles();

        /// <summary>
        /// A clean sheet closes at once. A dirty one is saved to its current kind with Value as the
        /// path, or through the save dialog when Value is null; a cancelled or failed save keeps
        /// the form open.
        /// </summary>
        private void bOk_Click(object sender, EventArgs e)
        {
            if (IsDirty && !SaveStyleSheet(_currentStyleSheetSourceType, Value))
                return;

            this.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Runs for OK and Cancel alike. Unhooking the handlers stops the host's services from
        /// calling into a closed form.
        /// </summary>
        private void StyleSheetEditorForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            UnregisterEvents();

            // верне формуляр в исходное состояние
            _report.StyleSheetSource = _srcSource;
            _report.StyleSheetValue = _srcValue;
        }
        #endregion

        private static void ReplaceService(Type serviceType, IServiceContainer container, IServiceProvider provider)
        {
            container.RemoveService(serviceType);
            container.AddService(serviceType, provider.GetService(serviceType));
        }

        private static void ReplaceService(Type serviceType, IServiceContainer container, object service)
        {
            container.RemoveService(serviceType);
            container.AddService(serviceType, service);
        }

        /// <summary>
        /// Handlers added here must be removed by UnregisterEvents, which
        /// StyleSheetEditorForm_FormClosed calls.
        /// </summary>
        private void RegisterEvents()
        {
            _designerHost.GetService<IComponentChangeService>().ComponentChanged += ComponentChanged;
            _styleDesigners.ItemNameChanged += ItemNameChanged;
        }

        private void UnregisterEvents()
        {
            _designerHost.GetService<IComponentChangeService>().ComponentChanged -= ComponentChanged;
            _styleDesigners.ItemNameChanged -= ItemNameChanged;
        }

        /// <summary>
        /// The value argument doesn't affect the result. Embedded maps to EmbeddedResource, and
        /// every other source maps to File.
        /// </summary>
        private SourceType GetSourceType(StyleSheetSource source, string value)
        {
            if (source == StyleSheetSource.Embedded)
                return SourceType.EmbeddedResource;
            return SourceType.File;
        }

        /// <summary>
        /// Inverse of GetSourceType for the two kinds: EmbeddedResource gives Embedded, and File
        /// gives External.
        /// </summary>
        private static StyleSheetSource GetStylesheetSource(SourceType sourceType)
        {
            return sourceType == SourceType.EmbeddedResource ? StyleSheetSource.Embedded : StyleSheetSource.External;
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Panel panelStyles;
        private System.Windows.Forms.Panel panelStylesButtons;
        private System.Windows.Forms.Button bDelete;
        private System.Windows.Forms.Button bAdd;
        private System.Windows.Forms.ListBox lbStyles;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private System.Windows.Forms.Panel panelMiddle;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Button bOk;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripDropDownButton tsbOpen;
        private System.Windows.Forms.ToolStripDropDownButton tsbSave;
        private System.Windows.Forms.ToolStripMenuItem miOpenFromFile;
        private System.Windows.Forms.ToolStripMenuItem miOpenEmbedded;
        private System.Windows.Forms.ToolStripMenuItem miSaveToFile;
        private System.Windows.Forms.ToolStripMenuItem miEmbed;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// lbStyles allows extended multiple selection. bCancel closes with Cancel and without
        /// saving, and bOk is the accept button, so Enter runs the save logic in bOk_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StyleSheetEditorForm));
            this.panelMain = new System.Windows.Forms.Panel();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.panelMiddle = new System.Windows.Forms.Panel();
            this.panelStyles = new System.Windows.Forms.Panel();
            this.lbStyles = new System.Windows.Forms.ListBox();
            this.panelStylesButtons = new System.Windows.Forms.Panel();
            this.bDelete = new System.Windows.Forms.Button();
            this.bAdd = new System.Windows.Forms.Button();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.bCancel = new System.Windows.Forms.Button();
            this.bOk = new System.Windows.Forms.Button();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbOpen = new System.Windows.Forms.ToolStripDropDownButton();
            this.miOpenFromFile = new System.Windows.Forms.ToolStripMenuItem();
            this.miOpenEmbedded = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbSave = new System.Windows.Forms.ToolStripDropDownButton();
            this.miSaveToFile = new System.Windows.Forms.ToolStripMenuItem();
            this.miEmbed = new System.Windows.Forms.ToolStripMenuItem();
            this.panelMain.SuspendLayout();
            this.panelStyles.SuspendLayout();
            this.panelStylesButtons.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Controls.Add(this.propertyGrid);
            this.panelMain.Controls.Add(this.panelMiddle);
            this.panelMain.Controls.Add(this.panelStyles);
            this.panelMain.Controls.Add(this.panelBottom);
            this.panelMain.Name = "panelMain";
            // 
            // propertyGrid
            // 
            this.propertyGrid.CommandsVisibleIfAvailable = false;
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.Name = "propertyGrid";
            // 
            // panelMiddle
            // 
            resources.ApplyResources(this.panelMiddle, "panelMiddle");
            this.panelMiddle.Name = "panelMiddle";
            // 
            // panelStyles
            // 
            this.panelStyles.Controls.Add(this.lbStyles);
            this.panelStyles.Controls.Add(this.panelStylesButtons);
            resources.ApplyResources(this.panelStyles, "panelStyles");
            this.panelStyles.Name = "panelStyles";
            // 
            // lbStyles
            // 
            resources.ApplyResources(this.lbStyles, "lbStyles");
            this.lbStyles.FormattingEnabled = true;
            this.lbStyles.Name = "lbStyles";
            this.lbStyles.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbStyles.SelectedIndexChanged += new System.EventHandler(this.lbStyles_SelectedIndexChanged);
            this.lbStyles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbStyles_KeyDown);
            // 
            // panelStylesButtons
            // 
            this.panelStylesButtons.Controls.Add(this.bDelete);
            this.panelStylesButtons.Controls.Add(this.bAdd);
            resources.ApplyResources(this.panelStylesButtons, "panelStylesButtons");
            this.panelStylesButtons.Name = "panelStylesButtons";
            // 
            // bDelete
            // 
            resources.ApplyResources(this.bDelete, "bDelete");
            this.bDelete.Name = "bDelete";
            this.bDelete.UseVisualStyleBackColor = true;
            this.bDelete.Click += new System.EventHandler(this.bDelete_Click);
            // 
            // bAdd
            // 
            resources.ApplyResources(this.bAdd, "bAdd");
            this.bAdd.Name = "bAdd";
            this.bAdd.UseVisualStyleBackColor = true;
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.bCancel);
            this.panelBottom.Controls.Add(this.bOk);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Name = "panelBottom";
            // 
            // bCancel
            // 
            resources.ApplyResources(this.bCancel, "bCancel");
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Name = "bCancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // bOk
            // 
            resources.ApplyResources(this.bOk, "bOk");
            this.bOk.Name = "bOk";
            this.bOk.UseVisualStyleBackColor = true;
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbOpen,
            this.tsbSave});
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.Name = "toolStrip";
            // 
            // tsbOpen
            // 
            this.tsbOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbOpen.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miOpenFromFile,
            this.miOpenEmbedded});
            resources.ApplyResources(this.tsbOpen, "tsbOpen");
            this.tsbOpen.Name = "tsbOpen";
            // 
            // miOpenFromFile
            // 
            this.miOpenFromFile.Name = "miOpenFromFile";
            resources.ApplyResources(this.miOpenFromFile, "miOpenFromFile");
            this.miOpenFromFile.Click += new System.EventHandler(this.miOpenFromFile_Click);
            // 
            // miOpenEmbedded
            // 
            this.miOpenEmbedded.Name = "miOpenEmbedded";
            resources.ApplyResources(this.miOpenEmbedded, "miOpenEmbedded");
            this.miOpenEmbedded.Click += new System.EventHandler(this.miOpenEmbedded_Click);
            // 
            // tsbSave
            // 
            this.tsbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSave.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miSaveToFile,
            this.miEmbed});
            resources.ApplyResources(this.tsbSave, "tsbSave");
            this.tsbSave.Name = "tsbSave";
            // 
            // miSaveToFile
            // 
            this.miSaveToFile.Name = "miSaveToFile";
            resources.ApplyResources(this.miSaveToFile, "miSaveToFile");
            this.miSaveToFile.Click += new System.EventHandler(this.miSaveToFile_Click);
            // 
            // miEmbed
            // 
            this.miEmbed.Name = "miEmbed";
            resources.ApplyResources(this.miEmbed, "miEmbed");
            this.miEmbed.Click += new System.EventHandler(this.miEmbed_Click);
            // 
            // StyleSheetEditorForm
            // 
            this.AcceptButton = this.bOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.bCancel;
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.toolStrip);
            this.MinimizeBox = false;
            this.Name = "StyleSheetEditorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.StyleSheetEditorForm_FormClosed);
            this.panelMain.ResumeLayout(false);
            this.panelStyles.ResumeLayout(false);
            this.panelStylesButtons.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
