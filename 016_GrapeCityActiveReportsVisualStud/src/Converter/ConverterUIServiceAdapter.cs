/*
 * Gives converter code the IConverterUIService calls for errors, messages and confirmations, and
 * forwards each one to the Windows Forms design-time IUIService passed in at construction.
 */
using System;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Adapter that wraps System.Windows.Forms.Design.IUIService
    /// to implement the Visual Studio-agnostic IConverterUIService interface.
    /// </summary>
    internal class ConverterUIServiceAdapter : IConverterUIService
    {
        private readonly IUIService _uiService;

        public ConverterUIServiceAdapter(IUIService uiService)
        {
            _uiService = uiService;
        }

        public void ShowError(string message)
        {
            _uiService.ShowError(message);
        }

        public void ShowError(Exception ex)
        {
            _uiService.ShowError(ex);
        }

        public void ShowError(Exception ex, string message)
        {
            // The message and the exception are wrapped into a new Exception whose InnerException
            // is ex, so the single-argument IUIService overload carries both the text and the
            // cause.
            _uiService.ShowError(new Exception(message, ex));
        }

        public void ShowMessage(string message, string caption)
        {
            _uiService.ShowMessage(message, caption);
        }

        public bool ShowConfirmation(string message, string caption)
        {
            var result = _uiService.ShowMessage(message, caption, System.Windows.Forms.MessageBoxButtons.OKCancel);
            // Only Cancel counts as refusal, so OK or any other DialogResult returns true.
            return result != System.Windows.Forms.DialogResult.Cancel;
        }
    }
}
