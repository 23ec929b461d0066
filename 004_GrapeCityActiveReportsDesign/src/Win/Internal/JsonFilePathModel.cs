/*
 * Edits the path or address of a JSON source and builds a JSON provider connection string from it;
 * SelectPathParameter lets a picker replace the path with a parameter's display value.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using System;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.Viewer.Common.Model;

internal class JsonFilePathModel : ActiveModel
{
    private string? _path;

    private readonly Action<Action<ParameterInfo2>, string> _selectParameterFn;

    public string Path
    {
        get => _path;
        set => SetProperty(ref _path, value, null, nameof(Path));
    }

    public string ConnectionString => BuildConnectionString().ToString();

    public JsonFilePathModel(Action<Action<ParameterInfo2>, string> selectParameter)
    {
        _selectParameterFn = selectParameter;
    }

    public JsonConnectionString BuildConnectionString()
    {
        if (System.Uri.TryCreate(Path, System.UriKind.Absolute, out var uri))
        {
            return new JsonConnectionString
            {
                Uri = uri.ToString()
            };
        }
        return new JsonConnectionString
        {
            Uri = Path
        };
    }

    public void SelectPathParameter()
    {
        _selectParameterFn((parameter) => Path = parameter.DisplayValue, nameof(Path));
    }
}
