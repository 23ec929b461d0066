/*
 * Lets report code read and write its XML through a text-backed document. Read parses the current
 * text, while Write runs a caller's serializer into an indented UTF-8 buffer and replaces the
 * whole text with it. Text edits are forwarded to subscribers as OnReportCodeChanged.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace GrapeCity.ActiveReports.VisualStudio.Editor
{
    internal class XmlReportProvider : IReportProvider, IDisposable
    {
        private static readonly XmlWriterSettings XmlWriterSettings = new XmlWriterSettings
        {
            Indent = true,
            Encoding = Encoding.UTF8
        };

        private readonly TextProvider _textProvider;

        public XmlReportProvider(TextProvider textProvider)
        {
            _textProvider = textProvider;
            _textProvider.OnTextChanged += OnTextChanged;
        }

        private void OnTextChanged()
        {
            OnReportCodeChanged?.Invoke();
        }

        public event Action OnReportCodeChanged;

        public XmlReader Read()
        {
            // Parses a snapshot of the text taken at this call; later edits are not seen by this
            // reader.
            return XmlReader.Create(new StringReader(_textProvider.GetText()));
        }

        public void Write(Action<XmlWriter> saveAction)
        {
            using (Stream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, XmlWriterSettings))
                {
                    saveAction(writer);
                } // Dispose() flushes the writer before the buffer is read back below.

                stream.Position = 0;
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    // Encoding.UTF8 writes a byte-order mark; the StreamReader detects and
                    // consumes it, so the stored text does not start with one.
                    var result = reader.ReadToEnd();
                    _textProvider.SetText(result);
                }
            }
        }

        public IntPtr GetDocData()
        {
            return _textProvider.GetDocData();
        }

        public void Dispose()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            _textProvider.Dispose();
        }
    }
}
