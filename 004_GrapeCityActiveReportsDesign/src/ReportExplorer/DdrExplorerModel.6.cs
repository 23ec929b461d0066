/*
 * Carries out the report explorer's commands for shared data sources, embedded images, embedded
 * stylesheets, report parameters and slicers of a page report. Most edits are wrapped in a
 * ComponentUpdate scope built from the report and a property descriptor, so the designer sees each
 * one as a single change to that property; slicers use a CoreTransactionService transaction
 * instead. Add and edit flows open the smart panel, then commit or roll back according to
 * LastTransactionCommitted. After a removal, selection moves to the neighbouring item or to the
 * section root. Component-changed handlers rebuild a subtree from the event's new value and choose
 * the selection by comparing the old and new collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using ComponentChangedEventArgs=System.ComponentModel.Design.ComponentChangedEventArgs;
using CollectionEditor=System.ComponentModel.Design.CollectionEditor;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	internal partial class DdrExplorerModel : ExplorerModelBase
	{
		#region Shared data sources handling

		/// <summary>
		/// Writes the selected embedded data source to a file the user picks, then turns it into a
		/// reference to that file. Returns early when the data sources node is disabled, nothing is
		/// selected, the user cancels the dialog, or DataSourceReference is already non-empty.
		/// </summary>
		private void ShareSelectedDataSource()
		{
			if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
				return;

			DataSource selectedDataSource = GetSelectedDataSource();

			if (selectedDataSource == null)
				return;

			if (selectedDataSource.DataSourceReference.Length > 0)
				return;

			SaveFileDialog fileDialog = new SaveFileDialog();

			fileDialog.Filter = CommonResources.DdrExplorerModel_ShareSelectedDataSource_Shared_Data_Source_File_rdsx;
			fileDialog.Title = SharedDataSourceFileDialogTitle;

			DialogResult result = fileDialog.ShowDialog(_owner);

			if (result != DialogResult.OK)
				return;

			var fileInfo = new FileInfo(fileDialog.FileName);

			try
			{
				// The file is written before the report is touched, so if writing throws, the
				// exception is rethrown and the report keeps its embedded connection.
				SaveSharedDataSource(fileInfo, selectedDataSource);

				// In one change scope the reference becomes the full path and the embedded
				// connection details are replaced by an empty ConnectionProperties.
				using (var transaction = new ComponentUpdate(Report, DataSourcesDescriptor))
				{
					selectedDataSource.DataSourceReference = fileInfo.FullName;
					selectedDataSource.ConnectionProperties = new ConnectionProperties();
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Set false while the smart panel edits a shared data source in EditSharedDataSource and
		/// back to true in its finally block.
		/// </summary>
		private bool IsDataUpdatesEnabled { get; set; }
		private void EnableDataUpdates() => IsDataUpdatesEnabled = true;
		private void DisableDataUpdates() => IsDataUpdatesEnabled = false;

		/// <summary>
		/// Copy of the shared data source that the smart panel edits; it is null before and after
		/// each EditSharedDataSource run.
		/// </summary>
		public DataSource SharedDataSource { get; private set; }

		private void EditSharedDataSource()
		{
			if (SelectedItem == null) return;

			if (!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
				return;

			DataSource selectedDataSource = SelectedItem.Tag as DataSource;

			if (selectedDataSource == null)
				return;

			if (selectedDataSource.DataSourceReference.StartsWith("server://"))
				return;

			// Created before loading so the finally block can commit or roll back whatever the
			// panel changed.
			var transaction = new ComponentUpdate(Report, DataSourcesDescriptor);
			SharedDataSource = null;

			try
			{
				string errorMessage;

				// The error message is ignored; on failure SharedDataSource stays null, so nothing
				// is saved but the transaction is still committed or rolled back.
				SharedDataSource = LoadSharedDataSource(ServiceProvider, selectedDataSource.DataSourceReference, out errorMessage);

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
						// Relative references are resolved against the resource locator's base
						// URI.
						FileInfo file = GetFileInfo(selectedDataSource.DataSourceReference);

						try
						{
							SaveSharedDataSource(file, SharedDataSource);
						}
						catch (UnauthorizedAccessException ex)
						{
							// Only access-denied errors are shown to the user, and the transaction
							// is still committed after them; other exceptions from saving leave
							// the finally block.
							MessageBox.Show(_owner, ex.Message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}

					}

					transaction.Commit();
				}
				else
					transaction.Rollback();

				SharedDataSource = null;
			}
		}

		/// <summary>
		/// Writes an RptDataSource XML document, creating or overwriting the file. Optional
		/// elements appear only when set: IntegratedSecurity and Transaction only when true, Prompt
		/// only when non-empty.
		/// </summary>
		public static void SaveSharedDataSource(FileInfo file, DataSource sharedDataSource)
		{
			var writer = new XmlTextWriter(file.FullName, Encoding.UTF8);

			writer.Formatting = Formatting.Indented;
			writer.Indentation = 4;

			// The XML declaration is written as a processing instruction rather than with
			// WriteStartDocument.
			writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
			writer.WriteStartElement("RptDataSource");
			writer.WriteAttributeString("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
			writer.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");

			writer.WriteElementString("Name", sharedDataSource.Name);

			ConnectionProperties connectionProperties = sharedDataSource.ConnectionProperties;

			writer.WriteStartElement("ConnectionProperties");
			writer.WriteElementString("ConnectString", connectionProperties.ConnectString);

			// An empty DataProvider is written as the default extension, for example
			// <Extension>SQL</Extension>.
			if (connectionProperties.DataProvider.Length > 0)
				writer.WriteElementString("Extension", connectionProperties.DataProvider);
			else
				writer.WriteElementString("Extension", "SQL");

			if (connectionProperties.IntegratedSecurity)
				writer.WriteElementString("IntegratedSecurity", XmlConvert.ToString(connectionProperties.IntegratedSecurity));

			if (connectionProperties.Prompt.Length > 0)
				writer.WriteElementString("Prompt", connectionProperties.Prompt);

			writer.WriteEndElement();

			if (sharedDataSource.Transaction)
				writer.WriteElementString("Transaction", XmlConvert.ToString(sharedDataSource.Transaction));

			writer.WriteEndElement();

			writer.Flush();
			writer.Close();
		}

		/// <summary>
		/// Returns a new DataSource carrying only the Name and ConnectionProperties of the loaded
		/// one. Returns null with a message when the reference is empty, loading throws a
		/// ReportException, or nothing is found. A missing ResourceLocator service throws instead,
		/// and other exception types propagate.
		/// </summary>
		public static DataSource LoadSharedDataSource(IServiceProvider serviceProvider, string dataSourceReference, out string errorMessage)
		{
			if (string.IsNullOrEmpty(dataSourceReference))
			{
				errorMessage = CommonResources.ErrorSharedDataSourceReferenceEmpty;
				return null;
			}

			DataSource sharedDataSource = new DataSource();
			var locator = serviceProvider.GetService(typeof(GrapeCity.ActiveReports.ResourceLocator)) as GrapeCity.ActiveReports.ResourceLocator;
			if (locator == null)
			{
				throw new InvalidOperationException("resource locator service is not available");
			}
			DataSource fullSharedDataSource;

			try
			{
				fullSharedDataSource = DataSourceTools.LoadSharedDataSource(locator, dataSourceReference);
			}
			catch (ReportException ex) //catch Report Exception only
			{
				errorMessage = ex.Message;
				return null;
			}

			if (fullSharedDataSource == null)
			{
				errorMessage = CommonResources.ErrorSharedDataSourceNotFound;
				return null;
			}


			// Only these two values are copied; every other member of the result keeps the value
			// it had when constructed.
			sharedDataSource.Name = fullSharedDataSource.Name;
			sharedDataSource.ConnectionProperties = fullSharedDataSource.ConnectionProperties;

			// An empty message marks success for callers.
			errorMessage = string.Empty;

			return sharedDataSource;
		}

		/// <summary>
		/// Compares the extension case-insensitively, so "Sales.RDS" gives true and "Sales.rdsx"
		/// gives false because its extension is ".rdsx". Null or empty gives false.
		/// </summary>
		private static bool EndsWithRds(string dataSourceName)
		{
			return !String.IsNullOrEmpty(dataSourceName) &&
				String.Compare(".rds", Path.GetExtension(dataSourceName), true, CultureInfo.InvariantCulture) == 0;
		}

		/// <summary>
		/// Same test for ".rdsx"; "a.RDSX" gives true.
		/// </summary>
		private static bool EndsWithRdsx(string dataSourceName)
		{
			return !String.IsNullOrEmpty(dataSourceName) &&
				String.Compare(".rdsx", Path.GetExtension(dataSourceName), true, CultureInfo.InvariantCulture) == 0;
		}

		/// <summary>
		/// Rooted paths are used as they are. Relative ones are combined with the base URI's local
		/// path, e.g. base C:\Reports and "ds.rdsx" give C:\Reports\ds.rdsx. With a null base URI,
		/// FileInfo resolves a relative path against the current directory.
		/// </summary>
		private FileInfo GetFileInfo(string dataSourceReference)
		{
			string filePath = string.Empty;
			var locator = ServiceProvider.GetService(typeof(GrapeCity.ActiveReports.ResourceLocator)) as GrapeCity.ActiveReports.ResourceLocator;
			if (locator == null)
			{
				throw new InvalidOperationException("resource locator service is not available");
			}
			Uri baseUri = locator.BaseUri;

			if (baseUri != null && !Path.IsPathRooted(dataSourceReference))
				filePath = Path.Combine(baseUri.LocalPath, dataSourceReference);
			else
				filePath = dataSourceReference;

			return new FileInfo(filePath);
		}

		#endregion

		#region Embedded images handling

		/// <summary>
		/// Expects a selected item; its Tag must be an EmbeddedImage that is still in the report's
		/// collection, or nothing happens.
		/// </summary>
		private void RemoveEmbeddedImage()
		{
			EmbeddedImage selectedImage = SelectedItem.Tag as EmbeddedImage;

			if (selectedImage == null)
				return;

			int indexOfSelectedImage = Report.EmbeddedImages.IndexOf(selectedImage);

			if (indexOfSelectedImage == -1)
				return;

			using (new ComponentUpdate(Report, EmbeddedImageDescriptor))
			{
				Report.EmbeddedImages.RemoveAt(indexOfSelectedImage);
			}

			// Selection always returns to the images root after removal.
			SelectedItem = _imagesRoot;
		}

		/// <summary>
		/// Adds one image chosen by the user. A name clash is checked against the file name without
		/// extension, using case-sensitive equality.
		/// </summary>
		private void AddEmbeddedImage()
		{
			using (var dialog = new OpenFileDialog())
			{
				dialog.Filter = CommonResources.ImageFilesFilter;
				dialog.Multiselect = false;

				if (dialog.ShowDialog(_owner) == DialogResult.OK)
				{
					var report = Report;

					if (report == null)
						return;

					string imageName = Path.GetFileNameWithoutExtension(dialog.FileName);
					if (report.EmbeddedImages.Any(image => image.Name == imageName))
					{
						MessageBox.Show(_owner, string.Format(CommonResources.ErrorDublicateImageName, imageName), CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					var fileInfo = new FileInfo(dialog.FileName);

					// Image bytes are stored as base64, the name matches the one checked above,
					// and the MIME type is derived from the extension.
					EmbeddedImage embeddedImage = new EmbeddedImage
					{
						ImageData = GetImageData(fileInfo),
						Name = ToFileName(fileInfo),
						MIMEType = MimeHelper.FromExtension(fileInfo.Extension)
					};
					var fontsFactory = ServiceProvider.GetService(typeof(IFontsFactory)) as IFontsFactory ?? DesignTimeFontFactory.Instance;
					// Validating before the change scope keeps invalid images out of the
					// collection; the fonts factory falls back to DesignTimeFontFactory.Instance.
					if (!ImageValidator.IsValid(embeddedImage, fontsFactory))
					{
						ImageValidator.ShowInvalidImageMsgBox(_owner);
						return;
					}

					using (new ComponentUpdate(report, EmbeddedImageDescriptor))
					{
						report.EmbeddedImages.Add(embeddedImage);
					}

					// Selects the tree node whose tag is the newly added image.
					var imageElement = BreadthFirstFind(_imagesRoot.Children, embeddedImage);
					SelectedItem = imageElement;
				}
			}
		}

		/// <summary>
		/// Identifies the EmbeddedImages property for the ComponentUpdate change scopes.
		/// </summary>
		private static PropertyDescriptor EmbeddedImageDescriptor => TypeDescriptor.GetProperties(typeof(Report))["EmbeddedImages"];

		/// <summary>
		/// Drops everything from the last dot onward, so "logo.v2.png" gives "logo.v2"; a name with
		/// no dot makes LastIndexOf return -1 and Substring throw ArgumentOutOfRangeException.
		/// </summary>
		private static string ToFileName(FileSystemInfo fileInfo)
		{
			string fileName = fileInfo.Name;

			int extensionIndex = fileName.LastIndexOf('.');

			return fileName.Substring(0, extensionIndex);
		}

		/// <summary>
		/// Reads the whole file into memory and returns it as base64, e.g. 3 bytes become 4
		/// characters. A missing file throws FileNotFoundException.
		/// </summary>
		private static string GetImageData(FileSystemInfo fileInfo)
		{
			string data;

			if (fileInfo.Exists)
			{
				using (FileStream fileStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
				{
					byte[] fileBytes = new byte[fileStream.Length];
					fileStream.Read(fileBytes, 0, (int)fileStream.Length);
					fileStream.Close();

					data = Convert.ToBase64String(fileBytes);
				}
			}
			else
			{
				throw new FileNotFoundException("Image file not found");
			}

			return data;
		}

		#endregion

		#region Embedded stylesheets handling

		/// <summary>
		/// Opens the stylesheet editor with an empty name. On OK, the new sheet is found by a
		/// case-insensitive match against form.Value and its node is selected. The report is
		/// refreshed whatever the dialog result.
		/// </summary>
		private void AddEmbeddedStyleSheet()
		{
			var uiService = GetService<IUIService>("Unable to retrieve UIService");

			Report report = PageReport.Report;
			var form = new StyleSheetEditorForm(report, StyleSheetSource.EmbeddedStyleSheet, ExpressionInfo.EmptyString);

			if (uiService.ShowDialog(form) == DialogResult.OK)
			{
				var lastAddedStyleSheet = report.EmbeddedStyleSheets.FirstOrDefault(item =>
					   string.Compare(item.Name, form.Value, true, CultureInfo.InvariantCulture) == 0);
				var lastAddedNode = BreadthFirstFind(_styleSheetsRoot.Children, lastAddedStyleSheet);
				SelectedItem = lastAddedNode;
			}
			StyleSheetDesigner.UpdateReport(report);
		}

		/// <summary>
		/// Requires the selected item to be an EmbeddedStyleSheet, since its Name is read without a
		/// null check; the dialog result is ignored and the report is refreshed either way.
		/// </summary>
		private void EditEmbeddedStyleSheet()
		{
			EmbeddedStyleSheet embeddedStyleSheet = SelectedItem.Tag as EmbeddedStyleSheet;
			var uiService = GetService<IUIService>("Unable to retrieve UIService");

			Report report = PageReport.Report;
			var form = new StyleSheetEditorForm(report, StyleSheetSource.EmbeddedStyleSheet, embeddedStyleSheet.Name);
			uiService.ShowDialog(form);
			StyleSheetDesigner.UpdateReport(report);
		}

		private void RemoveEmbeddedStyleSheet()
		{
			EmbeddedStyleSheet selectedStyleSheet = SelectedItem.Tag as EmbeddedStyleSheet;

			if (selectedStyleSheet == null)
				return;

			int selectedStyleSheetIndex = Report.EmbeddedStyleSheets.IndexOf(selectedStyleSheet);

			if (selectedStyleSheetIndex == -1)
				return;

			using (new ComponentUpdate(Report, EmbeddedStyleSheetDescriptor))
			{
				Report.EmbeddedStyleSheets.RemoveAt(selectedStyleSheetIndex);
			}

			// Selects the neighbour at the same index, or the new last one. Removing index 2 of 3
			// leaves Count 2, and Min(2, 1) = 1; removing the only sheet gives Min(0, -1) = -1,
			// which selects the root.
			int itemIndex = Math.Min(selectedStyleSheetIndex, Report.EmbeddedStyleSheets.Count - 1);
			var nodeToSelect = itemIndex == -1 ? _styleSheetsRoot :
				FindElementByTag(Report.EmbeddedStyleSheets[itemIndex]);
			SelectedItem = nodeToSelect;
			StyleSheetDesigner.UpdateReport(Report);
		}

		private static PropertyDescriptor EmbeddedStyleSheetDescriptor => TypeDescriptor.GetProperties(typeof(Report))["EmbeddedStyleSheets"];

		#endregion

		#region Report parameters handling

		internal static PropertyDescriptor ReportParametersDescriptor => TypeDescriptor.GetProperties(typeof(Report))["ReportParameters"];

		/// <summary>
		/// Adds a parameter with the first free default name and a prompt equal to that name, then
		/// opens the smart panel on it. On cancel, the change is rolled back, the tree is rebuilt
		/// and the previous selection is restored, or the parameters root if that item is gone.
		/// </summary>
		public void AddParameter()
		{
			ReportParameter parameter = new ReportParameter
			{
				Name = GetDefaultParameterName(Report),
			};
			parameter.Prompt = parameter.Name;

			var transaction = new ComponentUpdate(Report, ReportParametersDescriptor);
			var lastSelectedItem = SelectedItem == null ? null : SelectedItem.Tag;

			try
			{
				Report.ReportParameters.Add(parameter);
				// The subtree is rebuilt at once so the new node exists to be found and selected
				// before the panel opens.
				_parametersRoot.Children = CreateParametersSubtree(Report.ReportParameters);

				var parameterNode = BreadthFirstFind(_parametersRoot.Children, parameter);
				SelectedItem = parameterNode;

				// Report-changed handling is suppressed only while the panel is open.
				_reportDesigner.SupressReportChanged = true;
				OpenSmartPanel();
				_reportDesigner.SupressReportChanged = false;
			}
			finally
			{

				if (LastTransactionCommitted) //Ok or yes
					transaction.Commit();
				else //Cancel, no
				{
					transaction.Rollback();
					_parametersRoot.Children = CreateParametersSubtree(Report.ReportParameters);

					var oldParameterNode = BreadthFirstFind(Roots, lastSelectedItem) ?? _parametersRoot;
					SelectedItem = oldParameterNode;
				}
				// Disposing after Commit or Rollback closes the change scope.
				transaction.Dispose();
			}
		}

		/// <summary>
		/// Counts up from 1 until the formatted name is unused; if names for 1 and 2 exist, the
		/// name for 3 is returned.
		/// </summary>
		private static string GetDefaultParameterName(Report report)
		{
			int num = 0;
			string defaultName;
			do
			{
				num++;
				defaultName = String.Format(CommonResources.DefaultReportParameterName, num);
			} while (ParameterExists(report, defaultName));

			return defaultName;
		}

		private static bool ParameterExists(Report report, string name)
		{
			return report.ReportParameters.Cast<ReportParameter>()
			.Any(param => String.Equals(param.Name, name));
		}

		/// <summary>
		/// Use only in tests
		/// </summary>
		public void FOR_TESTS_ONLY_RemoveSelectedParameter()
		{
			// Throws when nothing, or something other than a parameter, is selected.
			if (_selectedItem == null || !(_selectedItem.Tag is ReportParameter))
				throw new InvalidOperationException("no parameter is selected");

			RemoveReportParameter();
		}

		private void RemoveReportParameter()
		{
			ReportParameter selectedParameter = SelectedItem.Tag as ReportParameter;

			if (selectedParameter == null)
				return;

			int indexOfselectedParameter = Report.ReportParameters.IndexOf(selectedParameter);

			if (indexOfselectedParameter == -1)
				return;

			using (new ComponentUpdate(Report, ReportParametersDescriptor))
			{
				Report.ReportParameters.RemoveAt(indexOfselectedParameter);
			}

			// Same neighbour rule as for stylesheets: the same index, the new last item, or the
			// root when the list is empty.
			int itemIndex = Math.Min(indexOfselectedParameter, Report.ReportParameters.Count - 1);
			var nodeToSelect = itemIndex == -1 ? _parametersRoot : FindElementByTag(Report.ReportParameters[itemIndex]);
			SelectedItem = nodeToSelect;
		}

		/// <summary>
		/// Every label match assigns the selection, so with duplicate labels the last one wins;
		/// with no match the selection is unchanged.
		/// </summary>
		private void SelectParameterItem(string selectedItemLabel)
		{
			var items = _parametersRoot.Children.ToArray();

			foreach (var item in items)
			{
				if (item.Label == selectedItemLabel)
					SelectedItem = item;
			}
		}


		/// <summary>
		/// Rebuilds the subtree from the new collection, then picks the selection. A smaller list
		/// or growth by more than one selects the root. Growth by one, or an equal non-zero count,
		/// selects the first new parameter by label, and keeps the current item if none differs. It
		/// assigns the field directly, so UpdateCommandsState is not called here.
		/// </summary>
		private void HandleReportParameters(ComponentChangedEventArgs e)
		{
			var newItems = e.NewValue as Collection<ReportParameter>;
			var oldItems = e.OldValue as Collection<ReportParameter>;
			_parametersRoot.Children = CreateParametersSubtree(newItems);

			if (oldItems != null && newItems != null && newItems.Count < oldItems.Count)
			{
				_selectedItem = _parametersRoot;
				RaiseSelectionChangedEvent();
			}
			else if (oldItems != null
				&& (newItems.Count > oldItems.Count || (newItems.Count > 0 && newItems.Count == oldItems.Count) ))
			{
				//according to how the behaviour is implemented in VS when report parameters are not empty,
				//the whole parameter list is set in one go, going through all the intermediate changes. The code below
				//only handles the first and last steps
				if (newItems.Count - oldItems.Count > 1)
				{
					_selectedItem = _parametersRoot;
					RaiseSelectionChangedEvent();
					return;
				}

				// For example, old [A, B] and new [A, B, C] give C; ReportParameterComparer
				// decides which parameters count as equal.
				var item = newItems.Except(oldItems, ReportParameterComparer.Instance)
					.FirstOrDefault();

				_selectedItem = item == null ? _selectedItem : _parametersRoot.Children.FirstOrDefault(x => x.Label == item.Name);
				RaiseSelectionChangedEvent();
			}
		}

		// internal for tests only
		internal IEnumerable<IExplorerItem> FOR_TESTS_ONLY_CreateParmetersSubtee() => CreateParametersSubtree();

		private IEnumerable<IExplorerItem> CreateParametersSubtree() => CreateParametersSubtree(Report.ReportParameters);

		/// <summary>
		/// Keeps collection order; each node is draggable, tagged with its parameter and labelled
		/// with its name.
		/// </summary>
		private IList<IExplorerItem> CreateParametersSubtree(Collection<ReportParameter> reportParameterCollection)
		{
			List<IExplorerItem> items = new List<IExplorerItem>(reportParameterCollection.Count);

			items.AddRange(reportParameterCollection.Cast<ReportParameter>().Select(parameter =>
				CreateDraggableTreeNode(parameter, parameter.Name, ParametersNodeImage)));

			return items;
		}

		#endregion

		#region Report slicers handling

		private void RefreshSlicersNode() => _slicersRoot.Children = CreateSlicersSubtree(Report.ReportSlicers);

		private IList<IExplorerItem> CreateSlicersSubtree() => CreateSlicersSubtree(Report.ReportSlicers);
		private IList<IExplorerItem> CreateSlicersSubtree(IEnumerable<ReportSlicer> slicers) => slicers.Select(CreateSlicerNode).ToList();

		private IExplorerItem CreateSlicerNode(ReportSlicer slicer) => CreateDraggableTreeNode(slicer, slicer.Name, SlicersNodeImage);

		/// <summary>
		/// Throws InvalidCastException if the report's designer is of another type.
		/// </summary>
		private GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner GetReportDesigner() => (GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner)DesignerHost.GetDesigner(Report);

		/// <summary>
		/// Adds a slicer through the designer's collection inside a transaction named by a fresh
		/// GUID. On cancel, the transaction is cancelled, the slicer subtree is rebuilt and the
		/// previous selection is restored, or the slicers root.
		/// </summary>
		private void AddSlicer()
		{
			var slicerCollection = GetReportDesigner().DesignerProperties.ReportSlicers;
			var service = ServiceProvider.GetService(typeof(CoreTransactionService)) as CoreTransactionService;
			var transaction = service.CreateTransaction(Guid.NewGuid().ToString());

			object lastSelectedItem = SelectedItem?.Tag;
			try
			{
				slicerCollection.AddWithNotify();
				_reportDesigner.SupressReportChanged = true;
				OpenSmartPanel();
				_reportDesigner.SupressReportChanged = false;
			}
			finally
			{
				if (LastTransactionCommitted) //Ok or yes
					transaction.Commit();
				else //Cancel, no
				{
					transaction.Cancel();
					RefreshSlicersNode();
					var oldParameterNode = BreadthFirstFind(Roots, lastSelectedItem) ?? _slicersRoot;
					SelectedItem = oldParameterNode;
				}
			}
		}

		/// <summary>
		/// Removes the slicer at the index it has in Report.ReportSlicers from the designer's
		/// collection, so both collections must share the same order. The selection then moves to
		/// the neighbour as for parameters.
		/// </summary>
		private void RemoveSlicer()
		{
			ReportSlicer selectedSlicer = SelectedItem.Tag as ReportSlicer;

			if (selectedSlicer == null)
				return;

			int indexOfSelectedSlicer = Report.ReportSlicers.IndexOf(selectedSlicer);
			var slicersCollection = GetReportDesigner().DesignerProperties.ReportSlicers;
			slicersCollection.RemoveWithNotify(slicersCollection[indexOfSelectedSlicer]);
			int itemIndex = Math.Min(indexOfSelectedSlicer, Report.ReportSlicers.Count - 1);
			var nodeToSelect = itemIndex == -1 ? _slicersRoot : FindElementByTag(Report.ReportSlicers[itemIndex]);
			SelectItem(nodeToSelect);

		}

		/// <summary>
		/// Event values must be object arrays, or the casts throw; non-slicer elements are dropped
		/// when the tree is built.
		/// </summary>
		private void HandleReportSlicersCollectionChanged(ComponentChangedEventArgs e)
		{
			var newItems = (object[])e.NewValue;
			var oldItems = (object[])e.OldValue;
			_slicersRoot.Children = CreateSlicersSubtree(newItems.OfType<ReportSlicer>());

			if (newItems.Length < oldItems.Length)
			{
				_selectedItem = _slicersRoot;
				RaiseSelectionChangedEvent();
			}
			else if (newItems.Length > oldItems.Length || (newItems.Length > 0 && newItems.Length == oldItems.Length))
			{
				// Growth by more than one selects the root rather than guessing which slicer is
				// new.
				if (newItems.Length - oldItems.Length > 1)
				{
					SelectItem(_slicersRoot);
					return;
				}

				// The first element in the new array but not in the old one; if none exists, the
				// selection becomes null.
				object slicer = newItems.Except(oldItems).FirstOrDefault();

				SelectItem(_slicersRoot.Children.FirstOrDefault(x => x.Tag == slicer));
			}
		}

		/// <summary>
		/// Rebuilds the slicer nodes and reselects the node whose Tag is the very object that
		/// changed, since == on objects compares references.
		/// </summary>
		private void HandleReportSlicerChanged(ComponentChangedEventArgs e)
		{
			RefreshSlicersNode();
			SelectItem(_slicersRoot.Children.FirstOrDefault(x => x.Tag == e.Component));
		}

		/// <summary>
		/// Unlike the direct field assignments above, also refreshes the command states before
		/// raising the selection event.
		/// </summary>
		private void SelectItem(IExplorerItem item)
		{
			_selectedItem = item;
			UpdateCommandsState();
			RaiseSelectionChangedEvent();
		}



		#endregion
	}
}
