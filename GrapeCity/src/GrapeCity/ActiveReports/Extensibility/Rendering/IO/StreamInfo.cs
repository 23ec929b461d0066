/*
 * Describes one output stream by its URI and MIME type, with derived classes supplying the content
 * through OpenStream.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.IO
{
    public abstract class StreamInfo
    {
        private readonly System.Uri _uri;
        private readonly string _mimeType;

        public StreamInfo(System.Uri uri, string mimeType)
        {
            // The URI is required, while the MIME type may be null.
            if (uri == null)
            {
                throw new System.ArgumentNullException(nameof(uri));
            }

            _uri = uri;
            _mimeType = mimeType;
        }

        public System.Uri Uri
        { 
            get { return _uri; }
        }

        public string MimeType
        { 
            get { return _mimeType; }
        }
        
        public abstract System.IO.Stream OpenStream();
    }
}
