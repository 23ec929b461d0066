/*
 * Holds the URI and XSLT URI of an XML data source, and lets either be filled with a parameter's
 * display value chosen through the supplied callback. It builds the connection string from both
 * fields on each read.
 */
using System;
using System.Linq.Expressions;
using GrapeCity.BI.Data.DataProviders.Xml;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class XmlDataSourceModel : ActiveModel
    {
        private string _uri;
        private string _xsltUri;
        /// <summary>
        /// Called with a setter for the chosen parameter and the name of the property being filled.
        /// </summary>
        private Action<Action<ParameterInfo2>, string> _selectParameterFn;

        public XmlDataSourceModel(Action<Action<ParameterInfo2>, string> selectParameterFn)
        {
            _selectParameterFn = selectParameterFn;
        }

        /// <summary>
        /// Only "Uri" is checked, and it must not be blank; any other property passes.
        /// </summary>
        public bool Validate(string propertyName, string value)
        {
            switch (propertyName)
            {
                case "Uri":
                    return !string.IsNullOrWhiteSpace(value);
            }

            return true;
        }

        public string Uri
        {
            get { return _uri; }
            set
            {
                SetProperty(() => Uri, ref _uri, value);
            }
        }

        public string XsltUri
        {
            get { return _xsltUri; }
            set
            {
                SetProperty(() => XsltUri, ref _xsltUri, value);
            }
        }

        public void SelectFilePathParameter()
        {
            _selectParameterFn(new Action<ParameterInfo2>((parameter) =>
            {
                Uri = parameter.DisplayValue;
            }), "Uri");
        }

        public void SelectTransformationPathParameter()
        {
            _selectParameterFn(new Action<ParameterInfo2>((parameter) =>
            {
                XsltUri = parameter.DisplayValue;
            }), "XsltUri");
        }

        /// <summary>
        /// Built on each read from the current field values, so it always reflects the latest Uri
        /// and XsltUri.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                XmlConnectionString connectionString = new XmlConnectionString()
                {
                    Uri = _uri,
                    XsltUri = _xsltUri
                };
                return connectionString.ToString();
            }
        }
    }
}
