/*
 * Handles the report explorer's commands for data sets, data sources, embedded images and style
 * sheets. Each change to the report is wrapped in a ComponentUpdate, either on the whole report or
 * on one collection property through a PropertyDescriptor. AddDataSet and EditSharedDataSource
 * open the smart panel while IsDataUpdatesEnabled is false, then read LastTransactionCommitted to
 * decide whether to commit or roll back. After a change, the data sources subtree is rebuilt from
 * the report and BreadthFirstFind reselects the affected node. Shared data sources are written as
 * XML files, and references are resolved through the ResourceLocator service.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DataSchema2 = global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView;
	internal partial class ReportExplorerTree : ExplorerTreeBase
	{
        #region DataSets's methods

        /// <summary>
        /// Creates a data set with a default name, bound to ds or, when ds is null, to the data
        /// source chosen by GetDataSourceForNewDataSet. It adds the data set, selects its new node
        /// and opens the smart panel. The outcome of the panel's transaction then decides whether
        /// the addition is kept.
        /// </summary>
        private void AddDataSet(DataSource ds = null)
        {
            DataSource parentDataSource = ds ?? GetDataSourceForNewDataSet();
            var newDataset = new DataSet
            {
                Query =
                {
                    DataSourceName = parentDataSource.Name,
                },
                Name = DataSetUtils.GetDefaultDataSetName(Report)
            };

            // For CSV sources the fields are read from the schema before anything touches the
            // report. If that fails, an error dialog is shown and the method returns before any
            // ComponentUpdate is opened, so the report is left as it was.
            if (DataSetUtils.IsCsvDataSource(ServiceProvider, parentDataSource))
            {
                try
                {
                    DataSetUtils.AddFieldsInDataSetFromSchema(ServiceProvider, newDataset, parentDataSource);
                }
                catch (Exception e)
                {
                    var dlg = new ArMessageBoxDialog(e.Message, string.Format(CommonResources.FailedToCreateDataSet, "CSV"),
                                                        CommonResources.CanNotCreateDataSet, MessageBoxIcon.Error);
                    ServiceProvider.GetService<IUIService>().ShowDialog(dlg);
                    return;
                }
            }
            // The tag of the current selection is saved so that a rollback can put the selection
            // back where it was.
            var selected = SelectedItem != null ? SelectedItem.Tag : null;
            // The update covers the report's DataSets property and is opened before the Add, so a
            // commit or rollback includes the new data set.
            var update = new ComponentUpdate(Report, DataSetsDescriptor);
            try
            {
                Report.DataSets.Add(newDataset);
                // The subtree is rebuilt first because the new data set needs a node before it can
                // be selected.
                _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
                ExplorerItem2 node = BreadthFirstFind(_dataSourcesRoot.Children, newDataset);
                SelectedItem = node;
                // Data updates stay off while the smart panel is open. The finally block turns
                // them back on, even if the panel throws.
                DisableDataUpdates();
                OpenSmartPanel();
            }
            finally
            {
                EnableDataUpdates();
                if (LastTransactionCommitted)
                {
                    update.Commit();
                    // On commit, the data set's node is searched for again by object rather than
                    // reusing the earlier node.
                    SelectedItem = BreadthFirstFind(_dataSourcesRoot.Children, newDataset);
                }
                else
                {
                    // On rollback, the addition is undone and the tree is rebuilt. The old
                    // selection is searched for in every root. If it no longer exists, for example
                    // when nothing was selected (selected is null), the data sources root is
                    // selected instead.
                    update.Rollback();
                    _dataSourcesRoot.Children = CreateDataSourcesSubtree(Report);
                    ExplorerItem2 node = BreadthFirstFind(Roots, selected);
                    if (node == null)
                    {
                        node = _dataSourcesRoot;
                    }

                    SelectedItem = node;
                }
            }
        }

        /// <summary>
        /// Opens the data region wizard, prefilled with the name of the selected node's data set
        /// when that node holds an IDataSet. The created report item is placed into the current
        /// section's body, and its designer is brought to the front.
        /// </summary>
        private void AddDataDisplayControl()
        {
            var selectedNode = SelectedItem;
            IDataSet refDs = selectedNode?.Tag as IDataSet;

            var wizard =
                new ReportItemCreationArgs(DesignPoint.Empty, DesignSize.Empty, refDs?.Name, true, refDs?.Name, null);

            // The body of the designer's current report section receives the item. The
            // ComponentUpdate on that body records the insertion.
            Body activeSection = ((ReportDesigner)DesignerHost.GetDesigner(Report)).CurrentReportSection.Body;

            using (var update = new ComponentUpdate(activeSection))
            {
                ReportDesigner.ExecuteAction(DesignerAction.OpenDataRegionWizard, wizard);

                var item = ReportItemWizardHelper2.ProcessComponentDesigner(wizard, DesignerHost);
                ReportItem createdReportItem = item.Item1;
                ReportItemDesigner rid = item.Item2;
                // If the wizard produced no item, the method returns here and the using block
                // still disposes the update. The designer refresh below is skipped in that case.
                if (createdReportItem == null)
                {
                    return;
                }

                //if the container is the FixedPage, we should add to the current Page
                if (activeSection.ReportItems.Count == 1 &&
                    activeSection.ReportItems[0] is FixedPage fixedPage &&
                    DesignerHost.GetDesigner(fixedPage) is FixedPageDesigner fixedPageDesigner)
                {
                    // The page index comes from the fixed page designer's active page glyph, so
                    // the item lands on the page the user is viewing.
                    fixedPage.Pages[fixedPageDesigner.ActivePageGlyph.PageIndex].ReportItems.Add(createdReportItem);
                }
                else
                {
                    ReportLayoutHelper.AddComponentToMultiSectionReport(createdReportItem, activeSection, Report);
                }

                if (rid != null)
                {
                    rid.BringToFront();
                }
            }
            ((Control)ReportDesigner).Refresh();
        }

        /// <summary>
        /// Creates a data set with the given command text and generates its fields from the schema
        /// of parentDataSource. Child data sets are added for nested schema fields. In the finally
        /// block Commit is always called; Rollback follows only when LastTransactionCommitted is
        /// false, and in that case the subtree is rebuilt again.
        /// </summary>
        internal void AddDataSetWithNested(DataSource parentDataSource, string comandText, DataSourceCredentials credentials)
        {
            var newDataset = new DataSet
            {
                Query =
                {
                    DataSourceName = parentDataSource.Name,
                    CommandText = comandText
                },
                Name = DataSetUtils.GetDefaultDataSetName(Report)
            };

            ComponentUpdate update = new ComponentUpdate(Report, DataSetsDescriptor);
            try
            {
                // When there is no SchemaProvider, schema is null. GenerateFields then gets an
                // empty schema field list, and no child data sets are created.
                var schema = SchemaProvider?.GetSchema(parentDataSource, newDataset, credentials);
                List<Field> fields = GenerateFields(newDataset, schema);
                Report.DataSets.Add(newDataset);

                if (schema != null)
                    DataSetUtils.CreateChildDataSets(Report.DataSets, newDataset, schema.Fields, fields);
                RebuildDataSourcesSubtree();
            }
            finally
            {
                update.Commit();
                if (!LastTransactionCommitted)
                {
                    update.Rollback();
                    RebuildDataSourcesSubtree();
                }
            }
        }

        /// <summary>
        /// Builds the field list from the schema, then appends the data set's existing fields whose
        /// DataField is empty. Fields from that list that dataSet.Fields does not already contain
        /// are added to it, and the full list is returned. Example: existing fields A (DataField
        /// "a") and C (empty DataField), with schema fields X and Y, give the list X, Y, C. If X
        /// and Y are not already contained, dataSet.Fields becomes A, C, X, Y; nothing is removed
        /// from it.
        /// </summary>
        internal List<Field> GenerateFields(DataSet dataSet, DataSchema2 schema)
        {
            //get the list of fields that generated from Schema
            List<Field> fields = DataSetUtils.GetFieldsFromSchema(schema?.Fields ?? Enumerable.Empty<ISchemaField>());

            //save the fields that might be not generated from the schema
            //supposing that their names are unique
            var notGeneratedFieldsByName =
                dataSet.Fields.Where(f => string.IsNullOrEmpty(f.DataField));

            foreach (var field in notGeneratedFieldsByName)
            {
                fields.Add(field);
            }

            // Only fields of the list that are not already in dataSet.Fields are appended to it.
            dataSet.Fields.AddRange(fields.Where(f => !dataSet.Fields.Contains(f)).ToList());

            return fields;
        }

        /// <summary>
        /// Returns the selected data source if there is one, otherwise the only data source when
        /// exactly one node exists under the data sources root, otherwise null. The `as` cast also
        /// gives null if that node's tag is not a DataSource.
        /// </summary>
        private DataSource GetDataSourceForNewDataSet()
        {
            DataSource selectedDataSource = GetSelectedDataSource();
            if (selectedDataSource != null)
            {
                return selectedDataSource;
            }

            if (_dataSourcesRoot.Children.Count() == 1)
            {
                return _dataSourcesRoot.Children.First().Tag as DataSource;
            }

            return null;
        }

        /// <summary>
        /// Removes the data set together with its nested data sets; the given set is last in the
        /// list. Inside an outer ComponentUpdate on the report, each set is removed with updates
        /// open on the report items that use it. Its link field is also removed from the parent
        /// data set. Schema cache entries are dropped only after every update is closed.
        /// </summary>
        internal void RemoveDataSet(IDataSet dataSet, ComponentUpdate existingUpdate = null)
        {
            if (dataSet is null)
                return;

            var dataSets = DataSetUtils.GetNestedDataSets(dataSet, Report.DataSets).ToList();
            dataSets.Add(dataSet);

            // Turns IsDataUpdatesEnabled on before the removal, whatever state an earlier smart
            // panel flow left it in.
            EnableDataUpdates();

            // assume that the changes in the data items should be tracked
            using (new ComponentUpdate(Report))
            {
                // An existingUpdate passed in by the caller is disposed by this method in the
                // finally block, so the caller must not use it afterwards.
                var update = existingUpdate ?? new ComponentUpdate(Report, DataSetsDescriptor);
                try
                {
                    foreach (var set in dataSets)
                    {
                        ReportItem[] dependedReportItems = GetDataSetReportItems(set.Name);
                        List<ComponentUpdate> dependentUpdates = CreateDataSetDependencyUpdateList(dependedReportItems);

                        try
                        {
                            //local datasets may have parameter, which we should remove
                            IDataSet parentDataSet = DataSetUtils.FindParentDataSet(set, Report.DataSets);
                            // For a nested data set, the parent field name identifies the field in
                            // the parent that links to it. That field is removed so the parent
                            // does not keep a field for a data set that no longer exists.
                            string fieldName = set.GetParentFieldName();

                            if (parentDataSet != null && !string.IsNullOrEmpty(fieldName))
                            {
                                Field parameterField = parentDataSet.Fields.Where(f => f.Name == fieldName)
                                                                            .FirstOrDefault();
                                if (parameterField != null)
                                {
                                    parentDataSet.Fields.Remove(parameterField);
                                }
                            }
                            Report.DataSets.Remove(set);
                        }
                        finally
                        {
                            // The dependent updates are disposed even when the removal throws, so
                            // no update on a report item is left open.
                            foreach (var u in dependentUpdates)
                            {
                                u.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    update.Dispose();
                }
            }
            foreach (var set in dataSets)
            {
                // The schema cache is cleared only after all transactions have closed, once for
                // each removed set, nested ones included.
                SchemaCacheService.Remove(set);
            }
        }

        private ReportItem[] GetDataSetReportItems(string dataSetName)
        {
            // Because && binds tighter than ||, an item matches if it is a data region with this
            // DataSetName, or a custom report item whose CustomData has this DataSetName. When
            // CustomData is null, the comparison is against null.
            return Report.GetAllReportItems().Where(r => r is DataRegion region && region.DataSetName == dataSetName ||
                                                        r is CustomReportItem custom && custom.CustomData?.DataSetName == dataSetName)
                                             .ToArray();
        }

        /// <summary>
        /// The method creates ComponentUpdate objects for each depended report item
        /// to let us remove the report item if its datasetname does not exist anymore
        /// </summary>
        private List<ComponentUpdate> CreateDataSetDependencyUpdateList(ReportItem[] items)
        {
            var updates = new List<ComponentUpdate>();
            foreach (var r in items)
            {
                if (r is DataRegion region)
                {
                    // An item that has no Site of its own is tracked through the report's Site.
                    updates.Add(new ComponentUpdate(region, region.Site ?? Report.Site));
                }
                else if (r is CustomReportItem c)
                {
                    updates.Add(new ComponentUpdate(c, c.Site ?? Report.Site));
                }
            }

            return updates;
        }

        #endregion

        #region DataSource's methods

        /// <summary>
        /// Turns the selected data source into a shared one. This only happens when data source
        /// nodes are enabled and the source is not already a reference, meaning DataSourceReference
        /// is empty. The file is written first; only then is the source changed to reference its
        /// full path, with empty connection properties. If the write fails, the report is left
        /// unchanged and the exception propagates.
        /// </summary>
        private void ShareSelectedDataSource()
        {
            if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
                return;

            var dataSource = GetSelectedDataSource();
            if (dataSource is null)
                return;

            if (dataSource.DataSourceReference.Length > 0)
                return;

            var saveDialog = new SaveFileDialog
            {
                Filter = CommonResources.DdrExplorerModel_ShareSelectedDataSource_Shared_Data_Source_File_rdsx,
                Title = SharedDataSourceFileDialogTitle,
            };

            if (saveDialog.ShowDialog(_owner) != DialogResult.OK)
                return;

            var file = new FileInfo(saveDialog.FileName);

            try
            {
                SaveSharedDataSource(file, dataSource);

                using (new ComponentUpdate(Report, DataSourcesDescriptor))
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
        /// False while the smart panel is open in AddDataSet and EditSharedDataSource, and set back
        /// to true in their finally blocks.
        /// </summary>
        private bool IsDataUpdatesEnabled { get; set; }

        private void EnableDataUpdates()
        {
            IsDataUpdatesEnabled = true;
        }

        private void DisableDataUpdates()
        {
            IsDataUpdatesEnabled = false;
        }

        /// <summary>
        /// Holds the shared data source being edited, but only during EditSharedDataSource. It is
        /// null before and after that call.
        /// </summary>
        public DataSource SharedDataSource { get; private set; }

        private void EditSharedDataSource()
        {
            if (SelectedItem is null)
                return;

            if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
                return;

            var dataSource = SelectedItem.Tag as DataSource;
            if (dataSource is null)
                return;

            if (dataSource.DataSourceReference.StartsWith("server://"))
                return;

            var update = new ComponentUpdate(Report, DataSourcesDescriptor);
            SharedDataSource = null;

            try
            {
                // The loader's error message is discarded. On failure SharedDataSource stays null,
                // the panel still opens, and nothing is saved afterwards.
                SharedDataSource = LoadSharedDataSource(
                    ServiceProvider, dataSource.DataSourceReference, out var ___);

                DisableDataUpdates();
                OpenSmartPanel();
            }
            finally
            {
                EnableDataUpdates();

                // On commit, the edited copy is written back to the file resolved by GetFileInfo.
                // An access-denied error is shown in a message box, but the report update is still
                // committed.
                if (LastTransactionCommitted)
                {
                    if (SharedDataSource is not null)
                    {
                        var file = GetFileInfo(dataSource.DataSourceReference);
                        try
                        {
                            SaveSharedDataSource(file, SharedDataSource);
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            MessageBox.Show(_owner, ex.Message,
                                            CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    update.Commit();
                }
                else
                    update.Rollback();

                SharedDataSource = null;
            }
        }

        /// <summary>
        /// Writes an RptDataSource XML document that overwrites the file. It contains Name and
        /// ConnectionProperties with ConnectString and Extension. IntegratedSecurity, Prompt and
        /// Transaction are written only when true or non-empty, with booleans formatted by
        /// XmlConvert as "true".
        /// </summary>
        public static void SaveSharedDataSource(FileInfo file, DataSource sharedDataSource)
        {
            var writer = new XmlTextWriter(file.FullName, System.Text.Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
            writer.WriteStartElement("RptDataSource");
            writer.WriteAttributeString("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
            writer.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            writer.WriteElementString("Name", sharedDataSource.Name);

            ConnectionProperties prop = sharedDataSource.ConnectionProperties;
            writer.WriteStartElement("ConnectionProperties");
            writer.WriteElementString("ConnectString", prop.ConnectString);

            // An empty DataProvider is written as the extension "SQL".
            if (prop.DataProvider.Length > 0)
            {
                writer.WriteElementString("Extension", prop.DataProvider);
            }
            else
            {
                writer.WriteElementString("Extension", "SQL");
            }

            if (prop.IntegratedSecurity)
            {
                writer.WriteElementString("IntegratedSecurity", XmlConvert.ToString(prop.IntegratedSecurity));
            }

            if (prop.Prompt.Length > 0)
            {
                writer.WriteElementString("Prompt", prop.Prompt);
            }
            writer.WriteEndElement();

            if (sharedDataSource.Transaction)
            {
                writer.WriteElementString("Transaction", XmlConvert.ToString(sharedDataSource.Transaction));
            }
            writer.WriteEndElement();
            writer.Flush();
            writer.Close();
        }

        /// <summary>
        /// Returns null with an error message when the reference is empty, when loading throws a
        /// ReportException, or when nothing is found. It throws InvalidOperationException when
        /// there is no ResourceLocator. On success it returns a new DataSource that takes only the
        /// Name and ConnectionProperties of the loaded one, with errorMessage set to empty. Other
        /// members, such as Transaction, are not carried over.
        /// </summary>
        public static DataSource LoadSharedDataSource(IServiceProvider serviceProvider, string dataSourceReference, out string errorMessage)
        {
            if (string.IsNullOrEmpty(dataSourceReference))
            {
                errorMessage = CommonResources.ErrorSharedDataSourceReferenceEmpty;
                return null;
            }

            var dataSource = new DataSource();
            var resourceLocator = serviceProvider.GetService(typeof(ResourceLocator)) as ResourceLocator;
            if (resourceLocator == null)
            {
                throw new InvalidOperationException("resource locator service is not available");
            }

            DataSource sharedDataSource;
            try
            {
                sharedDataSource = DataSourceTools.LoadSharedDataSource(resourceLocator, dataSourceReference);
            }
            catch (ReportException ex)
            {
                errorMessage = ex.Message;
                return null;
            }

            if (sharedDataSource is null)
            {
                errorMessage = CommonResources.ErrorSharedDataSourceNotFound;
                return null;
            }

            dataSource.Name = sharedDataSource.Name;
            dataSource.ConnectionProperties = sharedDataSource.ConnectionProperties;
            errorMessage = string.Empty;
            return dataSource;
        }

        private static bool EndsWithRds(string dataSourceName)
        {
            // The extension comparison ignores case: "Sales.RDS" gives true. "Sales.rdsx" gives
            // false here, because Path.GetExtension returns ".rdsx".
            return !string.IsNullOrEmpty(dataSourceName) && string.Compare(".rds", Path.GetExtension(dataSourceName), true, CultureInfo.InvariantCulture) == 0;
        }

        private static bool EndsWithRdsx(string dataSourceName)
        {
            return !string.IsNullOrEmpty(dataSourceName) && string.Compare(".rdsx", Path.GetExtension(dataSourceName), true, CultureInfo.InvariantCulture) == 0;
        }

        private FileInfo GetFileInfo(string dataSourceReference)
        {
            string path = string.Empty;
            var resourceLocator = ServiceProvider.GetService(typeof(ResourceLocator)) as ResourceLocator;
            if (resourceLocator == null)
            {
                throw new InvalidOperationException("resource locator service is not available");
            }

            Uri uri = resourceLocator.BaseUri;
            if (uri != null && !Path.IsPathRooted(dataSourceReference))
            {
                path = Path.Combine(uri.LocalPath, dataSourceReference);
            }
            else
            {
                path = dataSourceReference;
            }

            return new FileInfo(path);
        }
        #endregion

        #region EmbeddedImage's methods

        /// <summary>
        /// Removes the selected embedded image by its index in the report. Nothing happens when the
        /// selected tag is not an EmbeddedImage or is not in the collection. Afterwards the images
        /// root is selected.
        /// </summary>
        private void RemoveEmbeddedImage()
        {
            var current = SelectedItem.Tag as EmbeddedImage;
            if (current is null)
                return;

            int index = Report.EmbeddedImages.IndexOf(current);
            if (index == -1)
                return;

            using (new ComponentUpdate(Report, EmbeddedImageDescriptor))
            {
                Report.EmbeddedImages.RemoveAt(index);
            }

            SelectedItem = _imagesRoot;
        }

        /// <summary>
        /// Asks for one image file and names the image after the file without its extension. A name
        /// equal to an existing one, compared case-sensitively, is rejected. The data is stored as
        /// base64 with a MIME type taken from the extension, and it is validated before being
        /// added. Finally the new image's node is selected.
        /// </summary>
        private void AddEmbeddedImage()
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = CommonResources.ImageFilesFilter;
                dialog.Multiselect = false;
                if (dialog.ShowDialog(_owner) == DialogResult.OK)
                {
                    Report report = Report;
                    if (report == null)
                    {
                        return;
                    }

                    // Both this name and ToFileName cut at the last dot, so the duplicate check
                    // and the stored Name agree. Example: "logo.v2.png" gives "logo.v2".
                    string imageName = Path.GetFileNameWithoutExtension(dialog.FileName);
                    if (report.EmbeddedImages.Any(image => image.Name == imageName))
                    {
                        MessageBox.Show(_owner, string.Format(CommonResources.ErrorDublicateImageName, imageName),
                            CommonResources.ErrorCaption,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    var fileInfo = new FileInfo(dialog.FileName);

                    var embeddedImage = new EmbeddedImage
                    {
                        ImageData = GetImageData(fileInfo),
                        Name = ToFileName(fileInfo),
                        MIMEType = MimeTypeResolver.FromExtension(fileInfo.Extension),
                    };
                    // The validator uses the fonts factory from the service provider, or the
                    // shared default instance when that service is missing.
                    var factory = ServiceProvider.GetService(typeof(IFontsFactory)) as IFontsFactory ??
                        FontsFactoryProvider.Instance;
                    if (!ImageValidator.IsValid(embeddedImage, factory))
                    {
                        ImageValidator.ShowInvalidImageMsgBox(_owner);
                        return;
                    }

                    using (new ComponentUpdate(report, EmbeddedImageDescriptor))
                    {
                        report.EmbeddedImages.Add(embeddedImage);
                    }

                    var node = BreadthFirstFind(_imagesRoot.Children, embeddedImage);
                    SelectedItem = node;
                }
            }
        }

        /// <summary>
        /// Descriptor of Report.EmbeddedImages, passed to ComponentUpdate so the change is recorded
        /// on that property.
        /// </summary>
        private static PropertyDescriptor EmbeddedImageDescriptor
        {
            get
            {
                return TypeDescriptor.GetProperties(typeof(Report))["EmbeddedImages"];
            }
        }

        /// <summary>
        /// Drops everything from the last dot on. Examples: "logo.png" gives "logo", "README" is
        /// unchanged, and ".png" gives an empty string.
        /// </summary>
        private static string ToFileName(FileSystemInfo fileInfo)
        {
            string fileName = fileInfo.Name;
            int index = fileName.LastIndexOf('.');

            return index < 0 ? fileName : fileName.Substring(0, index);
        }

        /// <summary>
        /// Reads the file's bytes and returns them base64-encoded. Throws FileNotFoundException
        /// when the file does not exist.
        /// </summary>
        private static string GetImageData(FileSystemInfo fileInfo)
        {
            if (fileInfo.Exists)
            {
                byte[] data;
                using (var stream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
                {
                    data = new byte[stream.Length];
                    stream.Read(data, 0, (int)stream.Length);
                    stream.Close();

                    return Convert.ToBase64String(data);
                }
            }
            else
            {
                throw new FileNotFoundException("Image file not found");
            }
        }
        #endregion

        #region StyleSheet's methods

        /// <summary>
        /// Opens the style sheet editor for a new embedded sheet. On OK, it selects the node of the
        /// sheet whose name matches the form's Value, ignoring case; the selection is null when no
        /// sheet matches. The report is updated through StyleSheetDesigner whether the dialog was
        /// confirmed or cancelled.
        /// </summary>
        private void AddEmbeddedStyleSheet()
        {
            var uiService = GetService<IUIService>("Unable to retrieve UIService");
            var report = PageReport.Report;
            var styleSheetEditorForm = new StyleSheetEditorForm(report, StyleSheetSource.Embedded, ExpressionInfo.EmptyString);
            if (uiService.ShowDialog(styleSheetEditorForm) == DialogResult.OK)
            {
                var styleSheet =
                    report.EmbeddedStyleSheets.FirstOrDefault(item =>
                        string.Compare(item.Name, styleSheetEditorForm.Value, true, CultureInfo.InvariantCulture) == 0);
                var node = BreadthFirstFind(_styleSheetsRoot.Children, styleSheet);
                SelectedItem = node;
            }
            StyleSheetDesigner.UpdateReport(report);
        }
        #endregion
    }
}
