/*
 * Splits a JSON data source connection string into separate fields, such as the data URI, inline
 * data, HTTP settings and schema source, and rebuilds it on demand. Text is parsed with
 * JsonConnectionString.FromString into properties that all write through UpdateProperty. An
 * expression or invalid value cannot be parsed, so it is kept verbatim and _isExpression is set,
 * and the getter then returns it unchanged. Any later property edit clears that flag, so the
 * getter builds a new string from the fields instead. SetConnectionString raises
 * ConnectionStringChanged; property edits raise ConnectionPropertyChanged and property-change
 * notifications.
 */
using System;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class JsonConnectionBuilder : ActiveModel, IConnectionBuilder
    {
        private string _file;
        private string _data;
        private readonly IExpressionEvaluatorService _evaluator;
        private ExpressionInfo _connectionString;
        /// <summary>
        /// While true, ConnectionString returns _connectionString; UpdateProperty clears it.
        /// </summary>
        private bool _isExpression;

        public JsonConnectionBuilder(ExpressionInfo originalConnectionString, IExpressionEvaluatorService eval)
        {
            _connectionString = originalConnectionString;
            _evaluator = eval;
            // Parsing runs through the property setters, but no handlers can be attached yet.
            ParseConnectionString(_connectionString);
        }

        public string Data
        {
            get => _data;
            set => UpdateProperty(ref _data, value, () =>
                {
                    // The callback runs after _data is stored; setting it to null clears nothing,
                    // and each cleared field raises its own notifications.
                    if (_data != null)
                    {
                        // Data overrides URL field and other connection settings
                        Body = null;
                        File = null;
                        Headers = null;
                        Method = null;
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

        public string Method
        {
            get => _method;
            set => UpdateProperty(ref _method, value);
        }

        public string Headers
        {
            get => _headers;
            set => UpdateProperty(ref _headers, value);
        }

        public string Body
        {
            get => _body;
            set => UpdateProperty(ref _body, value);
        }

        public string SchemaMethod
        {
            get => _schemaMethod;
            set => UpdateProperty(ref _schemaMethod, value);
        }

        public string SchemaHeaders
        {
            get => _schemaHeaders;
            set => UpdateProperty(ref _schemaHeaders, value);
        }

        public string SchemaBody
        {
            get => _schemaBody;
            set => UpdateProperty(ref _schemaBody, value);
        }

        internal bool IsExpression => _isExpression;

        private void OnParse(string str)
        {
            try
            {
                // A string FromString rejects with JsonDataProviderException leaves the fields
                // with their previous values.
                var con = JsonConnectionString.FromString(str);
                File = con.Uri;
                // File is set before Data, and Method, Headers and Body after it, because a
                // non-null Data clears those four; assigning them afterwards restores the parsed
                // values.
                Data = string.IsNullOrEmpty(con.Uri) ? con.Data : null;
                Method = con.Method;
                Headers = con.Headers;
                Body = con.Body;
                SchemaData = con.SchemaData;
                SchemaFile = con.SchemaUri;
                SchemaMethod = con.SchemaMethod;
                SchemaHeaders = con.SchemaHeaders;
                SchemaBody = con.SchemaBody;
            }
            catch (JsonDataProviderException)
            {
            }
        }

        /// <summary>
        /// Built fresh from the current fields on every read outside expression mode.
        /// </summary>
        private string BuildConnectionString()
        {
            return new JsonConnectionString
            {
                Uri = File, Method = Method,
                Headers = Headers, Body = Body, Data = Data,
                SchemaData = SchemaData, SchemaUri = SchemaFile,
                SchemaMethod = SchemaMethod, SchemaHeaders = SchemaHeaders, SchemaBody = SchemaBody
            }.ToString();
        }

        public ExpressionInfo ConnectionString
        {
            get => _isExpression ? _connectionString : (ExpressionInfo)BuildConnectionString();
            set
            {
                // Compares with the value the getter would return now, which may be rebuilt from
                // the fields, and skips reparsing when equal.
                if (ConnectionString != value)
                {
                    SetConnectionString(value);
                }
            }
        }

        private void ParseConnectionString(ExpressionInfo connectionString)
        {
            // IsValid rejects values that cannot be evaluated, so they are kept verbatim too.
            if (connectionString.IsExpression || !connectionString.IsValid())
            {
                // An expression cannot be parsed to the universal Json connection string syntax
                _connectionString = connectionString;
                _isExpression = true;
                // Set directly on the fields so the properties' side effects and notifications
                // (which would clear the expression flag) are skipped.
                _file = null;
                _data = null;
            }
            else
            {
                _isExpression = false;
                _connectionString = null;

                // A constant value is evaluated to text before parsing.
                string cs = _evaluator.Evaluate(connectionString).ToString();
                OnParse(cs);
            }
        }
        
        public void Dispose()
        {
        }

        public event EventHandler ConnectionStringChanged;
        public event EventHandler ConnectionPropertyChanged;

        private void OnConnectionPropertyChanged() => ConnectionPropertyChanged?.Invoke(this, EventArgs.Empty);

        private void OnConnectionStringChanged() => ConnectionStringChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Reparses even when the value is unchanged; only the ConnectionString setter checks for
        /// equality.
        /// </summary>
        public void SetConnectionString(ExpressionInfo connectionString)
        {
            ParseConnectionString(connectionString);
            OnConnectionStringChanged();
        }

        private void UpdateProperty<T>(ref T holder, T value, Action onUpdate = null, [CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the property name, so this is null only if a caller passes
            // null.
            if (propertyName == null)
            {
                return;
            }

            // Notify only if values are different
            if (object.Equals(value, holder))
            {
                return;
            }

            holder = value;

            RaisePropertyChanged(propertyName);

            // After any field edit, the getter switches from the stored expression to a string
            // built from the fields.
            _isExpression = false;

            OnConnectionPropertyChanged();
            RaisePropertyChanged(nameof(ConnectionString));

            if (onUpdate != null)
            {
                onUpdate();
            }
        }

        /// <summary>
        /// Backing fields for the remaining properties, written only through UpdateProperty.
        /// </summary>
        private string _schemaData;
        private string _schemaFile;
        private string _method;
        private string _headers;
        private string _body;
        private string _schemaMethod;
        private string _schemaHeaders;
        private string _schemaBody;
    }
}
