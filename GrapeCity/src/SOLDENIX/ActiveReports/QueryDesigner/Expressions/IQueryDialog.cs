using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    /// <summary>
    /// Contract between a query editor view and its dialog host.
    /// </summary>
    internal interface IQueryDialog
    {
        object GetSchema();

        /// <summary>
        /// Returns binding structure.
        ///
        /// It contains Tables, Columns, Relations and Parameter lists.
        /// Each table has properties Name, Id.
        /// The table is list of columns. Each column has a Name.
        /// </summary>
        QueryEditorModel GetViewModel();

        /// <summary>
        /// Returns -1 if the query was not saved, otherwise the 0 based query index
        /// </summary>
        int SaveQuery();
        /// <summary>
        /// Runs the current query and returns the result rows.
        /// </summary>
        DataTable Execute();
        /// <summary>
        /// Returns a message that describes problems found in the query.
        /// </summary>
        string Validate();
        /// <summary>
        /// Returns a model so that the view can reset to it.
        /// </summary>
        QueryEditorModel Cancel();
        QueryEditorModel Clear();

        /// <summary>
        /// Lets the model ask the host to close with a result instead of closing the form itself.
        /// </summary>
        event Action<DialogResult> CloseDialogRequested;
    }
}
