/*
 * Shows one button that asks the shared view model to generate a JSON schema. The button's enabled
 * state follows GenerateSchemaEnabled. Failures during generation are shown in an error message
 * box rather than propagated: JsonDataProviderException codes map to localized messages, and any
 * other exception shows its own Message. A wait cursor is shown while generation runs and is
 * restored afterwards.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal class JsonSchemaAutoEditor : ItemBasePage
	{
		private readonly JsonConnectionViewModel _viewModel;
		private readonly ButtonEx _generateButton;

		public JsonSchemaAutoEditor(IServiceProvider serviceProvider, JsonConnectionViewModel viewModel)
			: base(serviceProvider)
		{
			_viewModel = viewModel;
			AutoSize = true;
			// Enabled starts from the model's current value, and the Listen call below keeps it in
			// step afterwards.
			_generateButton = new ButtonEx(ServiceProvider)
			{
				Text = DataSourceSmartPanel.GenerateNewSchema,
				AutoSize = true,
				Enabled = _viewModel.GenerateSchemaEnabled
			};
			_generateButton.Click += OnGenerateClick;
			_viewModel.Listen(x => x.GenerateSchemaEnabled, c => _generateButton.Enabled = c.GenerateSchemaEnabled);
			Controls.Add(_generateButton);
		}

		protected override void Dispose(bool disposing)
		{
			_generateButton.Click -= OnGenerateClick;
			base.Dispose(disposing);
		}

		private void OnGenerateClick(object sender, EventArgs e)
		{
			// The wait cursor is set inside the try so the finally block restores it on success
			// and on every caught error.
			try
			{
				Cursor = Cursors.WaitCursor;
				_viewModel.GenerateJsonSchema();
			}
			catch (JsonDataProviderException ex)
			{
				string msg;
				// Known error codes get localized text. Any other code falls back to the
				// exception's own message.
				switch (ex.ErrorCode)
				{
					case JsonDataProviderException.ErrorCodes.InvalidJson:
						msg = CommonResources.InvalidJsonData;
						break;
					case JsonDataProviderException.ErrorCodes.InvalidJsonPath:
						msg = CommonResources.InvalidJsonPath;
						break;
					case JsonDataProviderException.ErrorCodes.UnexpectedEndOfJson:
						msg = CommonResources.UnexpectedEndOfJsonPath;
						break;
					case JsonDataProviderException.ErrorCodes.UnexpectedSymbolInJsonPath:
						msg = CommonResources.UnexpectedSymbolInJsonPath;
						break;
					case JsonDataProviderException.ErrorCodes.NoDataNoLocateDataSource:
						msg = CommonResources.NoDataNoLocateDataSource;
						break;
					default:
						msg = ex.Message;
						break;
				}
				MessageBox.Show(this, msg, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception exp)
			{
				MessageBox.Show(this, exp.Message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}
	}
}
