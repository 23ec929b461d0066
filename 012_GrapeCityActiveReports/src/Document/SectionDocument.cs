/*
 * Holds a report's pages and picks the text layout and image conversion services for them, from
 * the compatibility mode, the font resolver and the line breaking algorithm. Changing any of the
 * three reruns SetServices, and OnNewPage hands the current services to each new page. On Windows
 * the legacy GDI mode drops back to cross-platform when its services cannot be built. A printer is
 * built on first use and rebuilt when print event handlers change, with its settings carried over
 * as bytes. The document round-trips through Content and PrinterSettings byte arrays for
 * serialization, and through bit flags in RenderingInformation.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Core.Document.Utility;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.FontResolver;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Document
{
    [TypeConverter(typeof(DocumentTypeConverter))]
	public class SectionDocument : GenericDocument<Page, PagesCollection>
	{
		private readonly PrintOptions _printOptions = PrintOptions.CreateDefault();
		
		/// <summary>
		/// The three print handler fields are read by UpdatePrinter, which passes them to a new
		/// Windows printer; PrintingThreadErrorEvent does not rebuild the printer, because its
		/// lambda reads the field each time it fires.
		/// </summary>
		private event PrintAbortedEventHandler _printAborted;
		private PrintProgressEventHandler _printProgress;
		private PrintingThreadErrorEventHandler _printingThreadErrorEvent;
        private Printer _printer;
	    private CompatibilityModes _compatibilityMode;
	    private IFontResolver _fontResolver;
        private LineBreakingAlgorithm _lineBreaking;
	    /// <summary>
	    /// Raised after the services have been rebuilt, so subscribers see layout services that use
	    /// the new resolver.
	    /// </summary>
	    private Action _coreFontResolverChanged;

		[Browsable(false)]
	    public CompatibilityModes CompatibilityMode
	    {
		    get => _compatibilityMode;
		    set
		    {
                // Skipping an unchanged value avoids rebuilding both services.
                if (_compatibilityMode == value)
                {
                    return;
                }

                _compatibilityMode = value;
                SetServices();
            }
	    }
		
	    [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore]
		[CLSCompliant(false)]
		public IFontResolver FontResolver
        {
			get => _fontResolver;
	        set
	        {
		        // Compared by reference, so assigning an equal but distinct resolver still
		        // rebuilds services.
		        if (ReferenceEquals(_fontResolver, value))
		        {
			        return;
		        }
		        _fontResolver = value;
		        SetServices();
		        _coreFontResolverChanged?.Invoke();
		    }
        }
        
        internal event Action FontResolverChanged
        {
	        add => _coreFontResolverChanged += value;
	        remove => _coreFontResolverChanged -= value;
        }

        [DataMember]
		[Browsable(false)]
		public byte[] Content
		{
			get
			{
				using (var ms = new MemoryStream())
				{
					// Saves the whole document in binary RDF form; the setter loads it back, which
					// replaces the current pages.
					Save(ms, RdfFormat.Binary);
					return ms.ToArray();
				}
			}
			set
			{
				using (MemoryStream ms = new MemoryStream(value))
				{
					Load(ms);
				}
			}
		}

		[Browsable(false)]
        [XmlIgnore]
        public Printer Printer
        {
            get
            {
                // Built lazily; UpdatePrinter creates the object and copies Name into it.
                if (_printer != null)
                {
                    return _printer;
                }

                UpdatePrinter();
                return _printer;
            }
        }

	    public PrintOptions PrintOptions => _printOptions;

	    public override string Name
	    {
		    get => base.Name;
		    set
		    {
			    base.Name = value;
			    // Reading Printer here may build the printer, so setting Name creates it if it
			    // does not exist yet.
			    Printer.DocumentName = value;
		    }
	    }

	    [Browsable(false)]
		[XmlIgnore]
		public bool CacheToDisk
		{
			get => CacheToDiskEnabled;
			set
			{
				// Enabling the disk cache passes the current image converter, so it uses whatever
				// SetServices last chose.
				if (value)
					EnableCacheToDisk(ImageConverterService);
				else
					DisableCacheToDisk();
			}
		}

		public event PrintAbortedEventHandler PrintAborted
		{
			add
			{
				_printAborted += value;
				// Rebuilding after each add or remove gives the new Windows printer the current
				// handler list.
				UpdatePrinter();
			}
			remove
			{
				_printAborted -= value;
				UpdatePrinter();
			}
		}

		public event PrintProgressEventHandler PrintProgress
		{
			add
			{
				_printProgress += value;
				UpdatePrinter();
			}
			remove
			{
				_printProgress -= value;
				UpdatePrinter();
			}
		}

		public event PrintingThreadErrorEventHandler PrintingThreadErrorEvent
		{
			add => _printingThreadErrorEvent += value;
			remove => _printingThreadErrorEvent -= value;
		}

		public SectionDocument(string name) : this()
		{
			Name = name;
		}

		public void ResetPrinter()
		{
			// Only the printer name survives; after the field is cleared, the getter builds a
			// fresh printer from an empty settings buffer and the name is then put back.
			var printerName = _printer?.PrinterName ?? string.Empty;
			_printer = null;
			Printer.PrinterName = printerName;
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DataMember]
		public override byte[] PrinterSettings
		{
			get
			{
				using (var printerStream = new MemoryStream())
				using (var printerWriter = new BinaryWriter(printerStream))
				{
					Printer.SaveSettings(printerWriter);
					return printerStream.ToArray();
				}
			}
			set
			{
				// Null is ignored, leaving both the printer and the base value unchanged.
				if (value == null)
				{
					return;
				}
				using (var printerStream = new MemoryStream(value))
				using (var printerReader = new BinaryReader(printerStream))
				{
					Printer.LoadSettings(printerReader);
				}
				// Stored in the base only after the printer has accepted the bytes, so a failing
				// LoadSettings leaves the base value as it was.
				base.PrinterSettings = value;
			}
		}

        internal void UpdatePrinter()
        {
	        UpdatePrinter(_printProgress, _printAborted,
		        e => _printingThreadErrorEvent?.Invoke(this, new PrintingThreadErrorEventArgs(e)));
        }

        private void UpdatePrinter(PrintProgressEventHandler printProgress, PrintAbortedEventHandler printAborted, Action<Exception> printingThreadErrorEventHandler)
	    {
	    	// Lets callers hold off rebuilding, for example during a batch of changes.
	    	if (NoPrinterUpdate)
	    		return;

	    	// A printer that exists but has no Windows printer is left as it is, so on other
	    	// platforms or under partial trust later calls change nothing.
	    	if (_printer != null && _printer.WinPrinter == null)
		    	return;

		    // Existing settings are captured first so that they survive the swap to a new Windows
		    // printer; ToArray still works after the writer has closed the stream.
		    var data = new MemoryStream();
		    if (_printer != null)
		    {
			    using (var bw = new BinaryWriter(data))
			    {
				    _printer.SaveSettings(bw);
			    }
		    }
		    var buffer = data.ToArray();
		    // A Windows printer is made only on Windows in a fully trusted domain; otherwise null
		    // is passed.
		    IWinPrinter winPrinter = PlatformInfo.IsWindows && AppDomain.CurrentDomain.IsFullyTrusted ? WinCoreTools.GetWinPrinter(printProgress, printAborted, printingThreadErrorEventHandler) : null;
		    if (_printer == null)
		    {
			    _printer = new Printer();
		    }

		    // The same Printer object is reused, so anyone holding a reference to it sees the new
		    // settings.
		    _printer.SetPrinter(winPrinter, buffer);
		    _printer.DocumentName = Name;
	    }

	    internal bool NoPrinterUpdate;

		/// <systemInternal>
		/// Sets up a data structure with the object serialization data.
		/// </systemInternal>
		/// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
		/// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The key names must match those read in the serialization constructor.
			info.AddValue("Content", Content);
			info.AddValue("Printer", PrinterSettings);
			info.AddValue("Name", Name);
			info.AddValue("CompatibilityMode", CompatibilityMode);
		}

	    [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [CLSCompliant(false)]
        public LineBreakingAlgorithm LineBreaking => _lineBreaking;
	    
	    [Browsable(false)]
	    [CLSCompliant(false)]
	    public void SetLineBreaking(LineBreakingAlgorithm lineBreaking)
	    {
		    _lineBreaking = lineBreaking;
		    SetServices();
	    }

	    [Browsable(false)]
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    [XmlIgnore]
	    public ITextLayoutService TextLayoutService { get; private set; }
	    [Browsable(false)]
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    [XmlIgnore]
	    public IImageConverterService ImageConverterService { get; private set; }
	    
		/// <summary>
		/// Version 12 marks legacy GDI documents, which matches the file version of 12 or below
		/// that LoadCompleted maps back to ActiveReports8.
		/// </summary>
		protected override short DocumentVersion =>
			_compatibilityMode == CompatibilityModes.ActiveReports8 ? (short)12 : (short)13;

		/// <summary>
		/// Gets a combination of the stored _version and the current os
		/// bitwise
		/// </summary>
		[Flags]
		private enum RenderingModes
		{
			/// <summary>
			/// Gdi
			/// </summary>
			GDI = 1,
			/// <summary>
			/// The values below 256 are rendering engine bits and the values from 256 up are OS
			/// bits; one of each is combined.
			/// </summary>
			GcDoc = 2,
			/// <summary>
			/// Gc with legacy line breaking algorithm
			/// </summary>
			GcDocsWithLegacyLineBreaking = 16,
			Windows = 256,
			Unix = 512,
			MacOSx = 1024,
			Other = 2048,
			Default = GDI | Windows
		}

        /// <summary>
        /// Gets or sets a combination of the stored _version and the current os
        /// bitwise
        /// </summary>
        protected override int RenderingInformation
		{
			get
			{
                // Legacy mode always reports GDI on Windows, 257, whatever OS is running.
                if (_compatibilityMode == CompatibilityModes.ActiveReports8)
                {
                    return (int)(RenderingModes.GDI | RenderingModes.Windows);
				}

				// For example, Knuth-Plass on Linux gives 2 | 512 = 514, and Legacy on Windows
				// gives 2 | 16 | 256 = 274.
				var result = RenderingModes.GcDoc;

                if (_lineBreaking == LineBreakingAlgorithm.Legacy)
                {
                    result |= RenderingModes.GcDocsWithLegacyLineBreaking;
                }

                if (Environment.OSVersion.Platform == PlatformID.Win32NT) //windows
				{
					return (int)result | (int)RenderingModes.Windows;
				}

				if (Environment.OSVersion.Platform == PlatformID.Unix) //unix
				{
					return (int)result | (int)RenderingModes.Unix;
				}

				if (Environment.OSVersion.Platform == PlatformID.MacOSX) //mac os x
				{
					return (int)result | (int)RenderingModes.MacOSx;
				}

				return (int)result | (int)RenderingModes.Other;
			}

			set
			{
				// Only the legacy bit decides line breaking; the field is set directly, without a
				// call to SetServices.
				_lineBreaking = ((value & (int) RenderingModes.GcDocsWithLegacyLineBreaking) != 0)
					? LineBreakingAlgorithm.Legacy
					: LineBreakingAlgorithm.KnuthPlass;
                
                // On Windows only the exact value 257 selects ActiveReports8, and any other value,
                // such as 274, selects cross-platform; on other OSes the mode is left alone.
                if (PlatformInfo.IsWindows)
                {
                    CompatibilityMode = value == (int)RenderingModes.Default  
                                      ? CompatibilityModes.ActiveReports8 
                                      : CompatibilityModes.CrossPlatform;
                }
			}
		}
		
		private void SetServices()
		{
			// In legacy mode both GDI services are required; creation errors are swallowed, and a
			// missing service is handled below.
			if (PlatformInfo.IsWindows && _compatibilityMode == CompatibilityModes.ActiveReports8)
			{
				// Windows LEGACY
				try
				{
					TextLayoutService = WinCoreTools.GetGdiTextLayoutServiceFactory()?.Create();
					ImageConverterService = WinCoreTools.GetGdiImageConvertServiceFactory()?.Create();
				}
				catch (Exception)
				{
				}
				if (TextLayoutService == null || ImageConverterService == null)
				{
					// The field is set directly instead of through the property, so the
					// cross-platform branch below runs in this same call.
					_compatibilityMode = CompatibilityModes.CrossPlatform;
				}
			}

			if (_compatibilityMode == CompatibilityModes.CrossPlatform)
			{
				// CrossPlatform
				var customDocumentFontsFactory = FontResolver != null
					? new CustomDocumentFontsFactory(FontResolver)
					: new CustomDocumentFontsFactory(() => GlobalFonts.Fonts);

				TextLayoutService = new GcTextLayoutService(customDocumentFontsFactory, 
					new GcTextLayoutService.TextSettings() { LineBreaking = LineBreaking });

				// On Windows a GDI image converter is tried first, even in cross-platform mode.
				if (PlatformInfo.IsWindows)
				{
					try
					{
						ImageConverterService = WinCoreTools.GetGdiImageConvertServiceFactory()?.Create();
					}
					catch (Exception)
					{
					}
				}

				// Any converter already set is kept, so this fallback is built only when none
				// exists.
				if (ImageConverterService == null)
				{
					GrapeCity.ActiveReports.Rendering.Image.IImageConverterService svc = null;
					if (PlatformInfo.IsWindows)
					{
						try
						{
							svc = WinCoreTools.GetEmfConverter();
						}
						catch (Exception)
						{
						}
					}

					// The callback converts metafile images through the EMF converter, and returns
					// null when that converter is missing or yields no stream.
					ImageConverterService = new GcImageConverterService(customDocumentFontsFactory, stream =>
					{
						if (svc == null)
							return null;

						// Reading the header moves the stream, so it is rewound before the
						// converter reads it; any format other than WMF is sent as EMF.
						var imageFormat = ImageHelper.GetImageFormat(new BinaryReader(stream));
						stream.Position = 0;
						var outStream = svc.Convert(
								new ImageInfo(stream,
									imageFormat.Guid == ImageFormat.Wmf.Guid
										? "image/wmf"
										: "image/emf"))?.
							Stream;
						if (outStream == null)
							return null;
						// The result is always given back as a MemoryStream, copied from the
						// converter's stream when needed.
						if (outStream is MemoryStream ms)
							return ms;
						ms = new MemoryStream();
						outStream.CopyTo(ms);
						return ms;
					});
				}
			}
		}


        protected override void OnNewPage(Page page)
		{
			// Pages share the document's service instances instead of building their own.
			page.TextLayoutService = TextLayoutService;
			page.ImageConverterService = ImageConverterService;
		}

        protected SectionDocument(SerializationInfo info, StreamingContext context)
		{
			// Services must exist before Content is loaded, because Load passes
			// ImageConverterService.
			SetServices();
			Content = (byte[])info.GetValue("Content", typeof(byte[]));
			PrinterSettings = (byte[])info.GetValue("Printer", typeof(byte[]));
            Name = (string)info.GetValue("Name", typeof(string));
			// Applied last, so it may rebuild the services chosen at the start if the stored mode
			// differs.
			CompatibilityMode = (CompatibilityModes)info.GetValue("CompatibilityMode", typeof(CompatibilityModes));
		}

		/// <inheritdoc />
		/// <summary>
		/// Loads the SectionDocument from the specified <see cref="T:System.IO.Stream" />.
		/// </summary>
		/// <param name="stream">The source <see cref="T:System.IO.Stream" />, which will be closed after reading.</param>
		public void Load(Stream stream)
		{
			base.Load(stream, ImageConverterService);
		}

		/// <inheritdoc />
		/// <summary>
		/// Loads the SectionDocument from the specified <paramref name="fileName" />.
		/// </summary>
		/// <param name="fileName">This parameter will be directly passed to <see cref="T:System.IO.File" />.Open method.</param>
		[FileIOPermission(SecurityAction.Demand)]
		public void Load(string fileName)
		{
			base.Load(fileName, ImageConverterService);
		}

		private void _coreDocument_LoadCompleted(object sender, EventArgs e)
		{
            if (PagesInternal.FileVersion != null && PlatformInfo.IsWindows)
            {
                // Applies only on Windows and only when a file version was read.
                CompatibilityMode = PagesInternal.FileVersion <= 12
                                  ? CompatibilityModes.ActiveReports8
                                  : CompatibilityModes.CrossPlatform;
            }
		}
	}
}
