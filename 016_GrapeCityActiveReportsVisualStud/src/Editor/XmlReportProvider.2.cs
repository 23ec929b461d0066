/*
 * Exposes the text held by a TextProvider as report XML. Read parses the current text, and Write
 * serializes through an indented UTF-8 XmlWriter and replaces the text with the result. Each text
 * change is relayed as OnReportCodeChanged.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.Editor
{
    internal class XmlReportProvider : IReportProvider
    {
        private readonly TextProvider _textProvider;

        public XmlReportProvider(TextProvider textProvider)
        {
            _textProvider = textProvider;

            // Subscribed for the provider's lifetime, so every text edit raises
            // OnReportCodeChanged.
            _textProvider.OnTextChanged += OnTextChanged;
        }

        private void OnTextChanged()
        {
            OnReportCodeChanged?.Invoke();
        }

        public event Action OnReportCodeChanged;

        public XmlReader Read()
        {
            // Each call parses a fresh snapshot of the text, and the caller owns the returned
            // reader.
            return XmlReader.Create(new StringReader(_textProvider.GetText()));
        }

        public void Write(Action<XmlWriter> saveAction)
        {
            using Stream stream = new MemoryStream();

            // The writer is closed before rewinding so that its buffered output is flushed into
            // the stream.
            using (XmlWriter xmlWriter = XmlWriter.Create(stream, XmlWriterSettings))
            {
                saveAction(xmlWriter);
            }

            stream.Position = 0;

            // XmlWriter with Encoding.UTF8 writes a byte order mark; StreamReader consumes it, so
            // the stored text does not start with one.
            using var reader = new StreamReader(stream, Encoding.UTF8);

            _textProvider.SetText(reader.ReadToEnd());
        }

        public IntPtr GetDocData()
        {
            return _textProvider.GetDocData();
        }

        public void Dispose()
        {
            // The underlying text provider must be disposed on the UI thread.
            ThreadHelper.ThrowIfNotOnUIThread();
            _textProvider.Dispose();
        }

        private static readonly XmlWriterSettings XmlWriterSettings = new XmlWriterSettings
        {
            Indent = true,
            Encoding = Encoding.UTF8
        };
    }
}
