/*
 * Runs JSON schema generation on the connection view model when the generate button is clicked. A
 * wait cursor shows during the call, and failures appear in an error message box instead of
 * propagating. The button's enabled state follows the view model's GenerateSchemaEnabled flag.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.NodeRepresentationModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using GrapeCity.BI.Data.DataProviders.Json;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal partial class JsonSchemaAutoEditor : ItemBasePage
	{
        private void OnGenerateClick(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                _viewModel.GenerateJsonSchema();
            }
            catch (JsonDataProviderException ex)
            {
                string msg;
                // Five known JSON provider error codes map to localized messages; any other code
                // falls back to the exception's own message.
                switch (ex.ErrorCode)
                {
                    case JsonDataProviderException.ErrorCodes.InvalidJsonData:
                        msg = CommonResources.InvalidJsonData;
                        break;
                    case JsonDataProviderException.ErrorCodes.InvalidJsonPath:
                        msg = CommonResources.InvalidJsonPath;
                        break;
                    case JsonDataProviderException.ErrorCodes.UnexpectedEndOfJsonPath:
                        msg = CommonResources.UnexpectedEndOfJsonPath;
                        break;
                    case JsonDataProviderException.ErrorCodes.UnexpectedSymbolInJsonPath:
                        msg = CommonResources.UnexpectedSymbolInJsonPath;
                        break;
                    case JsonDataProviderException.ErrorCodes.NoDataNoLocatedDataSource:
                        msg = CommonResources.NoDataNoLocateDataSource;
                        break;
                    default:
                        msg = ex.Message;
                        break;
                }
                // Passing this page as owner keeps the error box modal over it.
                MessageBox.Show(this, msg, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                // Any exception other than JsonDataProviderException is shown with its raw
                // message.
                MessageBox.Show(this, ex.Message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Running in finally puts the default cursor back after success and after either
                // catch.
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Reads the flag from the view model passed in, not from _viewModel.
        /// </summary>
        private void RefreshGenerateEnabled(JsonConnectionViewModel viewModel)
        {
            _generateButton.Enabled = viewModel.GenerateSchemaEnabled;
        }
    }
}
