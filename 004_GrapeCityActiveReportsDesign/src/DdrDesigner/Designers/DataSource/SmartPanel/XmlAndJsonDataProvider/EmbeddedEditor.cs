/*
 * Keeps a text payload for an embedded data source and shows it in a text box, where the user can
 * edit it or replace it by loading a file or URL through FileToEmbed. Values set from code go
 * through SetData, which suppresses DataChanged, while user edits and successful loads raise it.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal sealed partial class EmbeddedEditor : ItemBasePage
	{
		public event EventHandler DataChanged;

		public EmbeddedEditor(IServiceProvider serviceProvider) : base(serviceProvider, "")
		{
			InitializeComponents();
		}

		public string Data
		{
			get { return _data; }
			set { SetData(value); }
		}

		private void SetData(string data)
		{
			if (_data == data) return;
			_data = data;
			_preventDataChangedEvent = true;
			try
			{
				const int maxDataLength = 4096;
				// Example: a 5000-character value shows the first 4096 characters and locks the
				// box; because TbDataOnTextChanged skips read-only boxes, _data still keeps all
				// 5000.
				if (_data?.Length > maxDataLength)
				{
					_tbData.ReadOnly = true;
					_tbData.Text = _data.Substring(0, maxDataLength);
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

		protected override void Dispose(bool disposing)
		{
			if (_tbData != null)
			{
				// The handler is detached before Text is cleared, so clearing neither overwrites
				// _data nor raises DataChanged.
				_tbData.TextChanged -= TbDataOnTextChanged;
				_tbData.Text = null;
			}
			_data = null;
			base.Dispose(disposing);
		}

		private void TbDataOnTextChanged(object sender, EventArgs e)
		{
			if (_tbData.ReadOnly) return;
			if (_preventDataChangedEvent) return;
			_data = _tbData.Text;
			DataChanged?.Invoke(this, EventArgs.Empty);
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public string FileToEmbed
		{
			get { return _fileToEmbed; }
			set
			{
				if (_fileToEmbed == value || string.IsNullOrEmpty(value))
					return;
				string data = TryLoadData(value);
				// When loading fails the existing data and path stay, so the file can be picked again.
				if (data == null)
					return;
				_fileToEmbed = value;
				SetData(data);
				// Raised here because SetData suppresses DataChanged.
				DataChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private string TryLoadData(string value)
		{
			try
			{
				Uri storedUri;
				// Absolute non-file URIs are downloaded; file URIs use their local path, and
				// anything else is resolved as a relative path through DesignerHelper.
				if (Uri.TryCreate(value, UriKind.Absolute, out storedUri) && !storedUri.IsFile)
				{
					using var webResponse = WebRequest.Create(storedUri).GetResponse();
					using var responseStream = webResponse.GetResponseStream();
					using var streamReader = new StreamReader(responseStream);
					return streamReader.ReadToEnd();
				}

				string path = storedUri?.LocalPath ?? DesignerHelper.GetAbsolutePath(ServiceProvider, value);
				// The suffix test is case-sensitive, so only a lowercase .xml name is parsed as
				// XML and everything else is read as plain text.
				return path.EndsWith(".xml") ? ReadXmlFile(path) : File.ReadAllText(path);
			}
			catch (Exception ex) when (ex is IOException || ex is WebException || ex is XmlException || ex is UnauthorizedAccessException)
			{
				// The null result makes FileToEmbed keep its old path and data.
				MessageBox.Show(this, ex.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
		}

		private static string ReadXmlFile(string filePath)
		{
			var xmlDoc = new XmlDocument();
			// With no resolver, Load fetches no external DTDs or entities.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(filePath);
			return xmlDoc.InnerXml;
		}
	}
}
