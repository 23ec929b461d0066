/*
 * View model for a Web API (JSON) data source. It holds the URL, HTTP method, request body and
 * headers, and turns them into a JsonConnectionString. Parameter insertion goes through an
 * injected selection delegate that calls back with the chosen parameter. The result is then placed
 * at a caret position in the URL or the body.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    class WebApiConnectionViewModel : ActiveModel
    {
        public WebApiConnectionViewModel(Action<Action<ParameterInfo2>, string> selectParameter)
        {
            _selectParameterFn = selectParameter;
            HttpHeaders = new ObservableCollection<NameValueViewModel>();
            SelectParameterCommand = new DelegateCommand<WebApiInsertOption>(InsertParameter);
        }

        private readonly Action<Action<ParameterInfo2>, string> _selectParameterFn; 

        /// <summary>
        /// Forwards to the injected delegate, which receives the callback to apply and the name of
        /// the default parameter to offer.
        /// </summary>
        public void SelectParameter(Action<ParameterInfo2> fn, string defaultParameter)
        {
            _selectParameterFn(fn, defaultParameter);
        }

        public IDelegateCommand SelectParameterCommand { get; private set; }

        string _url;
        public string Url
        {
            get { return _url; }
            set { SetProperty(() => Url, ref _url, value); }
        }

        string _requestBody;
        public string RequestBody
        {
            get { return _requestBody; }
            set { SetProperty(() => RequestBody, ref _requestBody, value); }
        }

        GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.HttpMethod _method;
        public GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.HttpMethod Method
        {
            get { return _method; }
            set { SetProperty(() => Method, ref _method, value); }
        }

        public ObservableCollection<NameValueViewModel> HttpHeaders;

        public JsonConnectionString BuildConnectionString()
        {
            // The method's enum name is upper-cased, so Post becomes "POST".
            var ret = new JsonConnectionString
            {
                Uri = Url,
                Method = Method.ToString().ToUpper()
            };

            // Headers are written as a JSON-style object, and only pairs with both a name and a
            // value are kept. For example, Accept=application/json plus an entry with an empty
            // value gives {"Accept":"application/json"}. A non-empty collection whose pairs are
            // all dropped gives "{}". An empty collection leaves Headers unset.
            if (HttpHeaders.Count > 0)
            {
                ret.Headers = "{" + string.Join(",", HttpHeaders.Where(a => !String.IsNullOrEmpty(a.Name) && !String.IsNullOrEmpty(a.Value)).Select(a =>
                {
                    return "\"" + a.Name + "\":\"" + a.Value + "\"";
                })) + "}";
            }

            // The body is sent only for Post; for other methods RequestBody is left out of the
            // connection string.
            if (Method == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.HttpMethod.Post)
            {
                ret.Body = RequestBody;
            }
            return ret;
        }

        public string ConnectionString
        {
            get
            {
                // Rebuilt on every read, so it always reflects the current fields.
                return this.BuildConnectionString().ToString();
            }
        }

        void InsertParameter(WebApiInsertOption option)
        {
            SelectParameter(parameter =>
            {
                switch (option.WebApiProperty)
                {
                    case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WebApiProperties.RequestBody:
                        // String.Insert needs Position to be between 0 and the current length, or
                        // it throws. For example, "abc" with Position 1 and value "P" gives
                        // "aPbc". A null body is simply replaced by the value.
                        RequestBody = RequestBody?.Insert(option.Position, parameter.DisplayValue) ?? parameter.DisplayValue;
                        break;
                    case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WebApiProperties.Url:
                        Url = Url?.Insert(option.Position, parameter.DisplayValue) ?? parameter.DisplayValue;
                        break;
                }
            }, option.WebApiProperty==GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WebApiProperties.RequestBody ? "RequestBody" : option.WebApiProperty == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WebApiProperties.Url ? "Url" : string.Empty);
        }
    }

    /// <summary>
    /// The argument to SelectParameterCommand: the caret position and the field that receives the
    /// inserted parameter.
    /// </summary>
    class WebApiInsertOption
    {
        public WebApiInsertOption(int position, GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WebApiProperties property)
        {
            this.Position = position;
            this.WebApiProperty = property;
        }

        public int Position { get; set; }

        public GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WebApiProperties WebApiProperty { get; set; }
    }
}
