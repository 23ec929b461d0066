/*
 * Contract for an object that holds a connection string as an expression and raises events when
 * that string or a connection property changes; it is disposable.
 */
using System;

using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
    internal interface IConnectionBuilder: IDisposable
    {
        ExpressionInfo ConnectionString { get; set; }
        event EventHandler ConnectionStringChanged;
        event EventHandler ConnectionPropertyChanged;
    }
}
