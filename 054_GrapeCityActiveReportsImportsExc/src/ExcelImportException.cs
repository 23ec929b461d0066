using System;

namespace GrapeCity.ActiveReports.Imports.Excel
{
    /// <summary>
    /// Represents exception raised during an attempt to import excel file
    /// </summary>
    [Serializable]
    public class ExcelImportException : Exception
    {
        /// <summary>
        /// Initializes an instance of the <see cref="ExcelImportException"/>
        /// </summary>
        /// <param name="message">Error message</param>
        public ExcelImportException(string message) : base(message)
        {
        }
    }
}
