/*
 * Collects the settings of a web API data source (URL, HTTP method, headers and request body) and
 * turns them into a JSON connection string. SelectParameterCommand asks the caller's picker for a
 * parameter and inserts its display value into the URL or the body at a given position.
 * BuildConnectionString reads the current properties each time it is called, and ConnectionString
 * renders that result as text.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    class WebApiViewModel : ActiveModel
    {
        private readonly Action<Action<ParameterInfo>, string> _selectParameterFn;
        private string _url;
        private string _requestBody;

        private HttpMethod _method;
        public ObservableCollection<HttpHeader> HttpHeaders;

        public WebApiViewModel(Action<Action<ParameterInfo>, string> selectParameter)
        {
            _selectParameterFn = selectParameter;
            HttpHeaders = new ObservableCollection<HttpHeader>();
            SelectParameterCommand = new DelegateCommand<SelectParameterOption>(option =>
            {
                _selectParameterFn(par =>
                {
                    // Properties other than Url and RequestBody are ignored.
                    switch (option.WebApiProperty)
                    {
                        case WebApiProperties.Url:
                            Url = Url?.Insert(option.Position, par.DisplayValue) ?? par.DisplayValue;
                            break;
                        case WebApiProperties.RequestBody:
                            RequestBody = RequestBody?.Insert(option.Position, par.DisplayValue) ?? par.DisplayValue;
                            break;
                    }
                }, option.WebApiProperty == WebApiProperties.RequestBody ? "RequestBody" : option.WebApiProperty == WebApiProperties.Url ? "Url" : string.Empty);
            });
        }

        public void SelectParameter(Action<ParameterInfo> action, string fieldName)
        {
            _selectParameterFn(action, fieldName);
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

        public JsonConnectionString BuildConnectionString()
        {
            var connection = new JsonConnectionString
            {
                Uri = Url,
                Method = Method.ToString().ToUpper()
            };
            if (HttpHeaders.Count > 0)
            {
                // Builds a JSON object from the headers that have both a name and a value. A
                // header Accept with value application/json gives {"Accept":"application/json"},
                // and a list of only blank headers gives {}.
                connection.Headers = '{' + string.Join(
                                         ",",
                                         HttpHeaders.Where(a => !string.IsNullOrEmpty(a.Name) && !string.IsNullOrEmpty(a.Value))
                                             .Select(a => '"' + a.Name + "\":\"" + a.Value + '"')) + '}';
            }

            if (Method == HttpMethod.Post)
            {
                // The body is sent only for POST; for other methods RequestBody is kept but left
                // out.
                connection.Body = RequestBody;
            }

            return connection;
        }

        public string ConnectionString
        {
            // Builds a new connection on each read, so the string always reflects the current
            // fields.
            get => BuildConnectionString().ToString();
        }
    }

    /// <summary>
    /// Command argument that gives the cursor position and the field to insert a parameter into.
    /// </summary>
    class SelectParameterOption
    {
        public SelectParameterOption(int position, WebApiProperties webApiProperty)
        {
            Position = position;
            WebApiProperty = webApiProperty;
        }

        public int Position { get; set; }

        public WebApiProperties WebApiProperty { get; set; }
    }
}
