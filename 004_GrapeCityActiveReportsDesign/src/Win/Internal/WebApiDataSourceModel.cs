/*
 * Edits a Web API request (URL, method, body and headers) and serializes it into a JSON provider
 * connection string each time ConnectionString is read. Parameter references are inserted into the
 * URL or body at a caret position through a caller-supplied picker.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

internal class WebApiDataSourceModel : ActiveModel
{
    private string? _url;
    private string? _requestBody;
    private ActiveReports.Design.DataBindingWizard.ViewModels.HttpMethod _method;
    private readonly Action<Action<ParameterInfo2>, string> _selectParameterFn;
    public ObservableCollection<HttpHeaderModel> HttpHeaders;

    public WebApiDataSourceModel(Action<Action<ParameterInfo2>, string> selectParameterFn)
    {
        _selectParameterFn = selectParameterFn;
        HttpHeaders = new ObservableCollection<HttpHeaderModel>();
        // The command argument carries which property to edit and where to insert.
        SelectParameterCommand = new DelegateCommand<WebApiPropertyBinding>(SelectParameter);
    }

    public void SelectParameter(Action<ParameterInfo2> setParameter, string name) =>
        _selectParameterFn(setParameter, name);

    public IDelegateCommand SelectParameterCommand { get; private set; }

    public string Url
    {
        get => _url;
        set => SetProperty(() => Url, ref _url, value);
    }

    public string RequestBody
    {
        get => _requestBody;
        set => SetProperty(() => RequestBody, ref _requestBody, value);
    }

    public DataBindingWizard.ViewModels.HttpMethod Method
    {
        get => _method;
        set => SetProperty(() => Method, ref _method, value);
    }

    private void SelectParameter(WebApiPropertyBinding option)
    {
        // The property name is passed to the picker; any property other than RequestBody or Url
        // gives an empty name, and the callback then changes nothing.
        string parameterName = option.WebApiProperty switch
        {
            WebApiProperties.RequestBody => nameof(RequestBody),
            WebApiProperties.Url => nameof(Url),
            _ => string.Empty
        };
        _selectParameterFn(parameter =>
        {
            switch (option.WebApiProperty)
            {
                case WebApiProperties.RequestBody:
                    RequestBody = RequestBody?.Insert(option.Position, parameter.DisplayValue) ??
                                  parameter.DisplayValue;
                    break;
                case WebApiProperties.Url:
                    // Inserting into a null value simply assigns the parameter's display value.
                    Url = Url?.Insert(option.Position, parameter.DisplayValue) ?? parameter.DisplayValue;
                    break;
            }
        }, parameterName);
    }

    public JsonConnectionString BuildConnectionString()
    {
        // The enum name is upper-cased, so Post becomes POST.
        var connectionString = new JsonConnectionString
        {
            Uri = Url,
            Method = Method.ToString().ToUpper()
        };
        if (HttpHeaders.Count > 0)
        {
            // Headers with an empty name or value are dropped. Accept with application/json gives
            // {"Accept":"application/json"}, and if every header is dropped the result is {}.
            var headers =
                $"{{{string.Join(",", HttpHeaders.Where(x => !string.IsNullOrEmpty(x.Name) && !string.IsNullOrEmpty(x.Value)).Select(h => $"\"{h.Name}\":\"{h.Value}\""))}}}";
            connectionString.Headers = headers;
        }

        // Only POST carries a body; for other methods RequestBody is left out.
        if (Method == ActiveReports.Design.DataBindingWizard.ViewModels.HttpMethod.Post)
        {
            connectionString.Body = RequestBody;
        }

        return connectionString;
    }

    public string ConnectionString => BuildConnectionString().ToString();
}
