/*
 * Wraps PrintDocument as a report printer that sends paper queries to a lazily built provider,
 * which is virtual when the printer name is empty, starts with '<', or a fresh PrintDocument
 * reports invalid settings. Validity, orientation and virtual state are cached behind dirty flags.
 * Changing PrinterName or calling Reinitialize marks them stale and drops the provider, so the
 * next read rebuilds it. Standard print events are re-raised as Common events with converted
 * arguments, and their Cancel, HasMorePages and page settings are copied back. SaveSettings and
 * LoadSettings persist name, orientation and paper in one flag-led binary layout that is read in
 * the order it is written.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Win.Internal;
using PaperKind = System.Drawing.Printing.PaperKind;
using PaperSize = System.Drawing.Printing.PaperSize;
using PrintController = System.Drawing.Printing.PrintController;
using PrintEventArgs = System.Drawing.Printing.PrintEventArgs;
using PrintPageEventArgs = System.Drawing.Printing.PrintPageEventArgs;
using QueryPageSettingsEventArgs = System.Drawing.Printing.QueryPageSettingsEventArgs;

namespace GrapeCity.ActiveReports.Win.Printing
{
	/// <summary>
	/// GrapeCity.ActiveReports.Printing.Printer.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class Printer : PrintDocument, IWinPrinter
	{
		/// <summary>
		/// Bit flags in the header word of SaveSettings; each set bit means the matching field
		/// follows in the stream.
		/// </summary>
		enum SaveFlags : uint
		{
			Landscape = 1,

			PaperKind = 2,

			PaperSize = 4,

			PrinterName = 8
		}

		PrinterImplBase _printerImpl;

		/// <summary>
		/// Built on first use and set back to null whenever the printer name changes or
		/// Reinitialize runs, so it always matches the current virtual state.
		/// </summary>
		private PrinterImplBase PrinterImpl => _printerImpl ?? (_printerImpl = CreatePrinterImpl());

		bool _landscape;

		bool _isPrinterSettingsValid;

		private string _printerName;

		private bool _isVirtual;

		private bool _isPrintControllerInitialized;

		private Func<PrintController> _printControllerInitializer;

		private Action<Exception> _asyncPrintingErrorHandler;

		private PrinterSettingsWrapper _printerSettings = null;
		private PageSettingsWrapper _pageSettings = null;

		public Printer()
			: this(null, null, null, null)
		{
		}

		public Printer(Func<System.Drawing.Printing.PrintController> printControllerInitializer, PrintProgressEventHandler printProgress, PrintAbortedEventHandler printAborted, Action<Exception> printingThreadErrorEventHandler)
        {
			PrintControllerEventsProvider = new PrintEventForwarder(printProgress, printAborted);
			DefaultPageSettings = DefaultPageSettings;
			_printControllerInitializer = printControllerInitializer;
			_asyncPrintingErrorHandler = printingThreadErrorEventHandler;
        }

		/// <summary>
		/// Invalidates every cached value without reading any printer now; the work happens on the
		/// next property read.
		/// </summary>
		public void Reinitialize()
		{
			_printerImpl = null;
			_landscapeDirty = true;
			_printerSettingsDirty = true;
			_isVirtualDirty = true;
		}

		private void EnsurePrinterSettingsValid()
		{
			if (!_printerSettingsDirty)
			{
				return;
			}
			// A virtual name counts as invalid without consulting PrinterSettings at all.
			_isPrinterSettingsValid = !IsVirtualName && PrinterSettings.IsValid;
			_printerSettingsDirty = false;
		}

		bool _landscapeDirty = true;

		bool _printerSettingsDirty = true;

		/// <summary>
		/// RectangleF.Empty marks "not read yet"; VisibleBounds fills it once from
		/// DefaultPageSettings.Bounds.
		/// </summary>
		System.Drawing.RectangleF _defaultBounds = System.Drawing.RectangleF.Empty;

		bool _isVirtualDirty = true;

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.IsVirtual.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool IsVirtual
		{
			get
			{
				if (!_isVirtualDirty)
				{
					return _isVirtual;
				}

				// A virtual-looking name settles the answer. Otherwise a fresh PrintDocument is
				// created and disposed, and its settings validity decides, so a machine with no
				// usable default printer is treated as virtual.
				_isVirtual = IsVirtualName;
				if (!_isVirtual)
				{
					using (var pd = new PrintDocument())
					{
						_isVirtual = !pd.PrinterSettings.IsValid;
					}
				}

				_isVirtualDirty = false;
				return _isVirtual;
			}
		}

		private bool IsVirtualName => string.IsNullOrEmpty(PrinterName) || PrinterName.StartsWith("<");

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.PrinterName.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public string PrinterName
		{
			get
			{
				// Cached on first read. Without full trust the name becomes "", and because
				// IsVirtualName treats an empty name as virtual, the printer then behaves as
				// virtual.
				return _printerName ?? (_printerName = FullTrustChecker.IsFullTrust ? PrinterSettings.PrinterName : "");
			}
			set
			{
				// Assigning the same name returns early, so the caches and provider are kept.
				if (_printerName == value)
				{
					return;
				}
				_printerName = value;
				_isVirtualDirty = true;
				// Virtual names are kept only in _printerName and are never pushed into
				// PrinterSettings.
				if (!IsVirtualName)
				{
					PrinterSettings.PrinterName = value;
				}

				// Update the IsPrinterSettingsValid and other private properties since we need to re-initialize
				// after changing the printer name.
				_printerSettingsDirty = true;
				EnsurePrinterSettingsValid();

				// The validity flag is recomputed at once, but orientation and the provider are
				// only marked stale and rebuilt on their next read.
				_landscapeDirty = true;

				_printerImpl = null;
			}
		}

		private PrinterImplBase CreatePrinterImpl()
		{
			if (IsVirtual)
			{
				return new VirtualPaperProvider();
			}
			return new PrintDocumentPaperProvider(this);
		}

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.PaperWidth.
		/// </summary>
		public float PaperWidth => PrinterImpl.PaperWidth;

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.PaperHeight.
		/// </summary>
		public float PaperHeight => PrinterImpl.PaperHeight;

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.Landscape.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public bool Landscape
		{
			get
			{
				EnsurePrinterSettingsValid();

				// With invalid settings the dirty flag stays set and the last stored value is
				// returned, so the first read after the settings become valid still reloads from
				// DefaultPageSettings.
				if (_landscapeDirty)
				{
					if (_isPrinterSettingsValid)
					{
						_landscape = DefaultPageSettings.Landscape;
						_landscapeDirty = false;
					}
				}
				return _landscape;
			}
			set
			{
				// The value is always stored locally but reaches DefaultPageSettings only when the
				// settings are valid; the dirty flag is left as it is.
				EnsurePrinterSettingsValid();
				if (_isPrinterSettingsValid)
				{
					DefaultPageSettings.Landscape = value;
					_landscape = value;
				}
				_landscape = value;
			}
		}

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.PrinterSettings.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public new virtual System.Drawing.Printing.PrinterSettings PrinterSettings
		{
			get => base.PrinterSettings;
			set => base.PrinterSettings = value;
		}

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.PrinterSettings.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public IPrinterSettings CommonPrinterSettings
		{
			// The wrapper is created around the PrinterSettings present at first read and is
			// reused afterwards.
			get => _printerSettings ?? (_printerSettings = new PrinterSettingsWrapper(base.PrinterSettings));
			set
			{
				// Values of any other IPrinterSettings type are ignored silently; a wrapper also
				// replaces the underlying PrinterSettings.
				if (!(value is PrinterSettingsWrapper ps))
				{
					return;
				}
				_printerSettings = ps;
				base.PrinterSettings = ps.InternalPrinterSettings;
			}
		}

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.PageSettings.
		/// </summary>
		public IPageSettings CommonDefaultPageSettings => _pageSettings ?? (_pageSettings = new PageSettingsWrapper(DefaultPageSettings));

	    /// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.CommonBeginPrint.
		/// </summary>
		public new event GrapeCity.ActiveReports.Printing.PrintEventHandler CommonBeginPrint ;

		/// <summary>
		/// Gets the PrintEvent arguments
		/// </summary>
		/// <param name="e">PrintEventArgs</param>
		protected override void OnBeginPrint(PrintEventArgs e)
		{
			// Standard BeginPrint handlers run first. When Common handlers exist, their Cancel
			// value replaces e.Cancel, whatever the standard handlers set.
			base.OnBeginPrint(e);
			if (this.CommonBeginPrint != null)
			{
                var ev = new GrapeCity.ActiveReports.Printing.PrintEventArgs((GrapeCity.ActiveReports.Printing.PrintAction)e.PrintAction);
				this.CommonBeginPrint(this, ev);
				e.Cancel = ev.Cancel;
			}
		}
		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.CommonEndPrint.
		/// </summary>
		public new event GrapeCity.ActiveReports.Printing.PrintEventHandler CommonEndPrint ;

		/// <summary>
		/// Gets the PrintEvent arguments
		/// </summary>
		/// <param name="e">PrintEventArgs</param>
		protected override void OnEndPrint(PrintEventArgs e)
		{
			// Same order as OnBeginPrint: base handlers first, then the Common event's Cancel
			// overrides e.Cancel.
			base.OnEndPrint(e);
			if (this.CommonEndPrint != null)
			{
			    var ev = new GrapeCity.ActiveReports.Printing.PrintEventArgs((GrapeCity.ActiveReports.Printing.PrintAction)e.PrintAction);
				this.CommonEndPrint(this, ev);
				e.Cancel = ev.Cancel;
			}
		}
		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.CommonPrintPage.
		/// </summary>
		public new event GrapeCity.ActiveReports.Printing.PrintPageEventHandler CommonPrintPage;

		/// <summary>
		/// Gets the PrintPage event arguments
		/// </summary>
		/// <param name="e">PrintPageEventArgs</param>
		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e);

			if (this.CommonPrintPage != null)
			{
			    // Page settings are converted to the common model for the handler, and the
			    // handler's Cancel and HasMorePages then decide whether printing continues.
			    var ev = new GrapeCity.ActiveReports.Printing.PrintPageEventArgs(e.Graphics, e.MarginBounds, e.PageBounds, PrinterExtensions.FromGdi(e.PageSettings));
				this.CommonPrintPage(this, ev);

				e.Cancel = ev.Cancel;
				e.HasMorePages = ev.HasMorePages;
			}
		}

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.CommonQueryPageSettings.
		/// </summary>
		public new event GrapeCity.ActiveReports.Printing.QueryPageSettingsEventHandler CommonQueryPageSettings;

		/// <summary>
		/// Gets the QueryPage event arguments
		/// </summary>
		/// <param name="e">QueryPageSettingsEventArgs</param>
		protected override void OnQueryPageSettings(QueryPageSettingsEventArgs e)
		{
			base.OnQueryPageSettings(e);

			if (this.CommonQueryPageSettings != null)
			{
			    // The handler works on a converted copy, so its changes take effect only because
			    // the result is converted back and assigned to e.PageSettings.
			    var ev = new GrapeCity.ActiveReports.Printing.QueryPageSettingsEventArgs(PrinterExtensions.FromGdi(e.PageSettings), (GrapeCity.ActiveReports.Printing.PrintAction)e.PrintAction);
				this.CommonQueryPageSettings(this, ev);

				e.Cancel = ev.Cancel;
				e.PageSettings = PrinterExtensions.ToGdi(ev.PageSettings);
			}
		}

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.PaperSizes.
		/// </summary>
		public System.Drawing.Printing.PrinterSettings.PaperSizeCollection PaperSizes => PrinterImpl.PaperSizes;

		/// <summary>
		/// Returns a paper size instance by given kind
		/// </summary>
		/// <param name="kind">PaperKind</param>
		/// <returns>Printer Settings PaperSize</returns>
		private PaperSize GetPaperSizeByKind(PaperKind kind)
		{
			// Returns the first size whose kind matches. DDPaperSize items are compared through
			// their own Kind member, and an ApplicationException is thrown when nothing matches.
			foreach (PaperSize ps in PaperSizes)
            {
                var p = ps as DDPaperSize;
				if ((p != null ? p.Kind : ps.Kind) == kind)
					return ps;
			}
			throw new ApplicationException("Printer does not support the given paper size");
		}

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.PaperKind.
		/// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public PaperKind PaperKind
		{
			get
			{
				// Reads the provider's default paper size, while the setter below changes the
				// current PaperSize through the provider.
				return DefaultPaperSize.Kind;
			}
			set
			{
				PaperSize = GetPaperSizeByKind(value);
			}
		}

        
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public new PaperSize PaperSize
        {
            get => PrinterImpl.PaperSize;
            set => PrinterImpl.PaperSize = value;
        }

        private PaperSize DefaultPaperSize => PrinterImpl.DefaultPaperSize;

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.VisibleBounds.
		/// </summary>
		public RectangleF VisibleBounds
		{
			get
			{
				// The measurement Graphics supplies the printer DPI and the printable clip area,
				// and it is disposed before returning.
				Graphics g = PrinterSettings.CreateMeasurementGraphics();

				if (_defaultBounds == RectangleF.Empty)
				{
					_defaultBounds = DefaultPageSettings.Bounds;
				}

				// Bounds are in hundredths of an inch, so each value is divided by 100 and
				// multiplied by the DPI. For example, a width of 850 at 600 DPI gives 5100 pixels.
				RectangleF normalBounds = new RectangleF(_defaultBounds.X / 100 * g.DpiX, _defaultBounds.Y / 100 * g.DpiY, _defaultBounds.Width / 100 * g.DpiX, _defaultBounds.Height / 100 * g.DpiY);
				// Centres the page on the printable area by shifting it by half of each size
				// difference. A 5100-pixel width against a 4900-pixel visible clip moves X by
				// -100.
				normalBounds.Offset(-(normalBounds.Width - g.VisibleClipBounds.Width) / 2, -(normalBounds.Height - g.VisibleClipBounds.Height) / 2);
				g.Dispose();
				return normalBounds;
			}
		}

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.PrintController.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public new PrintController PrintController
		{
			get
			{
				if (!_isPrintControllerInitialized)
				{
					// On first read the supplied factory is used. If there is none, or it returns
					// null, CreateController is used, which can itself yield null. Assigning
					// through the property setter also attaches the event forwarder.
					this.PrintController = _printControllerInitializer?.Invoke() ?? CreateController();
					_isPrintControllerInitialized = true;
				}
				return base.PrintController;
			}
			set
			{
				// Order matters: the forwarder detaches from the old controller and copies its
				// event state to the new one before the swap, then attaches to the new one.
				this.PrintControllerEventsProvider.Detach(base.PrintController);
				this.PrintControllerEventsProvider.SyncEvents(base.PrintController, value);
				base.PrintController = value;
				this.PrintControllerEventsProvider.Attach(base.PrintController);
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static PrintController CreateController()
		{
			// Any exception while building the controller is swallowed, and null is returned
			// instead.
			try
			{
				return CreateControllerImpl();
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// NoInlining keeps the construction in its own method, so an exception raised while
		/// preparing that method surfaces at the call inside CreateController's try.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static PrintController CreateControllerImpl()
		{
			return new ActiveReportPrintController();
		}

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		internal PrintEventForwarder PrintControllerEventsProvider { get; private set; }

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.CommonPaperSize.
		/// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public GrapeCity.ActiveReports.Printing.PaperSize CommonPaperSize
		{
			get
			{
				// Both directions go through the PrintTypeConverter extension methods.
				return PaperSize.ToCommon();
			}
			set
			{
				PaperSize = value.ToGdi();
			}
		}

		/// <summary>
		/// GrapeCity.ActiveReports.Printing.Printer.CommonPaperKind.
		/// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public GrapeCity.ActiveReports.Printing.PaperKind CommonPaperKind
		{
			get
			{
				return PaperKind.ToCommon();
			}
			set
			{
				// Goes through the PaperKind setter, so an unsupported kind throws
				// ApplicationException.
				PaperKind = value.ToGdi();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Dropping the delegates releases the caller-supplied objects; the forwarder is
				// disposed once and set to null so a second Dispose skips it.
				_printControllerInitializer = null;
				_asyncPrintingErrorHandler = null;
				if (this.PrintControllerEventsProvider != null)
				{
					this.PrintControllerEventsProvider.Dispose();
					this.PrintControllerEventsProvider = null;
				}
			}
			base.Dispose(disposing);
		}

		public void HandleAsyncPrintingError(Exception error)
		{
			// Does nothing when no error handler was passed to the constructor.
			_asyncPrintingErrorHandler?.Invoke(error);
		}

		public void SaveSettings(System.IO.BinaryWriter binWriter)
		{
			// PaperKind and PrinterName are always flagged, Landscape only when true, and
			// PaperSize only for Custom paper. For example, portrait Letter gives 2|8 = 10, and
			// landscape Custom gives 1|2|4|8 = 15.
			SaveFlags flags = 0;
			if (Landscape)
			{
				flags |= SaveFlags.Landscape;
			}

			flags |= SaveFlags.PaperKind;

			if (PaperKind == PaperKind.Custom)
			{
				flags |= SaveFlags.PaperSize;
			}

			flags |= SaveFlags.PrinterName;

			binWriter.Write((uint)flags);

			// Fields are written as name, orientation, kind, then width and height; LoadSettings
			// reads them in this same order.
			if ((flags & SaveFlags.PrinterName) != 0)
			{
				binWriter.Write(PrinterName);
			}
			if ((flags & SaveFlags.Landscape) != 0)
			{
				binWriter.Write(Landscape);
			}
			if ((flags & SaveFlags.PaperKind) != 0)
			{
				binWriter.Write((int)PaperKind);
			}
			if ((flags & SaveFlags.PaperSize) != 0)
			{
				// Width and height are truncated to int.
				binWriter.Write((int)PaperSize.Width);
				binWriter.Write((int)PaperSize.Height);
			}
		}

		public void LoadSettings(System.IO.BinaryReader binReader)
		{
			SaveFlags flags = (SaveFlags)binReader.ReadUInt32();
			if ((flags & SaveFlags.PrinterName) != 0)
			{
				// The name is applied first because its setter resets orientation and the
				// provider, which the later fields are applied to.
				PrinterName = binReader.ReadString();
			}
			if ((flags & SaveFlags.Landscape) != 0)
			{
				Landscape = binReader.ReadBoolean();
			}
			if ((flags & SaveFlags.PaperKind) != 0)
			{
				// Applied through the PaperKind setter, so a kind the printer lacks throws
				// ApplicationException.
				PaperKind = (PaperKind)binReader.ReadInt32();
			}
			if ((flags & SaveFlags.PaperSize) != 0)
			{
				if (PaperKind == PaperKind.Custom)
				{
					// Arguments are evaluated left to right, so width is read before height, as
					// they were written.
					PaperSize = new PaperSize("Custom", binReader.ReadInt32(), binReader.ReadInt32());
				}
			}
		}

		/// <summary>
		/// The explicit IWinPrinter members forward directly to the inherited PrintDocument
		/// members.
		/// </summary>
		string IWinPrinter.DocumentName
		{
			get => DocumentName;
			set => DocumentName = value;
		}

		void IWinPrinter.Print()
		{
			Print();
		}

		bool IWinPrinter.OriginAtMargins
		{
			get => OriginAtMargins;
			set => OriginAtMargins = value;
		}
	}
}
