using System;
using System.ComponentModel;
using System.Linq;
using System.IO;
using GrapeCity.ActiveReports.AR;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;

namespace GrapeCity.Viewer.WinformsSpecific
{
	using DocumentFormat = GrapeCity.Viewer.Common.DocumentFormat;
	/// <summary>
	/// Loads a document from a file.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FileDocumentLoader : IDocumentLoader
	{
		/// <summary>
		/// The file is checked for existence when the loader is built, not when the document is
		/// loaded.
		/// </summary>
		private readonly FileInfo _fileInfo;
		/// <summary>
		/// The default is a level that adds no banner. It applies only to constructors that do not
		/// take a license level.
		/// </summary>
		private readonly LicenseLevel _licenseLevel = LicenseLevel.Professional;

		/// <summary>
		/// Initializes a new instance of the <see cref="FileDocumentLoader"/> class loading a document from the specified file.
		/// </summary>
		/// <param name="fileInfo">File info.</param>
		/// <param name="licenseLevel">License level.</param>
		public FileDocumentLoader(FileInfo fileInfo, LicenseLevel licenseLevel) : this(fileInfo, DetectDocumentFormat(fileInfo))
		{
			// This runs after the chained constructor has checked the file and set the format. So
			// a missing file or unknown extension throws before the license level is stored.
			this._licenseLevel = licenseLevel;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FileDocumentLoader"/> class loading a document from the specified file.
		/// </summary>
		/// <param name="fileInfo">File info.</param>
		public FileDocumentLoader(FileInfo fileInfo) : this(fileInfo, DetectDocumentFormat(fileInfo)) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="FileDocumentLoader"/> class loading a document of the specified format from the specified file.
		/// </summary>
		/// <param name="fileInfo">File info.</param>
		/// <param name="format">Document format.</param>
		/// This constructor is useful when the document format is determined externally, for instance using data from HTTP header or form field.
		public FileDocumentLoader(FileInfo fileInfo, DocumentFormat format)
		{
			// A missing file fails here, at construction, so Load never has to deal with it.
			if (!fileInfo.Exists) throw new ArgumentException("no file at " + fileInfo.FullName);
			DocumentFormat = format;
			this._fileInfo = fileInfo;
		}

		/// <summary>
		/// Detects the document format.
		/// </summary>
		/// <returns>The document format.</returns>
		/// <param name="extension">Extension.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static DocumentFormat? DetectDocumentFormat(string extension)
		{
			// Matching ignores case, so ".RPX" and ".rpx" both give Rpx. The leading dot is
			// required, as in FileInfo.Extension.
			switch (extension.ToLowerInvariant())
			{
				case ".rpx": return DocumentFormat.Rpx;
				// A multi-part extension such as ".rdlx-snap" is matched as one token, because
				// FileInfo.Extension returns everything after the last dot.
				case ".rdlx-snap": return DocumentFormat.RdlxSnapshot;
				case ".rdf": return DocumentFormat.Rdf;
				// Three extensions map to one format and share a single loading path.
				case ".rdl":
				case ".rdlx":
				case ".rdlx-master": return DocumentFormat.Rdlx;
				// Null means the extension is not recognized. The FileInfo overload turns this
				// into an exception.
				default: return null;
			}
		}

		/// <summary>
		/// This is the throwing variant used by the constructors, so a loader never holds an
		/// undetected format.
		/// </summary>
		private static DocumentFormat DetectDocumentFormat(FileInfo fileInfo)
		{
			var format = DetectDocumentFormat(fileInfo.Extension);
			if (format == null)
			{
				throw new ArgumentException("Unknown file format");
			}
			else
			{
				return format.Value;
			}
		}

		/// <summary>
		/// Gets the document format.
		/// </summary>
		/// <value>The document format.</value>
		public DocumentFormat DocumentFormat { get; private set; }

		/// <summary>
		/// Load the specified document from the file.
		/// </summary>
		/// <param name="obj">document.</param>
		/// If a document load error happens, exception is thrown.
		public void Load(ILoadableFromFileAndStream obj)
		{
			// The document is loaded before the banner hook is attached. Pages already present
			// when the hook is attached are stamped on the first Changed event, not right away.
			obj.LoadFromFile(_fileInfo);
			// Banners apply only to RDF documents. Other document kinds load without any page
			// hook.
			if (obj is RdfDocumentReport rdfDocument)
			{
				// Every license level other than Professional (this version's levels have no Enterprise) gets the evaluation banner.
				if (_licenseLevel != LicenseLevel.Professional)
				{
					// set up a sort of callback to stamp evaluation banner only on newly added pages
					var doc = rdfDocument.Document;
					// Counts how many leading pages already carry a banner. The handler closes
					// over it, so the count lives as long as the subscription.
					var stamped = 0;
					doc.Pages.Changed += (sender, e) =>
					{
						// A drop in page count is taken as a regenerated document. Stamping then
						// restarts from page 0, so each new page gets exactly one banner.
						if (doc.Pages.Count < stamped)
						{
							// fewer pages than stamped since last callback,
							// this means new document has been generated
							stamped = 0;
						}
						// Only pages from index stamped to Count-1 are touched. For example, with
						// stamped 3 and 5 pages, pages 3 and 4 are stamped and stamped ends at 5.
						for (; stamped < doc.Pages.Count; stamped++)
						{
							// This is a direct cast to the section page, which carries the banner; the null
							// check below only covers null pages.
							var evaluationBanner = (GrapeCity.ActiveReports.Document.Section.Page)doc.Pages[stamped];
							evaluationBanner?.PutCopyright(false);
						}
					};
				}
			}
		}
	}
}
