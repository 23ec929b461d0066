/*
 * View side of a property edit control: it holds the displayed value and its type, the WinForms
 * control, the desired height and a toggle for the error state.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal interface IEditControlView
    {
        object DisplayedUIValue { get; set; }

        Type DisplayedUIValueType { get; }

        Control Control { get; }

        int DesiredHeight { get; }

        void SetErrorState(bool errorOccurred);
    }
}
