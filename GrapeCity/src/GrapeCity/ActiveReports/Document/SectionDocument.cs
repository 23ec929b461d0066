using GrapeCity.ActiveReports.Document.Section;

using System.ComponentModel.Design;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.IO;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document
{
	/// <summary>
	/// The SectionDocument class represents a report compatible 
	/// with all .NET languages.
	/// </summary>
	/// <remarks>
	/// The <see cref="T:GrapeCity.ActiveReports.Document.SectionDocument" /> class 
	/// represents a report and includes all functionality for running a 
	/// report in your Windows forms application. Windows support is the 
	/// most comprehensive of all the platforms that ActiveReports supports. 
	/// It is the only platform for which you can add pages to the 
	/// report at run time, or write custom document formats.
	///<para>
	///To add custom controls to a report, you can either:
	///<list type="bullet">
	///<item>
	///Use the designer to insert controls into your bands.  You can insert controls 
	///from the ActiveReports toolbox into the Detail band or directly onto the 
	///page.  When you format the document, ActiveReports renders these controls.
	///</item>
	///<item>
	///Write code to create controls at run time, and assign these controls to a page. 
	///Create a new <see cref="T:GrapeCity.ActiveReports.Core.Document.Drawing.Control" /> object, assign the
	///control's properties, add it to the page's <b>Controls</b> 
	///collection and set its <see cref="P:GrapeCity.ActiveReports.Core.Document.Drawing.Control.StretchWithLayout" />
	///property.
	///</item>
	///</list></para>
	///<para>
	///If you add a control to the page directly, it will appear on that page only 
	///if you set the control's StretchWithLayout property to false.  However, if 
	///you have designed a page with multiple bands, you must set the 
	///StretchWithLayout property and assign the control to a band to have the 
	///control appear on all the pages.  
	/// </para>
	/// </remarks>
	[TypeConverter(typeof(DocumentTypeConverter))]
	public class SectionDocument : Core.Document.GenericDocument<Page, PagesCollection>
    {
	    private Printing.Printer _printer;
		private CompatibilityModes _compatibilityMode;
	    private readonly Printing.PrintOptions _printOptions = Printing.PrintOptions.CreateDefault();
		private IFontResolver _fontResolver;
		private Core.Document.Drawing.Gc.LineBreakingAlgorithm _lineBreaking = (Core.Document.Drawing.Gc.LineBreakingAlgorithm)Configuration.SettingsExtensions.LineBreaking;

		internal bool NoPrinterUpdate;
		
		/// <summary>
		/// Text line-breaking algorithm used by the cross-platform renderer.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Core.Document.Drawing.Gc.LineBreakingAlgorithm LineBreaking => _lineBreaking;

		/// <summary>
		/// Sets the text line-breaking algorithm in the cross-platform renderer.
		/// </summary>
		[Browsable(false)]
		public void SetLineBreaking(Core.Document.Drawing.Gc.LineBreakingAlgorithm lineBreaking)
		{
			_lineBreaking = lineBreaking;
			SetServices();
		}

		///<summary>
		/// Defines compatibility mode which affects rendering process. If set to <see cref="F:GrapeCity.ActiveReports.Document.CompatibilityModes.GDI" />, rendering result may differ on different operating systems. To render consistently on all operating systems set this property to <see cref="F:GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform" />
		///</summary>
		[Browsable(false)]
		public CompatibilityModes CompatibilityMode
		{
			get => _compatibilityMode;
			set
			{
				if (_compatibilityMode == value)
					return;
				_compatibilityMode = value;
				SetServices();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.Xml.Serialization.XmlIgnore]
		public IFontResolver FontResolver
		{
			get => _fontResolver;
			set
			{
				if (_fontResolver == value)
					return;
				_fontResolver = value;
				SetServices();
				_fontResolverChanged?.Invoke();
			}
		}

		internal event Action FontResolverChanged
		{
			add => _fontResolverChanged += value;
			remove => _fontResolverChanged -= value;
		}

		/// <summary>
		/// Version 12 is written for GDI documents and 13 for any other mode; the load handler
		/// treats a file version of 12 or lower as GDI, so both sides must move together.
		/// </summary>
		protected override internal short DocumentVersion => _compatibilityMode == 0
			? (short)12
			: (short)13;

		/// <summary>
		/// Contains the bit map which contains crucial data needed to render previously rendered document page. Includes: used renderer kind, default renderer's behaviour.
		/// Should not be used explicitly in any way except even for <see cref="P:GrapeCity.ActiveReports.Document.SectionDocument.RenderingInformation" />
		/// </summary>
		[Flags]
		private enum RenderingModes
		{
			GDI = 1,
			GcDoc = 2,
			GcDocsWithLegacyLineBreaking = 16, // 0b_0001_0000
			Windows = 256, // 0b_0001_0000_0000
			Unix = 512, // 0b_0010_0000_0000
			MacOSx = 1024, // 0b_0100_0000_0000
			Other = 2048, // 0b_1000_0000_0000
			Default = Windows | GDI
		}

		///<summary>
		/// For internal use only. Gets or sets bit map which contains crucial data needed to render previously rendered document page. Includes: used renderer kind, default renderer's behaviour.<para>Use only to load and save <see cref="T:GrapeCity.ActiveReports.Document.SectionDocument" /> objects manually.</para>
		///</summary>
		/// <remarks>
		///This property must always equal to <see cref="P:GrapeCity.ActiveReports.Document.SectionDocument.CompatibilityMode" /> which cannot be done when <see cref="M:GrapeCity.ActiveReports.Document.SectionDocument.Load(System.IO.Stream)" /> or <see cref="M:GrapeCity.ActiveReports.Document.SectionDocument.Load(System.String)" /> is used. Thus, it is necessary to do this assignment oneself.
		/// </remarks>
		protected override internal int RenderingInformation
		{
			get
			{
				// GDI always saves the fixed value Windows|GDI (257), whatever the current
				// platform or line-breaking setting.
				if(_compatibilityMode == 0)
					return (int)RenderingModes.Default;

				RenderingModes renderingMode = RenderingModes.GcDoc;

				// Example: cross-platform with legacy line breaking on Windows gives 2 | 16 | 256
				// = 274.
				if(LineBreaking == Core.Document.Drawing.Gc.LineBreakingAlgorithm.Legacy)
					renderingMode |= RenderingModes.GcDocsWithLegacyLineBreaking;

				if(Environment.OSVersion.Platform == PlatformID.Win32NT)
					return (int)(renderingMode | RenderingModes.Windows);
				if(Environment.OSVersion.Platform == PlatformID.Unix)
					return (int)(renderingMode | RenderingModes.Unix);
				if(Environment.OSVersion.Platform == PlatformID.MacOSX)
					return (int)(renderingMode | RenderingModes.MacOSx);

				return (int)(renderingMode | RenderingModes.Other);
			}
			set
			{
				// Line breaking is restored from the flag bit before CompatibilityMode is set,
				// because that setter rebuilds the services from the current LineBreaking.
				_lineBreaking = (value & (int)RenderingModes.GcDocsWithLegacyLineBreaking) != 0
					? Core.Document.Drawing.Gc.LineBreakingAlgorithm.Legacy
					: Core.Document.Drawing.Gc.LineBreakingAlgorithm.Unicode;

				// Outside Windows the mode is left unchanged; only an exact match with 257 selects
				// GDI, so any extra bit means cross-platform.
				if (GrapeCity.ActiveReports.Internal.ReportUtilities.IsWindows)
				{
					CompatibilityMode = value == (int) RenderingModes.Default
						? CompatibilityModes.GDI
						: CompatibilityModes.CrossPlatform;
				}
			}
		}

		private Action _fontResolverChanged;

		/// <summary>
		/// Contains page services needed to perform layout operations
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.Xml.Serialization.XmlIgnore]
		public Core.Document.ITextLayoutService TextLayoutService { get; private set; }

		/// <summary>
		/// Contains services needed to convert image objects.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.Xml.Serialization.XmlIgnore]
		public Core.Document.IImageConverterService ImageConverterService { get; private set; }

		private void SetServices()
		{
			// GDI services come from the Windows services assembly; if either factory throws or
			// returns null (as off Windows, where it is not found), the document falls back to
			// cross-platform mode.
			if (_compatibilityMode == 0)
			{
				try
				{
					TextLayoutService = Tools.WinCoreTools.GetGdiTextLayoutServiceFactory()?.Create();
					ImageConverterService = Tools.WinCoreTools.GetGdiImageConvertServiceFactory()?.Create();
				}
				catch (Exception)
				{
				}

				if (TextLayoutService == null || ImageConverterService == null)
					_compatibilityMode = CompatibilityModes.CrossPlatform;
			}

			if (_compatibilityMode == CompatibilityModes.CrossPlatform)
			{
				// Without a custom resolver, the global font set is read lazily through the
				// delegate each time fonts are needed.
				var fontFactory = FontResolver != null
					? new GrapeCity.ActiveReports.FontResolver.CustomDocumentFontsFactory(FontResolver)
					: new GrapeCity.ActiveReports.FontResolver.CustomDocumentFontsFactory(() => GlobalFonts.Fonts);
				TextLayoutService = new Core.Document.Drawing.Gc.GcTextLayoutService(fontFactory, new Core.Document.Drawing.Gc.GcTextLayoutService.TextSettings { LineBreaking = LineBreaking });
				if (GrapeCity.ActiveReports.Internal.ReportUtilities.IsWindows)
				{
					try
					{
						ImageConverterService = Tools.WinCoreTools.GetGdiImageConvertServiceFactory()?.Create();
					}
					catch (Exception)
					{
					}
				}

				// With no GDI converter, the cross-platform converter is used, and it hands images
				// it cannot handle to an optional GDI converter as PNG; the result is null when
				// that converter is absent.
				if (ImageConverterService == null)
				{
					Core.Document.IImageConverterService imageSvc = null;
					if (GrapeCity.ActiveReports.Internal.ReportUtilities.IsWindows)
					{
						try
						{
							imageSvc = Tools.WinCoreTools.GetGdiImageConvertServiceFactory()?.Create();
						}
						catch (Exception)
						{
						}
					}

					ImageConverterService = new Core.Document.Drawing.Gc.GcImageConverterService(fontFactory, a => imageSvc?.Convert(a, new[] { Drawing.Imaging.ImageFormat.Png }, false).MemoryStream);
				}
			}
		}

		/// <summary>
		/// Every new page shares the document's current services, so pages created before a mode
		/// change keep the earlier services.
		/// </summary>
		protected override void OnNewPage(Page page)
		{
			page.TextLayoutService = TextLayoutService;
			page.ImageConverterService = ImageConverterService;
		}
    #region Serialization

		/// <summary>
		/// Gets the RDF(ActiveReports document format) document in a byte array data format, or sets the content of RDF document to the ActiveReports document.
		/// </summary>
		[Browsable(false)]
		[DataMember]
		public byte[] Content
		{
			get
			{
				using (var ms = new MemoryStream())
				{
					// Content is always written in the ARNet format, and setting it replaces the
					// whole document through Load.
					this.Save(ms, RdfFormat.ARNet);
					return ms.ToArray();
				}
			}
			set
			{
				using (var ms = new MemoryStream(value))
				{
					this.Load(ms);
				}
			}
		}

		[Browsable(false)]
		[System.Xml.Serialization.XmlIgnore]
		public Printing.Printer Printer
		{
			get
			{
				if (_printer != null)
					return _printer;

				// The printer is created on first access, wiring in whatever progress, abort and
				// error handlers are subscribed at that moment.
				UpdatePrinter(_printProgress, _printAborted, ex => _printingThreadError?.Invoke(this, new Printing.PrintingThreadErrorEventArgs(ex)));

				return _printer;
			}
		}

		public Printing.PrintOptions PrintOptions => _printOptions;

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DataMember]
		public override byte[] PrinterSettings
		{
			get
			{
				// The stream is not disposed here; it is read with ToArray, which still works
				// after the writer has closed it.
				var ms = new MemoryStream();
				using (var bw = new BinaryWriter(ms))
				{
					Printer.SaveSettings(bw);
					return ms.ToArray();
				}
			}
			set
			{
				// A null value is ignored and leaves the current printer settings as they are.
				if (value == null)
					return;

				using (var reader = new BinaryReader(new MemoryStream(value)))
					Printer.LoadSettings(reader);

				base.PrinterSettings = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the <b>SectionDocument</b> instance.
		/// </summary>
		public override string Name
		{
			get => base.Name;
		    set
		    {
		        base.Name = value;
                // Reading Printer here can create the printer as a side effect.
                Printer.DocumentName = value;
            }
		}

		[Browsable(false)]
		[System.Xml.Serialization.XmlIgnore]
		public bool CacheToDisk
		{
			get => CacheToDiskEnabled;
			set
			{
				// Turning caching on hands over the current image converter, so a later mode
				// change does not reach pages that are already cached.
				if (value)
					EnableCacheToDisk(ImageConverterService);
				else
					DisableCacheToDisk();
			}
		}
#endregion Serialization

		private Printing.PrintAbortedEventHandler _printAborted;

		/// <summary>
		/// Each subscribe or unsubscribe rebuilds the native printer so the new handler set is
		/// applied; settings are kept across the rebuild.
		/// </summary>
		public event Printing.PrintAbortedEventHandler PrintAborted
		{
			add
			{
				_printAborted += value;
				UpdatePrinter();
			}
			remove
			{
				_printAborted -= value;
				UpdatePrinter();
			}
		}

		private Printing.PrintProgressEventHandler _printProgress;

		public event Printing.PrintProgressEventHandler PrintProgress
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

		internal void UpdatePrinter()
		{
			UpdatePrinter(_printProgress, _printAborted, ex => _printingThreadError?.Invoke(this, new Printing.PrintingThreadErrorEventArgs(ex)));
		}

		private Printing.PrintingThreadErrorEventHandler _printingThreadError;

		public event Printing.PrintingThreadErrorEventHandler PrintingThreadErrorEvent
		{
			add => _printingThreadError += value;
			remove => _printingThreadError -= value;
		}

		private void UpdatePrinter(Printing.PrintProgressEventHandler printProgress, Printing.PrintAbortedEventHandler printAborted, Action<Exception> printingThreadError)
		{
			// While NoPrinterUpdate is set, handler changes do not reach the printer until
			// UpdatePrinter runs again.
			if (NoPrinterUpdate)
				return;
			if (_printer != null)
			{
				// do not update printer if its internal winPrinter is disposed.
				if (_printer.WinPrinter == null)
					return;
			}
			// With no existing printer the array is empty, and the new printer starts from its
			// defaults.
			MemoryStream ms = new MemoryStream();
			if (_printer != null)
			{
				using (var bw = new BinaryWriter(ms))
				{
					_printer.SaveSettings(bw);
				}
			}

			var settings = ms.ToArray();

			Printing.IWinPrinter winPrinter = null;

			// A native printer is used only on Windows with full trust; otherwise SetPrinter gets
			// null.
			if (GrapeCity.ActiveReports.Internal.ReportUtilities.IsWindows && AppDomain.CurrentDomain.IsFullyTrusted)
				winPrinter = Tools.WinCoreTools.GetWinPrinter(printProgress, printAborted, printingThreadError);
			if (_printer == null)
				_printer = new Printing.Printer();
			_printer.SetPrinter(winPrinter, settings);
			_printer.DocumentName = base.Name;
		}

        public SectionDocument()
        {
			// GDI is the starting mode, but SetServices may switch it to cross-platform when GDI
			// services are not available.
			_compatibilityMode = CompatibilityModes.GDI;
			SetServices();

        
			// After a load, the rendering mode is taken from the file's version.
			LoadCompleted += _coreDocument_LoadCompleted;
		}

        public SectionDocument(string name) : this()
        {
            Name = name;
        }

		protected SectionDocument(SerializationInfo info, StreamingContext context) : this()
		{
			// Content is restored first, because its Load raises LoadCompleted, which can change
			// the mode; the CompatibilityMode restored last is the one that stays.
			Content = (byte[])info.GetValue("Content", typeof(byte[]));
			this.PrinterSettings = (byte[])info.GetValue("Printer", typeof(byte[]));
			Name = (string)info.GetValue("Name", typeof(string));
			this.CompatibilityMode = (CompatibilityModes)info.GetValue("CompatibilityMode", typeof(CompatibilityModes));
		}

		private void _coreDocument_LoadCompleted(object sender, EventArgs e)
		{
			var renderingMode = this.PagesInternal.FileVersion;
			if(renderingMode == null) return;

			if(GrapeCity.ActiveReports.Internal.ReportUtilities.IsWindows) // On other operating system compatibility mode is always CrossPlatform
			{
				var version = this.PagesInternal.FileVersion;
				// File versions of 12 or lower are treated as GDI documents.
				var isRdfVersion = version != null && version <= 12;
				CompatibilityMode = isRdfVersion ? CompatibilityModes.GDI : CompatibilityModes.CrossPlatform;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Content", Content);
			info.AddValue("Printer", this.PrinterSettings);
			info.AddValue("Name", this.Name);
			info.AddValue("CompatibilityMode", CompatibilityMode);
		}

        /// <summary>
		/// Replaces the printer with a new default printing device.
		/// </summary>
		public void ResetPrinter()
		{
			// The printer name is carried over to the rebuilt default printer; an empty name is
			// used when there was no printer.
			string name = _printer?.PrinterName ?? string.Empty;
			_printer = null;
			Printer.PrinterName = name;
		}

		#region Load/Save
		/// <summary>
		/// Loads the rdf file to the ActiveReports document.
		/// </summary>
		/// <param name="stream">An instance of a Stream class.</param>
		public void Load(Stream stream)
		{
			// Loading uses the current image converter, so the compatibility mode should be set
			// before calling Load.
			Load(stream, ImageConverterService);
		}

		/// <summary>
		/// Loads the rdf file to the ActiveReports document.
		/// </summary>
		/// <param name="fileName">A string that indicates a complete path to the rdf file.</param>
		[FileIOPermission(SecurityAction.Demand)]
		public void Load(string fileName)
		{
			Load(fileName, ImageConverterService);
		}

		#endregion
    }
}
