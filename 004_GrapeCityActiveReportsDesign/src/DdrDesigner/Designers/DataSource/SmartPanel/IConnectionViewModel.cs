/*
 * View model for a connection editor: it holds the string, the report data source, a flag for
 * enabling validation and a save method, and reports changes through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal interface IConnectionViewModel: INotifyPropertyChanged
    {
        string ConnectionString { get; set; }

        GrapeCity.ActiveReports.PageReportModel.DataSource DataSource { get; }

        bool ValidateButtonEnabled { get; }

        void SaveConnectionString(string connectionString);
    }
}
