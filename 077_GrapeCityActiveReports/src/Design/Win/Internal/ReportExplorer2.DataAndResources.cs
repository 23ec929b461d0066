/*
 * Manages the data sources, data sets, embedded images, embedded style sheets and parameters shown
 * in the report explorer, and adds a data region bound to the selected data set through the data
 * region wizard. Changes to the report are made inside ComponentUpdate scopes, each tied to the
 * Report and, usually, a property descriptor for the collection being changed. After a smart panel
 * or wizard runs, several methods check LastTransactionCommitted to decide whether to commit or
 * roll back, then rebuild or reselect explorer nodes to match the result. Shared data sources are
 * copied into SharedDataSource while being edited and are written back as an XML file through
 * SaveSharedDataSource.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Design.DdrDesigner;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
	using GrapeCity.ActiveReports.Design.Resources;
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
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Xml;

	internal partial class ReportExplorer2 : ReportExplorerBase
	{
		/// <summary>
		/// Builds a drop request named after the selected data set, runs the data region wizard,
		/// and places the resulting item in the current section body. If the selection is not a
		/// data set, both names in the request are null.
		/// </summary>
		private void AddDataDisplayControl()
		{
			var dataSet = SelectedItem?.Tag as IDataSet;
			var descriptor = new DropItemRequest(
				   GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignPoint.Empty,
					GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize.Empty,
					dataSet?.Name,
					true,
					dataSet?.Name);
			// The report's designer must be a ReportDesigner; with any other designer the as-cast
			// yields null and this line throws.
			var reportPage = (DesignerHost.GetDesigner(Report) as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner).CurrentReportSection.Body;
			using (new ComponentUpdate(reportPage))
			{
				ReportDesigner.ExecuteAction(DesignerAction.OpenDataRegionWizard, descriptor);
				var (reportItem, designer) = ReportItemWizardHelper2.ProcessComponentDesigner(descriptor, DesignerHost);
				if (reportItem == null)
					return;

				// When the body holds exactly one FixedPage, the item goes onto the page shown by
				// that designer's active page glyph. If there is no FixedPageDesigner, or the body
				// has any other layout, the item goes straight into the body.
				if (reportPage.ReportItems.Count == 1 && reportPage.ReportItems[0] is FixedPage fixedPage)
				{
					if (DesignerHost.GetDesigner(fixedPage) is FixedPageDesigner fixedPageDesigner)
					{
						fixedPage.Pages[fixedPageDesigner.ActivePageGlyph.PageIndex].ReportItems.Add(reportItem);
					}
					else
					{
						reportPage.ReportItems.Add(reportItem);
					}
				}
				else
				{
					reportPage.ReportItems.Add(reportItem);
				}

				designer?.BringToFront();
			}

			// Runs after the update scope is disposed. It is skipped when the wizard produced no
			// item, because the early return leaves the method.
			ReportDesigner.Refresh();
		}

		/// <summary>
		/// Creates a data set with a default name for the given source and query, fills its fields
		/// from the schema, and adds nested child data sets. The schema is null when SchemaProvider
		/// is null.
		/// </summary>
		internal void AddDataSetWithNested(DataSource dataSource, string commandText, Credentials2 credentials)
		{
			var dataSet = new DataSet
			{
				Query = { DataSourceName = dataSource.Name, CommandText = commandText },
				Name = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.DataSetUtils.GetDefaultDataSetName(Report)
			};
			var dataSetsUpdateProtector = new ComponentUpdate(Report, DataSetsDescriptor);
			try
			{
				ISchemaModel schema = SchemaProvider?.GetSchema(dataSource, dataSet, credentials);
				var fields = GenerateFields(dataSet, schema);
				Report.DataSets.Add(dataSet);
				// Child data sets are created only when a schema is available; the finally block
				// still commits or rolls back.
				if (schema != null)
					Design.DdrDesigner.Designers.DataSet.DataSetUtils.CreateChildDataSets(Report.DataSets, dataSet, schema.Fields, fields);
				RebuildDataSourcesSubtree();
			}
			finally
			{
				// Commit is always called first, including after an exception. If the transaction
				// then reports it was not committed, the changes are rolled back and the tree is
				// rebuilt again to match the restored collection.
				dataSetsUpdateProtector.Commit();
				if (!LastTransactionCommitted)
				{
					dataSetsUpdateProtector.Rollback();
					RebuildDataSourcesSubtree();
				}
			}
		}

		/// <summary>
		/// The returned list is the schema fields (none when schema is null) plus the data set's
		/// existing fields whose DataField is empty. Example: schema fields A and B, with existing
		/// field X having an empty DataField, returns [A, B, X], and the data set ends up holding
		/// X, A and B. Existing fields with a DataField stay in the data set but are not in the
		/// list.
		/// </summary>
		internal List<Field> GenerateFields(DataSet dataSet, ISchemaModel schema)
		{
			var fields = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.DataSetUtils.GetFieldsFromSchema(schema?.Fields ?? Enumerable.Empty<ISchemaField>());
			var fieldsWithoutDataField = dataSet.Fields.Where(a => string.IsNullOrEmpty(a.DataField));
			foreach (var field in fieldsWithoutDataField)
			{
				fields.Add(field);
			}
			// Only fields of the list that are not already in dataSet.Fields are appended to it.
			dataSet.Fields.AddRange(fields.Where(f => !dataSet.Fields.Contains(f)).ToList());
			return fields;
		}

		/// <summary>
		/// A selected data source wins. Otherwise the only data source is used when exactly one
		/// node exists, and null is returned for zero or several.
		/// </summary>
		private DataSource GetDataSourceForNewDataSet()
		{
			var dataSource = GetSelectedDataSource();
			if (dataSource != null)
				return dataSource;

			if (_dataSourcesRoot.Children.Count() == 1)
				return _dataSourcesRoot.Children.First().Tag as DataSource;

			return null;
		}

		/// <summary>
		/// Removes the data set together with every nested data set, and does nothing for null. A
		/// protector passed in by the caller is disposed here, just as one created here would be.
		/// </summary>
		internal void RemoveDataSet(IDataSet dataSet, ComponentUpdate dataSetUpdateProtector = null)
		{
			if (dataSet == null) return;

			var childDataSets = dataSet.GetNestedDataSets(Report.DataSets).ToList();
			// The data set itself is appended after its nested data sets, so it is removed last.
			childDataSets.Add(dataSet);

			EnableDataUpdates();

			using (new ComponentUpdate(Report))
			{
				ComponentUpdate removeDataSetUpdateProtector = dataSetUpdateProtector ?? new ComponentUpdate(Report, DataSetsDescriptor);
				try
				{
					foreach (var childDataSet in childDataSets)
					{
						var itemsBinding = GetDataSetReportItems(childDataSet.Name);
						// Update scopes are opened on every item bound to this data set before the
						// removal and disposed in the finally block, even if the removal fails.
						var dependencyUpdateList = CreateDataSetDependencyUpdateList(itemsBinding);

						try
						{
							var parentDataSet = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.DataSetUtils.FindParentDataSet(childDataSet, Report.DataSets);
							var fieldName = childDataSet.GetParentFieldName();
							// Drops the parent's field named by GetParentFieldName, which links
							// the parent to this child. It is skipped when there is no parent or
							// the name is empty.
							if (parentDataSet != null && !string.IsNullOrEmpty(fieldName))
							{
								var parentField = parentDataSet.Fields.Where(d => d.Name == fieldName).FirstOrDefault();
								if (parentField != null)
									parentDataSet.Fields.Remove(parentField);
							}
							Report.DataSets.Remove(childDataSet);
						}
						finally
						{
							foreach (var update in dependencyUpdateList)
							{
								update.Dispose();
							}
						}
					}
				}
				finally
				{
					removeDataSetUpdateProtector.Dispose();
				}
			}

			// Schema cache entries are cleared only after all update scopes have closed.
			foreach (var childDataSet in childDataSets)
			{
				SchemaCacheService.Remove(childDataSet);
			}
		}

		private ReportItem[] GetDataSetReportItems(string dataSetName) =>
			Report
				.GetAllReportItems()
				.Where(b => b is DataRegion cb && cb.DataSetName == dataSetName || b is CustomReportItem ci && ci.CustomData?.DataSetName == dataSetName)
				.ToArray();

		/// <summary>
		/// An item with no Site is tracked through the report's site instead.
		/// </summary>
		private List<ComponentUpdate> CreateDataSetDependencyUpdateList(ReportItem[] reportItems)
		{
			List<ComponentUpdate> ret = new List<ComponentUpdate>();
			foreach (var ri in reportItems)
			{
				if (ri is DataRegion dataRegion)
					ret.Add(new ComponentUpdate(dataRegion, dataRegion.Site ?? Report.Site));
				else if (ri is CustomReportItem cri)
					ret.Add(new ComponentUpdate(cri, cri.Site ?? Report.Site));
			}
			return ret;
		}

		/// <summary>
		/// Runs only when data-source nodes are enabled and the selected source has no reference
		/// yet. The file is written before the report is touched, so a failed save leaves the data
		/// source unchanged and the catch rethrows the exception as is.
		/// </summary>
		private void ShareSelectedDataSource()
		{
			if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
				return;

			var dataSource = GetSelectedDataSource();
			if (dataSource == null)
				return;

			if (dataSource.DataSourceReference.Length > 0) //Data source is already shared
				return;

			var fileDialog = new SaveFileDialog
				{
					Filter = CommonResources.DdrExplorerModel_ShareSelectedDataSource_Shared_Data_Source_File_rdsx,
					Title = SharedDataSourceFileDialogTitle,
				};
			if (fileDialog.ShowDialog() != DialogResult.OK)
				return;

			var newFile = new FileInfo(fileDialog.FileName);
			try
			{
				SaveSharedDataSource(newFile, dataSource);
				using (new ComponentUpdate(Report, DataSourcesDescriptor))
				{
					// Once the source is shared, it keeps only the full file path and gets empty
					// connection properties, so the connection details live in the file alone.
					dataSource.DataSourceReference = newFile.FullName;
					dataSource.ConnectionProperties = new ConnectionProperties();
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// Starts true. EditSharedDataSource sets it false while the smart panel is open, and its
		/// finally block restores it.
		/// </summary>
		bool IsDataUpdatesEnabled { get; set; } = true;

		void EnableDataUpdates()
		{
			IsDataUpdatesEnabled = true;
		}

		void DisableDataUpdates()
		{
			IsDataUpdatesEnabled = false;
		}

		/// <summary>
		/// Holds the loaded copy only while EditSharedDataSource runs, and is reset to null at its
		/// start and end.
		/// </summary>
		public DataSource SharedDataSource { get; private set; } = null;

		private void EditSharedDataSource()
		{
			if (SelectedItem == null)
				return;
			if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
				return;

			DataSource dataSource = SelectedItem.Tag as DataSource;
			if (dataSource == null)
				return;

			//if we try to edit Shared Data Source which is hosted on the Report server we do nothing
			if (dataSource.DataSourceReference.StartsWith("server://"))
				return;

			var dataSourcesUpdateProtector = new ComponentUpdate(Report, DataSourcesDescriptor);

			// Cleared before loading, so a load that throws or returns null leaves it null and the
			// save step is skipped.
			this.SharedDataSource = null;
			try
			{
				SharedDataSource = LoadSharedDataSource(ServiceProvider, dataSource.DataSourceReference, out _);
				DisableDataUpdates();
				OpenSmartPanel();
			}
			finally
			{
				EnableDataUpdates();
				// A null copy means loading failed; the report changes are still committed, only
				// the file write is skipped.
				if (LastTransactionCommitted)
				{
					if (SharedDataSource != null)
					{
						var fileInfo = GetFileInfo(dataSource.DataSourceReference);
						try
						{
							SaveSharedDataSource(fileInfo, SharedDataSource);
						}
						catch (UnauthorizedAccessException e)
						{
							// Only access-denied errors are shown to the user. Any other exception
							// from the save propagates after this finally block ends.
							MessageBox.Show(e.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
					dataSourcesUpdateProtector.Commit();
				}
				else
					dataSourcesUpdateProtector.Rollback();
				SharedDataSource = null;
			}
		}

		/// <summary>
		/// Writes an RptDataSource XML document in UTF-8 with four-space indentation. Extension
		/// falls back to SQL when DataProvider is empty. IntegratedSecurity, Prompt and Transaction
		/// are written only when true or non-empty.
		/// </summary>
		public static void SaveSharedDataSource(FileInfo fileInfo, DataSource dataSource)
		{
			var xtw = new XmlTextWriter(fileInfo.FullName, Encoding.UTF8);
			xtw.Formatting = Formatting.Indented;
			xtw.Indentation = 4;

			xtw.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
			xtw.WriteStartElement("RptDataSource");
			xtw.WriteAttributeString("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
			xtw.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");

			xtw.WriteElementString("Name", dataSource.Name);

			ConnectionProperties conProps = dataSource.ConnectionProperties as ConnectionProperties;
			xtw.WriteStartElement("ConnectionProperties");
			xtw.WriteElementString("ConnectString", conProps.ConnectString);
			if (conProps.DataProvider.Length > 0)
			{
				xtw.WriteElementString("Extension", conProps.DataProvider);
			}
			else
			{
				xtw.WriteElementString("Extension", "SQL");
			}
			if (conProps.IntegratedSecurity)
				xtw.WriteElementString("IntegratedSecurity", XmlConvert.ToString(conProps.IntegratedSecurity));
			if (conProps.Prompt.Length > 0)
				xtw.WriteElementString("Prompt", conProps.Prompt);
			xtw.WriteEndElement();

			if (dataSource.Transaction)
				xtw.WriteElementString("Transaction", XmlConvert.ToString(dataSource.Transaction));

			xtw.WriteEndElement();
			xtw.Flush();
			xtw.Close();
		}

		/// <summary>
		/// Returns a new DataSource that copies only Name and ConnectionProperties, and sets
		/// loadError to empty on success. An empty path, a ReportException or a source that is not
		/// found returns null with a message. A missing ResourceLocator throws instead of setting
		/// loadError.
		/// </summary>
		public static DataSource LoadSharedDataSource(IServiceProvider serviceProvider, string path, out string loadError)
		{
			if (string.IsNullOrEmpty(path))
			{
				loadError = CommonResources.ErrorSharedDataSourceReferenceEmpty;
				return null;
			}

			// create new data source
			DataSource ds = new DataSource();

			var locator = serviceProvider.GetService(typeof(ResourceLocator)) as ResourceLocator;
			if (locator == null)
				throw new InvalidOperationException("resource locator service is not available");
			DataSource dataSourceToLoad;
			try
			{
				dataSourceToLoad = DataSourceTools.LoadSharedDataSource(locator, path);
			}
			catch (ReportException ex)
			{
				loadError = ex.Message;
				return null;
			}
			if (dataSourceToLoad == null)
			{
				loadError = CommonResources.ErrorSharedDataSourceNotFound;
				return null;
			}

			ds.Name = dataSourceToLoad.Name;
			ds.ConnectionProperties = dataSourceToLoad.ConnectionProperties;
			loadError = string.Empty;
			return ds;
		}

		private static bool DataSourceExists(Report report, string dataSourceName) =>
			report.DataSources
				.Cast<DataSource>()
				.Any((a) => string.Compare(a.Name, dataSourceName, true, CultureInfo.CurrentCulture) == 0);

		/// <summary>
		/// Starts counting at the current count plus one and increases until the name is unused,
		/// compared without regard to case. Example: with sources DataSource1 and DataSource3,
		/// counting starts at 3, finds that name taken, and returns DataSource4.
		/// </summary>
		internal static string GetDefaultDataSourceName(Report report)
		{

			var dataSourceCounter = report.DataSources.Count + 1;
			string dataSourceName;
			do
			{
				dataSourceName = string.Format("DataSource{0}", dataSourceCounter++);
			}
			while (DataSourceExists(report, dataSourceName));

			return dataSourceName;
		}

		/// <summary>
		/// Path.GetExtension returns only the last extension and the comparison ignores case, so
		/// report.RDS matches here but x.rdsx does not.
		/// </summary>
		private static bool EndsWithRds(string text) =>
			!string.IsNullOrEmpty(text) && string.Compare(".rds", Path.GetExtension(text), true, CultureInfo.InvariantCulture) == 0;

		private static bool EndsWithRdsx(string text) =>
			!string.IsNullOrEmpty(text) && string.Compare(".rdsx", Path.GetExtension(text), true, CultureInfo.InvariantCulture) == 0;

		/// <summary>
		/// A relative path is joined to the locator's base URI local path. Example: a base of
		/// C:\reports\ and shared.rdsx give C:\reports\shared.rdsx. A rooted path, or a missing
		/// base URI, leaves the path as given.
		/// </summary>
		private FileInfo GetFileInfo(string path)
		{
			string filePath = string.Empty;
			var locator = ServiceProvider.GetService(typeof(ResourceLocator)) as ResourceLocator;
			if (locator == null)
				throw new InvalidOperationException("resource locator service is not available");
			var baseUri = locator.BaseUri;
			if (baseUri != null)
			{
				if (!Path.IsPathRooted(path))
				{
					filePath = Path.Combine(baseUri.LocalPath, path);
				}
				else
				{
					filePath = path;
				}
			}
			else
			{
				filePath = path;
			}
			System.IO.FileInfo fileInfo = new FileInfo(filePath);
			return fileInfo;
		}

		/// <summary>
		/// SelectedItem must be non-null. After the removal the images root node is selected.
		/// </summary>
		private void RemoveEmbeddedImage()
		{
			var img = SelectedItem.Tag as EmbeddedImage;

			if (img == null)
				return;

			var index = Report.EmbeddedImages.IndexOf(img);
			if (index == -1)
				return;

			using (new ComponentUpdate(Report, EmbeddedImageDescriptor))
			{
				Report.EmbeddedImages.RemoveAt(index);
			}

			SelectedItem = _imagesRoot;
		}

		private void AddEmbeddedImage()
		{
			using OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = CommonResources.ImageFilesFilter;
			dialog.Multiselect = false;

			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			var report = Report;
			if (report == null)
				return;

			var imageName = Path.GetFileNameWithoutExtension(dialog.FileName);
			// The duplicate check compares the file name without its extension, case-sensitively,
			// which is the same name ToFileName gives for ordinary file names.
			if (report.EmbeddedImages.Any(a => a.Name == imageName))
			{
				MessageBox.Show(string.Format(CommonResources.ErrorDublicateImageName, imageName), CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			var fileInfo = new FileInfo(dialog.FileName);
			var embeddedImage = new EmbeddedImage
			{
				ImageData = GetImageData(fileInfo),
				Name = ToFileName(fileInfo),
				MIMEType = MimeTypeResolver.FromExtension(fileInfo.Extension)
			};
			// Falls back to the shared FontsFactoryProvider instance when the service provider has
			// no IFontsFactory.
			var fontsFactory = ServiceProvider.GetService(typeof(IFontsFactory)) as IFontsFactory ?? FontsFactoryProvider.Instance;
			if (!ImageValidation.IsValid(embeddedImage, fontsFactory))
			{
				ImageValidation.ShowInvalidImageMsgBox();
				return;
			}
			using (new ComponentUpdate(report, EmbeddedImageDescriptor))
			{
				report.EmbeddedImages.Add(embeddedImage);
			}

			// Selects the node holding the new image; the selection becomes null if no such node
			// is found among the images root's children.
			ExplorerNode el = ReportExplorerBase.BreadthFirstFind(_imagesRoot.Children, embeddedImage);
			SelectedItem = el;
			return;
		}

		private static PropertyDescriptor EmbeddedImageDescriptor =>
			TypeDescriptor.GetProperties(typeof(Report))["EmbeddedImages"];

		/// <summary>
		/// Cuts at the last dot, so logo.v2.png gives logo.v2.
		/// </summary>
		private static string ToFileName(FileSystemInfo filename)
		{
			var name = filename.Name;
			var end = name.LastIndexOf('.');
			return name.Substring(0, end);
		}

		/// <summary>
		/// Reads the whole file into one buffer and returns it as Base64. A missing file throws
		/// FileNotFoundException.
		/// </summary>
		private static string GetImageData(FileSystemInfo fileName)
		{
			byte[] buff;
			string b64;

			if (!fileName.Exists)
				throw new FileNotFoundException("Image file not found");

			using (FileStream fs = new FileStream(fileName.FullName, FileMode.Open, FileAccess.Read))
			{
				buff = new byte[fs.Length];
				fs.Read(buff, 0, (int)fs.Length);
				fs.Close();
				b64 = Convert.ToBase64String(buff);
			}

			return b64;
		}

		/// <summary>
		/// Opens the editor for a new embedded sheet and, on OK, selects the node of the sheet
		/// whose Name equals the form's Value. The report is updated whether the dialog is
		/// confirmed or cancelled.
		/// </summary>
		private void AddEmbeddedStyleSheet()
		{
			var uiService = GetService<IUIService>("Unable to retrieve UIService");
			var report = PageReport.Report;
			var styleSheetEditorForm = new StyleSheetEditorForm(report, StyleSheetSource.Embedded, ExpressionInfo.EmptyString);
			if (uiService.ShowDialog(styleSheetEditorForm) == DialogResult.OK)
			{
				var embeddedStyleSheet = report.EmbeddedStyleSheets.FirstOrDefault(e => e.Name == styleSheetEditorForm.Value);
				ExplorerNode el = ReportExplorerBase.BreadthFirstFind(_styleSheetsRoot.Children, embeddedStyleSheet);
				SelectedItem = el;
			}
			StyleSheetDesigner.UpdateReport(report);
		}

		/// <summary>
		/// The selected node's Tag must be an EmbeddedStyleSheet. The dialog result is ignored, and
		/// the report is always updated.
		/// </summary>
		private void EditEmbeddedStyleSheet()
		{
			var embeddedStyleSheet = SelectedItem.Tag as EmbeddedStyleSheet;
			var uiService = GetService<IUIService>("Unable to retrieve UIService");
			var report = PageReport.Report;
			var styleSheetEditorForm = new StyleSheetEditorForm(report, StyleSheetSource.Embedded, embeddedStyleSheet.Name);
			uiService.ShowDialog(styleSheetEditorForm);
			StyleSheetDesigner.UpdateReport(report);
		}

		private void RemoveEmbeddedStyleSheet()
		{
			var embeddedStyleSheet = SelectedItem.Tag as EmbeddedStyleSheet;
			if (embeddedStyleSheet == null)
				return;

			var index = Report.EmbeddedStyleSheets.IndexOf(embeddedStyleSheet);
			if (index == -1)
				return;

			using (new ComponentUpdate(Report, EmbeddedStyleSheetDescriptor))
			{
				Report.EmbeddedStyleSheets.RemoveAt(index);
			}

			// Keeps the same position if it still exists, otherwise selects the last sheet,
			// otherwise the root. Example: removing index 2 of three sheets leaves a count of 2,
			// so Min(2, 1) selects index 1; removing the only sheet gives -1 and selects the root.
			var index2 = Math.Min(index, Report.EmbeddedStyleSheets.Count - 1);
			ExplorerNode itemToSelect = index2 == -1 ? _styleSheetsRoot : FindElementByTag(Report.EmbeddedStyleSheets[index2]);
			SelectedItem = itemToSelect;
			StyleSheetDesigner.UpdateReport(Report);
		}

		private static PropertyDescriptor EmbeddedStyleSheetDescriptor =>
			TypeDescriptor.GetProperties(typeof(Report))["EmbeddedStyleSheets"];

		internal static PropertyDescriptor ReportParametersDescriptor =>
			TypeDescriptor.GetProperties(typeof(Report))["ReportParameters"];

		/// <summary>
		/// Adds a parameter whose Prompt equals its generated name and opens the smart panel on it.
		/// If the panel's transaction is not committed, the addition is rolled back and the
		/// previous selection is restored, or the parameters root if that node is gone.
		/// </summary>
		public void AddParameter()
		{
			var reportParameter = new ReportParameter
			{
				Name = GetDefaultParameterName(Report),
			};
			reportParameter.Prompt = reportParameter.Name;

			using (ComponentUpdate reportParametersUpdateProtector = new ComponentUpdate(Report, ReportParametersDescriptor))
			{
				object oldSelectedItemTag = SelectedItem?.Tag;

				try
				{
					Report.ReportParameters.Add(reportParameter);
					_parametersRoot.Children = CreateParametersSubtree(Report.ReportParameters);
					ExplorerNode el = ReportExplorerBase.BreadthFirstFind(_parametersRoot.Children, reportParameter);

					SelectedItem = el;
					// Report-changed notifications are suppressed only while the smart panel is
					// open.
					_reportDesigner.SupressReportChanged = true;
					OpenSmartPanel();
					_reportDesigner.SupressReportChanged = false;
				}
				finally
				{
					if (LastTransactionCommitted)
						reportParametersUpdateProtector.Commit();
					else
					{
						reportParametersUpdateProtector.Rollback();
						// The subtree is rebuilt after the rollback so that it no longer shows the
						// removed parameter.
						_parametersRoot.Children = CreateParametersSubtree(Report.ReportParameters);
						ExplorerNode itemToSelect = BreadthFirstFind(Roots, oldSelectedItemTag) ?? _parametersRoot;
						SelectedItem = itemToSelect;
					}
				}
			}
		}

		/// <summary>
		/// Counts up from 1 using the resource format string until a name is unused. The comparison
		/// is ordinal and case-sensitive, unlike the data source check.
		/// </summary>
		private static string GetDefaultParameterName(Report report)
		{
			var paramCounter = 0;
			string paramName;
			do
			{
				paramCounter++;
				paramName = string.Format(CommonResources.DefaultReportParameterName, paramCounter);
			}
			while (ParameterExists(report, paramName));
			return paramName;
		}

		private static bool ParameterExists(Report report, string name) =>
			report.ReportParameters
				.Cast<ReportParameter>()
				.Any(a => string.Equals(a.Name, name));

		/// <summary>
		/// Throws InvalidOperationException unless the current selection is a ReportParameter, then
		/// delegates to RemoveReportParameter.
		/// </summary>
		public void FOR_TESTS_ONLY_RemoveSelectedParameter()
		{
			if (_selectedItem == null || !(_selectedItem.Tag is ReportParameter))
				throw new InvalidOperationException("no parameter is selected");

			RemoveReportParameter();
		} // for testing only
	}
}
