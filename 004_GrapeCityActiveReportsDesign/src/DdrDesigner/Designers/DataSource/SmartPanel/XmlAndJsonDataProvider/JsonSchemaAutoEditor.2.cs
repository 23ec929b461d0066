/*
 * Shows one button that asks the JSON connection view model to generate a new schema, and keeps
 * the button's enabled state tied to the view model's GenerateSchemaEnabled flag. A click runs
 * generation under a wait cursor and turns any failure into an error message box. Known JSON
 * provider and JSON path error codes become localized text, and any other error shows the
 * exception's own message.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
    using GrapeCity.ActiveReports.Design.Resources.SmartPanels;

    internal class JsonSchemaAutoEditor : ItemBasePage
    {
        private readonly JsonConnectionViewModel _viewModel;
        private readonly ButtonEx _generateButton;

        public JsonSchemaAutoEditor(IServiceProvider serviceProvider, JsonConnectionViewModel viewModel)
            : base(serviceProvider, string.Empty)
        {
            _viewModel = viewModel;
            AutoSize = true;

            _generateButton = new ButtonEx(ServiceProvider, null) { Text = DataSource.GenerateNewSchema };
            _generateButton.AutoSize = true;
            // Takes the flag's current value now, and the listener below follows later changes.
            _generateButton.Enabled = _viewModel.GenerateSchemaEnabled;
            _generateButton.Click += OnGenerateClick;
            _viewModel.Listen(x => x.GenerateSchemaEnabled,
                x => _generateButton.Enabled = x.GenerateSchemaEnabled);
            Controls.Add(_generateButton);
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches the click handler so the disposed page stops reacting to the button.
            _generateButton.Click -= OnGenerateClick;
            base.Dispose(disposing);
        }

        private void OnGenerateClick(object sender, EventArgs args)
        {
            try
            {
                // The finally block restores the default cursor whether generation succeeds or
                // throws.
                Cursor = Cursors.WaitCursor;
                _viewModel.GenerateJsonSchema();
            }
            catch (JsonDataProviderException exception)
            {
                // EmptyJson and NodeDoesntExist get fixed localized texts, and InvalidPath is
                // refined from the inner JsonPathException. Any other code shows the provider's
                // own message.
                var message = exception.ErrorCode switch
                {
                    JsonDataProviderException.ErrorCodes.EmptyJson => Resources.CommonResources.InvalidJsonData,
                    JsonDataProviderException.ErrorCodes.InvalidPath
                        => GetErrorMessageForInvalidJsonPath(exception),
                    JsonDataProviderException.ErrorCodes.NodeDoesntExist
                        => Resources.CommonResources.NoDataNoLocateDataSource,
                    _ => exception.Message,
                };
                MessageBox.Show(this, message, Resources.CommonResources.ErrorCaption,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception exception)
            {
                // Any other failure, including ones that do not come from the JSON provider, shows
                // its raw message under the same caption.
                MessageBox.Show(this, exception.Message, Resources.CommonResources.ErrorCaption,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Refines an InvalidPath error by looking only at an inner JsonPathException, and any
        /// other inner exception yields the generic invalid-path text.
        /// </summary>
        private static string GetErrorMessageForInvalidJsonPath(JsonDataProviderException jsonException)
        {
            string defaultMessage = Resources.CommonResources.InvalidJsonPath;
            if (jsonException.InnerException is not JsonPathException jsonPathException)
            {
                return defaultMessage;
            }

            // Unexpected maps to the unexpected-end text, and UnexpectedSymbol tries to name the
            // offending character. Other codes use the generic text.
            return jsonPathException.ErrorCode switch
            {
                JsonPathException.ErrorCodes.Unexpected
                    => Resources.CommonResources.UnexpectedEndOfJsonPath,
                JsonPathException.ErrorCodes.UnexpectedSymbol
                    => GetErrorMessageForUnexpectedSymbolInJsonPath(jsonPathException, defaultMessage),
                _ => defaultMessage
            };
        }

        private static string GetErrorMessageForUnexpectedSymbolInJsonPath(
            JsonPathException exception, string defaultMessage)
        {
            // The null-conditional call with != true sends both a missing Data dictionary and a
            // missing Symbols key to the default message.
            if (exception.Data?.Contains("Symbols") != true)
            {
                return defaultMessage;
            }

            var symbols = exception.Data["Symbols"] as char[];
            // Only the first symbol is shown: for example, symbols {'$', ']'} format the message
            // with '$'. An empty array keeps the default text.
            if (symbols.Length != 0)
            {
                return string.Format(
                    Resources.CommonResources.UnexpectedSymbolInJsonPath, symbols[0]);
            }

            return defaultMessage;
        }
    }
}
