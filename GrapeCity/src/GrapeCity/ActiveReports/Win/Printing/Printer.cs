/*
 * Wraps a System.Drawing.Printing.PrintDocument so it can serve the IWinPrinter interface, adding
 * cached printer state, paper-size handling and events in ActiveReports' own printing types. Paper
 * data comes from a lazily built PrinterBackend: a virtual provider when the printer name is empty
 * or starts with "<", or when the default printer's settings are invalid, and a
 * PrintDocument-backed provider otherwise. Dirty flags cache printer validity, virtual status and
 * orientation; changing PrinterName or calling Reinitialize marks them stale and drops the backend
 * so the next read rebuilds it. Print events run the base handlers first and then the Common*
 * events, whose Cancel and page results are copied back. SaveSettings and LoadSettings store name,
 * orientation and paper in a binary record that starts with flags.
 */
namespace GrapeCity.ActiveReports.Win.Printing
{
	using IWinPrinter = GrapeCity.ActiveReports.Printing.IWinPrinter;
	[System.ComponentModel.ToolboxItem(false)]
	public class Printer : System.Drawing.Printing.PrintDocument, IWinPrinter
	{
		/// <summary>
		/// Built on first access by CreatePrinterImpl; Reinitialize and the PrinterName setter
		/// reset it to null, so the next read picks the backend again from the current IsVirtual
		/// value.
		/// </summary>
		private GrapeCity.ActiveReports.Win.Internal.PrinterBackend PrinterImpl
		{
			get
			{
				return this._printerImpl ?? (this._printerImpl = this.CreatePrinterImpl());
			}
		}
		
		private System.Drawing.Printing.PaperSize DefaultPaperSize
		{
			get
			{
				return this.PrinterImpl.DefaultPaperSize;
			}
		}
		
		/// <summary>
		/// Passes null for every hook, so the first PrintController read falls back to
		/// CreateController and HandleAsyncPrintingError does nothing.
		/// </summary>
		public Printer()
		: this((System.Func<System.Drawing.Printing.PrintController>)null, (GrapeCity.ActiveReports.Printing.PrintProgressEventHandler)null, (GrapeCity.ActiveReports.Printing.PrintAbortedEventHandler)null, (System.Action<System.Exception>)null)
		{
		}
		
		public Printer(System.Func<System.Drawing.Printing.PrintController> printControllerInitializer, GrapeCity.ActiveReports.Printing.PrintProgressEventHandler printProgress, GrapeCity.ActiveReports.Printing.PrintAbortedEventHandler printAborted, System.Action<System.Exception> printingThreadErrorEventHandler)
		{
			// The forwarder exists before any controller is assigned, so the PrintController
			// setter can detach from and attach to it on the first assignment.
			this.PrintControllerEventsProvider = new GrapeCity.ActiveReports.Win.Internal.PrintEventForwarder(printProgress, printAborted);
			this.DefaultPageSettings = this.DefaultPageSettings;
			// Stored but not invoked here; the PrintController getter calls it once, on first
			// access.
			this._printControllerInitializer = printControllerInitializer;
			this._asyncPrintingErrorHandler = printingThreadErrorEventHandler;
		}
		
		/// <summary>
		/// Forces every cached printer-derived value to be recomputed on its next read, while
		/// keeping the stored printer name.
		/// </summary>
		public void Reinitialize()
		{
			this._printerImpl = null;
			this._landscapeDirty = true;
			this._printerSettingsDirty = true;
			this._isVirtualDirty = true;
		}
 		
		/// <summary>
		/// Recomputes _isPrinterSettingsValid only after something marked it dirty; a placeholder
		/// name counts as invalid without consulting PrinterSettings.
		/// </summary>
		private void EnsurePrinterSettingsValid()
		{
			if (!this._printerSettingsDirty)
			{
				return;
			}
			this._isPrinterSettingsValid = (!this.IsVirtualName && this.PrinterSettings.IsValid);
			this._printerSettingsDirty = false;
		}
		
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool IsVirtual
		{
			get
			{
				// The result is cached until PrinterName changes or Reinitialize runs.
				if (!this._isVirtualDirty)
				{
					return this._isVirtual;
				}
				this._isVirtual = this.IsVirtualName;
				// For a real-looking name, a fresh PrintDocument is created, which targets the
				// system default printer, and the printer counts as virtual when that printer's
				// settings are invalid.
				if (!this._isVirtual)
				{					
					using (System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument())
					{
						this._isVirtual = !pd.PrinterSettings.IsValid;
					}
				}
				this._isVirtualDirty = false;
				return this._isVirtual;
			}
		}
		
		private bool IsVirtualName
		{
			get
			{
				// Null, empty and any name beginning with "<" are treated as placeholders rather
				// than real printer names.
				return System.String.IsNullOrEmpty(this.PrinterName) || this.PrinterName.StartsWith("<");
			}
		}
		
		public string PrinterName
		{
			get
			{
				// Read lazily: under full trust the base PrinterSettings name is used, otherwise
				// the empty string, which IsVirtualName then treats as virtual.
				return this._printerName ?? (this._printerName = (GrapeCity.ActiveReports.Win.Internal.TrustChecker.IsFullTrust ? this.PrinterSettings.PrinterName : ""));
			}
			set
			{
				// An unchanged name returns early, so the caches and the backend survive repeated
				// assignments.
				if (this._printerName == value)
				{
					return;
				}
				this._printerName = value;
				this._isVirtualDirty = true;
				// Placeholder names are kept only in _printerName and never reach PrinterSettings.
				if (!this.IsVirtualName)
				{
					this.PrinterSettings.PrinterName = value;
				}
				// Validity is recomputed at once for the new name, then orientation and the
				// backend are invalidated so they are re-read against the new printer.
				this._printerSettingsDirty = true;
				this.EnsurePrinterSettingsValid();
				this._landscapeDirty = true;
				this._printerImpl = null;
			}
		}
		
		private GrapeCity.ActiveReports.Win.Internal.PrinterBackend CreatePrinterImpl()
		{
			// The choice holds for the life of the backend; a printer that becomes available later
			// is only picked up after Reinitialize or a name change.
			if (this.IsVirtual)
			{
				return new GrapeCity.ActiveReports.Win.Internal.VirtualPaperSizeProvider();
			}
			return new GrapeCity.ActiveReports.Win.Internal.PrintDocumentPaperSizeProvider(this);
		}
		
		public float PaperWidth
		{
			get
			{
				return this.PrinterImpl.PaperWidth;
			}
		}
		
		public float PaperHeight
		{
			get
			{
				return this.PrinterImpl.PaperHeight;
			}
		}
		
		public bool Landscape
		{
			get
			{
				this.EnsurePrinterSettingsValid();
				if (this._landscapeDirty)
				{
					// When settings are invalid, the cached value is returned and the dirty flag
					// stays set, so the real orientation is read once a valid printer is selected.
					if (this._isPrinterSettingsValid)
					{
						this._landscape = this.DefaultPageSettings.Landscape;
						this._landscapeDirty = false;
					}
				}
				return this._landscape;
			}
			set
			{
				this.EnsurePrinterSettingsValid();
				// The value is always kept in _landscape, so a virtual printer still reports the
				// last assignment; DefaultPageSettings is only touched when the printer is valid.
				if (this._isPrinterSettingsValid)
				{
					this.DefaultPageSettings.Landscape = value;
					this._landscape = value;
				}
				this._landscape = value;
			}
		}
 		
		public virtual new System.Drawing.Printing.PrinterSettings PrinterSettings
		{
			get
			{
				return base.PrinterSettings;
			}
			set
			{
				base.PrinterSettings = value;
			}
		}
 		
		public GrapeCity.ActiveReports.Printing.IPrinterSettings CommonPrinterSettings
		{
			get
			{
				// The wrapper is created on first read around the base PrinterSettings and then
				// reused.
				return this._printerSettings ?? (this._printerSettings = new GrapeCity.ActiveReports.Win.Internal.PrinterSettingsWrapper(base.PrinterSettings));
			}
			set
			{
				GrapeCity.ActiveReports.Win.Internal.PrinterSettingsWrapper settingsWrapper = value as GrapeCity.ActiveReports.Win.Internal.PrinterSettingsWrapper;
				// Values of any other IPrinterSettings type, and null, are ignored and leave the
				// current settings in place.
				if (settingsWrapper == null)
				{
					return;
				}
				this._printerSettings = settingsWrapper;
				base.PrinterSettings = settingsWrapper.InternalPrinterSettings;
			}
		}
		
		public GrapeCity.ActiveReports.Printing.IPageSettings CommonDefaultPageSettings
		{
			get
			{
				return this._pageSettings ?? (this._pageSettings = new GrapeCity.ActiveReports.Win.Internal.PageSettingsWrapper(this.DefaultPageSettings));
			}
		}
 		
		public event GrapeCity.ActiveReports.Printing.PrintEventHandler CommonBeginPrint;
		
		protected override void OnBeginPrint(System.Drawing.Printing.PrintEventArgs e)
		{
			// Base handlers run first; when Common handlers exist, their Cancel result replaces
			// whatever the BeginPrint handlers set. PrintAction is cast numerically between the
			// two enums.
			base.OnBeginPrint(e);
			if (this.CommonBeginPrint != null)
			{
				GrapeCity.ActiveReports.Printing.PrintEventArgs printEventArgs = new GrapeCity.ActiveReports.Printing.PrintEventArgs((GrapeCity.ActiveReports.Printing.PrintAction)e.PrintAction);
				this.CommonBeginPrint(this, printEventArgs);
				e.Cancel = printEventArgs.Cancel;
			}
		}
		
		public event GrapeCity.ActiveReports.Printing.PrintEventHandler CommonEndPrint;
		
		protected override void OnEndPrint(System.Drawing.Printing.PrintEventArgs e)
		{
			// Same ordering as OnBeginPrint: the Common handlers' Cancel overrides the base
			// result.
			base.OnEndPrint(e);
			if (this.CommonEndPrint != null)
			{
				GrapeCity.ActiveReports.Printing.PrintEventArgs printEventArgs = new GrapeCity.ActiveReports.Printing.PrintEventArgs((GrapeCity.ActiveReports.Printing.PrintAction)e.PrintAction);
				this.CommonEndPrint(this, printEventArgs);
				e.Cancel = printEventArgs.Cancel;
			}
		}
		
		public event GrapeCity.ActiveReports.Printing.PrintPageEventHandler CommonPrintPage;
		
		protected override void OnPrintPage(System.Drawing.Printing.PrintPageEventArgs e)
		{
			base.OnPrintPage(e);
			if (this.CommonPrintPage != null)
			{
				// Page settings are converted with FromGdi, and both Cancel and HasMorePages come
				// back from the Common handlers, so those handlers control pagination whenever any
				// are attached.
				GrapeCity.ActiveReports.Printing.PrintPageEventArgs printPageEventArgs = new GrapeCity.ActiveReports.Printing.PrintPageEventArgs(e.Graphics, e.MarginBounds, e.PageBounds, GrapeCity.ActiveReports.Printing.PrinterExtensions.FromGdi(e.PageSettings));
				this.CommonPrintPage(this, printPageEventArgs);
				e.Cancel = printPageEventArgs.Cancel;
				e.HasMorePages = printPageEventArgs.HasMorePages;
			}
		}
		
		public event GrapeCity.ActiveReports.Printing.QueryPageSettingsEventHandler CommonQueryPageSettings;
		
		protected override void OnQueryPageSettings(System.Drawing.Printing.QueryPageSettingsEventArgs e)
		{
			base.OnQueryPageSettings(e);
			if (this.CommonQueryPageSettings != null)
			{
				GrapeCity.ActiveReports.Printing.QueryPageSettingsEventArgs queryPageSettingsEventArgs = new GrapeCity.ActiveReports.Printing.QueryPageSettingsEventArgs(GrapeCity.ActiveReports.Printing.PrinterExtensions.FromGdi(e.PageSettings), (GrapeCity.ActiveReports.Printing.PrintAction)e.PrintAction);
				this.CommonQueryPageSettings(this, queryPageSettingsEventArgs);
				e.Cancel = queryPageSettingsEventArgs.Cancel;
				// The page settings the handlers leave in the args are converted back with ToGdi
				// and replace the ones the base handlers saw.
				e.PageSettings = GrapeCity.ActiveReports.Printing.PrinterExtensions.ToGdi(queryPageSettingsEventArgs.PageSettings);
			}
		}
 		
		public System.Drawing.Printing.PrinterSettings.PaperSizeCollection PaperSizes
		{
			get
			{
				return this.PrinterImpl.PaperSizes;
			}
		}
		
		/// <summary>
		/// Returns the first entry in the backend's paper list whose kind matches, or throws
		/// ApplicationException when none does, so PaperKind's setter leaves PaperSize unchanged
		/// for unsupported kinds.
		/// </summary>
		private System.Drawing.Printing.PaperSize GetPaperSizeByKind(System.Drawing.Printing.PaperKind kind)
		{
			foreach (System.Drawing.Printing.PaperSize paperSize in this.PaperSizes)
			{
				DDPaperSize ddPaperSize = paperSize as DDPaperSize;
				if (((ddPaperSize != null) ? ddPaperSize.Kind : paperSize.Kind) == kind)
				{
					return paperSize;
				}
			}
			throw new System.ApplicationException("Printer does not support the given paper size");
		}
		
		public System.Drawing.Printing.PaperKind PaperKind
		{
			get
			{
				// Reads the currently assigned PaperSize, preferring a DDPaperSize's own Kind.
				DDPaperSize ddPaperSize = this.PaperSize as DDPaperSize;
				return (ddPaperSize != null) ? ddPaperSize.Kind : this.PaperSize.Kind;
			}
			set
			{
				this.PaperSize = this.GetPaperSizeByKind(value);
			}
		}
		
		public System.Drawing.Printing.PaperSize PaperSize
		{
			get
			{
				return this.PrinterImpl.PaperSize;
			}
			set
			{
				this.PrinterImpl.PaperSize = value;
			}
		}
		
		public System.Drawing.RectangleF VisibleBounds
		{
			get
			{
				// A measurement Graphics for the current printer supplies the DPI and the clip
				// size used to centre the page rectangle.
				using (System.Drawing.Graphics graphics = this.PrinterSettings.CreateMeasurementGraphics())
				{
					// The page bounds are captured on the first call and reused afterwards, even
					// if DefaultPageSettings later changes.
					if (this._defaultBounds == System.Drawing.RectangleF.Empty)
					{
						this._defaultBounds = this.DefaultPageSettings.Bounds;
					}
					// Bounds are in hundredths of an inch, so each value is divided by 100 and
					// multiplied by the DPI: a width of 850 at 600 DPI gives 5100.
					System.Drawing.RectangleF rectangleF = new System.Drawing.RectangleF(this._defaultBounds.X / 100f * graphics.DpiX, this._defaultBounds.Y / 100f * graphics.DpiY, this._defaultBounds.Width / 100f * graphics.DpiX, this._defaultBounds.Height / 100f * graphics.DpiY);
					// Shifts the rectangle by half its size difference from the clip; with a width
					// of 5100 and a clip width of 4800, the X offset is -150.
					rectangleF.Offset(-((rectangleF.Width - graphics.VisibleClipBounds.Width) / 2f), -((rectangleF.Height - graphics.VisibleClipBounds.Height) / 2f));
					return rectangleF;
				}
			}
		}
 		
		public new System.Drawing.Printing.PrintController PrintController
		{
			get
			{
				// The first read installs the initializer's controller, or CreateController's when
				// there is no initializer or it returns null, through this property's setter so
				// the forwarder gets attached.
				if (!this._isPrintControllerInitialized)
				{
					this.PrintController = (this._printControllerInitializer?.Invoke() ?? Printer.CreateController());
					this._isPrintControllerInitialized = true;
				}
				return base.PrintController;
			}
			set
			{
				// The forwarder detaches from the old controller before the swap, and SyncEvents
				// sees both the old and new controllers before the base field changes.
				this.PrintControllerEventsProvider.Detach(base.PrintController);
				this.PrintControllerEventsProvider.SyncEvents(base.PrintController, value);
				base.PrintController = value;
				this.PrintControllerEventsProvider.Attach(base.PrintController);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static System.Drawing.Printing.PrintController CreateController()
		{
			try
			{
				return Printer.CreateControllerImpl();
			}
			catch
			{
			}
			return null;
		}
		
		/// <summary>
		/// NoInlining keeps ActiveReportPrintController's construction in its own method, so a
		/// failure to load that type surfaces inside CreateController's try rather than while the
		/// caller is compiled.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static System.Drawing.Printing.PrintController CreateControllerImpl()
		{
			return new ActiveReportPrintController();
		}
		
		internal GrapeCity.ActiveReports.Win.Internal.PrintEventForwarder PrintControllerEventsProvider { get; private set; }
 		
		public GrapeCity.ActiveReports.Printing.PaperSize CommonPaperSize
		{
			get
			{
				return GrapeCity.ActiveReports.Win.Internal.PrinterConversions.ToCommon(this.PaperSize);
			}
			set
			{
				this.PaperSize = GrapeCity.ActiveReports.Win.Internal.PrinterConversions.ToGdi(value);
			}
		}
		
		public GrapeCity.ActiveReports.Printing.PaperKind CommonPaperKind
		{
			get
			{
				return GrapeCity.ActiveReports.Win.Internal.PrinterConversions.ToCommon(this.PaperKind);
			}
			set
			{
				this.PaperKind = GrapeCity.ActiveReports.Win.Internal.PrinterConversions.ToGdi(value);
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			// Only managed references are released: the stored delegates are dropped and the event
			// forwarder is disposed and nulled, so a second Dispose skips it.
			if (disposing)
			{
				this._printControllerInitializer = null;
				this._asyncPrintingErrorHandler = null;
				if (this.PrintControllerEventsProvider != null)
				{
					this.PrintControllerEventsProvider.Dispose();
					this.PrintControllerEventsProvider = null;
				}
			}
			base.Dispose(disposing);
		}
		
		public void HandleAsyncPrintingError(System.Exception error)
		{
			// Does nothing when no error handler was supplied to the constructor.
			this._asyncPrintingErrorHandler?.Invoke(error);
		}
		
		public void SaveSettings(System.IO.BinaryWriter binWriter)
		{
			// PaperKind and PrinterName are always written, Landscape only when true and PaperSize
			// only for Custom paper; a portrait Letter page gives flags 2|8 = 10, a landscape
			// custom page 15.
			Printer.SaveFlags flags = 0;
			if (this.Landscape)
			{
				flags |= Printer.SaveFlags.Landscape;
			}
			flags |= Printer.SaveFlags.PaperKind;
			if (this.PaperKind == System.Drawing.Printing.PaperKind.Custom)
			{
				flags |= Printer.SaveFlags.PaperSize;
			}
			flags |= Printer.SaveFlags.PrinterName;
			// After the flags word, the fields are written as name, orientation, kind, then width
			// and height, and LoadSettings must read them in that same order.
			binWriter.Write((uint)flags);
			if ((flags & Printer.SaveFlags.PrinterName) != 0)
			{
				binWriter.Write(this.PrinterName);
			}
			if ((flags & Printer.SaveFlags.Landscape) != 0)
			{
				binWriter.Write(this.Landscape);
			}
			if ((flags & Printer.SaveFlags.PaperKind) != 0)
			{
				binWriter.Write((int)this.PaperKind);
			}
			if ((flags & Printer.SaveFlags.PaperSize) != 0)
			{
				binWriter.Write(this.PaperSize.Width);
				binWriter.Write(this.PaperSize.Height);
			}
		}
		
		public void LoadSettings(System.IO.BinaryReader binReader)
		{
			// The name is applied first because it resets the backend and the orientation cache,
			// so the later Landscape and PaperKind assignments go to the newly selected printer.
			Printer.SaveFlags num = (Printer.SaveFlags)binReader.ReadUInt32();
			if ((num & Printer.SaveFlags.PrinterName) != 0)
			{
				this.PrinterName = binReader.ReadString();
			}
			if ((num & Printer.SaveFlags.Landscape) != 0)
			{
				this.Landscape = binReader.ReadBoolean();
			}
			if ((num & Printer.SaveFlags.PaperKind) != 0)
			{
				// An unsupported kind makes GetPaperSizeByKind throw, which ends the load with
				// only the earlier fields applied.
				this.PaperKind = (System.Drawing.Printing.PaperKind)binReader.ReadInt32();
			}
			// Width and height are read only when the kind just applied is Custom; arguments are
			// evaluated left to right, so width is read before height, as written.
			if ((num & Printer.SaveFlags.PaperSize) != 0 && this.PaperKind == System.Drawing.Printing.PaperKind.Custom)
			{
				this.PaperSize = new System.Drawing.Printing.PaperSize("Custom", binReader.ReadInt32(), binReader.ReadInt32());
			}
		}
 		
		/// <summary>
		/// The explicit IWinPrinter members simply forward to the PrintDocument members of the same
		/// names.
		/// </summary>
		string IWinPrinter.DocumentName
		{
			get
			{
				return this.DocumentName;
			}
			set
			{
				this.DocumentName = value;
			}
		}
 		
		void IWinPrinter.Print()
		{
			this.Print();
		}
 		
		bool IWinPrinter.OriginAtMargins
		{
			get
			{
				return this.OriginAtMargins;
			}
			set
			{
				this.OriginAtMargins = value;
			}
		}
		
		private GrapeCity.ActiveReports.Win.Internal.PrinterBackend _printerImpl;
		
		private bool _landscape;
		
		/// <summary>
		/// Dirty flags start true, so the first read of each cached value computes it.
		/// </summary>
		private bool _landscapeDirty = true;
		
		private bool _isPrinterSettingsValid;
		
		private bool _printerSettingsDirty = true;
		
		private string _printerName;
		
		private bool _isVirtual;
		
		private bool _isVirtualDirty = true;
		
		/// <summary>
		/// Empty marks the VisibleBounds page rectangle as not yet captured.
		/// </summary>
		private System.Drawing.RectangleF _defaultBounds = System.Drawing.RectangleF.Empty;
		
		private bool _isPrintControllerInitialized;
		
		private System.Func<System.Drawing.Printing.PrintController> _printControllerInitializer;
		
		private System.Action<System.Exception> _asyncPrintingErrorHandler;
		
		private GrapeCity.ActiveReports.Win.Internal.PrinterSettingsWrapper _printerSettings;
		
		private GrapeCity.ActiveReports.Win.Internal.PageSettingsWrapper _pageSettings;
		
		/// <summary>
		/// Bit flags written as a uint at the head of a saved record; each set bit means its field
		/// follows.
		/// </summary>
		private enum SaveFlags : uint
		{
			Landscape = 1U,
			PaperKind = 2U,
			PaperSize = 4U,
			PrinterName = 8U
		}
	}
}
