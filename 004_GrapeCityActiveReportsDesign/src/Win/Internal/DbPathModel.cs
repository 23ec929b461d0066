/*
 * Edits a database file path and turns it into a provider connection string; SelectPathParameter
 * lets a caller-supplied picker replace the path with a chosen parameter's display value.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using System;
using System.Data.Common;
using GrapeCity.Viewer.Common.Model;

internal class DbPathModel : ActiveModel
{
    private string? _path;

    private readonly Action<Action<ParameterInfo2>, string> _selectParameterFn;
    private readonly DbProviderFactory? _dbFactory;
    public string Path
    {
        get => _path;
        set => SetProperty(ref _path, value, null, nameof(Path));
    }

    public string ConnectionString => BuildConnectionString();

    public DbPathModel(Action<Action<ParameterInfo2>, string> selectParameter, DbProviderFactory? dbFactory)
    {
        _selectParameterFn = selectParameter;
        _dbFactory = dbFactory;
    }

    /// <summary>
    /// With no provider factory the result is an empty string; otherwise the provider's own builder
    /// gets the path under the DataSource key, so the output format depends on that provider.
    /// </summary>
    private string BuildConnectionString()
    {
        if (_dbFactory == null)
        {
            return string.Empty;
        }

        var connectionStringBuilder = _dbFactory.CreateConnectionStringBuilder();
        connectionStringBuilder["DataSource"] = Path;
        return connectionStringBuilder.ConnectionString;
    }

    public void SelectPathParameter()
    {
        _selectParameterFn((parameter) => Path = parameter.DisplayValue, nameof(Path));
    }
}
