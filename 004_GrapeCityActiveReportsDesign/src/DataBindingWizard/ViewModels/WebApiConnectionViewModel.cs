/*
 * Models a Web API connection from a URL, an HTTP method, a request body and a list of header name
 * and value pairs, which become a JSON connection string on each ConnectionString read.
 * SelectParameterCommand receives a WebApiOptions that names the target property and the caret
 * position. It asks the injected selector for a parameter under that property's name and inserts
 * the chosen display value into Url or RequestBody at that position.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  using GrapeCity.BI.Data.DataProviders.Json;
  using GrapeCity.Viewer.Common;
  using GrapeCity.Viewer.Common.Model;
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;

  /// <summary>
  /// One editable header row. Rows with an empty name or value are left out of the connection
  /// string.
  /// </summary>
  internal class HttpHeaderViewModel : ActiveModel
  {
    private string _name;
    private string _value;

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

  internal class WebApiConnectionViewModel : ActiveModel
  {
    private readonly Action<Action<ParameterInfo>, string> _selectParameterFn;
    private string _url;
    private string _requestBody;
    private HttpMethod _method;
    public ObservableCollection<HttpHeaderViewModel> HttpHeaders;

    public WebApiConnectionViewModel(Action<Action<ParameterInfo>, string> selectParameterFn)
    {
      _selectParameterFn = selectParameterFn;
      HttpHeaders = new ObservableCollection<HttpHeaderViewModel>();

      SelectParameterCommand = new DelegateCommand<WebApiOptions>(
          option =>
          {
            var propertyName = GetPropertyName(option.WebApiProperty);
            Action<ParameterInfo> setParameter = parameter => SetParameter(option.WebApiProperty, option.Position, parameter);
            SelectParameter(setParameter, propertyName);
          });
    }

    public void SelectParameter(Action<ParameterInfo> setParameter, string name)
    {
      _selectParameterFn(setParameter, name);
    }

    /// <summary>
    /// Gives the name passed to the parameter selector. Properties other than RequestBody and Url
    /// get an empty string.
    /// </summary>
    private string GetPropertyName(WebApiProperties option)
    {
      switch (option)
      {
        case WebApiProperties.RequestBody:
          return "RequestBody";
        case WebApiProperties.Url:
          return "Url";

        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// The position must lie within the current text, as string.Insert requires, and a null target
    /// becomes just the display value. Other properties are ignored.
    /// </summary>
    private void SetParameter(WebApiProperties option, int position, ParameterInfo parameter)
    {
      switch (option)
      {
        case WebApiProperties.RequestBody:
          RequestBody = RequestBody?.Insert(position, parameter.DisplayValue) ?? parameter.DisplayValue;
          break;
        case WebApiProperties.Url:
          Url = Url?.Insert(position, parameter.DisplayValue) ?? parameter.DisplayValue;
          break;
        default:
          break;
      }
    }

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

    public HttpMethod Method
    {
      get => _method;
      set => SetProperty(() => Method, ref _method, value);
    }

    /// <summary>
    /// The method name is upper-cased, so Post becomes POST. Headers become a JSON object: one row
    /// Accept with value application/json gives {"Accept":"application/json"}, and when rows exist
    /// but none is complete the result is {}. The body is included only for POST.
    /// </summary>
    public JsonConnectionString BuildConnectionString()
    {
      var connectionString = new JsonConnectionString { Uri = Url, Method = Method.ToString().ToUpper() };
      if (HttpHeaders.Count > 0)
      {
        connectionString.Headers = "{" + string.Join(",", HttpHeaders.Where(x => !string.IsNullOrEmpty(x.Name) && !string.IsNullOrEmpty(x.Value)).Select(h => "\"" + h.Name + "\":\"" + h.Value + "\"")) + "}";
      }
      if (Method == HttpMethod.Post)
      {
        connectionString.Body = RequestBody;
      }
      return connectionString;
    }
    public string ConnectionString => BuildConnectionString().ToString();
  }
}
