/*
 * Reads the column names of a CSV data source on a background thread and exposes them in Header
 * for the ResultReady handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal class CsvSchemaLoader : BackgroundTaskBase
{
    private readonly string _connectionString;

    public List<string> Header;

    private ResourceLocator _resourceLocator;

    public CsvSchemaLoader(object dataSource, ResourceLocator resourceLocator, Control owner)
        : base(owner)
    {
        {
            CsvDataSource ds = null;
            // Only the connection string is copied. The worker thread builds its own CsvDataSource
            // from it and never touches the caller's object.
            _connectionString = ReflectionUtils.GetPropertyValue<CsvDataSource, string>(dataSource, (CsvDataSource _) => ds.ConnectionString);
        }
        _resourceLocator = resourceLocator;
    }

    public override void ThreadProc()
    {
        try
        {
            using CsvDataSource csvDataSource = new CsvDataSource();
            csvDataSource.ConnectionString = _connectionString;
            // MoveFirst opens the data through the resource locator, so GetColumns has data to
            // read the header from.
            csvDataSource.MoveFirst(_resourceLocator);
            Header = csvDataSource.GetColumns();
        }
        catch (Exception storedException)
        {
            SetException(storedException);
        }
        finally
        {
            // Because this runs in finally, ResultReady is raised on both success and failure. On
            // failure, Header stays null and the exception is stored.
            base.ThreadProc();
        }
    }

    /// <summary>
    /// The loader holds no resources of its own: the data source is disposed inside ThreadProc.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
    }
}
