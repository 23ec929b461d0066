/*
 * Holds one editable HTTP header name and value; WebApiDataSourceModel serializes only headers
 * whose name and value are both non-empty.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using GrapeCity.Viewer.Common.Model;

internal class HttpHeaderModel : ActiveModel
{
    private string? _name;
    private string? _value;

    public string Name
    {
        get => _name;
        set => SetProperty(() => Name, ref _name, value);
    }

    public string Value
    {
        get => _value;
        set => SetProperty(() => Value, ref _value, value);
    }
}
