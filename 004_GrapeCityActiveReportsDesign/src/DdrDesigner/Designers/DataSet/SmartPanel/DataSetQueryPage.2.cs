/*
 * Edits the command text of a report dataset and keeps the rest of the report in step with it. The
 * text is held in one of two editors, _queryEditor or _commandTextEditor. GetCurrentCommandText
 * reads whichever one exists, and GetCurrentDataSetCopy wraps that text in a detached dataset
 * copy. The copy is what gets sent to the schema provider for validation, parameter discovery and
 * schema loading. The toolbar can open a JSON, XML, Excel or general query designer, chosen by the
 * data source's provider. Each designer writes its result back through a setCommandText callback
 * that marshals onto the UI thread. Validation refreshes the fields, parameters, nested datasets
 * and the schema cache, and it does nothing until InitializeInitialValues has set _initialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using DataSetExtensions = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel.DataSourceCommonExtensions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
	using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
	using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;

	internal sealed partial class DataSetQueryPage : DataSetBasePageWithSchemaUpdate
	{
		static DataSetQueryPage()
		{
			// The converter is static, so every instance of the page shares it for turning
			// command-text expressions into editor strings and back.
			ExpressionConverter = new StringExpressionInfoConverter();
			// The resource types are injected once per type here, before any instance reads
			// CommonResources or the Ddr resources.
			EmbeddedResourceManager.InjectTo(new[] { typeof(Resources.CommonResources), typeof(Resources.Ddr.Resources) });
		}

		public DataSetQueryPage(IServiceProvider serviceProvider, IDataSet dataSet, DataSource dataSource, Report report)
			: base(serviceProvider, dataSet, "Query_Panel")
		{
			// A null data source is rejected because provider lookup, credentials and schema calls
			// all dereference it.
			if (dataSource == null)
				throw new ArgumentNullException("dataSource");
			_dataSource = dataSource;
			_report = report;
			// The schema provider and the schema cache may each be null when the service provider
			// lacks them; later code checks for null before using either one.
			_schemaProvider = serviceProvider.GetService(typeof(SchemaProvider)) as SchemaProvider;
			_schemaCacheService = serviceProvider.GetService(typeof(SchemaCacheService)) as SchemaCacheService;
			_serviceProvider = serviceProvider;

			try
			{
				// The wait cursor covers the provider lookup and building the controls; the
				// finally block restores it even if initialization throws.
				Cursor.Current = Cursors.WaitCursor;

				// The editor type comes from the first registered provider whose invariant name
				// matches the data source's provider, ignoring case, so "sql" matches "SQL". With
				// no match, FirstOrDefault yields null and InitializeComponents receives null.
				var queryEditorType = SmartPanelDataProviderManager.Create(serviceProvider)
					.AvailableDataProviders
					.Where(e => string.Equals(dataSource.ConnectionProperties.DataProvider, e.InvariantName, StringComparison.InvariantCultureIgnoreCase))
					.Select(e => e.CommandTextEditorType)
					.FirstOrDefault();

				InitializeComponents(queryEditorType);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private DataSource DataSource => _dataSource;

		protected override void OnUpdateStopped()
		{
			// Both update callbacks do nothing until the toolbar exists and the control has a live
			// handle, so a notification that arrives before creation or after disposal cannot
			// touch the UI.
			if (_queryToolbar == null)
				return;
			if (!IsHandleCreated || IsDisposed)
				return;
			_queryToolbar.ShowWaitImage(false);
		}

		protected override void OnUpdateStarted()
		{
			if (_queryToolbar == null)
				return;
			if (!IsHandleCreated || IsDisposed)
				return;
			_queryToolbar.ShowWaitImage(true);
		}

		private string GetDesignerTooltip()
		{
			// The provider name is upper-cased before the switch, so "json" and "Json" both select
			// the JSON tip. Missing connection properties give an empty string, which falls
			// through to the general query designer tip.
			var provider = DataSetExtensions.GetConnectionProperties(_dataSource, ServiceProvider.GetService<ResourceLocator>())?.DataProvider.ToUpperInvariant() ?? string.Empty;
			switch (provider)
			{
				case "JSON":
					return CommonResources.TipEditWithJsonDesigner;
				case "XML":
					return CommonResources.TipEditWithXmlDesigner;
				case "EXCEL":
					return CommonResources.TipEditWithExcelDesigner;
				default:
					return CommonResources.TipEditWithQueryDesigner;
			}
		}

		private void InitializeInitialValues()
		{
			if (_queryEditor != null)
			{
				// _oldQueryText is set before the editor text is assigned. If the assignment
				// raises TextChanged, the old and new texts match and the Validate item stays
				// disabled.
				_oldQueryText = ExpressionConverter.ConvertTo(DataSet.Query.CommandText, typeof(string)) as string;
				_queryEditor.Text = _oldQueryText;
			}
			if (_queryToolbar != null)
			{
				_queryToolbar.ValidateItem.Enabled = false;
			}

			ResetCommandType();
			SetVqdDesignButtonVisibility();

			// ValidateQueryAndGetSchema returns at once until this flag is set, so validating
			// events raised while the page is being filled do no schema work.
			_initialized = true;
		}

		protected override void Dispose(bool disposing)
		{
			// Event handlers are detached only on explicit disposal, so the editors and toolbar no
			// longer call back into this page once it is disposed.
			if (disposing && _queryEditor != null)
			{
				_queryEditor.TextChanged -= _queryEditor_TextChanged;
				_queryEditor.Validating -= _queryEditor_Validating;
				_queryEditor.Validated -= _queryEditor_Validated;
			}
			if (disposing && _commandTextEditor != null)
			{
				_commandTextEditor.Validating -= _commandTextEditor_Validating;
				_commandTextEditor.Validated -= _commandTextEditor_Validated;
			}
			if (disposing && _queryToolbar != null)
			{
				_queryToolbar.ItemCommand -= _queryToolbar_ItemCommand;
				_queryToolbar.Validated -= _queryToolbar_Validated;
			}

			base.Dispose(disposing);
		}

		private void _commandTypeEditor_ValueChanged(object sender, EventArgs e)
		{
			SetVqdDesignButtonVisibility();
		}

		private void SetVqdDesignButtonVisibility()
		{
			var commandType = (QueryCommandType)_commandTypeEditor.ComponentProperty.GetValue();
			if (_queryToolbar != null)
			{
				// The Design button is shown only for the Text command type; StoredProcedure or
				// TableDirect hide it.
				_queryToolbar.DesignButtonVisible = commandType == QueryCommandType.Text;
			}
		}

		private void ResetCommandType()
		{
			var commandType = (QueryCommandType) _commandTypeEditor.ComponentProperty.GetValue();
			var ds = DataSource;
			var provider = ds.ConnectionProperties.DataProvider;
			// TableDirect is kept only when the provider string is exactly "OLEDB", compared
			// case-sensitively. For example, a "SQL" data source set to TableDirect is switched to
			// Text.
			if (commandType == QueryCommandType.TableDirect)
			{
				if (provider != "OLEDB")
				{
					commandType = QueryCommandType.Text;
					_commandTypeEditor.Value = commandType;
				}
			}

			// JSON and XML sources always end up with the Text command type, whatever was stored.
			if (provider == "JSON" || provider == "XML")
			{
				commandType = QueryCommandType.Text;
				_commandTypeEditor.Value = commandType;
			}
		}

		private void _queryToolbar_Validated(object sender, EventArgs e)
		{
			UpdateDataSetCommandTextFromUI();
		}

		private void _queryToolbar_ItemCommand(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
		{
			if (e.Item == _queryToolbar.DesignItem)
			{
				IDataSet dataSetBackup = null;
				// A backup copy is taken only when the schema cache already holds an entry for
				// this dataset, because it is needed only to evict that entry afterwards.
				if (_schemaCacheService?.GetSchema(DataSet) != null)
				{
					dataSetBackup = GetCurrentDataSetCopy();
				}
				var reportParameters = TypeDescriptor.GetProperties(_report)["ReportParameters"];
				// Opening the designer is wrapped in a ComponentUpdate on ReportParameters because
				// the designers can add report parameters.
				using (new ComponentUpdate(_report, reportParameters))
				{
					OpenQueryDesigner();
				}

				// If the command text differs from the backup, the cache entry keyed by the old
				// copy is removed, so the old query's schema is not reused.
				if (dataSetBackup != null && !String.Equals(dataSetBackup.Query.CommandText.ToString(), DataSet.Query.CommandText.ToString()))
				{
					if (_schemaCacheService?.GetSchema(dataSetBackup) != null)
					{
						_schemaCacheService.Remove(dataSetBackup);
					}
				}
			}
			else if (e.Item == _queryToolbar.BuildExpressionItem)
			{
				ShowExpressionBuilderDialog();
			}
			else if (e.Item == _queryToolbar.ValidateItem)
			{
				ValidateQueryAndGetSchema();
			}
		}

		private void OpenQueryDesigner()
		{
			var con = DataSetExtensions.GetConnectionProperties(DataSource, ServiceProvider.GetService<ResourceLocator>());
			// Despite its name, connectionString holds the provider name. XML and Excel go to
			// their own editors, JSON to the JSON designer, and every other provider to the
			// general query designer.
			var connectionString = con?.DataProvider ?? "";
			if (connectionString == "XML")
			{
				OpenXmlQueryDesigner();
				return;
			}
			if (connectionString == "EXCEL")
			{
				OpenExcelQueryEditor();
				return;
			}

			// Message boxes are owned by the active form when there is one, otherwise by this
			// page.
			var owner = (Control)Form.ActiveForm ?? this;
			try
			{
				var dataSet = GetCurrentDataSetCopy();
				// The callback can run on another thread, so the whole update is marshaled through
				// Invoke. It acts only when the string form of the command text changes. A
				// non-empty result is validated before being written to the dataset.
				Action<string> setCommandText = newCommandText =>
				{
					Invoke((MethodInvoker)(() =>
					{
						var commandText = ExpressionConverter.ConvertFrom(newCommandText) as ExpressionInfo ??
						                  ExpressionInfo.FromString(newCommandText);
						if (!string.Equals(dataSet.Query.CommandText.ToString(), commandText.ToString()))
						{
							dataSet.Query.CommandText = commandText;
							_setCommandText(newCommandText, dataSet.Query.QueryParameters.Cast<QueryParameter>().ToList());
							if (!string.IsNullOrEmpty(newCommandText))
							{
								ValidateQueryAndGetSchema();
							}
							UpdateDataSetCommandTextFromUI();
						}
					}));
				};

				var credentials = DataSource.GetCredentials(ServiceProvider, this);
				if (connectionString == "JSON")
				{
					OpenJsonQueryDesigner(dataSet, credentials, setCommandText);
					return;
				}

				OpenDefaultQueryDesigner(dataSet, credentials, setCommandText, owner);
			}
			catch (Exception ex)
			{
				MessageBox.Show(owner, ex.Message);
			}
		}

		private void OpenJsonQueryDesigner(IDataSet dataSet, Credentials credentials, Action<string> setCommandText)
		{
			// An expression-based command text is evaluated first, so the JSON designer receives a
			// concrete path rather than expression source.
			Query query = dataSet.Query;

			if (query != null && !query.CommandText.IsConstant && query.CommandText.IsExpression)
				query = EvaluateQuery(query);

			var queryEditorDialog = new JsonQueryDesignerForm(
				() => _schemaProvider.GetSchema(DataSource, new Query() { CommandText = (ExpressionInfo)"$" }, credentials), true)
			{
				Text = Resources.Ddr.Resources.QueryDesignerTitleJson,
				Query = (string)query.CommandText
			};

			queryEditorDialog.StartPosition = FormStartPosition.CenterParent;
			var uisvc = ServiceProvider.GetService<IUIService>();
			// Without an IUIService no dialog is shown and the command text is left unchanged.
			if (uisvc == null)
				return;
			var dialogResult = uisvc.ShowDialog(queryEditorDialog);
			if (dialogResult == DialogResult.OK)
			{
				if (!queryEditorDialog.MultiQueriesEnabled)
				{
					setCommandText(queryEditorDialog.Query);
					return;
				}

				// In multi-query mode the first query becomes this dataset's command text. Each
				// further query is passed to the DataSetTree service to add as a separate dataset
				// on the same source.
				string query1 = queryEditorDialog.Queries.FirstOrDefault();
				setCommandText(query1);

				var dataSetTree = _serviceProvider.GetService(typeof(DataWizardService)) as DataSetTree;
				if (queryEditorDialog.Queries.Any() && dataSetTree != null)
				{
					foreach (var q in queryEditorDialog.Queries.Skip(1))
						dataSetTree.AddDataSetWithNested(DataSource, q, credentials);
				}
			}
		}

		private void TurnWaitStateOn()
		{
			// The Design button is hidden while waiting, so the designer cannot be opened a second
			// time during the schema check.
			Cursor = Cursors.WaitCursor;
			_queryToolbar.ShowWaitImage(true);
			_queryToolbar.DesignButtonVisible = false;
		}

		private void TurnWaitStateOff()
		{
			_queryToolbar.ShowWaitImage(false);
			_queryToolbar.DesignButtonVisible = true;
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// async void: exceptions after the await are not caught by the caller's try/catch, so they
		/// are caught here. The schema check runs on a worker thread while the toolbar shows the
		/// wait state.
		/// </summary>
		private async void OpenDefaultQueryDesigner(IDataSet dataSet, Credentials credentials, Action<string> setCommandText, Control owner)
		{
			// The builder receives the data source, credentials and the schema provider; its
			// ObtainSchema is run once as a connectivity check before the dialog opens.
			var queryDesignerHostBuilder = new QueryDesignerHostBuilder(DataSource, credentials, ServiceProvider, null, ServiceProvider.GetService<SchemaProvider>());

			TurnWaitStateOn();
			try
			{
				// A non-null validator result is an error message. Then the wait state is cleared,
				// the message is shown and no designer is opened.
				var error = await Task.Run(() =>
				{
					DataSchema schema;
					return GetSchemaValidator.Validate(queryDesignerHostBuilder.ObtainSchema, out schema);
				});
				TurnWaitStateOff();

				if (error != null)
				{
					MessageBox.Show(owner, error, Resources.Ddr.Resources.InternalError, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				_queryHost = (IQueryDesignerHostInternal) queryDesignerHostBuilder.Build();

				var queryDialog = new QueryDesignerDialog(_queryHost)
				{
					Query = ExpressionConverter.ConvertTo(GetCurrentCommandText(), typeof(string)) as string ?? string.Empty,
					Parameters = dataSet.Query.QueryParameters.ConvertToParametersInfo()
				};

				if (queryDialog.ShowDialog(owner, true) == DialogResult.OK)
				{
					var paramUpdater = new ParameterEnsurer(_report, AddParameterToReportMethod);
					var parametersToAdd = new List<QueryParameterInfo>(queryDialog.Parameters?.Length ?? 0);
					//add parameters
					if ((queryDialog.Parameters != null) && queryDialog.Parameters.Any())
					{
						foreach (var parameter in queryDialog.Parameters)
						{
							// Only parameters whose names are absent from the report are passed
							// on, matched case-insensitively. For example, with report parameter
							// "City" and dialog parameters "city" and "Year", only "Year" is
							// handed to EnsureParameters.
							var foundparameters =
								_report.ReportParameters.Where(
									p => p.Name.Equals(parameter.Name, StringComparison.OrdinalIgnoreCase));
							if (!foundparameters.Any())
							{
								parametersToAdd.Add(parameter);
							}
						}
					}
					paramUpdater.EnsureParameters(parametersToAdd, dataSet, _queryHost.Dialect);

					// The query text is applied after the parameters are ensured, so validation
					// triggered by the callback sees the new report parameters.
					setCommandText(queryDialog.Query);
				}
			}
			catch (Exception ex)
			{
				// The wait state is cleared here as well because an exception can occur before the
				// normal TurnWaitStateOff call.
				TurnWaitStateOff();
				MessageBox.Show(owner, ex.Message);
			}
		}

		/// <summary>
		/// With a null query or no IExpressionEvaluatorService, the query is returned unchanged, so
		/// callers may still receive an unevaluated expression.
		/// </summary>
		private Query EvaluateQuery(Query query)
		{
			if (query == null)
				return query;

			var valueService = _serviceProvider.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
			if (valueService == null)
				return query;

			var exprService = new ExpressionEvaluatorAdapter(valueService);
			return exprService.EvaluateQuery(query);
		}

		private string GetXmlQueryCommandText(Query query, DataSchema schema)
		{
			if(query == null || schema == null)
				return string.Empty;

			if (schema.Tables != null)
			{
				// For an empty command text, the name of the schema's first table is used as the
				// default. With tables "Orders" and "Items", the result is "Orders".
				var p = schema.Tables.Any() ? schema.Tables.First().Name?.Name : null;
				if (query.CommandText.IsEmptyString && p != null)
					return p;
			}

			if (!query.CommandText.IsConstant && query.CommandText.IsExpression)
				return (string) EvaluateQuery(query)?.CommandText;

			return (string) query.CommandText;
		}

		private void OpenXmlQueryDesigner()
		{
			var dataSet = GetCurrentDataSetCopy();
			var setCommandText = new Action<string>(newCommandText =>
			{
				Invoke((MethodInvoker)(() =>
				{
					var commandText = ExpressionConverter.ConvertFrom(newCommandText) as ExpressionInfo ??
					                  ExpressionInfo.FromString(newCommandText);
					// Unlike the general designer callback, this compares ExpressionInfo values
					// with != rather than their strings, and it does not validate inside the
					// callback; the caller validates after the dialog closes.
					if (dataSet.Query.CommandText != commandText)
					{
						dataSet.Query.CommandText = commandText;
						_setCommandText(newCommandText, dataSet.Query.QueryParameters.ToList());
						UpdateDataSetCommandTextFromUI();
					}
				}));
			});

			DataSchema schema;
			try
			{
				// The schema is loaded before the dialog opens because XmlQueryDesignerForm is
				// built from it. Parse errors, network errors and I/O errors each get their own
				// warning, and any other failure shows its message.
				schema = _schemaProvider.GetSchema(DataSource, DataSource.GetCredentials(ServiceProvider, this));
			}
			catch (System.Xml.XmlException)
			{
				ArMessageBox.Show(this, 
					string.Format(CommonResources.InvalidXmlAction, DataSource.Name), 
					string.Format(CommonResources.InvalidXmlReason, DataSource.Name), 
					CommonResources.QueryBuilder, MessageBoxIcon.Warning);
				return;
			}
			catch (System.Net.WebException)
			{
				ArMessageBox.Show(this, 
					string.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name), 
					string.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name), 
					CommonResources.QueryBuilder, MessageBoxIcon.Warning);
				return;
			}
			catch (System.IO.IOException)
			{
				ArMessageBox.Show(this, 
					string.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name), 
					string.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name), 
					CommonResources.QueryBuilder, MessageBoxIcon.Warning);
				return;
			}
			catch (Exception e)
			{
				ArMessageBox.Show(this, e.Message, CommonResources.ErrorCaption, CommonResources.ErrorCaption, MessageBoxIcon.Error);
				return;
			}

			var xmlCommandText = GetXmlQueryCommandText(dataSet.Query, schema);

			var xmlDesignerDialog = new XmlQueryDesignerForm(schema)
			{
				Text = Resources.Ddr.Resources.QueryDesignerTitleXml,
				Query = xmlCommandText,
				StartPosition = FormStartPosition.CenterParent
			};

			// The result is applied and then validated only when the dialog is confirmed;
			// cancelling leaves the dataset untouched.
			if (ShowDialog(xmlDesignerDialog) == DialogResult.OK)
			{
				setCommandText(xmlDesignerDialog.Query);
				ValidateQueryAndGetSchema();
			}
		}

		private void OpenExcelQueryEditor()
		{
			var dataSet = GetCurrentDataSetCopy();
			var setCommandText = new Action<string>(newCommandText =>
			{
				Invoke((MethodInvoker)(() =>
				{
					var commandText = ExpressionConverter.ConvertFrom(newCommandText) as ExpressionInfo ??
					                  ExpressionInfo.FromString(newCommandText);
					if (dataSet.Query.CommandText != commandText)
					{
						dataSet.Query.CommandText = commandText;
						_setCommandText(newCommandText, dataSet.Query.QueryParameters.ToList());
						UpdateDataSetCommandTextFromUI();
					}
				}));
			});

			DataSchema schema;
			try
			{
				schema = _schemaProvider.GetSchema(DataSource, DataSource.GetCredentials(ServiceProvider, this));
			}
			catch (System.Net.WebException)
			{
				ArMessageBox.Show(this, 
					string.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name), 
					string.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name), 
					CommonResources.QueryBuilder, MessageBoxIcon.Warning);
				return;
			}
			catch (System.IO.IOException)
			{
				ArMessageBox.Show(this, 
					string.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name), 
					string.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name), 
					CommonResources.QueryBuilder, MessageBoxIcon.Warning);
				return;
			}
			catch (Exception e)
			{
				ArMessageBox.Show(this, e.Message, CommonResources.ErrorCaption, CommonResources.ErrorCaption, MessageBoxIcon.Error);
				return;
			}

			var query = dataSet.Query;
			// As in the JSON path, an expression command text is evaluated before it is passed to
			// the Excel designer.
			if (query != null && !query.CommandText.IsConstant && query.CommandText.IsExpression)
				query = EvaluateQuery(query);

			var excelDesignerDialog = new ExcelQueryDesignerForm(schema, _serviceProvider, (string)query.CommandText)
			{
				Text = CommonResources.QueryDesignerTextExcel,
				StartPosition = FormStartPosition.CenterParent
			};

			if (ShowDialog(excelDesignerDialog) == DialogResult.OK)
			{
				setCommandText(excelDesignerDialog.Query);
				ValidateQueryAndGetSchema();
			}
		}

		private void AddParameterToReportMethod(Report report, ReportParameter parameter)
		{
			// Calls from a non-UI thread are re-posted with BeginInvoke and return at once, so the
			// parameter is added later on the UI thread.
			if (InvokeRequired)
			{
				BeginInvoke(new Action(() => { AddParameterToReportMethod(report, parameter); }));
				return;
			}

			// The ComponentUpdate on ReportParameters brackets the addition, so the change is
			// raised as an update of that property.
			using (new ComponentUpdate(report, TypeDescriptor.GetProperties(report)["ReportParameters"]))
			{
				report.ReportParameters.Add(parameter);
			}
		}

		private DialogResult ShowDialog(Form form)
		{
			var uisvc = ServiceProvider.GetService(typeof(IUIService)) as IUIService;

			// Dialogs go through IUIService when it is available; otherwise they are shown modally
			// with this page as owner.
			if (uisvc == null)
				return form.ShowDialog(this);
			return uisvc.ShowDialog(form);
		}

		private void ShowExpressionBuilderDialog()
		{
			var designerHost = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			// Without an IDesignerHost the expression builder cannot be created, so the command
			// silently does nothing.
			if (designerHost == null)
				return;
			var dlg = new ExpressionForm(designerHost);

			dlg.Expression = (string)GetCurrentCommandText();
			dlg.StartPosition = FormStartPosition.CenterParent;
			if (ShowDialog(dlg) != DialogResult.OK)
				return;

			// The edited expression goes to whichever editor exists. Only the query-editor path
			// triggers validation, and only for non-empty text.
			if (_queryEditor != null)
			{
				_queryEditor.Text = dlg.Expression;
			}
			else
				_commandTextEditor.ValueAsExpression = (ExpressionInfo)dlg.Expression;

			if (_queryEditor != null && !string.IsNullOrEmpty(_queryEditor.Text))
			{
				ValidateQueryAndGetSchema();
			}

			UpdateDataSetCommandTextFromUI();
		}

		private void _queryEditor_Validating(object sender, CancelEventArgs e)
		{
			// Empty text skips validation, so the user can clear the editor and move focus away.
			if (string.IsNullOrEmpty(_queryEditor.Text))
				return;
			try
			{
				var ok = ValidateQueryAndGetSchema();
				var parent = FindForm();
				var activeControl = parent != null ? parent.ActiveControl : null;
				var currentButton = activeControl as Button;
				if (currentButton != null)
				{
					if (currentButton.DialogResult == DialogResult.Cancel)
						return;
				}
				// ValidateQueryAndGetSchema returns true only when the provider is unavailable. In
				// that case the editor keeps focus; a query that fails validation still lets focus
				// leave and only shows a warning.
				e.Cancel = ok;
			}
			catch (Exception ex)
			{
				var msg = new ArMessageBox(ex.Message, CommonResources.ErrorValidateQuery,
					CommonResources.ValidateQueryErrorTitle, MessageBoxIcon.Error);
				ShowDialog(msg);
				// The cursor is reset here because an exception can leave the wait cursor set by
				// validation.
				Cursor = Cursors.Default;
			}
		}

		private void _queryEditor_Validated(object sender, EventArgs e)
		{
			UpdateDataSetCommandTextFromUI();
		}

		private void _queryEditor_TextChanged(object sender, EventArgs e)
		{
			_queryEditor.BackColor = ControlRendering.Colors.Content;
			if (_queryToolbar != null)
			{
				var queryText = _queryEditor.Text;
				// Validate is enabled only for non-empty text that differs from the previous text.
				// Typing "SELECT 2" over "SELECT 1" enables it; clearing the editor disables it.
				_queryToolbar.ValidateItem.Enabled = !string.IsNullOrEmpty(queryText) && _oldQueryText != queryText;
				// The comparison is always against the previous keystroke's text, not the stored
				// query, so undoing a change still leaves Validate enabled.
				_oldQueryText = queryText;
			}
		}

		private void _queryEditor_KeyDown(object sender, KeyEventArgs e)
		{
			// Handle the ctrl-A (Select All) key
			if (e.Control)
			{
				if (e.KeyCode == Keys.A)
				{
					_queryEditor.SelectAll();
				}
			}
		}

		private void _commandTextEditor_Validating(object sender, CancelEventArgs e)
		{
			var ok = ValidateQueryAndGetSchema();
			var currentButton = FindForm()?.ActiveControl as Button;

			// This mirrors the query-editor rule: focus is held on a true result unless the user
			// is pressing a Cancel button.
			if (currentButton == null || currentButton.DialogResult != DialogResult.Cancel)
			{
				e.Cancel = ok;
			}
		}

		private void _commandTextEditor_Validated(object sender, EventArgs e)
		{
			UpdateDataSetCommandTextFromUI();
		}

		private bool ValidateQueryAndGetSchema()
		{
			// Returning false before initialization means no message is set and focus is never
			// held.
			if (!_initialized)
				return false;

			var kind = MessageKind.None;
			string message = string.Empty;

			// A missing schema provider or an unsupported provider is reported as an error on the
			// active editor and returns true, with no query sent.
			if (_schemaProvider == null || !DataSourceExtensions.IsSupportedDataProvider(DataSource, ServiceProvider))
			{
				kind = MessageKind.Error;
				message = Resources.DataSetSmartPanel.DataProvider_not_available;
			}

			UserMessage userMessage;
			if (_queryEditor != null)
			{
				userMessage = new UserMessage(kind, message, _queryEditor);
			}
			else
			{
				userMessage = new UserMessage(kind, message, _commandTextEditor);
			}

			if (IsHandleCreated && !IsDisposed)
				Invoke((MethodInvoker)(() => UserMessageProvider.SetMessage(userMessage)));

			if (kind != MessageKind.None)
				return true;

			if (_queryToolbar != null)
			{
				// The Validate item's enabled state acts as a dirty flag. It is cleared here, and
				// if it was already off, the same text was validated before, so the method stops.
				var wasEnabled = _queryToolbar.ValidateItem.Enabled;
				_queryToolbar.ValidateItem.Enabled = false;
				if (wasEnabled == false)
					return false;
			}

			Cursor = Cursors.WaitCursor;

			var credentials = DataSource.GetCredentials(ServiceProvider, this);
			// Parameters are discovered from a fresh copy holding the current editor text and are
			// merged into the parameters page before the query runs.
			var parameters = _schemaProvider.GetParameters(DataSource, GetCurrentDataSetCopy(), credentials);
			
			if (ParametersPage != null)
				ParametersPage.AddDataParameters(parameters);

			Cursor = Cursors.Default;

			// The WaitForm callback performs the validation and the schema work. Every UI change
			// inside it is marshaled through Invoke, and the modal ShowDialog blocks until the
			// callback finishes.
			using (var waitForm = new WaitForm(() => 
			{
				Invoke((MethodInvoker) (() =>
				{
					Cursor = Cursors.WaitCursor;
					if (_queryToolbar != null)
						_queryToolbar.DesignItem.Visible = false;
				}));
				var queryValidation = _schemaProvider.ValidateQuery(DataSource, GetCurrentDataSetCopy(), credentials);
				Invoke((MethodInvoker)(() => HandleQueryValidationResults(queryValidation)));

				JsonSchema schema = null;
				// Fields and nested datasets are rebuilt only for a Valid result. Otherwise the
				// schema stays null and the Design item is shown or hidden by IsVqdSupported with
				// that null schema.
				if (queryValidation.Result == QueryValidationResult.Valid)
				{
					var toUpdate = GetCurrentDataSetCopy();
					schema = PerformQueryUpdate(toUpdate, credentials);
				}

				Invoke((MethodInvoker)(() =>
				{
					Cursor = Cursors.Default;
					if (_queryToolbar != null)
						_queryToolbar.DesignItem.Visible = DataSource.IsVqdSupported(ServiceProvider, this, schema);
				}));
			}))
			{
				waitForm.SetVisibleIcon(false);
				waitForm.ShowDialog(this);
			}
			// After a full validation pass the result is always false, so a query that reached the
			// provider never blocks focus.
			return false;
		}

		private void RemoveNestedDataSets(IDataSet dataSetForEdit)
		{
			// The nested datasets are materialized with ToList before removal, so the DataSets
			// collection is not changed while it is being enumerated.
			var toRemove = DataSetUtils.GetNestedDataSets(dataSetForEdit, this._report?.DataSets).ToList();

			foreach (var dataSet in toRemove)
			{
				_report.DataSets.Remove(dataSet);
			}
		}

		/// <summary>
		/// Runs on the WaitForm worker thread; report and tree changes are invoked on the UI thread.
		/// Old child datasets are removed first so that CreateChildDataSets can recreate them from
		/// the new schema without duplicates. The schema cache is keyed by the dataset copy; a miss
		/// fetches from the provider and stores the result.
		/// </summary>
		private JsonSchema PerformQueryUpdate(IDataSet dataSetForEdit, Credentials credentials)
		{
			// remove any existing children datasets
			Invoke((MethodInvoker) (() => RemoveNestedDataSets(dataSetForEdit)));

			// The cache is looked up by the detached copy. On a miss the provider is queried and
			// its result stored, even when that result is null.
			var schema = _schemaCacheService?.GetSchema(dataSetForEdit);
			if (schema == null)
			{
				schema = _schemaProvider.GetSchema(DataSource, dataSetForEdit, credentials);
				_schemaCacheService?.SetSchema(dataSetForEdit, schema);
			}

			// A null schema gives an empty field list, so the page still keeps the fields handled
			// below.
			IEnumerable<ISchemaField> fields = schema == null ? Enumerable.Empty<ISchemaField>() : schema.Fields;
			var dbFields = DataSetUtils.GetFieldsFromSchema(fields);

			// Fields with no DataField are taken from the live dataset and kept alongside the
			// schema fields, so a schema refresh does not drop them.
			foreach (var field in DataSet.Fields.Where(f => string.IsNullOrEmpty(f.DataField)))
			{
				dbFields.Add(field);
			}

			if (FieldsPage != null)
			{
				Invoke((MethodInvoker) (() =>
				{
					FieldsPage.LoadFields(dbFields);
				}));
			}

			var dataSetTree = _serviceProvider.GetService(typeof(DataWizardService)) as DataSetTree;

			//update property repository
			Invoke((MethodInvoker) (() =>
			{
				// The nested datasets are recreated and the data-source tree is rebuilt inside one
				// ComponentUpdate on DataSets, so the change is raised as an update of that
				// property.
				var property = TypeDescriptor.GetProperties(_report)["DataSets"];
				using (new ComponentUpdate(_report, property))
				{
					// Child data sets are built only when the provider returned a schema.
					if (schema != null)
						DataSetUtils.CreateChildDataSets(_report.DataSets, dataSetForEdit, schema.Fields, dbFields);
					dataSetTree?.RebuildDataSourcesSubtree();
				}
			}));

			return schema;
		}

		private void HandleQueryValidationResults(QueryValidationNotice queryValidation)
		{
			var kind = MessageKind.None;
			var message = string.Empty;

			// Invalid and NotSupported results both become warnings carrying the provider's
			// message. Valid and NoDataSourceConnection both clear the message.
			if (queryValidation.Result == QueryValidationResult.Invalid)
			{
				kind = MessageKind.Warning;
				message = queryValidation.Message;
			}
			else if (queryValidation.Result == QueryValidationResult.NotSupported)
			{
				kind = MessageKind.Warning;
				message = queryValidation.Message;
			}
			else if (queryValidation.Result == QueryValidationResult.NoDataSourceConnection)
			{
				kind = MessageKind.None;
				message = string.Empty;
			}

			UserMessage userMessage;
			if (_queryEditor != null)
			{
				userMessage = new UserMessage(kind, message, _queryEditor);
			}
			else
			{
				userMessage = new UserMessage(kind, message, _commandTextEditor);
			}

			// Messages are posted only while this page is active, so a validation that finishes
			// after the user switches pages does not overwrite another page's message.
			if (IsHandleCreated && !IsDisposed && IsActive)
			{
				Invoke((MethodInvoker)(() => { UserMessageProvider.SetMessage(userMessage); }));
				if (UserMessageProvider is SmartPanelControl spc)
				{
					// The smart panel toolbar is told whether a message is currently shown.
					spc.UpdateToolbarState(userMessage.Kind != MessageKind.None);
				}
			}
		}

		private ExpressionInfo GetCurrentCommandText()
		{
			// The query editor's plain text is parsed through the shared converter. The
			// command-text editor already holds an ExpressionInfo.
			return _queryEditor == null ?
				_commandTextEditor.ValueAsExpression :
				ExpressionConverter.ConvertFrom(_queryEditor.Text) as ExpressionInfo;
		}

		private void UpdateDataSetCommandTextFromUI()
		{
			// The value is written through ComponentProperty rather than by assigning
			// DataSet.Query directly; the property is named by CommandTextPropertyName.
			ComponentProperty.Create(this.DataSet, CommandTextPropertyName).SetValue(GetCurrentCommandText());
		}

		private IDataSet GetCurrentDataSetCopy()
		{
			// The copy combines the unsaved editor text with the stored command type, data source
			// name and timeout. Fields are not copied, and the same QueryParameter instances are
			// added rather than clones.
			var query = new Query()
			{
				CommandText = GetCurrentCommandText(),
				CommandType = this.DataSet.Query.CommandType,
				DataSourceName = this.DataSet.Query.DataSourceName,
				Timeout = this.DataSet.Query.Timeout,
			};

			foreach (var p in DataSet.Query.QueryParameters.Cast<QueryParameter>())
			{
				query.QueryParameters.Add(p);
			}

			// Only the query and the collation and sensitivity settings are carried over, so two
			// copies made from the same editor state describe the same query for cache and
			// provider calls.
			var dataSource = new DataSet()
			{
				Name = DataSet.Name,
				CaseSensitivity = this.DataSet.CaseSensitivity,
				Collation = this.DataSet.Collation,
				AccentSensitivity = this.DataSet.AccentSensitivity,
				KanatypeSensitivity = this.DataSet.KanatypeSensitivity,
				WidthSensitivity = this.DataSet.WidthSensitivity,
				Query = query,
			};

			return dataSource;
		}

		protected string EvaluateExpressionAsString(ExpressionInfo expression)
		{
			var valueService = _serviceProvider.GetService<IExpressionEvaluatorService>();
			// Without an evaluator service the result is an empty string rather than the
			// expression source.
			if (valueService == null)
				return "";

			return Convert.ToString(valueService.Evaluate(expression));
		}

		public override Guid UserContext => SmartPanelContexts.DatasetSPQueryContext;

		private void SetQueryEditorText(string text, ICollection<QueryParameter> qParams)
		{
			Invoke((MethodInvoker)(() =>
			{
				// Query parameters are reloaded into the parameters page before the text is set,
				// in one UI-thread call.
				if (ParametersPage != null)
					ParametersPage.LoadQueryParameters(qParams);
				_queryEditor.Text = text;
			}));
		}

		private void SetCommandTextEditorValue(string text, ICollection<QueryParameter> qParams)
		{
			Invoke((MethodInvoker)(() =>
			{
				// This variant ignores the parameter list and writes a null text as an empty
				// string.
				_commandTextEditor.Value = text ?? string.Empty;
			}));
		}
	}
}
