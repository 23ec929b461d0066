using System;
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// Wraps the workbook namespace
    /// </summary>
    /// <remarks>Intended to hold the names of the sheets in the workbook</remarks>
    internal interface ISheetNameProvider
    {
        /// <summary>
        /// Gets an array of names of the sheets
        /// </summary>
        string[] SheetNames { get; }

        /// <summary>
        /// Raised when a sheet is renamed so that references to the old name can be updated.
        /// </summary>
        event EventHandler<NameChangedEventArgs> SheetNameChanged;

        /// <summary>
        /// Raised when a defined name is renamed.
        /// </summary>
        event EventHandler<NameChangedEventArgs> NameNameChanged;
        
    }
}
