using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    internal interface IQueryService
    {
        object GetSchema();
        QueryDesignerViewModel GetViewModel();
        int SaveQuery();
        DataTable Execute();
        string Validate();
        QueryDesignerViewModel Cancel();
        QueryDesignerViewModel Clear();
        /// <summary>
        /// Raised to ask the owner to close the dialog with the given result.
        /// </summary>
        event Action<DialogResult> CloseDialogRequested;
    }
}
