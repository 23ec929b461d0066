/*
 * Generates a JSON schema from the builder's current data and stores it on the builder as an
 * embedded schema. The source is the external file when the type is External and a file is set, or
 * the inline data when the type is Embedded; otherwise the schema is empty. The generate button is
 * enabled under the same conditions and re-evaluated whenever the page's active state changes.
 * Failures appear in an error box, with known data-provider error codes mapped to localized
 * messages.
 */
using GrapeCity.BI.Data.DataProviders.Json.Schema;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ControlLayouts;
using GrapeCity.BI.Data.DataProviders.Json;
using System.Text.Json;
using GrapeCity.ActiveReports.Import.Json.Schema;
using GrapeCity.ActiveReports.Resources;
using GrapeCity.ActiveReports.Design.Resources;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Schema;
using JsonDataProviderException = GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider.XmlAndJsonConnectionBuilder;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal partial class JsonSchemaAutoEditor : ItemBasePage
	{
		protected override void OnIsActiveChanged()
		{
			UpdateState();
		}

		private string GenerateJsonSchema(JsonConnectionBuilder connectionBuilder)
		{
			string schemaData = string.Empty;
			if (connectionBuilder.Type == SourceType.External && !string.IsNullOrEmpty(connectionBuilder.File))
			{
				// The file path is resolved through the resource locator instead of being opened
				// directly, and a null stream becomes an invalid-path error shown by
				// OnGenerateClick.
				Resource resource = _resourceLocator.GetResource(new ResourceInfo(connectionBuilder.File, ResourceType.DataEmbedded));
				if (resource.Value == null)
				{
					throw new JsonException(CommonResources.JsonDataPathInvalid);
				}
				using (System.IO.StreamReader sr = new System.IO.StreamReader(resource.Value))
				{
					schemaData = JsonSchemaGenerator.GenerateSchema(sr, Formatting.Indented);
				}
			}
			else
			{
				if (_connectionBuilder.Type == SourceType.Embedded && !string.IsNullOrWhiteSpace(connectionBuilder.Data))
				{
					schemaData = JsonSchemaGenerator.GenerateSchema(connectionBuilder.Data, Formatting.Indented);
				}
			}
			// Empty when neither branch applied, for example Embedded with whitespace-only data.
			return schemaData;
		}

		private void OnGenerateClick(object sender, EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				_connectionBuilder.SchemaData = GenerateJsonSchema(_connectionBuilder);

				// Reached only after generation succeeds, so a failed attempt leaves the previous
				// schema settings untouched.
				_connectionBuilder.SchemaType = JsonConnectionBuilder.SchemaTypes.Embedded;
				_connectionBuilder.SchemaHeaders = string.Empty;

				_finishGeneration();
			}
			catch (JsonDataProviderException exception)
			{
				string message;

				switch (exception.ErrorCode)
				{
					case JsonDataProviderException.ErrorCodes.InvalidJsonData:
						message = CommonResources.InvalidJsonData;
						break;
					case JsonDataProviderException.ErrorCodes.InvalidJsonPath:
						message = CommonResources.InvalidJsonPath;
						break;
					case JsonDataProviderException.ErrorCodes.UnexpectedEndOfJsonPath:
						message = CommonResources.UnexpectedEndOfJsonPath;
						break;
					case JsonDataProviderException.ErrorCodes.UnexpectedSymbolInJsonPath:
						message = CommonResources.UnexpectedSymbolInJsonPath;
						break;
					case JsonDataProviderException.ErrorCodes.NoDataNoLocateDataSource:
						message = CommonResources.NoDataNoLocateDataSource;
						break;
					default:
						// Codes not listed fall back to the exception's own message.
						message = exception.Message;
						break;
				}
				MessageBox.Show(this, message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Restored in finally so the wait cursor does not stay on after an error.
				Cursor = Cursors.Default;
			}
		}

		private bool GetEnableStateGenerateButton()
		{
			bool isEnabled = false;
			// For example, External with an empty File falls to the else branch and, not being
			// Embedded, stays disabled; an Expression source is always disabled.
			if (_connectionBuilder.Type == SourceType.External && !string.IsNullOrEmpty(_connectionBuilder.File))
			{
				// if user select file control enable only if file really exists
				isEnabled = _connectionBuilder.SchemaType == JsonConnectionBuilder.SchemaTypes.External || System.IO.File.Exists(_connectionBuilder.File);
			}
			else
			{
				if (_connectionBuilder.Type == SourceType.Embedded)
				{
					isEnabled = !string.IsNullOrWhiteSpace(_connectionBuilder.Data);
				}
			}
			return isEnabled;
		}

		public void UpdateState()
		{
			_generateButton.Enabled = GetEnableStateGenerateButton();
		}
	}
}
