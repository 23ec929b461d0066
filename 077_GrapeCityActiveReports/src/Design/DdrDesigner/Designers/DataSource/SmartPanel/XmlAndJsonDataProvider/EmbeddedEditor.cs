/*
 * Edits embedded data text for the XML/JSON data provider, either typed into a multiline box or
 * loaded from a file or URL through the FileToEmbed property. Data holds the full text, while the
 * box shows at most 4096 characters. Longer text is shown truncated and read-only, so the preview
 * never overwrites Data. Typing raises DataChanged through the TextChanged handler and loading a
 * file raises it from the FileToEmbed setter, while setting Data directly raises nothing.
 */
using System;
using System.Collections.Generic;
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
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
    internal sealed class EmbeddedEditor : ItemBasePage
    {
        /// <summary>
        /// This value is also the text box MaxLength. MaxLength limits only what the user types, so
        /// SetData truncates programmatic text itself.
        /// </summary>
        private const int TextBoxLimitation = 4096;

        private TextBoxEx _tbData;

        private PanelEx _panel;

        private string _fileToEmbed;

        private TypedValueEditor _fileSelectorEditor;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedEditor" /> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        public EmbeddedEditor(IServiceProvider serviceProvider)
            : base(serviceProvider, string.Empty)
        {
            this.InitializeComponents();
        }

        private string _data;

        public string Data
        {
            set
            {
                SetData(value);
            }
            get { return _data; }
        }

        /// <summary>
        /// Equal strings return early. Example: a 10,000-character string is stored whole in _data,
        /// while the box shows characters 0 to 4095 and becomes read-only. Null or shorter text is
        /// shown in full and stays editable. The flag keeps the resulting TextChanged from raising
        /// DataChanged.
        /// </summary>
        private void SetData(string data)
        {
            if (_data == data)
            {
                return;
            }
            _data = data;
            _preventDataChangedEvent = true;
            try
            {
                if (_data?.Length > TextBoxLimitation)
                {
                    _tbData.ReadOnly = true;
                    _tbData.Text = _data.Substring(0, TextBoxLimitation);
                }
                else
                {
                    _tbData.ReadOnly = false;
                    _tbData.Text = _data;
                }
            }
            finally
            {
                _preventDataChangedEvent = false;
            }
        }

        /// <summary>
        /// The TextChanged handler is removed before the text is cleared, so clearing it cannot
        /// write into _data or raise DataChanged.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_tbData != null)
            {
                _tbData.TextChanged -= TbDataOnTextChanged;
                _tbData.Text = null;
            }
            _data = null;
            base.Dispose(disposing);
        }

        private void InitializeComponents()
        {
            using (new SuspendLayoutTransaction(this, suspendPerformLayout: true))
            {
                // Binds an editor to this object's own FileToEmbed property, whose Editor
                // attribute selects EmbedUiTypeEditor.
                _fileSelectorEditor = CreateEditor(DataSourceSmartPanel.ConnectionEditor_SelectFileToBeEmbedded, this, nameof(FileToEmbed));
                _fileSelectorEditor.Dock = DockStyle.Top;

                _tbData = new TextBoxEx(ServiceProvider)
                          {
                              Dock = DockStyle.Top,
                              Multiline = true,
                              ScrollBars = ScrollBars.Both,
                              MaxLength = TextBoxLimitation,
                              MinimumSize = new System.Drawing.Size(0, 150)
                          };
                _tbData.TextChanged += TbDataOnTextChanged;
                _panel = new PanelEx
                {
                    Height = 10,
                    Dock = DockStyle.Top
                };

                // Top-docked controls are laid out starting from the last one added, so the file
                // selector appears on top, then the 10-pixel spacer, then the text box.
                Controls.AddRange(new Control[] { _tbData, _panel, _fileSelectorEditor });
                AutoSize = true;
            }
        }

        /// <summary>
        /// Returns while the box shows truncated text or while SetData is writing to it, so only
        /// user edits to text that fits in the box replace _data.
        /// </summary>
        private void TbDataOnTextChanged(object sender, EventArgs eventArgs)
        {
            if (_tbData.ReadOnly)
            {
                return;
            }
            if (_preventDataChangedEvent)
            {
                return;
            }
            _data = _tbData.Text;
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler DataChanged;

        /// <summary>
        /// EmbedUiTypeEditor reads these three values from this instance to set up its file dialog
        /// and drop-down for FileToEmbed.
        /// </summary>
        public string OpenDialogTitle { get; set; }

        public string OpenDialogFilter { get; set; }

        public string OpenDialogExtension { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Editor(typeof(EmbedUiTypeEditor), typeof(UITypeEditor))]
        public string FileToEmbed
        {
            set
            {
                if (_fileToEmbed == value || string.IsNullOrEmpty(value))
                {
                    return;
                }

                var data = TryLoadData(value);
                // When loading fails the existing data and path stay, so the file can be picked again.
                if (data == null)
                {
                    return;
                }

                _fileToEmbed = value;
                SetData(data);
                // Raised only after the data has loaded.
                DataChanged?.Invoke(this, EventArgs.Empty);
            }
            get { return _fileToEmbed; }
        }

        private bool _preventDataChangedEvent = false;

        /// <summary>
        /// Returns the loaded text, or shows the error and returns null when an IO, web, XML or
        /// access exception occurs; other exceptions propagate. Text that is not an absolute URI is
        /// resolved through DesignerUtilities.GetAbsolutePath, and a file URI uses its LocalPath.
        /// Any other absolute URI, such as an http URL, is fetched with WebRequest.
        /// </summary>
        private string TryLoadData(string fileToEmbed)
        {
            string result;
            try
            {
                Uri uri;
                if (!Uri.TryCreate(fileToEmbed, UriKind.Absolute, out uri) || uri.IsFile)
                {
                    var filePath = uri?.LocalPath ?? GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetAbsolutePath(this.ServiceProvider, fileToEmbed);

                    // The check is case-sensitive, so only paths ending in lowercase .xml are
                    // parsed as XML; all other files are read as raw text.
                    result = filePath.EndsWith(".xml")
                        ? ReadXmlFile(filePath)
                        : File.ReadAllText(filePath);
                }
                else
                {
                    var httpRequest = WebRequest.Create(uri);
                    using (WebResponse webResponse = httpRequest.GetResponse())
                    using (var receiveStream = webResponse.GetResponseStream())
                    using (var readStream = new StreamReader(receiveStream))
                    {
                        result = readStream.ReadToEnd();
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is WebException || ex is XmlException || ex is UnauthorizedAccessException)
            {
                MessageBox.Show(this, ex.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// External references are not resolved because XmlResolver is null. The result is the
        /// document as re-serialized by XmlDocument rather than the file's exact text, and
        /// malformed XML throws XmlException.
        /// </summary>
        private static string ReadXmlFile(string path)
        {
            var xmlDocument = new XmlDocument { XmlResolver = null };
            xmlDocument.Load(path);
            return xmlDocument.InnerXml;
        }
    }
}
