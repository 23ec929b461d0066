/*
 * Gives the designer an in-memory ResX resource store. The reader and the writer are created
 * lazily over a single shared MemoryStream. GetResourcesData copies the stream's bytes out and
 * then calls Terminate, which closes and clears the stream, reader and writer. The next Get call
 * after that starts a new empty stream.
 */
using System;
using System.Globalization;
using System.IO;
using System.ComponentModel.Design;
using System.Resources;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal class ResourceService : IResourceService
    {
        private IDesignerHost _host;
        private ResXResourceReader _reader;
        private ResXResourceWriter _writer;
        private MemoryStream _stream;

        public ResourceService(IDesignerHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Each member is closed and then set to null, so repeated calls do not close anything
        /// twice.
        /// </summary>
        internal void Terminate()
        {
            if (_stream != null)
            {
                _stream.Close();
                _stream = null;
            }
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
        }

        internal byte[] GetResourcesData()
        {
            // The stream is created only by GetResourceReader or GetResourceWriter, so null means
            // neither was ever called.
            if (_stream == null)
            {
                return null;
            }

            _stream.Flush();
            byte[] buffer = _stream.ToArray();
            // Terminate runs after ToArray, so the returned array is a separate copy that outlives
            // the closed stream.
            Terminate();

            return buffer;
        }

        /// <summary>
        /// The culture argument is ignored, so every culture shares the same stream.
        /// </summary>
        public IResourceReader GetResourceReader(CultureInfo info)
        {
            if (_reader == null)
            {
                if (_stream == null)
                {
                    _stream = new MemoryStream();
                }
                // The reader reuses the writer's stream if one exists, so both work on the same
                // buffer.
                _reader = new ResXResourceReader(_stream);
            }

            return _reader;
        }

        public IResourceWriter GetResourceWriter(CultureInfo info)
        {
            if (_writer == null)
            {
                if (_stream == null)
                {
                    _stream = new MemoryStream();
                }
                _writer = new ResXResourceWriter(_stream);
            }

            return _writer;
        }
    }
}
