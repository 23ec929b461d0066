/*
 * Embeds XML or JSON data into a connection builder as text. The constructor binds two builder
 * properties, one for the data text and one for the source path. Edits in the text box are written
 * to the data property. Setting FileToEmbed loads content from a web URL or a local file into the
 * box. Content over 65536 characters, or a local file over 65536 bytes, disables the box. The box
 * then shows only a prefix, while the full text is kept in a buffer and is what gets stored.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Managers;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Components;


using GrapeCity.ActiveReports.Data.CommandBuilder;
using GrapeCity.ActiveReports.Design.DdrDesigner.ComponentModel;
using System.Xml;
using GrapeCity.ActiveReports.Design.DdrDesigner.Components.DataConnection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
  internal partial class EmbeddedEditor : ItemBasePage
  {
    protected override void Dispose(bool disposing)
    {
      // Text-change handling is detached before the text is cleared, so clearing the box does not
      // write an empty value into the data property.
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

    private void TbDataOnTextChanged(object sender, EventArgs e)
    {
      // The builder-change handler is detached while the property is written, so this write does
      // not call it back.
      _connectionBuilder.PropertyChanged -= ConnectionBuilderOnConnectionPropertyChanged;
      if (_tbData.Enabled)
      {
        _dataProperty.SetValue(_tbData.Text);
      }
      else
      {
        // A disabled box shows only a truncated prefix, so the full buffered text is stored when
        // one exists.
        _dataProperty.SetValue(_fileSourceTextBuffer ?? _tbData.Text);
      }
      _connectionBuilder.PropertyChanged += ConnectionBuilderOnConnectionPropertyChanged;
    }

    public EmbeddedEditor(IServiceProvider serviceProvider, XmlAndJsonConnectionBuilder connectionBuilder, string dataPropertyName, string filePropertyName) : base(serviceProvider, string.Empty)
    {
      _connectionBuilder = connectionBuilder;
      _dataPropertyName = dataPropertyName;
      _filePropertyName = filePropertyName;

      // The property wrappers are created before InitializeComponents, and the builder handler is
      // attached last.
      _dataProperty = ComponentProperty.Create(_connectionBuilder, _dataPropertyName);
      _fileProperty = ComponentProperty.Create(_connectionBuilder, _filePropertyName);

      InitializeComponents();

      ProviderType = connectionBuilder.ProviderType;

      _connectionBuilder.PropertyChanged += ConnectionBuilderOnConnectionPropertyChanged;
    }

    public string FileToEmbed
    {
      get => _fileToEmbed;
      set
      {
        // A null or empty path is ignored rather than clearing the embedded data.
        if (_fileToEmbed == value || String.IsNullOrEmpty(value))
          return;

        var previousFile = _fileToEmbed;
        var previousEnabled = _tbData.Enabled;
        _fileToEmbed = value;
        try
        {
          _fileSourceTextBuffer = null;
          Uri url;
          if (Uri.TryCreate(value, UriKind.Absolute, out url) && !url.IsFile)
          {
            using (var response = WebRequest.Create(url).GetResponse())
            {
              using (var stream = response.GetResponseStream())
              {
                using (var sr = new StreamReader(stream))
                {
                  _tbData.Text = sr.ReadToEnd();
                  // This compares characters, while the file branch compares file bytes.
                  _tbData.Enabled = _tbData.Text.Length <= 256 * 256;
                }
              }
            }
          }
          else
          {
            // A file URI uses its local path. Any other value is treated as a path and resolved to
            // an absolute path first.
            var fileInfo = url != null ? new FileInfo(url.LocalPath) : new FileInfo(DesignerUtilities.GetAbsolutePath(ServiceProvider, value));

            if (fileInfo.Length > 256 * 256)
            {
              // The box is disabled before its text is set, so the resulting TextChanged stores
              // the full buffer. For example, a 100000-byte file shows its first 65536 characters
              // but stores all of them.
              _tbData.Enabled = false;
              if (fileInfo.FullName.EndsWith(".xml"))
              {
                _fileSourceTextBuffer = ReadXmlFile(fileInfo);
              }
              else
              {
                _fileSourceTextBuffer = File.ReadAllText(fileInfo.FullName);
              }
              _tbData.Text = _fileSourceTextBuffer.Substring(0, Math.Min(_fileSourceTextBuffer.Length, 256 * 256));
            }
            else
            {
              // The box is enabled before its text is set, so TextChanged stores the box text
              // itself.
              _tbData.Enabled = true;
              if (fileInfo.FullName.EndsWith(".xml"))
              {
                _tbData.Text = ReadXmlFile(fileInfo);
              }
              else
              {
                _tbData.Text = File.ReadAllText(fileInfo.FullName);
              }
            }
          }

          // The source path is stored only after the content has loaded; on a failure the text
          // and the stored path stay as they were.
          _fileProperty.SetValue(value);
        }
        catch (Exception ex) when (ex is IOException || ex is WebException || ex is XmlException || ex is UnauthorizedAccessException)
        {
          // The path is forgotten, so the file can be picked again.
          _fileToEmbed = previousFile;
          _tbData.Enabled = previousEnabled;
          MessageBox.Show(this, ex.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }

    private static string ReadXmlFile(FileInfo fileInfo)
    {
      var doc = new XmlDocument();
      // With no resolver, external resources referenced by the document are not fetched.
      doc.XmlResolver = null;
      doc.Load(fileInfo.FullName);
      // The result is the document's re-serialized markup, not the raw file text.
      return doc.InnerXml;
    }
  };
}
