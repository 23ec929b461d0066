/*
 * Reads the column names of a JSON data source on a background thread. It applies the source's
 * JSON path and leaves the names in Header for the ResultReady handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal class JsonSchemaLoader : BackgroundTaskBase
{
    private readonly string _connectionString;

    private readonly string _jsonPath;

    private ResourceLocator _resourceLocator;

    public List<string> Header;

    public JsonSchemaLoader(object dataSource, ResourceLocator resourceLocator, Control owner)
        : base(owner)
    {
        {
            JsonDataSource ds = null;
            // Both the connection string and the JSON path are copied now. The worker thread
            // rebuilds a JsonDataSource from them instead of using the caller's object.
            _connectionString = ReflectionUtils.GetPropertyValue<JsonDataSource, string>(dataSource, (JsonDataSource _) => ds.ConnectionString);
            _jsonPath = ReflectionUtils.GetPropertyValue<JsonDataSource, string>(dataSource, (JsonDataSource _) => ds.JsonPath);
        }
        _resourceLocator = resourceLocator;
    }

    public override void ThreadProc()
    {
        try
        {
            using JsonDataSource jsonDataSource = new JsonDataSource();
            jsonDataSource.ConnectionString = _connectionString;
            jsonDataSource.JsonPath = _jsonPath;
            // The JSON path is set before MoveFirst, so the columns come from the selected part of
            // the document.
            jsonDataSource.MoveFirst(_resourceLocator);
            Header = jsonDataSource.GetColumns();
        }
        catch (Exception storedException)
        {
            SetException(storedException);
        }
        finally
        {
            // Because this runs in finally, the result event fires whether loading succeeded or
            // threw. After a failure, Header is left null.
            base.ThreadProc();
        }
    }

    protected override void Dispose(bool disposing)
    {
    }
}
