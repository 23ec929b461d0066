/*
 * Builds and writes out a PDF document. The render owns the page collection, fonts, bookmarks,
 * outlines and output intents, and it creates the image and pattern caches the first time they are
 * asked for. Settings such as Version, Resolution, IsPdfA1 and the never-embed font list are
 * stored here and pushed into the fonts and image cache when set or read, so they can change at
 * any time before Save. Save writes the header first, then the output intent streams, then the
 * pages. WriteCatalog emits the catalog dictionary from the ids of the objects it references, and
 * Dispose releases the pages, fonts and image cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender;
using GrapeCity.ActiveReports.Export.Pdf.AR;
using GrapeCity.ActiveReports.Export.Pdf.AR.PDFRender;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
using PdfVersion = GrapeCity.ActiveReports.Export.Pdf.Win.AR.PdfVersion;
using PdfStreamWriter = GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender.PdfStreamWriter;
using FontFactory = GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender.FontFactory;
using IPdfDocumentOptions = GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender.IPdfDocumentOptions;
using PdfDocumentOptions = GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender.PdfDocumentOptions;
using ImageInterpolation = GrapeCity.ActiveReports.Export.Pdf.Enums.ImageInterpolation;
using PdfStructureTreeRoot = GrapeCity.ActiveReports.Export.Pdf.AR.PDFRender.PdfStructureTreeRoot;
using GrapeCity.ActiveReports.Export.Pdf;
using GrapeCity.ActiveReports.Export.Pdf.Enums;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	internal sealed class PdfRender : IDisposable
	{
		private readonly IPdfDocumentOptions _documentOptions;
		private readonly bool _isProFeaturesEnabled;
		private int _imageQuality;
		private string _neverEmbedFontList;
		private int _resolution;
		private readonly PdfBookmarks _bookmarks;
		private readonly PsPages _pages;
		private bool _disposed;
		private PdfFonts _fonts;
		private Header _header;
		private PdfImageCache _imageCache;
		private PdfOutlines _outlines;
		private readonly IList<PDFOutputIntent> _outputIntents;
		private PdfPatternCache _patternCache;
		private bool _isPdfA1;

		public PdfRender(FontFactory fontFactory, bool enableProFeatures)
		{			
			_disposed = false;
			_neverEmbedFontList = "";
			_outputIntents = new List<PDFOutputIntent>();
			_pages = new PsPages(this);
			_header = new Header();
			_bookmarks = new PdfBookmarks();
			_outlines = new PdfOutlines(_bookmarks);
			_fonts = new PdfFonts(enableProFeatures, fontFactory);
			_imageQuality = 60;
			ImageInterpolation = ImageInterpolation.None;
			// The header must already exist because Version reads it. With the default version 1.3
			// this applies the empty never-embed list; Save applies the list again later.
			_fonts.SetNeverEmbedList(Version == PdfVersion.Pdf11 ? "*" : _neverEmbedFontList);
			_documentOptions = new PdfDocumentOptions();
			_isProFeaturesEnabled = enableProFeatures; 
			
			Compress = true;
		}
		
		public int? WatermarkFontIndex { get; set; }

		public PdfStructureTreeRoot StructureTreeRoot { get; private set; }

		public IPdfDocumentOptions DocumentOptions { get { return _documentOptions; } }
		
		public bool ConvertMetaToPng { get; set; }
		
		/// <summary>
		/// Setting Resolution goes through the ImageCache getter, which creates the cache if needed
		/// and copies the value in.
		/// </summary>
		public int Resolution { get { return _resolution; } set { _resolution = value; ImageCache.Resolution = _resolution; } }

		public bool Compress { get; set; }
		
		public int ImageQuality
		{
		    get { return _imageQuality; }
		    set
		    {
		        // Values outside 0 to 100 are clamped, so 150 becomes 100 and -5 becomes 0.
		        if (value > 100)
		        {
		            value = 100;
		        }
		        else if (value < 0)
		        {
		            value = 0;
		        }
		        _imageQuality = value;
		    }
		}
		
		public ImageInterpolation ImageInterpolation { get; set; }

		public bool IsPdfA1
		{
			get { return _isPdfA1; }
			set
			{
				_isPdfA1 = value;
				ImageCache.IsPdfA1 = _isPdfA1;
			}
		}

		public bool IsPdfA { get; set; }

		public bool IsPdfUA { get; set; }

		public PdfVersion Version { get { return _header.Version; } set { _header.Version = value; } }
		
		/// <summary>
		/// After Dispose _fonts is null, so the list is only stored.
		/// </summary>
		public string NeverEmbedFonts { get { return _neverEmbedFontList; } set { _neverEmbedFontList = value; if(_fonts != null) _fonts.SetNeverEmbedList(value); } }

		public PsPages Pages { get { return _pages; } }

		public PdfFonts Fonts { get { return _fonts; } }
		
		public PdfBookmarks Bookmarks { get { return _bookmarks; } }
		
		public PdfOutlines Outlines { get { return _outlines; } }

        public IList<PDFOutputIntent> OutputIntents { get { return _outputIntents; } }
		
		public int EvaluationFontIndex { get; set; } = -1;
		
		public int FontOffset { get; set; } = -1;

		/// <summary>
		/// Returns -1 once the fonts have been disposed.
		/// </summary>
		internal int NextFontIndex
		{
			get
			{
				if (_fonts != null)
					return _fonts.NextFontIndex;
				return -1;
			}
		}

		public bool IsProFeaturePermitted
		{
			get { return _isProFeaturesEnabled; }
		}

		#region IDisposable

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~PdfRender()
		{
			Dispose(false);
		}

		/// <summary>
		/// Only the disposing path releases the managed members; a finalizer call just sets the
		/// flag. The flag turns repeated calls into no-ops.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (_disposed) return;

			if (disposing)
			{
                if (_pages != null) _pages.Dispose();

				_header = null;
				_outlines = null;

				if (_fonts != null) _fonts.Dispose();
				_fonts = null;

				if (_imageCache != null) _imageCache.Dispose();
				_imageCache = null;				
			}
			_disposed = true;
		}

		#endregion
				
		/// <summary>
		/// The cache is created on first access. Every read copies Resolution, IsPdfA1 and the
		/// transparency flag in again, so the cache follows later changes to these settings.
		/// Transparency is on only for versions above 1.3; Pdf13 gives false and Pdf14 gives true.
		/// </summary>
		public PdfImageCache ImageCache
		{
			get
			{
				if (_imageCache == null)
				{
					_imageCache  = new PdfImageCache();
				}

				_imageCache.Resolution = _resolution;
			    _imageCache.IsPdfA1 = _isPdfA1;
                _imageCache.IsTransparencySupported = Version > PdfVersion.Pdf13;
						    
				return _imageCache;
			}
		}

		/// <summary>
		/// The cache is created on the first call and the same instance is returned afterwards.
		/// </summary>
		public PdfPatternCache GetPatternCache()
		{
			return _patternCache ?? (_patternCache = new PdfPatternCache());
		}

		public void Save(Stream stream)
		{		
			PdfStreamWriter writer = new PdfStreamWriter(stream, Version);

			// This is applied again at save time because Version may have changed after
			// construction. The oldest version (1.1) forces "*" so that no font is embedded.
			_fonts.SetNeverEmbedList(Version == PdfVersion.Pdf11 ? "*" : _neverEmbedFontList);

			// The header lines must open the stream. Bookmarks are prepared before the pages are
			// written, and the output intent streams are written ahead of the page output.
			_header.Write(writer);		
			_bookmarks.Prepare();
			WriteOutputIntents(writer);
			_pages.Write(this, writer, _documentOptions, _header.Size);
		}

		/// <summary>
		/// Writes each intent's own stream object. WriteCatalog writes the intents' entries into
		/// the /OutputIntents array separately.
		/// </summary>
		private void WriteOutputIntents(PdfStreamWriter writer)
		{
            foreach (var outputIntent in _outputIntents)
            {
                outputIntent.WriteStream(writer);
            }
		}
		
		/// <summary>
		/// Writes the /Catalog dictionary as a new object and returns its object id. A value of -1
		/// for metadataObjectId, structRootId or printScriptObjectId leaves that entry out, while
		/// the /Pages and /Outlines references are always written.
		/// </summary>
		public int WriteCatalog(PdfStreamWriter writer, int pagesObjectId, int outlinesObjectId, int metadataObjectId, int printScriptObjectId, int structRootId)
		{
			int objId = writer.StartObj();
			writer.WriteLine("<<");
			writer.WriteLine("/Type /Catalog");
			if (IsPdfUA)
			{
                // The language tag is the current thread's culture name. It falls back to en-US
                // only when CurrentCulture is null.
                writer.WriteLine("/Lang ({0})", System.Threading.Thread.CurrentThread.CurrentCulture?.Name ?? "en-US");
			}
            if (_outputIntents.Count > 0)
            {
                writer.WriteLine("/OutputIntents[<<");
                foreach (var outputIntent in _outputIntents)
                {
                    outputIntent.Write(writer);
                    writer.WriteLine();
                }
                writer.WriteLine(">>]");
            }

			// The print script becomes the open action only when the options ask for print-only
			// output and a script object id was given.
			if (_documentOptions.OnlyForPrint && printScriptObjectId != -1)
			{
				writer.Write("/OpenAction ");
				writer.WriteLine("{0} 0 R", printScriptObjectId);				
			}
			// Both PDF/A and PDF/UA mark the document as tagged.
			if(IsPdfA || IsPdfUA)
				writer.WriteLine("/MarkInfo<</Marked true>>");
			writer.WriteLine("/Pages {0} 0 R", pagesObjectId);
			writer.WriteLine("/Outlines {0} 0 R", outlinesObjectId);
			if (metadataObjectId != -1)
			{
				writer.WriteLine("/Metadata {0} 0 R", metadataObjectId);	
			}
			if (structRootId != -1)
			{
				writer.WriteLine("/StructTreeRoot {0} 0 R", structRootId);
			}
			if (_documentOptions != null)
			{
			    string pageMode;
				// Flags are checked in the order FullScreen, UseThumbs, UseOutlines, so exactly
				// one page mode is written. For example, FullScreen combined with UseOutlines
				// gives /PageMode /FullScreen.
				if (BitFlagUtil.IsFlagSet((int)PdfDisplayModes.FullScreen, (int)_documentOptions.DisplayMode))
				{
					pageMode = "/FullScreen";
				}
				else if (BitFlagUtil.IsFlagSet((int)PdfDisplayModes.UseThumbs, (int)_documentOptions.DisplayMode))
				{
					pageMode = "/UseThumbs";
				}
                else if (BitFlagUtil.IsFlagSet((int)PdfDisplayModes.UseOutlines, (int)_documentOptions.DisplayMode))
				{
					pageMode = "/UseOutlines";
				}
				else
				{
					pageMode = "/UseNone";
				}

				writer.WriteLine("/PageMode {0}", pageMode);
				writer.WriteLine("/ViewerPreferences <<");
				writer.WriteLine("/HideToolbar {0}", _documentOptions.HideToolbar ? "true" : "false");
				writer.WriteLine("/HideMenubar {0}", _documentOptions.HideMenubar ? "true" : "false");
				writer.WriteLine("/HideWindowUI {0}", _documentOptions.HideWindowUI ? "true" : "false");
				writer.WriteLine("/FitWindow {0}", _documentOptions.FitWindow ? "true" : "false");
				writer.WriteLine("/CenterWindow {0}", _documentOptions.CenterWindow ? "true" : "false");
				// PDF/UA forces the document title to be displayed, whatever DisplayTitle says.
				writer.WriteLine("/DisplayDocTitle {0}", (_documentOptions.DisplayTitle || IsPdfUA) ? "true" : "false");
				
				// In full-screen mode a second mode is picked from the remaining flags for leaving
				// full screen. With FullScreen and UseOutlines this gives /NonFullScreenPageMode
				// /UseOutlines.
				if (BitFlagUtil.IsFlagSet((int)PdfDisplayModes.FullScreen, (int)_documentOptions.DisplayMode))
				{
					if (BitFlagUtil.IsFlagSet((int)PdfDisplayModes.UseThumbs, (int)_documentOptions.DisplayMode))
					{
						pageMode = "/UseThumbs";
					}
					else if (BitFlagUtil.IsFlagSet((int)PdfDisplayModes.UseOutlines, (int)_documentOptions.DisplayMode))
					{
						pageMode = "/UseOutlines";
					}
					else
					{
						pageMode = "/UseNone";
					}
					
					writer.WriteLine("/NonFullScreenPageMode {0}", pageMode);
				}
				
				if (_documentOptions.PrintPresets != null)
				{
					PrintPresets prPresets = _documentOptions.PrintPresets;
					// /PrintScaling needs version 1.5 or later, and the other print entries need
					// 1.6 or later. Entries equal to their defaults (AppDefault scaling, Simplex,
					// default copies, empty range) are left out.
					if (Version >= PdfVersion.Pdf15 && prPresets.PageScaling != PageScaling.AppDefault)
					{
						writer.WriteLine("/PrintScaling {0}", GetPageScalingPdfValue(prPresets.PageScaling));
					}
					if (Version >= PdfVersion.Pdf16)
					{
						if (prPresets.DuplexMode != DuplexMode.Simplex) 
						{
							writer.WriteLine("/Duplex {0}", GetDuplexModePdfValue(prPresets.DuplexMode));
						}
						if (prPresets.PaperSourceByPageSize)
						{
							writer.WriteLine("/PickTrayByPDFSize {0}", prPresets.PaperSourceByPageSize ? "true" : "false");
						}
						if (!string.IsNullOrEmpty(prPresets.PrintPageRange) && prPresets.PrintPageRange != "")
						{
							writer.WriteLine("/PrintPageRange {0}", GetPrintPageRangePdfValue(prPresets.PrintPageRange));
						}
						if (prPresets.NumberOfCopies != NumberOfCopies.Default)
						{
							writer.WriteLine("/NumCopies {0}", (int)prPresets.NumberOfCopies);
						}
					}
				}

				writer.WriteLine(">>");
			}

			writer.WriteLine(">>");
			writer.EndObj();
			return objId;
		}

		/// <summary>
		/// Maps a scaling choice to a PDF name; any other value yields an empty string.
		/// </summary>
		private static string GetPageScalingPdfValue(PageScaling pageScaling)
        {
            switch (pageScaling)
            {
                case PageScaling.AppDefault:
                    return "/" + nameof(PageScaling.AppDefault);
                case PageScaling.None:
                    return "/" + nameof(PageScaling.None);
                default:
                    return string.Empty;
            }
        }

        private static string GetDuplexModePdfValue(DuplexMode duplexMode)
        {
            switch (duplexMode)
            {
                case DuplexMode.Simplex:
                    return "/Simplex";
                case DuplexMode.DuplexFlipLongEdge:
                    return "/DuplexFlipLongEdge";
                case DuplexMode.DuplexFlipShortEdge:
                    return "/DuplexFlipShortEdge";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Joins the parsed values with spaces inside brackets, so values 1, 3, 5, 7 become "[1 3 5
        /// 7]". TrimEnd drops the trailing space, and an empty sequence gives "[]".
        /// </summary>
        private static string GetPrintPageRangePdfValue(string printPageRange)
        {
            return PrintPresetsHelper.ParsePrintPageRange(printPageRange)
                .Aggregate("[", (current, value) => current + value + " ").TrimEnd() + "]";
        }

		public void CreateStructTreeRoot()
		{
			StructureTreeRoot = new PdfStructureTreeRoot();
		}

		/// <summary>
		/// Holds the PDF version, 1.3 by default, and writes the file's opening lines.
		/// </summary>
		private sealed class Header
		{
			public PdfVersion Version;

			public Header()
			{
				Version = PdfVersion.Pdf13;
			}

			public void Write(PdfStreamWriter writer)
			{
				// Any version without its own case, including 1.1, falls through to the %PDF-1.1
				// line.
				switch (Version)
				{
                    case PdfVersion.Pdf20:
                        writer.WriteLine("%PDF-2.0");
                        break;
					case PdfVersion.Pdf17:
						writer.WriteLine("%PDF-1.7");
						break;
					case PdfVersion.Pdf16:
						writer.WriteLine("%PDF-1.6");
						break;
					case PdfVersion.Pdf15:
						writer.WriteLine("%PDF-1.5");
						break;
                    case PdfVersion.Pdf14:
                        writer.WriteLine("%PDF-1.4");
                        break;
					case PdfVersion.Pdf13:
						writer.WriteLine("%PDF-1.3");
						break;
					case PdfVersion.Pdf12:
						writer.WriteLine("%PDF-1.2");
						break;
					default:
						writer.WriteLine("%PDF-1.1");
						break;
				}
				// A comment line of non-ASCII characters follows the version line, the usual PDF
				// marker that the file contains binary data.
				writer.WriteLine("%âãÏÓ");
			}

			public int Size { get { return 17; } }
		}
		
		/// <summary>
		/// Writes the outline root dictionary, taking its entry count from the PdfBookmarks it
		/// shares with the render.
		/// </summary>
		internal sealed class PdfOutlines
		{
			private readonly PdfBookmarks _bookmarks;

			public PdfOutlines(PdfBookmarks bookmarks)
			{
				if (bookmarks == null)
				{
					throw new ArgumentNullException("bookmarks");
				}
				_bookmarks = bookmarks;
			}
			
			public int Write(PdfStreamWriter writer, int idOffset)
			{
				int objId = writer.StartObj();
				writer.WriteLine("<<");
				if (_bookmarks.Count == 0 )
				{
					writer.WriteLine("/Type /Outlines");
				}
				else
				{
					writer.WriteLine("/Type /Outlines");
					// Bookmark objects are taken to have consecutive ids starting at idOffset.
					// With idOffset 20 and 3 objects, /First is 20 and /Last is 22; with no
					// bookmarks only the type is written.
					int count = _bookmarks.ObjectCount;
					writer.WriteLine("/Count {0} /First {1} 0 R /Last {2} 0 R", count, idOffset, idOffset + count - 1);
				}
				
				writer.WriteLine(">>");
				writer.EndObj();
				return objId;
			}
		}
	}
}
