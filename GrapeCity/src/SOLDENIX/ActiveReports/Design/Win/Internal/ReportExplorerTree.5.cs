/*
 * Implements the explorer tree's commands for data sets, data sources, embedded images, embedded
 * style sheets and report parameters. Most commands change the report inside a ComponentUpdate
 * scoped to one Report property descriptor. Several commands then open the smart panel, and they
 * commit or roll back the update depending on LastTransactionCommitted once the panel returns.
 * After a change, the affected subtree is rebuilt where needed, and the new node is located by
 * BreadthFirstFind on the model object stored in its Tag. Shared data sources are written to XML
 * by SaveSharedDataSource and read back through the ResourceLocator service by
 * LoadSharedDataSource.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using ComponentUpdate = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using IDataSet = GrapeCity.ActiveReports.PageReportModel.IDataSet;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ReportExplorerTree : ExplorerModelBase
    {
        #region - Data Sets -
        /// <summary>
        /// Creates a data set with a default name, bound to the given data source or one chosen by
        /// GetDataSourceForNewDataSet, and adds it to the report. The user then edits it in the
        /// smart panel, and the addition is kept or undone depending on LastTransactionCommitted.
        /// </summary>
        private void AddDataSet(DataSource dataSource = null)
        {
            DataSource targetDataSource = dataSource ?? GetDataSourceForNewDataSet();
            var dataSet = new DataSet
            {
                Query = { DataSourceName = targetDataSource.Name },
                Name = DataSetUtils.GetDefaultDataSetName(Report)
            };

            // For a CSV source, fields are read from the schema before any update is opened. A
            // failure therefore shows an error dialog and returns with the report untouched.
            if (DataSetUtils.IsCsvDataSource(ServiceProvider, targetDataSource))
            {
                try
                {
                    DataSetUtils.AddFieldsInDataSetFromSchema(ServiceProvider, dataSet, targetDataSource);
                }
                catch (Exception ex)
                {
                    ServiceProvider.GetService<IUIService>()
                        .ShowDialog(new ArMessageBox(ex.Message,
                            String.Format(CommonResources.FailedToCreateDataSet, "CSV"), CommonResources.CanNotCreateDataSet,
                            MessageBoxIcon.Error));
                    return;
                }
            }

            // Stores the selected model object rather than the node, because the subtree is
            // rebuilt below and the old nodes are replaced. It is used to restore the selection on
            // rollback.
            object previousSelection = (SelectedItem == null) ? null : SelectedItem.Tag;

            // Tracks the DataSets property. It is committed or rolled back in the finally block,
            // so an exception from the smart panel still ends the transaction.
            ComponentUpdate.ComponentUpdate update = new ComponentUpdate.ComponentUpdate(Report, DataSetsDescriptor);
            try
            {               
                Report.DataSets.Add(dataSet);
                // Rebuilds the subtree so that the new data set gets a node, which is then found
                // through its Tag.
                _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
                ExplorerNode newNode = ExplorerModelBase.BreadthFirstFind(_dataSourcesRoot.Children, dataSet);
                SelectedItem = newNode;
                // Data updates stay off only while the smart panel is open. The finally block
                // turns them back on even if the panel throws.
                DisableDataUpdates();
                OpenSmartPanel();
            }
            finally
            {
                EnableDataUpdates();
                if (LastTransactionCommitted)
                {
                    update.Commit();
                    SelectedItem = ExplorerModelBase.BreadthFirstFind(_dataSourcesRoot.Children, dataSet);
                }
                else
                {
                    // After rollback the report no longer holds the new data set, so the subtree
                    // is rebuilt. The previous selection is searched across all roots, and the
                    // data sources root is selected if that object has no node.
                    update.Rollback();
                    _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
                    var node = ExplorerModelBase.BreadthFirstFind(Roots, previousSelection);
                    if (node == null)
                    {
                        node = _dataSourcesRoot;
                    }
                    SelectedItem = node;
                }
            }
        }

        /// <summary>
        /// Adds a data set with the given command text and fields generated from the schema fetched
        /// with the given credentials. When a schema exists, it also adds child data sets for its
        /// nested fields. No smart panel is opened.
        /// </summary>
        internal void AddDataSetWithNested(DataSource dataSource, string commandText, Credentials credentials)
        {
            DataSet dataSet = new DataSet
            {
                Query = {DataSourceName = dataSource.Name, CommandText = commandText},
                Name = DataSetUtils.GetDefaultDataSetName(Report)
            };
            var update = new ComponentUpdate.ComponentUpdate(Report, DataSetsDescriptor);
            try
            {
                // SchemaProvider may be null, giving a null schema. GenerateFields accepts that,
                // and child data sets are created only when a schema is available.
                DataSchemaResult schema = SchemaProvider?.GetSchema(dataSource, dataSet, credentials);
                var fields = GenerateFields(dataSet, schema);
                Report.DataSets.Add(dataSet);
                if (schema != null)
                    DataSetUtils.CreateChildDataSets(Report.DataSets, dataSet, schema.Fields, fields);
                RebuildDataSourcesSubtree();
            }
            finally
            {
                // Commit runs first in the finally block. Rollback and a second rebuild follow
                // only when LastTransactionCommitted is false afterwards.
                update.Commit();
                if (!LastTransactionCommitted)
                {
                    update.Rollback();
                    RebuildDataSourcesSubtree();
                }
            }
        }

        /// <summary>
        /// Builds fields from the schema and keeps any existing fields that have no DataField, such
        /// as calculated fields. The fields of the combined list not yet in the data set are appended
        /// to it, and the list is returned. For example, 3 schema fields plus 1 calculated field
        /// gives a list of 4.
        /// </summary>
        internal List<Field> GenerateFields(DataSet dataSet, DataSchemaResult schema)
        {
            List<Field> fields = DataSetUtils.GetFieldsFromSchema(schema == null ? Enumerable.Empty<SchemaField>() : schema.Fields);
            // Only fields with an empty DataField are carried into the returned list. Existing
            // fields that are bound to a DataField stay in the data set but are not part of the
            // result.
            foreach (Field field in dataSet.Fields.Where(existing => string.IsNullOrEmpty(existing.DataField)))
            {
                fields.Add(field);
            }

            // The Contains check keeps the carried-over calculated fields, which are already in
            // the collection, from being appended a second time.
            dataSet.Fields.AddRange(fields.Where(f => !dataSet.Fields.Contains(f)).ToList());
            return fields;
        }

        /// <summary>
        /// Returns the data source to assign to new data set if there's only one data source or if a data source
        /// is selected in the designer.
        /// </summary>
        /// <returns>The one or selected data source.</returns>
        private DataSource GetDataSourceForNewDataSet()
        {
            // A selected data source takes priority over the single-source rule.
            DataSource selected = GetSelectedDataSource();
            if (selected != null)
            {
                return selected;
            }
            
            // With no data sources, or several and none selected, the method falls through and
            // returns null.
            if (_dataSourcesRoot.Children.Count() == 1)
            {
                return _dataSourcesRoot.Children.First().Tag as DataSource;
            }

            return null;
        }

        /// <summary>
        /// Removes the data set together with every nested data set found for it, the linking field
        /// in each parent, and their schema cache entries. A caller may pass its own DataSets
        /// update; it is disposed here in either case.
        /// </summary>
        internal void RemoveDataSet(IDataSet dataSet, ComponentUpdate.ComponentUpdate update = null)
        {
            if (dataSet == null)
            {
                return;
            }
            // The nested data sets come first in the list and the requested one is appended last,
            // so they are removed in that order.
            List<IDataSet> dataSets = DataSetUtils.GetNestedDataSets(dataSet, Report.DataSets).ToList();
            dataSets.Add(dataSet);
            EnableDataUpdates();
            // The outer update on the whole report wraps the DataSets update and the per-item
            // updates opened inside the loop.
            using (new ComponentUpdate.ComponentUpdate(Report))
            {
                var dataSetsUpdate = update ?? new ComponentUpdate.ComponentUpdate(Report, DataSetsDescriptor);
                try
                {
                    foreach (IDataSet current in dataSets)
                    {
                        ReportItem[] reportItems = GetDataSetReportItems(current.Name);
                        // Updates for the report items bound to this data set by name are opened
                        // before the removal and disposed after it, so their change is tracked
                        // along with it.
                        List<ComponentUpdate.ComponentUpdate> dependencyUpdates = CreateDataSetDependencyUpdateList(reportItems);
                        try
                        {
                            IDataSet parent = DataSetUtils.FindParentDataSet(current, Report.DataSets);
                            // For a nested data set, the parent's field named by
                            // GetParentFieldName is removed. If there is no parent, no name or no
                            // matching field, only the data set itself is removed.
                            string fieldName = current.GetParentFieldName();
                            if (parent != null && !string.IsNullOrEmpty(fieldName))
                            {
                                Field parentField = (from field in parent.Fields where field.Name == fieldName select field)
                                    .FirstOrDefault();
                                if (parentField != null)
                                {
                                    parent.Fields.Remove(parentField);
                                }
                            }

                            Report.DataSets.Remove(current);
                        }
                        finally
                        {
                            foreach (ComponentUpdate.ComponentUpdate dependencyUpdate in dependencyUpdates)
                            {
                                dependencyUpdate.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    dataSetsUpdate.Dispose();
                }
            }
            // Cache entries are cleared only after all updates have been disposed, one for each
            // removed data set, including the nested ones.
            foreach (IDataSet removed in dataSets)
            {
                SchemaCacheService.Remove(removed);
            }
        }

        /// <summary>
        /// Matches data regions and custom report items whose data set name equals the given name
        /// exactly. A custom item whose CustomData is null never matches.
        /// </summary>
        private ReportItem[] GetDataSetReportItems(string dataSetName)
        {
            return Report.GetAllReportItems().Where(item =>
                (item is DataRegion region && region.DataSetName == dataSetName) ||
                (item is CustomReportItem custom && custom.CustomData?.DataSetName == dataSetName)).ToArray();
        }

        private List<ComponentUpdate.ComponentUpdate> CreateDataSetDependencyUpdateList(ReportItem[] reportItems)
        {
            var updates = new List<ComponentUpdate.ComponentUpdate>();
            foreach (ReportItem item in reportItems)
            {
                if (item is DataRegion region)
                {
                    // Uses the item's own site, or the report's site when the item has none.
                    updates.Add(new ComponentUpdate.ComponentUpdate(region, (region.Site ?? Report.Site)));
                    continue;
                }

                if (item is CustomReportItem custom)
                {
                    updates.Add(new ComponentUpdate.ComponentUpdate(custom, (custom.Site ?? Report.Site)));
                }
            }

            return updates;
        }
        #endregion
        #region - Data Sources -
        /// <summary>
        /// Saves the selected embedded data source to a shared file and turns it into a reference
        /// to that file. The method does nothing when data source nodes are disabled, nothing is
        /// selected, the source already has a reference, or the dialog is cancelled.
        /// </summary>
        private void ShareSelectedDataSource()
        {
            if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
            {
                return;
            }
            DataSource dataSource = GetSelectedDataSource();
            if (dataSource == null)
            {
                return;
            }
            if (dataSource.DataSourceReference.Length > 0)
            {
                return;
            }
            SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = CommonResources.DdrExplorerModel_ShareSelectedDataSource_Shared_Data_Source_File_rdsx,
                Title = SharedDataSourceFileDialogTitle
            };
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            var file = new FileInfo(dialog.FileName);
            try
            {
                // The file is written before the update opens, so a write failure leaves the data
                // source unchanged. Inside the update, the reference becomes the full path and the
                // connection properties are reset to a new instance.
                SaveSharedDataSource(file, dataSource);
                using (new ComponentUpdate.ComponentUpdate(Report, DataSourcesDescriptor))
                {
                    dataSource.DataSourceReference = file.FullName;
                    dataSource.ConnectionProperties = new ConnectionProperties();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Starts false. AddDataSet and EditSharedDataSource clear it while the smart panel is open
        /// and set it afterwards, and RemoveDataSet sets it before removing.
        /// </summary>
        private bool IsDataUpdatesEnabled { get; set; } = false;

        private void EnableDataUpdates()
        {
            IsDataUpdatesEnabled = true;
        }

        private void DisableDataUpdates()
        {
            IsDataUpdatesEnabled = false;
        }

        /// <summary>
        /// Non-null only during EditSharedDataSource, from a successful load until the finally
        /// block resets it. It holds a loaded copy, not the report's own data source.
        /// </summary>
        public DataSource SharedDataSource { get; private set; }

        private void EditSharedDataSource()
        {
            if (SelectedItem == null)
            {
                return;
            }
            if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
            {
                return;
            }
            DataSource dataSource = SelectedItem.Tag as DataSource;
            if (dataSource == null)
            {
                return;
            }
            if (dataSource.DataSourceReference.StartsWith("server://"))
            {
                return;
            }
            var update = new ComponentUpdate.ComponentUpdate(Report, DataSourcesDescriptor);
            SharedDataSource = null;
            try
            {
                // The error message is ignored. If loading fails, SharedDataSource stays null and
                // nothing is saved on commit.
                SharedDataSource = LoadSharedDataSource(ServiceProvider, dataSource.DataSourceReference, out string errorMessage);
                DisableDataUpdates();
                OpenSmartPanel();
            }
            finally
            {
                EnableDataUpdates();
                if (LastTransactionCommitted)
                {
                    if (SharedDataSource != null)
                    {
                        var file = new FileInfo(dataSource.DataSourceReference);
                        try
                        {
                            // An access error writing the file is reported in a message box, but
                            // the update is still committed after it.
                            SaveSharedDataSource(file, SharedDataSource);
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            MessageBox.Show(ex.Message, String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    update.Commit();
                }
                else
                {
                    update.Rollback();
                }
                SharedDataSource = null;
            }
        }

        /// <summary>
        /// Writes an indented UTF-8 RptDataSource document holding Name, ConnectionProperties and
        /// an optional Transaction element. The path is opened by XmlTextWriter, which replaces any
        /// file that already exists.
        /// </summary>
        public static void SaveSharedDataSource(FileInfo file, DataSource dataSource)
        {
            var writer = new System.Xml.XmlTextWriter(file.FullName, System.Text.Encoding.UTF8);
            writer.Formatting = System.Xml.Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
            writer.WriteStartElement("RptDataSource");
            writer.WriteAttributeString("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
            writer.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            writer.WriteElementString("Name", dataSource.Name);
            ConnectionProperties connection = dataSource.ConnectionProperties;
            writer.WriteStartElement("ConnectionProperties");
            writer.WriteElementString("ConnectString", (string)connection.ConnectString);
            // An empty DataProvider is written as the extension "SQL".
            if (connection.DataProvider.Length > 0)
            {
                writer.WriteElementString("Extension", connection.DataProvider);
            }
            else
            {
                writer.WriteElementString("Extension", "SQL");
            }
            // IntegratedSecurity and Transaction are written only when true, and Prompt only when
            // non-empty, so false and empty values leave no element.
            if (connection.IntegratedSecurity)
            {
                writer.WriteElementString("IntegratedSecurity", System.Xml.XmlConvert.ToString(connection.IntegratedSecurity));
            }
            if (connection.Prompt.Length > 0)
            {
                writer.WriteElementString("Prompt", connection.Prompt);
            }
            // Closes ConnectionProperties; the second WriteEndElement below closes the
            // RptDataSource root.
            writer.WriteEndElement();
            if (dataSource.Transaction)
            {
                writer.WriteElementString("Transaction", System.Xml.XmlConvert.ToString(dataSource.Transaction));
            }
            writer.WriteEndElement();
            writer.Flush();
            writer.Close();
        }

        /// <summary>
        /// Loads shared data source from file by its path.
        /// </summary>
        /// <param name="serviceProvider">Service provider.</param>
        /// <param name="reference">Reference to shared data source.</param>
        /// <param name="errorMessage">Error message - not empty in case when the method returns null.</param>
        /// <exception cref="InvalidOperationException">The resource locator service is not available.</exception>
        public static DataSource LoadSharedDataSource(IServiceProvider serviceProvider, string reference, out string errorMessage)
        {
            // Returns null with a message for an empty reference, a ReportException or a missing
            // source, and sets errorMessage to empty on success. A missing locator throws instead.
            if (string.IsNullOrEmpty(reference))
            {
                errorMessage = CommonResources.ErrorSharedDataSourceReferenceEmpty;
                return null;
            }
            // The result is a new DataSource that copies only Name and ConnectionProperties from
            // the loaded one.
            var result = new DataSource();
            var locator = serviceProvider.GetService(typeof(ResourceLocator)) as ResourceLocator;
            if (locator == null)
            {
                throw new InvalidOperationException("resource locator service is not available");
            }
            DataSource loaded;
            try
            {
                loaded = DataSourceTools.LoadSharedDataSource(locator, reference);
            }
            catch (ReportException ex)
            {
                errorMessage = ex.Message;
                return null;
            }
            if (loaded == null)
            {
                errorMessage = CommonResources.ErrorSharedDataSourceNotFound;
                return null;
            }
            result.Name = loaded.Name;
            result.ConnectionProperties = loaded.ConnectionProperties;
            errorMessage = string.Empty;
            return result;
        }

        private static bool DataSourceExists(Report report, string name)
        {
            // The name comparison ignores case under the current culture, so "datasource1" counts
            // as taken by "DataSource1".
            return report.DataSources.Cast<DataSource>().Any(ds => string.Compare(ds.Name, name, true, CultureInfo.CurrentCulture) == 0);
        }

        internal static string GetDefaultDataSourceName(Report report)
        {
            // Starts at count plus one and counts upward until a name is free. For example, with
            // sources DataSource1 and DataSource3, it tries DataSource3, which is taken, and
            // returns DataSource4.
            int index = report.DataSources.Count + 1;
            string name;
            do
            {
                name = string.Format("DataSource{0}", index++);
            }
            while (DataSourceExists(report, name));
            return name;
        }

        private static bool EndsWithRds(string path)
        {
            // The extension comparison ignores case, so "a.RDS" matches. "a.rdsx" does not,
            // because GetExtension returns ".rdsx".
            return !string.IsNullOrEmpty(path) &&
                0 == string.Compare(".rds", System.IO.Path.GetExtension(path), true, CultureInfo.InvariantCulture);
        }

        private static bool EndsWithRdsx(string path)
        {
            return !string.IsNullOrEmpty(path) &&
                0 == string.Compare(".rdsx", System.IO.Path.GetExtension(path), true, CultureInfo.InvariantCulture);
        }
        #endregion
        #region - Embedded Images -
        
        /// <summary>
        /// Expects SelectedItem to be set. Nothing happens unless its Tag is an image in
        /// Report.EmbeddedImages, and after removal the images root is selected.
        /// </summary>
        private void RemoveEmbeddedImage()
        {
            var image = SelectedItem.Tag as EmbeddedImage;
            if (image == null)
            {
                return;
            }
            int index = Report.EmbeddedImages.IndexOf(image);
            if (index == -1)
            {
                return;
            }
            using (new ComponentUpdate.ComponentUpdate(Report, EmbeddedImageDescriptor))
            {
                Report.EmbeddedImages.RemoveAt(index);
            }
            SelectedItem = _imagesRoot;
        }

        /// <summary>
        /// Adds one image file to the report as base64 data, with its MIME type taken from the
        /// extension. Duplicate names and images that fail validation are rejected with a message
        /// before any change is made.
        /// </summary>
        private void AddEmbeddedImage()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = CommonResources.ImageFilesFilter;
                dialog.Multiselect = false;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    Report report = Report;
                    if (report == null)
                    {
                        return;
                    }
                    string imageName = Path.GetFileNameWithoutExtension(dialog.FileName);
                    // The duplicate check is case-sensitive and strips only the last extension, so
                    // "logo.small.png" is checked as "logo.small", the same value ToFileName
                    // assigns.
                    if (report.EmbeddedImages.Any(existing => existing.Name == imageName))
                    {
                        MessageBox.Show(
                            string.Format(CommonResources.ErrorDublicateImageName, imageName),
                            CommonResources.ErrorString,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                    }
                    var file = new FileInfo(dialog.FileName);
                    var image = new EmbeddedImage
                    {
                        ImageData = GetImageData(file),
                        Name = ToFileName(file),
                        MIMEType = MimeTypeResolver.FromExtension(file.Extension)
                    };
                    // Falls back to FontsFactoryProvider.Instance when no IFontsFactory service is
                    // registered.
                    var fontsFactory = ServiceProvider.GetService(typeof(IFontsFactory)) as IFontsFactory ?? FontsFactoryProvider.Instance;
                    if (!ImageValidation.IsValid(image, fontsFactory))
                    {
                        ImageValidation.ShowInvalidImageMsgBox();
                        return;
                    }
                    using (new ComponentUpdate.ComponentUpdate(report, EmbeddedImageDescriptor))
                    {
                        report.EmbeddedImages.Add(image);
                    }
                    var node = ExplorerModelBase.BreadthFirstFind(_imagesRoot.Children, image);
                    SelectedItem = node;
                }
            }
        }

        private static PropertyDescriptor EmbeddedImageDescriptor
        {
            get { return TypeDescriptor.GetProperties(typeof (Report))["EmbeddedImages"]; }
        }

        /// <summary>
        /// Returns the name up to its last dot, so "chart.v2.png" gives "chart.v2".
        /// </summary>
        private static string ToFileName(FileSystemInfo file)
        {
            string name = file.Name;
            int dotIndex = name.LastIndexOf('.');
            return name.Substring(0, dotIndex);
        }

        /// <summary>
        /// Reads the whole file into a buffer sized to the stream length and returns it as base64.
        /// A file that does not exist throws FileNotFoundException.
        /// </summary>
        private static string GetImageData(FileSystemInfo file)
        {
            if (file.Exists)
            {
                byte[] bytes;
                string data;
                using (FileStream stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                {
                    bytes = new byte[stream.Length];
                    stream.Read(bytes, 0, (int)stream.Length);
                    stream.Close();
                    data = Convert.ToBase64String(bytes);
                }
                return data;
            }
            throw new FileNotFoundException("Image file not found");
        }
        #endregion

        #region - Embedded Style Sheets -
        /// <summary>
        /// Opens the style sheet editor for a new embedded sheet. On OK, the sheet whose name the
        /// context matches is selected. The designer is refreshed whether or not the dialog was
        /// accepted.
        /// </summary>
        private void AddEmbeddedStyleSheet()
        {
            var context = new StyleSheetDialogContext();

            IUIService uiService = this.GetService<IUIService>("Unable to retrieve UIService");
            var report = PageReport.Report;
            context.styleSheetEditorForm = new StyleSheetEditor2(report, StyleSheetSource.Embedded, ExpressionInfo.EmptyString);
            if (uiService.ShowDialog(context.styleSheetEditorForm) == DialogResult.OK)
            {
                EmbeddedStyleSheet styleSheet = report.EmbeddedStyleSheets.FirstOrDefault(context.MatchesStyleSheetName);
                ExplorerNode node = ExplorerModelBase.BreadthFirstFind(_styleSheetsRoot.Children, styleSheet);
                SelectedItem = node;
            }
            StyleSheetDesigner.UpdateReport(report);
        }

        /// <summary>
        /// Expects SelectedItem to hold an EmbeddedStyleSheet, whose name is passed to the editor.
        /// The dialog result is not checked, and the designer is refreshed in either case.
        /// </summary>
        private void EditEmbeddedStyleSheet()
        {
            var styleSheet = SelectedItem.Tag as EmbeddedStyleSheet;

            IUIService uiService = this.GetService<IUIService>("Unable to retrieve UIService");
            var report = PageReport.Report;
            var editor = new StyleSheetEditor2(report, StyleSheetSource.Embedded, styleSheet.Name);
            uiService.ShowDialog(editor);
            StyleSheetDesigner.UpdateReport(report);
        }

        private void RemoveEmbeddedStyleSheet()
        {
            var styleSheet = SelectedItem.Tag as EmbeddedStyleSheet;
            if (styleSheet == null)
            {
                return;
            }
            int index = Report.EmbeddedStyleSheets.IndexOf(styleSheet);
            if (index == -1)
            {
                return;
            }
            using (new ComponentUpdate.ComponentUpdate(Report, EmbeddedStyleSheetDescriptor))
            {
                Report.EmbeddedStyleSheets.RemoveAt(index);
            }
            // Selects the sheet that moved into the removed index, or the new last sheet. For
            // example, removing index 2 of 3 leaves 2 sheets, and Math.Min(2, 1) selects index 1.
            // Removing the only sheet gives -1, which selects the root.
            var nextIndex = Math.Min(index, Report.EmbeddedStyleSheets.Count - 1);
            ExplorerNode node = nextIndex == -1 ? _styleSheetsRoot : FindElementByTag(Report.EmbeddedStyleSheets[nextIndex]);
            SelectedItem = node;
            StyleSheetDesigner.UpdateReport(Report);
        }

        private static PropertyDescriptor EmbeddedStyleSheetDescriptor
        {
            get{ return TypeDescriptor.GetProperties(typeof(Report))["EmbeddedStyleSheets"]; }
        }
        #endregion
        
        #region - Parameters -
        internal static PropertyDescriptor ReportParametersDescriptor
        {
            get { return TypeDescriptor.GetProperties(typeof(Report))["ReportParameters"]; }
        }

        /// <summary>
        /// Adds a parameter whose default name is also its prompt. It is selected and edited in the
        /// smart panel, then kept or undone depending on LastTransactionCommitted, and the update
        /// is disposed in every case.
        /// </summary>
        public void AddParameter()
        {
            var parameter = new ReportParameter
            {
                Name = GetDefaultParameterName(Report)
            };
            parameter.Prompt = parameter.Name;
            var update = new ComponentUpdate.ComponentUpdate(Report, ReportParametersDescriptor);
            object previousSelection = (SelectedItem == null) ? null : SelectedItem.Tag;
            try
            {
                Report.ReportParameters.Add(parameter);
                _parametersRoot.Children = CreateParametersSubtree(Report.ReportParameters);
                ExplorerNode node = BreadthFirstFind(_parametersRoot.Children, parameter);
                SelectedItem = node;
                // Report-changed notifications are suppressed only while the smart panel is open.
                _reportDesigner.SupressReportChanged = true;
                OpenSmartPanel();
                _reportDesigner.SupressReportChanged = false;
            }
            finally
            {
                if (LastTransactionCommitted)
                {
                    update.Commit();
                }
                else
                {
                    update.Rollback();
                    // After rollback the parameter is gone, so the subtree is rebuilt and the
                    // previous selection, or the parameters root, is selected.
                    _parametersRoot.Children = CreateParametersSubtree(Report.ReportParameters);
                    ExplorerNode selection = BreadthFirstFind(Roots, previousSelection);
                    if (selection == null)
                    {
                        selection = _parametersRoot;
                    }
                    SelectedItem = selection;
                }
                update.Dispose();
            }
        }

        private static string GetDefaultParameterName(Report report)
        {
            // Formats CommonResources.DefaultReportParameterName with 1, 2 and so on, and returns
            // the first result no parameter uses.
            int index = 0;
            string name;
            do
            {
                index++;
                name = string.Format(CommonResources.DefaultReportParameterName, index);
            }
            while (ParameterExists(report, name));
            return name;
        }

        private static bool ParameterExists(Report report, string name)
        {
            // string.Equals compares ordinally and is case-sensitive, unlike the data source name
            // check above.
            return report.ReportParameters.Cast<ReportParameter>().Any(p => string.Equals(p.Name, name));
        }
        
        /// <summary>
        /// Throws InvalidOperationException unless the selected node's Tag is a ReportParameter,
        /// then removes it through RemoveReportParameter.
        /// </summary>
        public void FOR_TESTS_ONLY_RemoveSelectedParameter()
        {
            if (_selectedItem == null || !(_selectedItem.Tag is ReportParameter))
            {
                throw new InvalidOperationException("no parameter is selected");
            }
            RemoveReportParameter();
        }

        #endregion
    }
}
