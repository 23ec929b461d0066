/*
 * Hosts one button that asks the JSON connection view model to generate a schema, and keeps the
 * button enabled only while the model's GenerateSchemaEnabled is true. A click shows the wait
 * cursor, runs generation and turns any failure into an error box. JsonDataProviderException codes
 * map to localized text. For an invalid path, an inner JsonPathException can give a more exact
 * message about an unexpected end or the first unexpected symbol. Cases with no mapping fall back
 * to generic or raw text.
 */
using System;
using System.Windows.Forms;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	class JsonSchemaAutoEditor : ItemBasePage
	{
		private readonly JsonConnectionViewModel _viewModel;
		private readonly ButtonEx _generateButton;

		public JsonSchemaAutoEditor(IServiceProvider serviceProvider, JsonConnectionViewModel viewModel) : base(serviceProvider)
		{
			_viewModel = viewModel;
			AutoSize = true;

			_generateButton = new ButtonEx(ServiceProvider) { Text = Resources.SmartPanels.DataSource.GenerateNewSchema };
			_generateButton.AutoSize = true;
			_generateButton.Enabled = _viewModel.GenerateSchemaEnabled;
			_generateButton.Click += OnGenerateClick;
			// The line above sets the starting state, and this subscription updates the button
			// when the flag changes later.
			_viewModel.Listen(x => x.GenerateSchemaEnabled, x =>
			{
				_generateButton.Enabled = x.GenerateSchemaEnabled;
			});
			Controls.Add(_generateButton);
		}

		protected override void Dispose(bool disposing)
		{
			_generateButton.Click -= OnGenerateClick;
			base.Dispose(disposing);
		}

		private void OnGenerateClick(object sender, EventArgs args)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				_viewModel.GenerateJsonSchema();
			}
			catch (JsonDataProviderException e)
			{
				var message = GetErrorMessage(e);
				// Provider errors get a mapped message, while any other exception below shows its
				// own Message text.
				MessageBox.Show(this, message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception e)
			{
				MessageBox.Show(this, e.Message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Runs after success and after every caught error, so the wait cursor is reset
				// once the message box closes.
				Cursor = Cursors.Default;
			}
		}

		private static string GetErrorMessage(JsonDataProviderException e)
		{
			string message;
			switch (e.ErrorCode)
			{
				case JsonDataProviderException.ErrorCodes.JsonParseError:
					message = CommonResources.InvalidJsonData;
					break;
				case JsonDataProviderException.ErrorCodes.InvalidJsonPath:
					message = GetErrorMessageForInvalidJsonPath(e);
					break;
				case JsonDataProviderException.ErrorCodes.NoDataOnJsonPath:
					message = CommonResources.NoDataNoLocateDataSource;
					break;
				default:
					// Codes without a mapping show the exception's own text.
					message = e.Message;
					break;
			}
			return message;
		}

		private static string GetErrorMessageForInvalidJsonPath(JsonDataProviderException jsonException)
		{
			var defaultMessage = CommonResources.InvalidJsonPath;
			// Without an inner JsonPathException nothing more exact is known, so the generic
			// invalid-path text is used.
			if ((jsonException.InnerException as JsonPathException) is not { } exception)
			{
				return defaultMessage;
			}

			return exception.ErrorCode switch
			{
				JsonPathException.ErrorCodes.UnexpectedEndOfJsonPath => CommonResources.UnexpectedEndOfJsonPath,
				JsonPathException.ErrorCodes.UnexpectedSymbolInJsonPath => GetErrorMessageForUnexpectedSymbolInJsonPath(
					exception, defaultMessage),
				_ => defaultMessage
			};
		}

		private static string GetErrorMessageForUnexpectedSymbolInJsonPath(JsonPathException exception,
			string defaultMessage)
		{
			// A null Data dictionary or one without the Symbols key falls back to the generic
			// text.
			if (exception.Data?.Contains("Symbols") != true)
			{
				return defaultMessage;
			}

			// Only a non-empty char array counts, and only its first character is put into the
			// message, so Symbols = ['$', ']'] fills the format with '$'.
			if (exception.Data["Symbols"] is char[] {Length: > 0} symbols)
			{
				return string.Format(CommonResources.UnexpectedSymbolInJsonPath, symbols[0]);
			}

			return defaultMessage;
		}
	}
}
