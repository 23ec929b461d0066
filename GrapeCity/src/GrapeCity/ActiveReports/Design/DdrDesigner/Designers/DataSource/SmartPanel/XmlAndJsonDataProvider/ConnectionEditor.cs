/*
 * Builds the WinForms pages for choosing where XML or JSON report data comes from: an external
 * file or address, data embedded in the report, or an expression. ConnectionEditor hosts a
 * RadioButtonPages control keyed by SourceType and creates a provider-specific editor for each
 * page from factory methods. Choosing a page writes the builder's Type, and the builder's
 * ConnectionPropertyChanged event pushes Type back to the active page, so the two stay in step.
 * EmbeddedEditor mirrors the builder's Data property in a multiline text box and can load a picked
 * file or URL into it; when the content is longer than the box limit, it keeps the full text in a
 * buffer. EmbedUiTypeEditor supplies the open-dialog options for EmbeddedEditor.FileToEmbed,
 * looking up its strings by provider type name.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using XmlConnectionBuilder = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.XmlConnectionBuilder;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
    /// <summary>
    /// Top-level page of the connection editor; the optional nonExpressionControl is enabled only
    /// while the builder's source type is not Expression.
    /// </summary>
    internal class ConnectionEditor : ItemBasePage
    {
        readonly XmlAndJsonConnectionBuilder _connectionBuilder;
        RadioButtonPages<XmlAndJsonConnectionBuilder.SourceType> _pages;
        /// <summary>
        /// Assigned only for the JSON provider in GetExternalEditor; the XML editor is returned
        /// without being stored here.
        /// </summary>
        private ExternalEditor _externalEditor;
        readonly Control _nonExpressionControl;
        /// <summary>
        /// Both handlers are kept in fields so Dispose can unsubscribe the same delegate instances
        /// it subscribed.
        /// </summary>
        Action<XmlAndJsonConnectionBuilder.SourceType> _activePageChagned;
        EventHandler _connectionPropertyChanged;

        public ConnectionEditor(IServiceProvider serviceProvider, XmlAndJsonConnectionBuilder connectionBuilder, Control nonExpressionControl = null)
            : base(serviceProvider, string.Empty)
        {
            // The builder is required; every page factory and handler below dereferences it.
            _connectionBuilder = connectionBuilder ?? throw new ArgumentNullException(nameof(connectionBuilder));
            _nonExpressionControl = nonExpressionControl;
            InitializeComponents();
        }

        /// <summary>
        /// Returns null until a JSON external editor has been created, and always for the XML
        /// provider, because only the JSON branch stores the editor.
        /// </summary>
        public string GetJsonFileFieldValue()
        {
            return _externalEditor?.CurrentValue;
        }

        void InitializeComponents()
        {
            // Layout is suspended while the child controls are rebuilt and resumed when the
            // transaction is disposed.
            using (new SuspendLayoutTransaction(this, true))
            {
                AutoScroll = true;
                Controls.Clear();

                // Each SourceType maps to a caption and a factory; ActivePage starts from the
                // builder's current Type.
                _pages = new RadioButtonPages<XmlAndJsonConnectionBuilder.SourceType>(ServiceProvider, new()
                {
                    { XmlAndJsonConnectionBuilder.SourceType.External, new RadioButtonPages<XmlAndJsonConnectionBuilder.SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_ExternalType, GetExternalEditor) },
                    { XmlAndJsonConnectionBuilder.SourceType.Embedded, new RadioButtonPages<XmlAndJsonConnectionBuilder.SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_EmbeddedType, GetEmbeddedEditor) },
                    { XmlAndJsonConnectionBuilder.SourceType.Expression, new RadioButtonPages<XmlAndJsonConnectionBuilder.SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_ExpressionType, ()=> new ExpressionEditor(ServiceProvider, _connectionBuilder)) }
                }){
                    // Any provider type other than Json gets the XML title.
                    Title = _connectionBuilder.ProviderType == SmartPanelProviderType.Json ? DataSourceSmartPanel.ConnectionEditor_ChooseTypeOfDataJson: DataSourceSmartPanel.ConnectionEditor_ChooseTypeOfDataXML,
                    Dock = DockStyle.Top,
                    ActivePage = _connectionBuilder.Type
                };

                if (_nonExpressionControl != null)
                {
                    // Binds Enabled to NonExpression so the control's initial state matches the
                    // builder's Type.
                    _nonExpressionControl.DataBindings.Add("Enabled", this, nameof(NonExpression));
                }

                // Writing Type clears the builder's file, data and expression whenever the value
                // differs, so switching pages discards what the other page held.
                _activePageChagned = value => {
                    _connectionBuilder.Type = value;
                    if (_nonExpressionControl != null)
                    {
                        // Enabled is also set directly here; for example, picking the Expression
                        // page disables the control at once.
                        _nonExpressionControl.Enabled = value != XmlAndJsonConnectionBuilder.SourceType.Expression;
                    }
                };

                _pages.ActivePageChagned += _activePageChagned;

                // Every builder property change raises ConnectionPropertyChanged, so after any
                // edit or reparse the active page is reset to the builder's Type.
                _connectionPropertyChanged = (sender, e) => _pages.ActivePage = (_connectionBuilder).Type;
                _connectionBuilder.ConnectionPropertyChanged += _connectionPropertyChanged;

                Controls.Add(_pages);
            }
        }

        /// <summary>
        /// The builder is passed in rather than owned here; unsubscribing keeps it from holding a
        /// reference to this disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _connectionBuilder.ConnectionPropertyChanged -= _connectionPropertyChanged;
                _pages.ActivePageChagned -= _activePageChagned;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The XML editor also receives the TransformationDoc property name; the JSON editor only
        /// edits File. Any other provider type throws.
        /// </summary>
        ExternalEditor GetExternalEditor()
        {
            switch (_connectionBuilder.ProviderType)
            {
                case SmartPanelProviderType.Xml:
                    return new XmlExternalEditor(ServiceProvider, _connectionBuilder, nameof(XmlConnectionBuilder.File), nameof(XmlConnectionBuilder.TransformationDoc));
                case SmartPanelProviderType.Json:
                    _externalEditor = new ExternalEditor(ServiceProvider, _connectionBuilder, nameof(JsonConnectionBuilder.File));
                    return _externalEditor;
            }

            throw new Exception($"There is no external editor for {_connectionBuilder.ProviderType} data provider");
        }

        /// <summary>
        /// Same dispatch as GetExternalEditor: XML gets XmlEmbeddedEditor with the extra
        /// TransformationDoc name, JSON the plain EmbeddedEditor, and anything else throws.
        /// </summary>
        EmbeddedEditor GetEmbeddedEditor()
        {
            switch (_connectionBuilder.ProviderType)
            {
                case SmartPanelProviderType.Xml:
                    return new XmlEmbeddedEditor(ServiceProvider, _connectionBuilder,
                        nameof(XmlConnectionBuilder.Data), nameof(XmlConnectionBuilder.File),
                        nameof(XmlConnectionBuilder.TransformationDoc));
                case SmartPanelProviderType.Json:
                    return new EmbeddedEditor(ServiceProvider, _connectionBuilder, nameof(JsonConnectionBuilder.Data), nameof(JsonConnectionBuilder.File));
            }

            throw new Exception($"There is no embedded editor for {_connectionBuilder.ProviderType} data provider");
        }

        public bool NonExpression => _connectionBuilder.Type != XmlAndJsonConnectionBuilder.SourceType.Expression;
    }

    /// <summary>
    /// Edits embedded data through property names, so one class serves both providers:
    /// _dataPropertyName and _filePropertyName are resolved on the builder through
    /// ComponentProperty.
    /// </summary>
    internal class EmbeddedEditor : ItemBasePage
    {
        readonly XmlAndJsonConnectionBuilder _connectionBuilder;
        readonly string _dataPropertyName;
        readonly string _filePropertyName;
        protected TextBoxEx _tbData;
        private PanelEx _panel;
        string _fileToEmbed;
        TypedValueEditor _editor;
        ComponentProperty _dataProperty;
        ComponentProperty _fileProperty;
        /// <summary>
        /// Holds the full file text when a local file is larger than the 65536 limit; the text box
        /// then shows only the first 65536 characters.
        /// </summary>
        string _fileSourceTextBuffer;

        public EmbeddedEditor(IServiceProvider serviceProvider, XmlAndJsonConnectionBuilder connectionBuilder, string dataPropertyName, string filePropertyName)
            : base(serviceProvider, string.Empty)
        {
            _connectionBuilder = connectionBuilder;
            _dataPropertyName = dataPropertyName;
            _filePropertyName = filePropertyName;

            _dataProperty = ComponentProperty.Create(_connectionBuilder, _dataPropertyName);
            _fileProperty = ComponentProperty.Create(_connectionBuilder, _filePropertyName);

            InitializeComponents();
            // Copied here so EmbedUiTypeEditor can pick dialog strings from the editor instance.
            ProviderType = connectionBuilder.ProviderType;
            _connectionBuilder.PropertyChanged += ConnectionBuilderOnConnectionPropertyChanged;
        }

        /// <summary>
        /// TextChanged is detached before Text is cleared, so clearing the box does not write null
        /// back into the builder's data property.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _connectionBuilder.PropertyChanged -= ConnectionBuilderOnConnectionPropertyChanged;

            if (_tbData != null)
            {
                _tbData.TextChanged -= TbDataOnTextChanged;
                _tbData.Text = null;
            }

            _dataProperty = null;
            _fileProperty = null;
            _fileSourceTextBuffer = null;

            base.Dispose(disposing);
        }

        void ConnectionBuilderOnConnectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // TextChanged is detached while the box is updated from the builder, so the new text
            // is not written straight back to the builder.
            _tbData.TextChanged -= TbDataOnTextChanged;
            if (e.PropertyName == _dataPropertyName)
            {
                _tbData.Text = (string)_dataProperty.GetValue();
            }
            else if (e.PropertyName == _filePropertyName)
            {
                // Setting FileToEmbed loads the file into the text box; its own write of the file
                // property finds an equal value and raises nothing.
                FileToEmbed = (string)_fileProperty.GetValue();
                _editor.ComponentProperty = ComponentProperty.Create(this, "FileToEmbed");
            }
            _tbData.TextChanged += TbDataOnTextChanged;

        }

        void InitializeComponents()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                _editor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_SelectFileToBeEmbedded, this, nameof(FileToEmbed));
                _editor.Dock = DockStyle.Top;

                // A null data value is treated as empty.
                var v = _dataProperty.GetValue() as string ?? string.Empty;
                _tbData = new TextBoxEx(ServiceProvider)
                {
                    Dock = DockStyle.Top,
                    Multiline = true,
                    ScrollBars = ScrollBars.Both,
                    Text = (v).Length > 65536 ? v.Substring(0, 65536) : v,
                    Enabled = v.Length <= 65536,
                    MaxLength = 65536,
                    MinimumSize = new System.Drawing.Size(0, 150)
                };
                _tbData.TextChanged += TbDataOnTextChanged;

                _panel = new PanelEx
                {
                    Height = 10,
                    Dock = DockStyle.Top
                };

                // With Dock = Top the last-added control is placed highest, so the file picker
                // appears above the 10-pixel spacer panel, which is above the text box.
                Controls.AddRange(new Control[] { _tbData, _panel, _editor });

                AutoSize = true;
            }
        }

        void TbDataOnTextChanged(object sender, EventArgs e)
        {
            // The builder handler is detached during the write so this change is not echoed back
            // into the text box.
            _connectionBuilder.PropertyChanged -= ConnectionBuilderOnConnectionPropertyChanged;

            if (_tbData.Enabled)
            {
                _dataProperty.SetValue(_tbData.Text);
            }
            else
            {
                // A disabled box shows only a truncated copy, so the full buffered file text is
                // written when present; otherwise the displayed text is used.
                _dataProperty.SetValue(_fileSourceTextBuffer ?? _tbData.Text);
            }

            _connectionBuilder.PropertyChanged += ConnectionBuilderOnConnectionPropertyChanged;
        }

        /// <summary>
        /// Routes FileToEmbed editing through EmbedUiTypeEditor's file dialog.
        /// </summary>
        [Editor(typeof(EmbedUiTypeEditor), typeof(UITypeEditor))]
        public string FileToEmbed
        {
            get => _fileToEmbed;
            set
            {
                // An unchanged, null or empty path is ignored, leaving the current data in place.
                if (_fileToEmbed == value || string.IsNullOrEmpty(value))
                {
                    return;
                }

                // The previous path and enabled state are saved so the catch block can restore
                // them.
                var previousFile = _fileToEmbed;
                var previousEnabled = _tbData.Enabled;
                _fileToEmbed = value;

                try
                {
                    _fileSourceTextBuffer = null;
                    // An absolute address whose scheme is not file is downloaded; relative paths
                    // and file URIs fall through to the local-file branch.
                    if (Uri.TryCreate(value, UriKind.Absolute, out var uri) && !uri.IsFile)
                    {
                        using (var response = WebRequest.Create(uri).GetResponse())
                        {
                            using (var stream = response.GetResponseStream())
                            {
                                using (var sr = new StreamReader(stream))
                                {
                                    _tbData.Text = sr.ReadToEnd();
                                    // Text assigned in code is not limited by MaxLength, so a long
                                    // download stays whole in the box, which is then disabled, and
                                    // TbDataOnTextChanged writes that full text to the data
                                    // property.
                                    _tbData.Enabled = _tbData.Text.Length <= 65536;
                                }
                            }
                        }

                        // The return skips the local-file branch after recording the address.
                        _fileProperty.SetValue(value);
                        return;
                    }

                    // File URIs use their local path; anything else is resolved to an absolute
                    // path by DesignerUtilities against the designer's services.
                    var filename = uri != null
                        ? new FileInfo(uri.LocalPath)
                        : new FileInfo(GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetAbsolutePath(ServiceProvider, value));

                    // FileInfo.Length counts bytes, while the text limit counts characters; a
                    // 100000-byte file takes this branch even if it decodes to fewer characters.
                    if (filename.Length > 65536)
                    {
                        _tbData.Enabled = false;
                        // EndsWith is case-sensitive here, so a name ending in ".XML" is read as
                        // plain text.
                        if (filename.FullName.EndsWith(".xml"))
                        {
                            _fileSourceTextBuffer = ReadXmlFile(filename);
                        }
                        else
                        {
                            _fileSourceTextBuffer = System.IO.File.ReadAllText(filename.FullName);
                        }

                        _tbData.Text = _fileSourceTextBuffer.Length > 65536 ? _fileSourceTextBuffer.Substring(0, 65536) : _fileSourceTextBuffer;
                    }
                    else
                    {
                        _tbData.Enabled = true;
                        if (filename.FullName.EndsWith(".xml"))
                        {
                            _tbData.Text = ReadXmlFile(filename);
                        }
                        else
                        {
                            _tbData.Text = System.IO.File.ReadAllText(filename.FullName);
                        }
                    }

                    // The file property is written only after the content has loaded without
                    // error.
                    _fileProperty.SetValue(value);
                }
                catch (Exception ex) when (ex is IOException || ex is WebException || ex is XmlException || ex is UnauthorizedAccessException)
                {
                    // The embedded data and path stay as they were, so the file can be picked again.
                    _fileToEmbed = previousFile;
                    _tbData.Enabled = previousEnabled;
                    // The error is shown to the user and not rethrown.
                    MessageBox.Show(this, ex.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// No XmlResolver is set, so external DTDs and entities are not fetched while loading; the
        /// returned InnerXml is reserialized markup, and insignificant whitespace is dropped
        /// because PreserveWhitespace stays false.
        /// </summary>
        private static string ReadXmlFile(FileInfo file)
        {
            var xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load(file.FullName);

            return xml.InnerXml;
        }

        public SmartPanelProviderType ProviderType { get; set; }
    }

    /// <summary>
    /// Supplies the open-file dialog settings for EmbeddedEditor.FileToEmbed.
    /// </summary>
    internal sealed class EmbedUiTypeEditor : GrapeCity.ActiveReports.Design.Win.Internal.FileTypeEditorBase
    {
        protected override FileEditorOptions GetOptions(ITypeDescriptorContext context)
        {
            // The context instance must be an EmbeddedEditor; any other instance makes this cast
            // throw.
            var editor = (EmbeddedEditor)context.Instance;
            var providerType = editor.ProviderType;

            var debugResourceManager = new System.Resources.ResourceManager(typeof(CommonResources));
            // Resource keys are the provider name plus a suffix, for example "Json" followed by
            // TitleSuffix; a missing key yields null.
            string title = debugResourceManager.GetString(providerType.ToString() + TitleSuffix);
            string filter = debugResourceManager.GetString(providerType.ToString() + FilterSuffix);

            return new FileEditorOptions
            {
                OpenDialogTitle = title,
                OpenDialogFilter = filter,
                DropDownFilesExtension = providerType.ToString()
            };
        }
    }
}
