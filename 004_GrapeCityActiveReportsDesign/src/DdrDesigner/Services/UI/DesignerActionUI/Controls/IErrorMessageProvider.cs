/*
 * Turns an exception into a message string.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal interface IErrorMessageProvider
    {
        string GetErrorMessage(Exception ex);
    }
}
