/*
 * Offers a single button that builds a JSON schema from the builder's data and stores it as an
 * embedded schema. The button's enabled state is computed at construction, when the page's active
 * state changes and whenever UpdateState is called from outside. A click generates the schema,
 * switches SchemaType to Embedded, clears SchemaHeaders and then runs the finishGeneration
 * callback, while failures are shown in a message box.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.Json.Schema;
using System;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal class JsonSchemaAutoEditor : ItemBasePage
	{
		#region Fields

		private readonly JsonConnectionBuilder _connectionBuilder;
		/// <summary>
		/// Runs only after a successful generation; JsonSchemaEditorPage passes one that switches
		/// its pages to the Embedded option.
		/// </summary>
		private readonly Action _finishGeneration;

		private readonly ResourceLocator _resourceLocator;
		private readonly ButtonEx _generateButton;
		#endregion

		public JsonSchemaAutoEditor(IServiceProvider sp, JsonConnectionBuilder connectionBuilder, Action finishGeneration) : base(sp, string.Empty)
		{
			_connectionBuilder = connectionBuilder;
			_finishGeneration = finishGeneration;

			// Falling back to DefaultResourceLocator keeps _resourceLocator non-null when the
			// service provider offers none.
			_resourceLocator = ServiceProvider.GetService<ResourceLocator>() ?? new DefaultResourceLocator();
			AutoSize = true;
			_generateButton = new ButtonEx(ServiceProvider, null) { Text = DataSourceSmartPanel.GenerateNewSchema, AutoSize = true };
			_generateButton.Enabled = GetEnableStateGenerateButton();
			_generateButton.Click += OnGenerateClick;

			Controls.Add(_generateButton);
		}

		protected override void Dispose(bool disposing)
		{
			_generateButton.Click -= OnGenerateClick;
			base.Dispose(disposing);
		}

		protected override void OnIsActiveChanged()
		{
			UpdateState();
		}

		#region Methods

		/// <summary>
		/// An external source is read through the resource locator as a data file, while embedded
		/// data is parsed from the Data string. Any other combination, such as an external source
		/// with no file, returns an empty string.
		/// </summary>
		private string GenerateJsonSchema(JsonConnectionBuilder connectionBuilder)
		{
			var result = string.Empty;
			if (connectionBuilder.Type == JsonConnectionBuilder.SourceType.External && !string.IsNullOrEmpty(connectionBuilder.File))
			{
				var resource = _resourceLocator.GetResource(new ResourceInfo(connectionBuilder.File, ResourceType.DataFile));
				// A missing resource raises JsonException with the invalid-path message, which
				// OnGenerateClick reports through its general catch.
				if (resource.Value == null)
				{
					throw new JsonException(CommonResources.JsonDataPathInvalid);
				}

				using (var jsonReader = new StreamReader(resource.Value))
				{
					result = JsonSchemaGenerator.GenerateSchema(jsonReader, Formatting.Indented);
				}
			}
			else if (_connectionBuilder.Type == XmlAndJsonConnectionBuilder.SourceType.Embedded && !string.IsNullOrWhiteSpace(connectionBuilder.Data))
			{
				result = JsonSchemaGenerator.GenerateSchema(connectionBuilder.Data, Formatting.Indented);
			}

			return result;
		}

		/// <summary>
		/// The schema is generated before SchemaType and SchemaHeaders are touched and
		/// _finishGeneration runs last, so an exception from generation leaves all three unchanged
		/// and skips the callback.
		/// </summary>
		private void OnGenerateClick(object sender, EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				_connectionBuilder.SchemaData = GenerateJsonSchema(_connectionBuilder);
				_connectionBuilder.SchemaType = JsonConnectionBuilder.SchemaTypes.Embedded;
				_connectionBuilder.SchemaHeaders = string.Empty;
				_finishGeneration();
			}
			catch (JsonDataProviderException ex)
			{
				// Known provider error codes map to localized messages; any other code shows the
				// exception's own message.
				var errorMessage = string.Empty;
				switch (ex.ErrorCode)
				{
					case JsonDataProviderException.ErrorCodes.InvalidJson:
						errorMessage = CommonResources.InvalidJsonData;
						break;
					case JsonDataProviderException.ErrorCodes.InvalidJsonPath:
						errorMessage = CommonResources.InvalidJsonPath;
						break;
					case JsonDataProviderException.ErrorCodes.UnexpectedEndOfJson:
						errorMessage = CommonResources.UnexpectedEndOfJsonPath;
						break;
					case JsonDataProviderException.ErrorCodes.UnexpectedSymbolInJsonPath:
						errorMessage = CommonResources.UnexpectedSymbolInJsonPath;
						break;
					case JsonDataProviderException.ErrorCodes.NoDataNoLocateDataSource:
						errorMessage = CommonResources.NoDataNoLocateDataSource;
						break;
					default:
						errorMessage = ex.Message;
						break;
				}

				MessageBox.Show(this, errorMessage, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Restoring the cursor in finally keeps the wait cursor from sticking after an
				// error dialog.
				Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// For an external file the button is enabled in Auto schema mode, or otherwise only if the
		/// path exists on the local disk; for embedded data it needs non-blank text. Example:
		/// source External, SchemaType External, file "a.json" missing locally gives false.
		/// </summary>
		private bool GetEnableStateGenerateButton()
		{
			bool result = false;
			if (_connectionBuilder.Type == JsonConnectionBuilder.SourceType.External && !string.IsNullOrEmpty(_connectionBuilder.File))
			{
				result = _connectionBuilder.SchemaType == JsonConnectionBuilder.SchemaTypes.Auto || System.IO.File.Exists(_connectionBuilder.File);
			}
			else if (_connectionBuilder.Type == JsonConnectionBuilder.SourceType.Embedded)
			{
				result = !string.IsNullOrWhiteSpace(_connectionBuilder.Data);
			}

			return result;
		}

		public void UpdateState()
		{
			_generateButton.Enabled = GetEnableStateGenerateButton();
		}

		#endregion
	}
}
