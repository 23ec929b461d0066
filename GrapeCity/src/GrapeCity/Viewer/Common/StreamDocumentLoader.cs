using System;
using System.IO;

namespace GrapeCity.Viewer.Common
{
    /// <summary>
    /// Represents stream as source of loading data
    /// </summary>
    public class StreamDocumentLoader : IDocumentLoader
    {
        private readonly Stream _stream;
        private readonly Uri _baseUri;

        /// <summary>
        /// Creates new instance of StreamDocumentLoader
        /// </summary>
        /// <param name="s">Stream</param>
        /// <param name="format">Format of document</param>
        public StreamDocumentLoader(Stream s, DocumentFormat format) : this(s, null, format)
	    {
	    }

        /// <summary>
        /// Creates new instance of StreamDocumentLoader
        /// </summary>
        /// <param name="s">Stream</param>
        /// <param name="baseUri">Provides a base URI that an ActiveReports Report can use to resolve its resources.</param>
        /// <param name="format">Format of document</param>
        public StreamDocumentLoader(Stream s, Uri baseUri, DocumentFormat format)
		{
			_stream = s;
            _baseUri = baseUri;
            DocumentFormat = format;
		}

        /// <summary>
        /// Format of loaded document
        /// </summary>
        public DocumentFormat DocumentFormat { get; private set; }

        /// <summary>
        /// Loading reads the given stream, so its position changes. This loader never disposes the
        /// stream; the caller owns it.
        /// </summary>
        void IDocumentLoader.Load(ILoadableFromFileAndStream obj)
        {
            // The overload without a URI is used when none was given, leaving resource resolution
            // to the loaded object.
            if ( _baseUri == null )
            {
                obj.LoadFromStream( _stream );
            }
            else
            {
                obj.LoadFromStream( _stream, _baseUri );
            }
	    }
    }

}
