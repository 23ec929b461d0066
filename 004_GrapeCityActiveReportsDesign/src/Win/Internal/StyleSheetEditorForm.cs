/*
 * A modal editor for a report's stylesheet. It loads the sheet named by a source (embedded or
 * external file) and a value, and wraps every Style in a StyleTypedDesigner. Those designers are
 * listed in lbStyles and edited in propertyGrid. To resolve a sheet, the form writes source and
 * value onto the report and asks a StyleSheetService for the result. The report's original
 * settings are captured in the constructor and written back in FormClosed. IsDirty is raised by
 * edits and component-change events; it drives the asterisk in the title and decides whether OK
 * must save first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Enterprise.Data.Expressions;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Сonfiguration designers of styles.
    /// </summary>
    internal partial class StyleSheetEditorForm : Form
    {
        static StyleSheetEditorForm()
        {
            // Runs once before the first instance is built, so the injection into CommonResources
            // and StyleSheetResources is done before LocalizeComponent and the message boxes read
            // them.
            EmbeddedResourceManager.InjectTo(typeof(CommonResources), typeof(StyleSheetResources));
        }

        /// <summary>
        /// Value can hold an expression. When an IExpressionEvaluatorService is registered, Value
        /// is evaluated through it. If the service is missing or the evaluation gives null, the raw
        /// Value is returned unchanged. A null Value gives null.
        /// </summary>
        private string EvaluatedValue
        {
            get
            {
                var rawValue = Value;
                if (rawValue == null)
                    return null;

                var evaluator = _designerHost.GetService<IExpressionEvaluatorService>();
                var value = evaluator?.Evaluate(Value);
                return value != null ? value.ToString() : Value;
            }
        }

        /// <summary>
        /// Order matters here: the original report settings must be read before OpenStyleSheet
        /// overwrites them, and the designer host must be known before RegisterEvents and the
        /// services are used.
        /// </summary>
        public StyleSheetEditorForm(Report report, StyleSheetSource stylesheetSource, ExpressionInfo stylesheetValue)
        {
            _styleDesigners = new StyleTypedDesignerList();
            InitializeComponent();

            LocalizeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;

            _report = report;
            // Saved so StyleSheetEditorForm_FormClosed can restore the report after OpenStyleSheet
            // has written the edited source and value onto it.
            _srcSource = _report.StyleSheetSource;
            _srcValue = (string)_report.StyleSheetValue;
            // The report must be sited; the designer host and resource locator come from its site.
            _designerHost = report.Site.GetService<IDesignerHost>();
            _resourceLocator = _designerHost.GetService<ResourceLocator>();

            RegisterEvents();

            var itemPropertyProvider = PropertyItemProvider.Create(report);
            // EmbedStyleSheet wraps its changes to the embedded stylesheet collection in a
            // ComponentUpdate for this descriptor.
            _embeddedStyleSheetsDescriptor = itemPropertyProvider.GetPropertyDescriptor("EmbeddedStyleSheets");

            var openSuccess = false;

            try
            {
                // An empty expression becomes null, which opens an empty new stylesheet.
                var value = DesignerHelper.IsEmptyExpression(stylesheetValue) ? null : stylesheetValue.ToString();
                openSuccess = OpenStyleSheet(stylesheetSource, value);
                // OpenStyleSheet returns false when the value is null or blank. The form then
                // starts dirty with no Value, so OK goes through the save dialog before closing.
                if (!openSuccess)
                    Value = null;
                IsDirty = !openSuccess;
                RefreshFormHeader();
            }
            catch
            {
                // After a load failure the form falls back to an empty sheet under the current
                // Source with no value.
                MessageBox.Show(this, StyleSheetResources.LoadErrorMessage);
                // open default
                OpenStyleSheet(Source, null);
            }
            // Gives keyboard focus to the list so Insert and Delete work at once.
            lbStyles.Select();
        }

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
        /// The dialog receives the current sheet and returns a name, parent and type for the new
        /// style. Cancelling leaves everything untouched.
        /// </summary>
        private void AddNewStyle()
        {
            var createStyleDialog = new NewStyleDialog2(StyleSheet);
            if (createStyleDialog.ShowDialog(this) != DialogResult.OK)
                return;

            var style = CreateStyle(createStyleDialog.StyleName, createStyleDialog.StyleParent, createStyleDialog.StyleType);
            StyleSheet.Add(style);
            IsDirty = true;

            var styleDesigner = new StyleTypedDesigner(style);
            // The site name uses the count before the add: with three designers already present,
            // the new one is sited as "Style3". The report site is fetched lazily through the
            // lambda.
            styleDesigner.Site = new ItemSite(() => _report.Site, styleDesigner, $"Style{_styleDesigners.Count}");
            _styleDesigners.Add(styleDesigner);

            lbStyles.Items.Add(new StyleListItem(styleDesigner));

            // Clearing the multi-selection first leaves only the new item selected. Selecting it
            // raises SelectedIndexChanged, which shows it in the property grid.
            lbStyles.SelectedItems.Clear();
            lbStyles.SelectedIndex = lbStyles.Items.Count - 1;
        }

        /// <summary>
        /// Removes every selected style from the designer list, the stylesheet and the list box,
        /// after one confirmation. Nothing changes if nothing is selected or the user cancels.
        /// </summary>
        private void DeleteSelectedStyles()
        {
            if (lbStyles.SelectedItems.Count == 0)
                return;

            // Captured before removal; it is used to pick the item to select afterwards.
            var selectedIndex = lbStyles.SelectedIndex;
            var items = lbStyles.SelectedItems.Cast<StyleListItem>().ToList();

            var headerString = StyleSheetResources.DeletionConfirmHeader;
            // One selected item is named in the message; several are given as a count.
            var messageString =
                items.Count == 1
                    ? string.Format(StyleSheetResources.ItemDeletionConfirmMessage, items[0].Value.Style.Name)
                    : string.Format(StyleSheetResources.ItemsDeletionConfirmMessage, items.Count);

            if (MessageBox.Show(this, messageString, headerString, MessageBoxButtons.OKCancel) != DialogResult.OK)
                return;

            IsDirty = true;

            // BeginUpdate/EndUpdate stop the list box repainting for each removal, and the finally
            // block ends the update even if a removal throws.
            lbStyles.BeginUpdate();
            try
            {
                foreach (var item in items)
                {
                    _styleDesigners.Remove(item.Value);
                    StyleSheet.Remove(item.Value.Style);
                    lbStyles.Items.Remove(item);
                }
            }
            finally
            {
                lbStyles.EndUpdate();
            }

            if (_styleDesigners.Count > 0)
                lbStyles.SelectedIndex = lbStyles.Items.Count >= selectedIndex && selectedIndex != 0 ? selectedIndex - 1 : 0;
        }

        #region Private Methods

        /// <summary>
        /// A style with a parent is returned as built. Only root Text and TableCell styles get 2pt
        /// padding on all four sides.
        /// </summary>
        private static Style CreateStyle(string styleName, Style style, StyleType type)
        {
            var newStyle = new Style(styleName, style, type, false);

            if (newStyle.ParentStyle != null)
                return newStyle; // padding is inherited - everyone is the same, do not need it in each style.

            if (newStyle.Type == StyleType.Text || newStyle.Type == StyleType.TableCell)
            {
                newStyle.PaddingLeft = "2pt";
                newStyle.PaddingRight = "2pt";
                newStyle.PaddingTop = "2pt";
                newStyle.PaddingBottom = "2pt";
            }

            return newStyle;
        }

        /// <summary>
        /// Lets the user pick a file or embedded sheet and loads it. Cancelling or an empty choice
        /// does nothing. Any exception is reported with the load error message.
        /// </summary>
        private void OpenStyleSheet(SourceType type)
        {
            var uri = ShowOpenDialog(type);
            if (String.IsNullOrEmpty(uri))
                return;

            try
            {
                OpenStyleSheet(GetStylesheetSource(type), uri);
            }
            catch (System.Exception)
            {
                MessageBox.Show(StyleSheetResources.LoadErrorMessage);
            }
        }
        /// <summary>
        /// The source and value go on the report first, because StyleSheetService resolves the
        /// sheet from the report. When no sheet resolves, an empty one is used.
        /// </summary>
        private bool OpenStyleSheet(StyleSheetSource source, string value)
        {
            _report.StyleSheetSource = source;
            _report.StyleSheetValue = value;
            var service = new StyleSheetService(_report, _resourceLocator, _designerHost, null);
            _currentStyleSheetSourceType = GetSourceType(source, value);
            var styleSheet = ((IStyleSheetService)service).StyleSheet;
            StyleSheet = styleSheet ?? new StyleSheet();

            // When the host's IStyleSheetService is a StyleSheetHost, the host is switched to the
            // sheet being edited, so the designers that use it see the same instance.
            var iStyleSheetDesigner = _designerHost.GetService<IStyleSheetService>()
                as StyleSheetHost;
            iStyleSheetDesigner?.SetStyleSheet(StyleSheet);
            ReloadStyles();

            Source = source;
            Value = value;
            IsDirty = false;
            RefreshFormHeader();
            // The result reflects only whether a value was given; an empty value returns false
            // even though an empty sheet was opened.
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// With a uri, saves straight to that target; with null, asks through ShowSaveDialog.
        /// Returns false on cancel, an empty name, an unsupported type or an exception (after
        /// showing the error). Only a successful save updates Value, Source and the source type and
        /// clears IsDirty.
        /// </summary>
        private bool SaveStyleSheet(SourceType type, string uri)
        {
            try
            {
                var valueName = uri != null
                                    ? new SaveTarget(uri)
                                    : ShowSaveDialog(type);
                if (valueName == null || String.IsNullOrEmpty(valueName.Value))
                    return false;

                switch (type)
                {
                    case SourceType.File:
                        SaveStyleSheetToFile(valueName.Value);
                        Value = valueName.Value;
                        break;

                    case SourceType.EmbeddedResource:
                        EmbedStyleSheet(valueName.Value);
                        Value = valueName.Value;
                        break;

                    default:
                        return false;
                }
                _currentStyleSheetSourceType = type;
                Source = GetStylesheetSource(type);
                IsDirty = false;
                RefreshFormHeader();
            }
            catch (Exception ex)
            {
                ArMessageBox.Show(this, ex.Message, StyleSheetResources.SaveStyleSheetError, CommonResources.ErrorCaption, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private void SaveStyleSheetToFile(string filepath)
        {
            var baseUri = _resourceLocator.BaseUri;
            // A relative path is resolved against the locator's BaseUri when there is one.
            // FileMode.Create replaces an existing file.
            using (var stream = new FileStream(baseUri != null ? new Uri(baseUri, filepath).LocalPath : filepath, FileMode.Create, FileAccess.Write))
            {
                StyleSheet.Save(stream);
            }
        }

        /// <summary>
        /// Updates an embedded sheet of the same name (exact, case-sensitive match) or adds a new
        /// one. An existing entry gets the serialized sheet as a UTF-16 string decoded from the
        /// saved bytes.
        /// </summary>
        private void EmbedStyleSheet(string stylesheetName)
        {
            var name = stylesheetName;
            using (new ComponentUpdate(_report, _embeddedStyleSheetsDescriptor))
            {
                var sheet = _report.EmbeddedStyleSheets.FirstOrDefault(b => b.Name == name);
                if (sheet == null)
                {
                    sheet = new EmbeddedStyleSheet(name, StyleSheet);
                    _report.EmbeddedStyleSheets.Add(sheet);
                }
                else
                {
                    using (var ms = new MemoryStream())
                    {
                        StyleSheet.Save(ms);
                        sheet.Data = Encoding.Unicode.GetString(ms.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// File saves use a SaveFileDialog and embedded saves use a QueryNameDialog over the
        /// report's embedded sheets. Cancelling or any other type yields null.
        /// </summary>
        private SaveTarget ShowSaveDialog(SourceType type)
        {
            var uiService = _report.Site.GetService<IUIService>();
            switch (type)
            {
                case SourceType.File:
                    using (var saveFileDialog = new SaveFileDialog())
                    {
                        saveFileDialog.Filter = StyleSheetResources.FilesFilter;
                        return saveFileDialog.ShowDialog(this) == DialogResult.OK
                                   ? new SaveTarget(saveFileDialog.FileName)
                                   : null;
                    }

                case SourceType.EmbeddedResource:
                    using (var form = new QueryNameDialog(_report.EmbeddedStyleSheets, true))
                    {
                        form.Text = StyleSheetResources.QueryStylesheetNameHeader;
                        form.Message = StyleSheetResources.QueryStylesheetNameText;

                        return uiService.ShowDialog(form) == DialogResult.OK
                                   ? new SaveTarget(form.StyleSheetName)
                                   : null;
                    }
            }
            return null;
        }

        /// <summary>
        /// Mirrors ShowSaveDialog for opening and returns the chosen path or embedded name, or
        /// null.
        /// </summary>
        private string ShowOpenDialog(SourceType type)
        {
            var uiService = _report.Site.GetService<IUIService>();
            switch (type)
            {
                case SourceType.File:
                    using (var openFileDialog = new OpenFileDialog())
                    {
                        openFileDialog.Filter = StyleSheetResources.FilesFilter;
                        return openFileDialog.ShowDialog(this) == DialogResult.OK
                                   ? openFileDialog.FileName
                                   : null;
                    }

                case SourceType.EmbeddedResource:
                    using (var form = new QueryNameDialog(_report.EmbeddedStyleSheets, false))
                    {
                        form.Text = StyleSheetResources.ChooseStylesheetHeader;
                        form.Message = StyleSheetResources.ChooseStylesheetText;

                        return uiService.ShowDialog(form) == DialogResult.OK
                                   ? form.StyleSheetName
                                   : null;
                    }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds one designer per style, in stylesheet order, sited as Style0, Style1 and so on.
        /// It then refills the list from them.
        /// </summary>
        private void ReloadStyles()
        {
            _styleDesigners.Clear();
            foreach (var styleDesigner in StyleSheet.Select(a => new StyleTypedDesigner(a)))
            {
                styleDesigner.Site = new ItemSite(() => _report.Site, styleDesigner, $"Style{_styleDesigners.Count}");
                _styleDesigners.Add(styleDesigner);
            }

            RefreshListBox();
        }

        private void RefreshListBox()
        {
            lbStyles.BeginUpdate();
            try
            {
                // The selection is cleared before the items, and the first item is selected when
                // any exist. That selection raises SelectedIndexChanged, which puts the first
                // style in the grid.
                lbStyles.SelectedItems.Clear();
                lbStyles.Items.Clear();
                foreach (var value in _styleDesigners)
                {
                    lbStyles.Items.Add(new StyleListItem(value));
                }
                if (_styleDesigners.Count > 0)
                    lbStyles.SelectedIndex = 0;
            }
            finally
            {
                lbStyles.EndUpdate();
            }
        }

        /// <summary>
        /// Builds the title from the evaluated value. For a file only the name is shown, so
        /// "C:\Styles\Main.xml" becomes "Main.xml". An embedded sheet shows its name plus the
        /// embedded suffix. When there is no name, the new-stylesheet text is shown, and "*" marks
        /// unsaved changes.
        /// </summary>
        private void RefreshFormHeader()
        {
            var filename = String.Empty;
            var embeddedString = String.Empty;
            var dirtyString = IsDirty ? "*" : String.Empty;
            var value = EvaluatedValue;

            switch (GetSourceType(Source, value))
            {
                case SourceType.File:
                    filename = value != null ? new FileInfo(value).Name : String.Empty;
                    break;

                case SourceType.EmbeddedResource:
                    filename = value ?? String.Empty;
                    embeddedString = StyleSheetResources.EmbeddedSuffix;
                    break;
            }

            if (String.IsNullOrEmpty(filename))
                filename = StyleSheetResources.NewStyleSheetText;

            if (!String.IsNullOrEmpty(embeddedString))
                filename += " " + embeddedString;

            Text = string.Format(StyleSheetResources.StyleSheetEditorFormHeader, filename, dirtyString);
        }

        #endregion

        #region Event's Handling

        /// <summary>
        /// Reacts only when the renamed designer is the selected item.
        /// </summary>
        private void ItemNameChanged(object sender, StyleTypedDesigner.NameChangeEventArgs e)
        {
            var styleItem = lbStyles.SelectedItem as StyleListItem;
            if (styleItem == null || styleItem.Value != e.StyleTypedDesigner)
                return;

            lbStyles.BeginUpdate();
            // Putting the same item back into its slot makes the list box redraw it with the new
            // name returned by ToString.
            lbStyles.Items[lbStyles.SelectedIndex] = lbStyles.SelectedItem;
            lbStyles.EndUpdate();
        }

        /// <summary>
        /// Any change reported by the host's change service marks the sheet dirty and refreshes the
        /// title.
        /// </summary>
        private void ComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            IsDirty = true;
            RefreshFormHeader();
        }

        #endregion

        #region Control's Event Handling

        private void lbStyles_SelectedIndexChanged(object sender, EventArgs e)
        {
            StyleTypedDesigner styleDesigner = null;
            // The grid shows a style only when exactly one is selected; with several selected it
            // is cleared. Delete stays enabled for any selection.
            if (lbStyles.SelectedItems.Count == 1 && lbStyles.SelectedItem != null)
            {
                styleDesigner = ((StyleListItem)lbStyles.SelectedItem).Value;
            }

            propertyGrid.SelectedObject = styleDesigner;
            bDelete.Enabled = lbStyles.SelectedItems.Count > 0;
        }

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

        private void miOpenFromFile_Click(object sender, EventArgs e)
        {
            OpenStyleSheet(SourceType.File);
        }

        private void miOpenEmbedded_Click(object sender, EventArgs e)
        {
            OpenStyleSheet(SourceType.EmbeddedResource);
        }

        private void miSaveToFile_Click(object sender, EventArgs e)
        {
            SaveStyleSheet(SourceType.File, null);
        }

        private void miEmbed_Click(object sender, EventArgs e)
        {
            SaveStyleSheet(SourceType.EmbeddedResource, null);
        }

        private void bAdd_Click(object sender, EventArgs e)
        {
            AddNewStyle();
        }

        private void bDelete_Click(object sender, EventArgs e)
        {
            DeleteSelectedStyles();
        }

        /// <summary>
        /// When dirty, saves to the current source type and Value first. With no Value, this opens
        /// the save dialog. A cancelled or failed save keeps the form open.
        /// </summary>
        private void bOk_Click(object sender, EventArgs e)
        {
            if(IsDirty)
            {
                var result = SaveStyleSheet(_currentStyleSheetSourceType, Value);
                if(!result)
                    return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Unhooks the change handlers and writes back the report's original stylesheet settings,
        /// whether the form closes by OK or Cancel. The chosen source and value stay in the form's
        /// Source and Value.
        /// </summary>
        private void StyleSheetEditorForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            UnregisterEvents();
            _report.StyleSheetSource = _srcSource;
            _report.StyleSheetValue = _srcValue;
        }

        #endregion

        #region Service Methods

        /// <summary>
        /// Removing first lets AddService succeed when that service type is already registered.
        /// This overload copies the service from another provider.
        /// </summary>
        private static void ReplaceService(Type serviceType, IServiceContainer container, IServiceProvider provider)
        {
            container.RemoveService(serviceType);
            container.AddService(serviceType, provider.GetService(serviceType));
        }

        /// <summary>
        /// Same replacement, with a service instance given directly.
        /// </summary>
        private static void ReplaceService(Type serviceType, IServiceContainer container, object service)
        {
            container.RemoveService(serviceType);
            container.AddService(serviceType, service);
        }

        /// <summary>
        /// Must be paired with UnregisterEvents in FormClosed; otherwise the host's change service
        /// keeps calling into a closed form.
        /// </summary>
        private void RegisterEvents()
        {
            var changeService = _designerHost.GetService<IComponentChangeService>();
            changeService.ComponentChanged += ComponentChanged;

            _styleDesigners.ItemNameChanged += ItemNameChanged;
        }

        private void UnregisterEvents()
        {
            var changeService = _designerHost.GetService<IComponentChangeService>();
            changeService.ComponentChanged -= ComponentChanged;

            _styleDesigners.ItemNameChanged -= ItemNameChanged;
        }
        #endregion

        private partial class SaveTarget
        {
            /// <summary>
            /// Carries a save target name; the description defaults to empty.
            /// </summary>
            public SaveTarget(string value, string description = "")
            {
                Value = value;
                Descriprion = description;
            }
        }

        /// <summary>
        /// The value does not affect the result: only StyleSheetSource.Embedded maps to
        /// EmbeddedResource, and every other source maps to File.
        /// </summary>
        private SourceType GetSourceType(StyleSheetSource source, String value)
        {
            if (source == StyleSheetSource.Embedded)
                return SourceType.EmbeddedResource;
            Uri tempUri;
            Uri.TryCreate(_resourceLocator.BaseUri, value, out tempUri);
            return SourceType.File;
        }

        /// <summary>
        /// Inverse mapping: EmbeddedResource gives Embedded, and any other type gives External.
        /// </summary>
        private static StyleSheetSource GetStylesheetSource(SourceType type)
        {
            return type == SourceType.EmbeddedResource ? StyleSheetSource.Embedded : StyleSheetSource.External;
        }

        #region NOT UPDATED FROM DESIGNER

        private partial class StyleListItem
        {
            /// <summary>
            /// Wraps a StyleTypedDesigner for the list box; ToString supplies the displayed style
            /// name.
            /// </summary>
            public StyleTypedDesigner Value
            {
                get { return _value; }
            }

            public StyleListItem(StyleTypedDesigner type)
            {
                _value = type;
            }

            public override string ToString()
            {
                return Value.Style.Name;
            }
        }

        /// <summary>
        /// Disposes the designer-created components container before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
