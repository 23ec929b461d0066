/*
 * Maps the JSON provider's connection string to and from editable properties. OnParse reads a
 * JsonConnectionString into Type, File or Data, the request settings and the schema settings while
 * notifications are suppressed, then announces Type and each of Data, SchemaData, File and
 * SchemaFile whose value changed. OnBuild goes the other way and writes only the fields that
 * belong to the chosen source and schema type. JsonConnectionPropertyChanged runs after every
 * property notification and clears the file or data that does not match the current Type, and
 * clears the request settings too during a type switch.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
    class JsonConnectionBuilder : XmlAndJsonConnectionBuilder
    {
        /// <summary>
        /// Auto means the connection string carries neither a schema URI nor schema data.
        /// </summary>
        public enum SchemaTypes
        {
            Auto,
            External,
            Embedded
        }

        public JsonConnectionBuilder(ExpressionInfo connectionString, IExpressionEvaluatorService evaluator)
            : base(connectionString, evaluator, SmartPanelProviderType.Json)
        {
            // The base constructor has already parsed the connection string before this
            // subscription, so that first parse does not reach JsonConnectionPropertyChanged.
            ConnectionPropertyChanged += JsonConnectionPropertyChanged;
        }

        string _schemaData;
        public string SchemaData { get => _schemaData; set => SetProperty(ref _schemaData, value); }

        string _schemaFile;
        [Editor(typeof(FileUiTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string SchemaFile { get => _schemaFile; set => SetProperty(ref _schemaFile, value); }

        SchemaTypes _schemaType;
        public SchemaTypes SchemaType { get => _schemaType; set => SetProperty(ref _schemaType, value); }

        string _method;
        public string Method { get => _method; set => SetProperty(ref _method, value); }

        string _headers;
        public string Headers { get => _headers; set => SetProperty(ref _headers, value); }

        string _body;
        public string Body { get => _body; set => SetProperty(ref _body, value); }

        string _schemaMethod;
        public string SchemaMethod { get => _schemaMethod; set => SetProperty(ref _schemaMethod, value); }

        string _schemaHeaders;
        public string SchemaHeaders { get => _schemaHeaders; set => SetProperty(ref _schemaHeaders, value); }

        string _schemaBody;
        public string SchemaBody { get => _schemaBody; set => SetProperty(ref _schemaBody, value); }

        /// <summary>
        /// The old values are captured so the finally block can raise events only for fields that
        /// actually changed.
        /// </summary>
        protected override void OnParse(string value)
        {
            var file = File;
            var schemaData = SchemaData;
            var schemaFile = SchemaFile;
            var data = Data;
            try
            {
                // While _internalChange is set, SetProperty neither resets the connection string
                // nor raises any events.
                _internalChange = true;
                var jsonConnectionString = JsonConnectionString.FromString(value);
                // Uri present gives External; no Uri and no Data gives default, which is External
                // as the first enum member; otherwise Embedded.
                Type = jsonConnectionString.Uri != null
                    ? SourceType.External
                    : jsonConnectionString.Data == null
                        ? default
                        : SourceType.Embedded;
                File = jsonConnectionString.Uri;
                // Data is kept only when there is no Uri and the data is non-empty; a string with
                // both keeps only the Uri.
                Data = string.IsNullOrEmpty(jsonConnectionString.Uri) && !string.IsNullOrEmpty(jsonConnectionString.Data)
                    ? jsonConnectionString.Data
                    : null;
                Method = jsonConnectionString.Method;
                Headers = jsonConnectionString.Headers;
                Body = jsonConnectionString.Body;

                // A SchemaUri always gives External, even with SchemaData present; SchemaData
                // alone gives Embedded; neither gives Auto.
                SchemaType = jsonConnectionString.SchemaUri == null && jsonConnectionString.SchemaData == null
                    ? SchemaTypes.Auto
                    : jsonConnectionString.SchemaUri == null && jsonConnectionString.SchemaData != null
                        ? SchemaTypes.Embedded
                        : SchemaTypes.External;

                SchemaData = jsonConnectionString.SchemaData;
                SchemaFile = jsonConnectionString.SchemaUri;
                SchemaMethod = jsonConnectionString.SchemaMethod;
                SchemaHeaders = jsonConnectionString.SchemaHeaders;
                SchemaBody = jsonConnectionString.SchemaBody;
            }
            catch
            {
                // NOP
            }
            finally
            {
                // A parse failure is swallowed, and properties assigned before the failure keep
                // their new values.
                _internalChange = false;

                // Type is announced on every parse, and each OnPropertyChanged also raises
                // ConnectionPropertyChanged, which runs JsonConnectionPropertyChanged.
                OnPropertyChanged(nameof(Type));

                if (!string.Equals(data, Data))
                {
                    OnPropertyChanged(nameof(Data));
                }

                if (!string.Equals(schemaData, SchemaData))
                {
                    OnPropertyChanged(nameof(SchemaData));
                }

                if (!string.Equals(file, File))
                {
                    OnPropertyChanged(nameof(File));
                }

                if (!string.Equals(schemaFile, SchemaFile))
                {
                    OnPropertyChanged(nameof(SchemaFile));
                }
            }
        }

        /// <summary>
        /// Clears the JSON-specific fields and then the base fields through the public Dispose.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                _schemaData = null;
                _schemaFile = null;
                _method = null;
                _headers = null;
                _body = null;
                _schemaMethod = null;
                _schemaHeaders = null;
                _schemaBody = null;
            }

            Dispose();
        }

        /// <summary>
        /// Returns a deferred action: the dialog opens with the currently built connection string,
        /// and only an OK result reparses its output and raises ConnectionStringChanged.
        /// </summary>
        public Action GetWizardAction(ResourceLocator locator)
        {
            return () =>
            {
                JsonConnectionStringEditorForm preForm = new JsonConnectionStringEditorForm((string)ConnectionString, locator);
                if (preForm.ShowDialog() == DialogResult.OK)
                {
                    SetConnectionString(preForm.ConnectionString);
                }
            };
        }

        /// <summary>
        /// Expression sources return an empty string here; BuildConnectionString handles Expression
        /// before calling OnBuild anyway.
        /// </summary>
        protected override string OnBuild()
        {
            var builder = new JsonConnectionString();

            switch (Type)
            {
                case SourceType.External:
                    // A null File or Data is written as an empty string.
                    builder.Uri = File ?? String.Empty;
                    builder.Method = Method;
                    builder.Headers = Headers;
                    builder.Body = Body;
                    break;
                case SourceType.Embedded:
                    builder.Data = Data ?? String.Empty;
                    break;
                case SourceType.Expression:
                    return String.Empty;
            }

            // Auto writes no schema fields.
            switch (SchemaType)
            {
                case SchemaTypes.External:
                    builder.SchemaUri = SchemaFile;
                    builder.SchemaMethod = SchemaMethod;
                    builder.SchemaHeaders = SchemaHeaders;
                    builder.SchemaBody = SchemaBody;
                    break;
                case SchemaTypes.Embedded:
                    builder.SchemaData = SchemaData;
                    break;
            }

            return builder.ToString();
        }

        protected bool CheckConnectionStringChanged(string constantConnection, string dialogResultConnection)
        {
            // True when the constant is null or the strings differ under a case-sensitive
            // invariant comparison; for example "a" against "A" counts as changed.
            return constantConnection is null || string.Compare(dialogResultConnection, constantConnection, false, System.Globalization.CultureInfo.InvariantCulture) != 0;
        }

        protected override void AdvancedConnectionPropertyValueChanged(object sender, EventArgs e)
        {
            // The property name raised is the method's own name, not a property name.
            OnPropertyChanged(nameof(AdvancedConnectionPropertyValueChanged));
        }

        void JsonConnectionPropertyChanged(object sender, EventArgs e)
        {
            if (!(sender is XmlAndJsonConnectionBuilder connectionBuilder))
            {
                return;
            }

            // Keeps only the field that matches the current Type; for example an External source
            // with both File and Data set loses Data.
            switch (connectionBuilder.Type)
            {
                case SourceType.External:
                    {
                        var file = connectionBuilder.File;
                        ClearAll();
                        _file = file;
                    }
                    break;
                case SourceType.Embedded:
                    {
                        var embedded = connectionBuilder.Data;
                        ClearAll();
                        _data = embedded;
                    }
                    break;
                case SourceType.Expression:
                    {
                        ClearAll();
                    }
                    break;
            }
        }

        void ClearAll()
        {
            _file = null;
            _data = null;

            // _typeChanging is true only while the Type setter runs SetProperty, so method,
            // headers and body are dropped on a type switch and kept otherwise.
            if (_typeChanging)
            {
                _body = null;
                _method = null;
                _headers = null;
            }
        }
    }
}
