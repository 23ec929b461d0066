/*
 * Holds the XML data source connection settings entered in the wizard, a document URI and an
 * optional XSLT URI, and turns them into a connection string. Parameter selection is delegated to
 * the function given to the constructor.
 */
using System;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Xml;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class XmlConnectionViewModel : ActiveModel
    {
        private string _uri;
        private string _xsltUri;
        private Action<Action<ParameterInfo>, string> _selectParameterFn;

        public XmlConnectionViewModel(Action<Action<ParameterInfo>, string> selectParameterFn)
        {
            _selectParameterFn = selectParameterFn;
        }

        public bool Validate(string name, string value)
        {
            // Only Uri is required: a blank or whitespace value fails, and any other property name
            // is accepted.
            if (name == nameof(Uri))
                return !string.IsNullOrWhiteSpace(value);
            return true;
        }

        public string Uri
        {
            get => _uri;
            set => SetProperty(() => Uri, ref _uri, value);
        }

        public string XsltUri
        {
            get => _xsltUri;
            set => SetProperty(() => XsltUri, ref _xsltUri, value);
        }

        public void SelectFilePathParameter()
        {
            // The callback writes the chosen parameter's DisplayValue through the Uri setter and
            // is passed along with the property name.
            _selectParameterFn.Invoke(parameter => { Uri = parameter.DisplayValue; }, nameof(Uri));
        }

        public void SelectTransformationPathParameter()
        {
            _selectParameterFn.Invoke(parameter => { XsltUri = parameter.DisplayValue; }, nameof(XsltUri));
        }

        public string ConnectionString
        {
            get
            {
                // The connection string is built anew on each read from the current field values.
                return new XmlConnectionString
                {
                    Uri = _uri,
                    XsltUri = _xsltUri
                }.ToString();
            }
        }
    }
}
