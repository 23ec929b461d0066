/*
 * Backs the JSON data source panel. It sorts the builder's current settings into a source kind
 * (external file, embedded data or expression) and a schema kind (auto, external file or
 * embedded), and exposes each builder field as a bindable property. Builder listeners re-raise
 * property changes and re-run detection when the connection string changes. The Type and
 * SchemaType setters clear the fields of the mode being left. The wizard can replace the whole
 * connection string, and GenerateJsonSchema derives an embedded schema from the file or the inline
 * data.
 */
#nullable enable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Text.Json;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.BI.Data.DataProviders.Json.Schema;
    using GrapeCity.Viewer.Common.Model;

    internal class JsonConnectionViewModel : BaseConnectionViewModel, IConnectionWithWizardViewModel
    {
        /// <summary>
        /// Cached kinds: only DetectType and the Type and SchemaType setters write them, and
        /// detection raises change events only when a value actually differs.
        /// </summary>
        private SourceType _type;
        private SchemaTypes _schemaType;
        private readonly Func<string, ResourceLocator, WizardResult> _runWizard;
        /// <summary>
        /// Opens a file path as a stream for schema generation; when it is not supplied, generating
        /// from an external file fails with a JsonException.
        /// </summary>
        private readonly Func<string, Stream?>? _getResource;
        private bool _generateSchemaEnabled;

        public JsonConnectionViewModel(
            JsonConnectionBuilder builder,
            PageReportModel.DataSource dataSource,
            Action<Action<PageReportModel.DataSource>> setModifierAsync,
            Func<string, ResourceLocator, WizardResult> runWizard,
            Func<string, Stream?>? getResource = null)
            : base(builder, dataSource, setModifierAsync)
        {
            _runWizard = runWizard;
            _getResource = getResource;

            // Listeners are attached before the first detection, so the panel starts in a state
            // that matches the builder and stays in step with later builder edits.
            SubscribeToChanges(builder);

            DetectType();
            UpdateGenerateSchemaEnabled();
        }

        public enum SchemaTypes
        {
            /// <summary>
            /// Used when neither SchemaFile nor SchemaData is set, and for every expression source.
            /// </summary>
            Auto,
            External,
            Embedded
        }

        public enum SourceType
        {
            External,
            Embedded,
            Expression
        }

        private void SubscribeToChanges(JsonConnectionBuilder builder)
        {
            builder.Listen(x => x.File, () =>
            {
                RaisePropertyChanged(nameof(File));
            });
            builder.Listen(x => x.Data, () =>
            {
                UpdateGenerateSchemaEnabled();
                RaisePropertyChanged(nameof(Data));
            });
            // An empty or blank connection string does not re-run detection, so the kind chosen in
            // the Type setter, which blanks the string, is kept.
            builder.Listen(x => x.ConnectionString, () =>
            {
                UpdateGenerateSchemaEnabled();
                RaisePropertyChanged(nameof(Expression));

                if (!string.IsNullOrWhiteSpace(ConnectionString))
                {
                    DetectType();
                }
            });
            builder.Listen(x => x.SchemaFile, () =>
            {
                RaisePropertyChanged(nameof(SchemaFile));
            });
            builder.Listen(x => x.SchemaData, () =>
            {
                RaisePropertyChanged(nameof(SchemaData));
            });
        }

        private void DetectType()
        {
            SourceType detectedType;
            SchemaTypes detectedSchemaType;
            // An expression takes precedence over everything else; any other string is classified
            // by the builder data, e.g. Data null gives External and Data "[1]" gives Embedded.
            if (Builder.ConnectionString.IsExpression && !Builder.ConnectionString.IsEmptyString)
            {
                detectedType = SourceType.Expression;
                detectedSchemaType = SchemaTypes.Auto;
            }
            else
            {
                detectedType = Builder.Data == null ? SourceType.External : SourceType.Embedded;
                // SchemaFile takes precedence: with both SchemaFile and SchemaData set the schema
                // kind is External, and with only SchemaData set it is Embedded.
                detectedSchemaType = SchemaFile == null
                    ? (SchemaData == null ? SchemaTypes.Auto : SchemaTypes.Embedded)
                    : SchemaTypes.External;
            }

            if (_type != detectedType)
            {
                _type = detectedType;
                RaisePropertyChanged(nameof(Type));
                RaisePropertyChanged(nameof(IsSchemaConfigEnabled));
            }

            if (_schemaType != detectedSchemaType)
            {
                _schemaType = detectedSchemaType;
                RaisePropertyChanged(nameof(SchemaType));
            }
        }

        public void RunWizard(ResourceLocator proxy)
        {
            // The wizard receives the current string; a cancelled result leaves it untouched,
            // otherwise its string replaces the whole connection string.
            var result = _runWizard(ConnectionString, proxy);
            if (result.Cancelled)
            {
                return;
            }

            ConnectionString = result.ConnectionString;
        }

        public bool EditButtonVisible => true;

        private JsonConnectionBuilder Builder => (JsonConnectionBuilder)ConnectionBuilder;

        public SourceType Type
        {
            get => _type;
            set
            {
                var oldValue = _type;
                if (_type != value)
                {
                    // clear related data when the mode changes
                    Data = null;
                    File = null;
                    Body = null;
                    Method = null;
                    Headers = null;

                    // Blanking the string does not make OnConnectionStringSet re-detect, because
                    // it only detects for non-blank strings, so the value stored below is not
                    // overwritten.
                    ConnectionString = string.Empty;
                }

                this.SetProperty(ref _type, value);

                // oldValue is captured before SetProperty, so IsSchemaConfigEnabled is announced
                // only on a real switch.
                if (oldValue != value)
                {
                    RaisePropertyChanged(nameof(IsSchemaConfigEnabled));
                }
            }
        }

        public SchemaTypes SchemaType
        {
            get => _schemaType;
            set
            {
                if (_schemaType != value )
                {
                    // Cleanup filed from other schema type
                    if (!string.IsNullOrEmpty(ConnectionString))
                    {
                        // The schema fields are cleared only when a connection string exists; with
                        // an empty string the stored SchemaFile and SchemaData are left as they
                        // are.
                        SchemaData = null;
                        SchemaFile = null;
                    }
                }

                this.SetProperty(ref _schemaType, value);
            }
        }

        /// <summary>
        /// Schema settings are disabled for expression sources, for which detection always reports
        /// the Auto schema kind.
        /// </summary>
        public bool IsSchemaConfigEnabled => Type != SourceType.Expression;

        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string? Expression
        {
            // Returns null unless the source is an expression, so the expression editor shows
            // nothing for file or embedded sources; the setter skips the write when the string is
            // unchanged.
            get => Type != SourceType.Expression ? null : ConnectionString;
            set
            {
                if (ConnectionString != value)
                {
                    SaveConnectionString(value);
                }
            }
        }

        [Editor(typeof(FileUiTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [FileUiTypeEditor("JsonFileTypeEditor_OpenFileTitle", "JsonFileTypeEditor_Filter", "json")]
        public string? File
        {
            get => Builder.File;
            set => Builder.File = value;
        }

        public string? Data
        {
            get => Builder.Data;
            set
            {
                // Runs before the builder is updated; the Data listener registered in
                // SubscribeToChanges recomputes the flag once the builder holds the new value.
                UpdateGenerateSchemaEnabled();
                Builder.Data = value;
            }
        }

        [Editor(typeof(FileUiTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [FileUiTypeEditor("JsonFileTypeEditor_OpenFileTitle", "JsonFileTypeEditor_Filter", "json")]
        public string? SchemaFile
        {
            get => Builder.SchemaFile;
            set => Builder.SchemaFile = value;
        }

        public string? SchemaData
        {
            get => Builder.SchemaData;
            set => Builder.SchemaData = value;
        }

        public string? Method
        {
            get => Builder.Method;
            set => Builder.Method = value;
        }

        public string? Headers
        {
            get => Builder.Headers;
            set => Builder.Headers = value;
        }

        public string? Body
        {
            get => Builder.Body;
            set => Builder.Body = value;
        }

        private void UpdateGenerateSchemaEnabled()
        {
            // Example: with Data empty and File "orders.json" the flag is true; with both null or
            // empty it is false.
            GenerateSchemaEnabled = !string.IsNullOrEmpty(Data) || !string.IsNullOrEmpty(File);
        }

        public bool GenerateSchemaEnabled
        {
            get => _generateSchemaEnabled;
            set => this.SetProperty(ref _generateSchemaEnabled, value);
        }

        private string GenerateJsonSchemaImpl()
        {
            var schema = string.Empty;
            // Expression sources, and external or embedded sources that have no file or data, fall
            // through and return an empty string.
            if (Type == SourceType.External && !string.IsNullOrEmpty(File))
            {
                var stream = _getResource?.Invoke(File);
                // A null stream, including the case where no resource delegate was given, is
                // reported as an invalid data path.
                if (stream == null)
                {
                    throw new JsonException(CommonResources.JsonDataPathInvalid);
                }

                // The reader owns the stream and disposes it when the method returns.
                using var reader = new StreamReader(stream);
                schema = JsonSchemaGenerator.GenerateSchema(reader, Formatting.Indented);
            }
            else if (Type == SourceType.Embedded && !string.IsNullOrWhiteSpace(Data))
            {
                schema = JsonSchemaGenerator.GenerateSchema(Data!, Formatting.Indented);
            }

            return schema;
        }

        protected override void OnConnectionStringSet()
        {
            // Re-detects after any non-blank replacement, for example one made by RunWizard, then
            // announces ConnectionString itself.
            if (!string.IsNullOrWhiteSpace(ConnectionString))
            {
                DetectType();
            }

            RaisePropertyChanged(nameof(ConnectionString));
        }

        public void GenerateJsonSchema()
        {
            // Switching to Embedded first lets the SchemaType setter clear the old schema fields
            // before the generated text is written; the reverse order would wipe the new schema.
            // If generation throws, SchemaType has already changed but SchemaData has not.
            SchemaType = SchemaTypes.Embedded;
            SchemaData = GenerateJsonSchemaImpl();
            Builder.SchemaHeaders = string.Empty;
        }
    }
}
