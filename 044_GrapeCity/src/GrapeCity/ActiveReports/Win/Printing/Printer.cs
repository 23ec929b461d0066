using System;
using System.ComponentModel;
using System.IO;
using System.Drawing.Printing;
using System.Drawing;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Win.Internal;

namespace GrapeCity.ActiveReports.Win.Printing
{
	/// <summary>
	/// Specifies the printer to use to print the document.
	/// </summary>
	[ToolboxItem(false)]
	public class Printer : PrintDocument, IWinPrinter
	{
		#region Constructors (2)

		/// <summary>
		/// Creates instance of the Printer class.
		/// </summary>
		public Printer()
			: this(null, null, null, null)
		{
		}

		/// <summary>
		/// Creates instance of the Printer class.
		/// </summary>
		/// <param name="printControllerInitializer">
		/// Delegate, that creates PrintController for printing.
		/// </param>
		/// <param name="printProgress">
		/// Event handler for progress changed events.
		/// </param>
		/// <param name="printAborted">
		/// Called when async printing aborted.
		/// </param>
		/// <param name="printingThreadErrorEventHandler">
		/// Called when async printing error.
		/// </param>
		public Printer(Func<PrintController> printControllerInitializer,
			GrapeCity.ActiveReports.Printing.PrintProgressEventHandler printProgress,
			GrapeCity.ActiveReports.Printing.PrintAbortedEventHandler printAborted,
			Action<Exception> printingThreadErrorEventHandler)
		{
			PrintControllerEventsProvider = new PrintControllerEventRouter(printProgress, printAborted);
			// Assigning the property to itself makes the base class build its page settings now,
			// after the router exists, so any printer settings access during that build finds the
			// router in place.
			DefaultPageSettings = DefaultPageSettings;  // We don't know, if DefaultPageSettings needs to call some props of PrinterSettings.
														// So we call it after creating of PrintControllerEventsProvider.
			_printControllerInitializer = printControllerInitializer;
			_printAbortedHandler = printAborted;
			_asyncPrintingErrorHandler = printingThreadErrorEventHandler;
		}

		#endregion
		#region Public members

		/// <summary>
		/// Reinitiate object after changing related printer or printer settings.
		/// </summary>
		public void Reinitialize()
		{
			// Clears every cache so the next read goes back to the current printer: the
			// implementation, the landscape value, the settings validity and the virtual flag are
			// all rebuilt lazily.
			_printerImpl = null;
			_landscapeDirty = true;
			_printerSettingsDirty = true;
			_isVirtualDirty = true;
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="IWinPrinter"/> is virtual; that is, it exists logically but not physically.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsVirtual
		{
			get
			{
				if (!_isVirtualDirty)
					return _isVirtual;

				// A name that is empty or starts with "<" counts as virtual without asking the
				// system; otherwise a fresh PrintDocument reports whether the default printer is
				// valid, and an invalid one also makes this printer virtual.
				_isVirtual = IsVirtualName;
				if (!_isVirtual)
				{
					using (PrintDocument document = new PrintDocument())
						_isVirtual = !document.PrinterSettings.IsValid;
				}
				_isVirtualDirty = false;

				return _isVirtual;
			}
		}

		/// <summary>
		/// Gets or sets the name of the printer to send the document to.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string PrinterName
		{
			get
			{
				// Resolved once and cached; without full trust the system printer name is never
				// read and the name stays empty, which IsVirtualName treats as virtual.
				return _printerName ??
					(_printerName = FullTrustChecker.IsFullTrust ? PrinterSettings.PrinterName : "");
			}
			set
			{
				if (_printerName == value)
					return;

				_printerName = value;
				_isVirtualDirty = true;

				// A virtual name is kept only in the local field and never pushed to
				// PrinterSettings.
				if (!IsVirtualName)
					PrinterSettings.PrinterName = value;

				// Settings validity is refreshed only when its dirty flag is set; a name change
				// sets that flag.
				_printerSettingsDirty = true;
				EnsurePrinterSettingsValid();

				_landscapeDirty = true;

				// Dropping the implementation lets the next access pick virtual or physical for
				// the new name.
				_printerImpl = null;
			}
		}

		/// <summary>
		/// Chooses the backend once per cache lifetime; the result is kept in _printerImpl until
		/// the name changes or Reinitialize runs.
		/// </summary>
		private PrinterImplementation CreatePrinterImpl()
		{
			if (IsVirtual)
				return new VirtualPrinterImplementation();

			return new PhysicalPrinterImplementation(this);
		}

		/// <summary>
		/// In a class derived from <see cref="IWinPrinter"/>, gets the width of the current page, in hundredths of an inch.
		/// </summary>
		public float PaperWidth
		{
			get { return PrinterImpl.PaperWidth; }
		}

		/// <summary>
		/// In a class derived from <see cref="IWinPrinter"/>, gets the height of the current page, in hundredths of an inch.
		/// </summary>
		public float PaperHeight
		{
			get { return PrinterImpl.PaperHeight; }
		}

		/// <summary>
		/// Gets or sets the orientation for pages of a printed document.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Landscape
		{
			get
			{
				EnsurePrinterSettingsValid();
				// While the printer settings are invalid the flag stays dirty, so the stored value
				// is returned until a valid printer can supply its own orientation.
				if (_landscapeDirty)
				{
					if (_isPrinterSettingsValid)
					{
						_landscape = base.DefaultPageSettings.Landscape;
						_landscapeDirty = false;
					}
				}
				return _landscape;
			}
			set
			{
				EnsurePrinterSettingsValid();
				// When no valid printer exists only the local field changes, so the orientation
				// survives and is reported until real settings become usable.
				if (_isPrinterSettingsValid)
				{
					base.DefaultPageSettings.Landscape = value;
					_landscape = value;
				} else
					_landscape = value;
			}
		}

		/// <summary>
		/// Gets or sets the printer on which to print.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual new global::System.Drawing.Printing.PrinterSettings PrinterSettings
		{
			get { return base.PrinterSettings; }
			set { base.PrinterSettings = value; }
		}

		/// <summary>
		/// Gets or sets the printer on which to print.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public GrapeCity.ActiveReports.Printing.IPrinterSettings CommonPrinterSettings
		{
			get { return _printerSettings ?? (_printerSettings = new PrinterSettingsWrapper(base.PrinterSettings)); }
			set
			{
				// Anything other than the wrapper type is ignored without error, because only the
				// wrapper exposes the underlying GDI settings.
				if (!(value is PrinterSettingsWrapper settings))
					return;

				_printerSettings = settings;
				base.PrinterSettings = settings.InternalPrinterSettings;
			}
		}

		/// <summary>
		/// Gets the page settings to use when a page is printed.
		/// </summary>
		public GrapeCity.ActiveReports.Printing.IPageSettings CommonDefaultPageSettings
		{
			get { return _pageSettings ?? (_pageSettings = new PageSettingsWrapper(base.DefaultPageSettings)); }
		}

		/// <summary>
		/// Called after the Printer method and before the first page of the document is printed.
		/// </summary>
		public event GrapeCity.ActiveReports.Printing.PrintEventHandler CommonBeginPrint;

		/// <summary>
		/// Raises the BeginPrint event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="PrintEventArgs"/> object that contains the event data.
		/// </param>
		protected override void OnBeginPrint(global::System.Drawing.Printing.PrintEventArgs e)
		{
			base.OnBeginPrint(e);
			if (CommonBeginPrint != null)
			{
				var printArgs = new GrapeCity.ActiveReports.Printing.PrintEventArgs(e.PrintAction);
				CommonBeginPrint(this, printArgs);
				((System.ComponentModel.CancelEventArgs)e).Cancel = printArgs.Cancel;
			}
		}

		/// <summary>
		/// Called when the document is finished printing.
		/// </summary>
		public event GrapeCity.ActiveReports.Printing.PrintEventHandler CommonEndPrint;

		/// <summary>
		/// Raises the EndPrint event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="PrintEventArgs"/> object that contains the event data.
		/// </param>
		protected override void OnEndPrint(global::System.Drawing.Printing.PrintEventArgs e)
		{
			base.OnEndPrint(e);
			if (CommonEndPrint != null)
			{
				var printArgs = new GrapeCity.ActiveReports.Printing.PrintEventArgs(e.PrintAction);
				CommonEndPrint(this, printArgs);
				((System.ComponentModel.CancelEventArgs)e).Cancel = printArgs.Cancel;
			}
		}

		/// <summary>
		/// Occurs before each page of the document prints.
		/// </summary>
		public event GrapeCity.ActiveReports.Printing.PrintPageEventHandler CommonPrintPage;

		/// <summary>
		/// Raises the PrintPage event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="PrintEventArgs"/> object that contains the event data.
		/// </param>
		protected override void OnPrintPage(global::System.Drawing.Printing.PrintPageEventArgs e)
		{
			base.OnPrintPage(e);
			if (CommonPrintPage != null)
			{
				// Page settings are converted to the platform-neutral type; the handler's Cancel
				// and HasMorePages then replace the values on the GDI arguments.
				var printArgs = new GrapeCity.ActiveReports.Printing.PrintPageEventArgs(e.Graphics, e.MarginBounds, e.PageBounds, GrapeCity.ActiveReports.Printing.PrinterExtensions.FromGdi(e.PageSettings));
				CommonPrintPage(this, printArgs);
				e.Cancel = printArgs.Cancel;
				e.HasMorePages = printArgs.HasMorePages;
			}
		}

		/// <summary>
		/// Occurs for each page being printed.
		/// </summary>
		public event GrapeCity.ActiveReports.Printing.QueryPageSettingsEventHandler CommonQueryPageSettings;

		/// <summary>
		/// Raises the QueryPageSettings event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="QueryPageSettingsEventArgs"/> object that contains the event data.
		/// </param>
		protected override void OnQueryPageSettings(global::System.Drawing.Printing.QueryPageSettingsEventArgs e)
		{
			base.OnQueryPageSettings(e);
			if (CommonQueryPageSettings != null)
			{
				var printArgs = new GrapeCity.ActiveReports.Printing.QueryPageSettingsEventArgs(GrapeCity.ActiveReports.Printing.PrinterExtensions.FromGdi(e.PageSettings), e.PrintAction);
				CommonQueryPageSettings(this, printArgs);
				((System.ComponentModel.CancelEventArgs)e).Cancel = printArgs.Cancel;
				// Whatever page settings the handler leaves in the arguments are converted back
				// and replace the page's GDI settings.
				e.PageSettings = GrapeCity.ActiveReports.Printing.PrinterExtensions.ToGdi(printArgs.PageSettings);
			}
		}

		/// <summary>
		/// Gets the collection of <see cref="PaperSize"/> available on this printer.
		/// </summary>
		public PrinterSettings.PaperSizeCollection PaperSizes
		{
			get { return PrinterImpl.PaperSizes; }
		}

		private PaperSize GetPaperSizeByKind(PaperKind paperKind)
		{
			foreach (PaperSize ps in PaperSizes)
			{
				// DDPaperSize entries are matched on their own Kind rather than the base
				// PaperSize.Kind.
				if (((ps is DDPaperSize) ? ((DDPaperSize)ps).Kind : ps.Kind) == paperKind)
					return ps;
			}
			// An unsupported kind throws, so setting PaperKind or loading saved settings can fail
			// on a printer that lacks that size.
			throw new ApplicationException("Printer does not support the given paper size");
		}

		/// <summary>
		/// Gets or sets the paper size.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PaperKind PaperKind
		{
			get { return DefaultPaperSize.Kind; }
			set { PaperSize = GetPaperSizeByKind(value); }
		}

		/// <summary>
		/// Gets or sets the paper size.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public new global::System.Drawing.Printing.PaperSize PaperSize
		{
			get { return PrinterImpl.PaperSize; }
			set { PrinterImpl.PaperSize = value; }
		}

		/// <summary>
		/// In a class derived from <see cref="IWinPrinter"/>, gets the default bounds of the current page on the printer on which to print.
		/// </summary>
		public RectangleF VisibleBounds
		{
			get
			{
				// Bounds are in hundredths of an inch and are scaled to device pixels; for example
				// 850 wide at 600 DPI gives 5100. The rectangle is then centered on the visible
				// clip area.
				Graphics graphics = PrinterSettings.CreateMeasurementGraphics();
				// The base page bounds are read once and cached; later calls reuse them even after
				// the printer changes.
				if (_defaultBounds == RectangleF.Empty)
					_defaultBounds = base.DefaultPageSettings.Bounds;
				RectangleF rect = new RectangleF(_defaultBounds.X / 100.0f * graphics.DpiX,
					_defaultBounds.Y / 100.0f * graphics.DpiY,
					_defaultBounds.Width / 100.0f * graphics.DpiX,
					_defaultBounds.Height / 100.0f * graphics.DpiY);
				rect.Offset(-((rect.Width - graphics.VisibleClipBounds.Width) / 2.0f),
					-((rect.Height - graphics.VisibleClipBounds.Height) / 2.0f));
				graphics.Dispose();
				return rect;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="PrintController"/> which guides the printing with the help of PrintDocument class.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public new PrintController PrintController
		{
			get
			{
				if (!_isPrintControllerInitialized)
				{
					// Created lazily on first read; when there is no initializer or it returns
					// null, the built-in controller is used, and if that creation throws the
					// controller becomes null.
					PrintController = _printControllerInitializer?.Invoke()
						?? CreateController();
					_isPrintControllerInitialized = true;
				}

				return base.PrintController;
			}
			set
			{
				// Handlers move from the old controller to the new one, so progress and abort
				// events keep reaching the router after a swap.
				PrintControllerEventsProvider.Detach(base.PrintController);
				PrintControllerEventsProvider.SyncEvents(base.PrintController, value);
				base.PrintController = value;
				PrintControllerEventsProvider.Attach(base.PrintController);
			}
		}

		// NOTE: we use special method to leave CreateControllerImpl isolated as method inlining can not be disabled
		// for individual code blocks inside method
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static PrintController CreateController()
		{
			// Any exception from creating the controller is swallowed and null is returned.
			try
			{
				return CreateControllerImpl();
			}
			catch
			{
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static PrintController CreateControllerImpl()
		{
			// Kept in its own non-inlined method so a failure to load the controller type is
			// raised here, inside the caller's try block, rather than when the caller is compiled.
			return new ActiveReportPrintController();
		}

		/// <summary>
		/// Gets <see cref="PrintControllerEventsProvider"/>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal PrintControllerEventRouter PrintControllerEventsProvider { get; private set; }
		#endregion

		/// <summary>
		/// Gets or sets the paper size.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public GrapeCity.ActiveReports.Printing.PaperSize CommonPaperSize
		{
			get { return PaperSize.ToCommon(); }
			set { PaperSize = value.ToGdi(); }
		}

		/// <summary>
		/// Gets or sets the paper size.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public GrapeCity.ActiveReports.Printing.PaperKind CommonPaperKind
		{
			get { return PaperKind.ToCommon(); }
			set { PaperKind = value.ToGdi(); }
		}

		#region Protected members

		/// <summary>
		/// Releases the unmanaged resources used by the PrintDocument and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">
		/// <see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_printControllerInitializer = null;
				_asyncPrintingErrorHandler = null;
				// The router is disposed once and cleared, so a second Dispose call skips it.
				if (PrintControllerEventsProvider != null)
				{
					PrintControllerEventsProvider.Dispose();
					PrintControllerEventsProvider = null;
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Handles an error raised by the asynchronous printing thread.
		/// </summary>
		/// <param name="error">The error that occurred.</param>
		public void HandleAsyncPrintingError(Exception error)
		{
			// A thread abort is reported as an abort rather than as an error; every other
			// exception goes to the error handler when one is set.
			if (error is System.Threading.ThreadAbortException)
			{
				_printAbortedHandler?.Invoke(this, EventArgs.Empty);
				return;
			}
			_asyncPrintingErrorHandler?.Invoke(error);
		}

		#region Private members

		private PrinterImplementation PrinterImpl
		{
			get { return _printerImpl ?? (_printerImpl = CreatePrinterImpl()); }
		}

		PaperSize DefaultPaperSize
		{
			get { return PrinterImpl.DefaultPaperSize; }
		}

		bool _landscapeDirty = true;

		bool _printerSettingsDirty = true;

		RectangleF _defaultBounds = RectangleF.Empty;

		bool _isVirtualDirty = true;

		bool IsVirtualName
		{
			// Null or empty names and names that begin with "<" are treated as placeholders and
			// never sent to the system.
			get { return string.IsNullOrEmpty(PrinterName) || PrinterName.StartsWith("<"); }
		}

		void EnsurePrinterSettingsValid()
		{
			if (!_printerSettingsDirty)
				return;

			// A virtual name is never valid, whatever the system settings say.
			_isPrinterSettingsValid = !IsVirtualName && PrinterSettings.IsValid;
			_printerSettingsDirty = false;
		}

		private bool _landscape;

		private bool _isPrinterSettingsValid;

		private string _printerName;

		private bool _isVirtual;

		private PrinterImplementation _printerImpl;

		private bool _isPrintControllerInitialized;
		private Func<PrintController> _printControllerInitializer;

		private GrapeCity.ActiveReports.Printing.PrintAbortedEventHandler _printAbortedHandler;
		private Action<Exception> _asyncPrintingErrorHandler;
		private PrinterSettingsWrapper _printerSettings;
		private PageSettingsWrapper _pageSettings;

		#endregion

		#region Save/restore settings

		/// <summary>
		/// Bit flags written as the first uint of the saved block; they say which fields follow.
		/// </summary>
		private enum SaveFlags : uint
		{
			Landscape = 0x0001,
			PaperKind = 0x0002,
			PaperSize = 0x0004,
			PrinterName = 0x0008
		}

		/// <summary>
		/// Saves printer settings to stream.
		/// Thrown in case of soft printer method internal error.
		/// May affect internal state of the printer.
		/// </summary>
		/// <param name="binWriter"><see cref="BinaryWriter"/> to write printer settings.</param>
		public void SaveSettings(BinaryWriter binWriter)
		{
			uint flags = 0;
			if (Landscape)
				flags |= (uint)SaveFlags.Landscape;

			// PrinterName and PaperKind are always written; width and height are added only for
			// custom paper.
			flags |= (uint)SaveFlags.PrinterName;

			if (PaperKind == PaperKind.Custom)
				flags |= (uint)SaveFlags.PaperSize;

			flags |= (uint)SaveFlags.PaperKind;

			// Write order is flags, name, landscape, kind, then width and height; LoadSettings
			// reads in the same order, so both must change together.
			binWriter.Write(flags);
			if ((flags & (uint)SaveFlags.PrinterName) != 0)
				binWriter.Write(PrinterName);
			if ((flags & (uint)SaveFlags.Landscape) != 0)
				binWriter.Write(Landscape);
			if ((flags & (uint)SaveFlags.PaperKind) != 0)
				binWriter.Write((int)PaperKind);
			if ((flags & (uint)SaveFlags.PaperSize) != 0)
			{
				binWriter.Write(PaperSize.Width);
				binWriter.Write(PaperSize.Height);
			}
		}

		/// <summary>
		/// Loads printer settings from stream.
		/// Thrown in case of soft printer method internal error.
		/// May affect internal state of the printer.
		/// </summary>
		/// <param name="binReader"><see cref="BinaryReader"/> to read printer settings.</param>
		public void LoadSettings(BinaryReader binReader)
		{
			uint flags = binReader.ReadUInt32();
			// The name is applied first so that orientation and paper size are resolved against
			// the restored printer.
			if ((flags & (uint)SaveFlags.PrinterName) != 0)
				PrinterName = binReader.ReadString();

			if ((flags & (uint)SaveFlags.Landscape) != 0)
				Landscape = binReader.ReadBoolean();

			if ((flags & (uint)SaveFlags.PaperKind) != 0)
				PaperKind = (PaperKind)binReader.ReadInt32();

			// Width and height are read only when the restored kind is Custom; if the kind could
			// not be applied as Custom, these two ints stay unread in the stream.
			if ((flags & (uint)SaveFlags.PaperSize) != 0 && PaperKind == PaperKind.Custom)
			{
				int width = binReader.ReadInt32();
				int height = binReader.ReadInt32();
				PaperSize = new global::System.Drawing.Printing.PaperSize("Custom", width, height);
			}
		}
		#endregion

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
