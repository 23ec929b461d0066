/*
 * Serves resources from memory. A reader and a writer are created on first request over one shared
 * MemoryStream, and each is reused on later calls whatever the culture. GetResourcesData finishes
 * the writer, copies the stream's bytes and then calls Terminate. Terminate releases the reader,
 * the writer and the stream, so the next request starts again with an empty stream.
 */
using System.ComponentModel.Design;
using System.Globalization;
using System.IO;
using System.Resources;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    class ResourceService : IResourceService
    {
        private ResXResourceReader _reader;
        private ResXResourceWriter _writer;
        private MemoryStream _stream;


        /// <summary>
        /// Each member is closed and set to null, so a second call does nothing.
        /// </summary>
        internal void Terminate()
        {
            if (_reader != null)
            {
                _reader.Close();
                _reader = null;
            }
            if (_writer != null)
            {
                _writer.Close();
                _writer = null;
            }
            if (_stream != null)
            {
                _stream.Close();
                _stream = null;
            }
        }


        internal byte[] GetResourcesData()
        {
            byte[] results;                         // byte[] of the resource stream
            // If no reader or writer was ever requested, there is no stream and the result is
            // null.
            if (_stream is null)
                results = null;
            else
            {
                // Closing the ResXResourceWriter writes the resx content into the stream, and
                // MemoryStream.ToArray still works after the stream is closed.
                if (_writer is not null) // close the resource writer
                {
                    _writer.Close();
                    _writer = null;
                }
                else                    // otherwise, flush the stream
                {
                    _stream.Flush();
                }
                results = _stream.ToArray();
                Terminate();
            }
            return results;
        }


        public IResourceReader GetResourceReader(CultureInfo info)
        {
            if (_reader is null)
            {
                if (_stream == null)
                    _stream = new MemoryStream();

                // If the writer was requested first, the reader is built over that same stream.
                _reader = new ResXResourceReader(_stream);
            }
            return _reader;
        }


        public IResourceWriter GetResourceWriter(CultureInfo info)
        {
            if (_writer is null)
            {
                if (_stream is null)
                    _stream = new MemoryStream();

                _writer = new ResXResourceWriter(_stream);
            }
            return _writer;
        }
    }
}
