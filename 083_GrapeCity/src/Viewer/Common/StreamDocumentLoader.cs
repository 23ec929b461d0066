/*
 * Hands a caller-supplied stream to whatever loadable object Load receives, passing a base URI
 * when one was given. When that object is an RdfDocumentReport, it then marks each loaded page
 * according to the license level. The stream is only passed on here and is never disposed or
 * rewound.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.Viewer.Common
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class StreamDocumentLoader : IDocumentLoader
    {
        private readonly Stream _stream;
        private readonly Uri _baseUri;
        /// <summary>
        /// Defaults to Professional, so only the constructor that takes a licenseLevel can turn
        /// page marking on.
        /// </summary>
        private readonly LicenseLevel _licenseLevel = LicenseLevel.Professional;

        /// <summary>
        /// Chains with a null base URI and then replaces the default level.
        /// </summary>
        public StreamDocumentLoader(Stream s, DocumentFormat format, LicenseLevel licenseLevel)
            :this(s, null, format)
        {
            _licenseLevel = licenseLevel;
        }

        public StreamDocumentLoader(Stream s, DocumentFormat format)
            :this(s, null, format)
        {
        }

        public StreamDocumentLoader(Stream s, Uri baseUri, DocumentFormat format)
        {
            _stream = s;
            _baseUri = baseUri;
            DocumentFormat = format;
        }

        public DocumentFormat DocumentFormat { get; private set; }

        void IDocumentLoader.Load(ILoadableFromFileAndStream obj)
        {
            // A null base URI selects the one-argument overload; otherwise the URI is passed along
            // with the stream.
            if (null == _baseUri)
                obj.LoadFromStream(_stream);
            else
                obj.LoadFromStream(_stream, _baseUri);
            // Runs after loading, so it acts on the pages just read from the stream.
            if (obj is RdfDocumentReport rdfReport)
            {
                // Professional skips marking (this version's levels have no Enterprise). Every other level marks every page,
                // and the flag is true only for Standard.
                if (_licenseLevel != LicenseLevel.Professional)
                {
                    foreach (GrapeCity.ActiveReports.Document.Section.Page page in rdfReport.Document.Pages)
                    {
                        page.PutCopyright((_licenseLevel == LicenseLevel.Standard));
                    }
                }
            }
        }
    }
}
