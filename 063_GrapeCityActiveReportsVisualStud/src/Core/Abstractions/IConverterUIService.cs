using System;
namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions
{
    /// <summary>
    /// This interface is used to show UI messages to a user.
    /// </summary>
    public interface IConverterUIService
    {
        /// <summary>
        /// Several overloads for error display; ShowConfirmation returns the user's choice.
        /// </summary>
        void ShowError(string message);
        void ShowError(Exception ex);
        void ShowError(Exception ex, string message);
        void ShowMessage(string message, string caption);
        bool ShowConfirmation(string message, string caption);
    }
}
