/*
 * Extends the connection builder with read access to a value by key and an UpdateKey call that
 * returns a bool.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
    internal interface IConnectionBuilderWithKeys: IConnectionBuilder, IDisposable
    {
        string this[string key] { get; }

        bool UpdateKey(string key, string value);
    }
}
