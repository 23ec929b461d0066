/*
 * Exposes the names of the available connection strings and maps a single name to its provider
 * name.
 */
using System.Collections.Generic;

using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal interface IConnectionStringsService
    {
        IEnumerable<string> ConnectionStringsNames { get; }

        string GetProviderName(string connectionStringName);
    }
}
