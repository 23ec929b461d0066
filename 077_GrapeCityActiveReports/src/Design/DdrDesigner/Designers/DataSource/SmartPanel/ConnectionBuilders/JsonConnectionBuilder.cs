/*
 * Splits a JSON data-provider connection string into editable properties and rebuilds it from
 * them. These cover inline data, file or URI, HTTP method, headers and body, each with a schema
 * counterpart. Expressions and invalid strings are kept verbatim in expression mode, and the
 * getter returns them until any property edit ends that mode; after that the string is built from
 * the properties. Each property setter goes through UpdateProperty, which raises PropertyChanged
 * for the property and for ConnectionString plus ConnectionPropertyChanged. Setting
 * ConnectionString reparses and raises ConnectionStringChanged.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Runtime.CompilerServices;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class JsonConnectionBuilder : ActiveModel, IConnectionBuilder
    {
        private bool _typeChanging;
        private string _file;
        private string _data;
        private SmartPanelProviderType _providerType;
        /// <summary>
        /// Turns a constant connection string into plain text before parsing.
        /// </summary>
        private readonly IExpressionEvaluatorService _evaluator;
        
        public JsonConnectionBuilder(ExpressionInfo connectionString, IExpressionEvaluatorService evaluator)
        {
            // Stored first, but replaced or cleared by ParseConnectionString just below.
            _connectionString = connectionString;
            _evaluator = evaluator;
            ParseConnectionString(_connectionString);
        }

        public string Data
        {
            get => _data;
            // Inline data excludes the file and web request settings. After a non-null value is
            // stored, Body, File, Headers and Method are cleared, each through its own setter so
            // each raises its notifications. Setting Data to null clears nothing.
            set => UpdateProperty(ref this._data, value, () =>
            {
                if (_data != null)
                {
                    this.Body = null;
                    this.File = null;
                    this.Headers = null;
                    this.Method = null;
                }
            });
        }

        public string File
        {
            get => _file;
            set => UpdateProperty(ref _file, value);
        }

        public string SchemaData
        {
            get => _schemaData;
            set => UpdateProperty(ref _schemaData, value);
        }

        public string SchemaFile
        {
            get => _schemaFile;
            set => UpdateProperty(ref _schemaFile, value);
        }
        #region WebServer properties

        /// <summary>
        /// Http Method GET, POST, [PUT, DELETE]
        /// </summary>
        public string Method
        {
            get => _method;
            set => UpdateProperty(ref this._method, value);
        }

        /// <summary>
        /// Http Headers to be sent with data request
        /// </summary>
        public string Headers
        {
            get => this._headers;
            set => UpdateProperty(ref this._headers, value);
        }

        /// <summary>
        /// Http Body for POST request
        /// </summary>
        public string Body
        {
            get => _body;
            set => UpdateProperty(ref this._body, value);
        }

        public string SchemaMethod
        {
            get => _schemaMethod;
            set => UpdateProperty(ref this._schemaMethod, value);
        }

        public string SchemaHeaders
        {
            get => _schemaHeaders;
            set => UpdateProperty(ref this._schemaHeaders, value);
        }

        public string SchemaBody
        {
            get => _schemaBody;
            set => UpdateProperty(ref this._schemaBody, value);
        }

        private string _schemaData;
        private string _schemaFile;
        private string _method;
        private string _headers;
        private string _body;
        private string _schemaMethod;
        private string _schemaHeaders;
        private string _schemaBody;

        #endregion
        internal bool IsExpression => _isExpression;
        
        protected void OnParse(string connectionString)
        {
            try
            {
                // Parse failures in the JSON provider format are swallowed. Properties assigned
                // before the failure keep their new values, and later ones keep their old values.
                var cs = JsonConnectionString.FromString(connectionString);
                // File is assigned before Data, and Data only when the URI is empty. Because a
                // non-null Data clears Method, Headers and Body, those three must be assigned
                // after Data so the parsed values survive.
                File = cs.Uri;
                this.Data = string.IsNullOrEmpty(cs.Uri) ? cs.Data : null;
                this.Method = cs.Method;
                this.Headers = cs.Headers;
                this.Body = cs.Body;
                this.SchemaData = cs.SchemaData;
                this.SchemaFile = cs.SchemaUri;
                this.SchemaMethod = cs.SchemaMethod;
                this.SchemaHeaders = cs.SchemaHeaders;
                SchemaBody = cs.SchemaBody;
            }
            catch (JsonDataProviderException)
            {

            }
        }

        private string BuildConnectionString()
        {
            // Every property is copied as is, including nulls, so the result matches the current
            // properties whether they came from parsing or editing.
            var cs = new JsonConnectionString
            {
                Uri = File,
                Method = this.Method,
                Headers = this.Headers,
                Body = this.Body,
                Data = this.Data,
                SchemaData = this.SchemaData,
                SchemaUri = this.SchemaFile,
                SchemaMethod = this.SchemaMethod,
                SchemaHeaders = this.SchemaHeaders,
                SchemaBody = this.SchemaBody
            };
            return cs.ToString();
        }

        /// <inheritdoc />
        public ExpressionInfo ConnectionString {
            // In expression mode the stored value is returned verbatim; otherwise the string is
            // rebuilt from the properties on every read.
            get => _isExpression ? _connectionString : BuildConnectionString();
            set
            {
                // Compared with the possibly rebuilt current value, so assigning an equal string
                // skips reparsing and the change event.
                if (ConnectionString != value)
                {
                    SetConnectionString(value);
                }
            }
        }



        private ExpressionInfo _connectionString;
        private bool _isExpression;


        private void ParseConnectionString(ExpressionInfo connectionString)
        {
            // Expressions and invalid strings cannot be split into properties, so they are kept
            // whole. Only the file and data fields are reset, directly and without notifications;
            // the other fields keep their earlier values.
            if (connectionString.IsExpression || !connectionString.IsValid())
            {
                _connectionString = connectionString;
                _isExpression = true;
                _file = null;
                _data = null;
                return;
            }
            _isExpression = false;
            // Cleared because the getter rebuilds the string from the properties from now on.
            _connectionString = null;
            var evaluatedCs = _evaluator.Evaluate(connectionString).ToString();
            OnParse(evaluatedCs);
        }

        public void Dispose()
        {
        }

        /// <inheritdoc />
        public event EventHandler ConnectionStringChanged;

        public event EventHandler ConnectionPropertyChanged;

        private void OnConnectionPropertyChanged()
        {
            ConnectionPropertyChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnConnectionStringChanged()
        {
            ConnectionStringChanged?.Invoke(this, EventArgs.Empty);
        }


        /// <inheritdoc />
        public void SetConnectionString(ExpressionInfo connectionString)
        {
            // Parsing runs first, so ConnectionStringChanged listeners see the new properties; the
            // setters used during parsing have already raised their own notifications.
            ParseConnectionString(connectionString);
            OnConnectionStringChanged();
        }

        private void UpdateProperty<T>(ref T field, T value, Action callback = null, [CallerMemberName] string propertyName = null)
        {
            // The name is filled in by CallerMemberName; a caller that passes null explicitly gets
            // no update at all.
            if (propertyName != null)
            {

                // object.Equals treats two nulls as equal and compares strings by value, so
                // assigning the same text again does nothing.
                if (!Equals(value, field))
                {
                    field = value;
                    RaisePropertyChanged(propertyName);
                    // Any edit ends expression mode, so from then on ConnectionString is built
                    // from the properties, even when the edit came from parsing.
                    _isExpression = false;
                    OnConnectionPropertyChanged();
                    RaisePropertyChanged(nameof(ConnectionString));
                    callback?.Invoke();
                }
            }
        }


    }
}
