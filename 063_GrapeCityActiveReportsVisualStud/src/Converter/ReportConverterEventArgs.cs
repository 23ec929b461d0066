using System;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Fields are public and writable. ItemIndex and ItemsCount give progress within one project.
    /// </summary>
    public class ReportConverterEventArgs : EventArgs
    {
        public string ProjectName;
        public string ItemName;
        //current item index
        public int ItemIndex;
        // total amount of files to convert in project
        public int ItemsCount;
        public Exception Error;
    }
}
