namespace GrapeCity.ActiveReports.Design.ArDesigner.Controls
{
	using System.ComponentModel;
	using System.Drawing.Printing;
	using System.Linq;
	using CalroRenamics.Globalization;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Document.Section;
	using GrapeCity.ActiveReports;
	using GrapeCity.Viewer.Common.Model;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using System;

	/// <summary>
	/// View model for the Page Setup / Printer Settings dialog.
	/// Edits a staging copy of the report's page settings. Changes are only applied
	/// to the report when <see cref="Apply"/> is called.
	/// </summary>
	internal class PrinterSettingsSheetViewModel : ActiveModel
	{
		private readonly SectionReport _report;

		private const float OneHundred = 100f;

		private bool _defaultPaperSize;

		private PageOrientation _orientation;
		private GrapeCity.ActiveReports.PageSettings.PrinterCollate _collate;
		private Duplex _duplex;
		private bool _defaultPaperSource;
		private PaperSourceKind _curPaperSource;
		private string _curPaperSourceName;
		private bool _paperSizeInitialized;
		private bool _paperSourceInitialized;
		private bool _isBusy;

		private decimal _displayWidth;
		private decimal _displayHeight;
		private int _collateIndex;
		private int _duplexIndex;
		private object _selectedPaperSourceItem;
		private SectionPaperSizeContext _paperSizeContext;

		/// <summary>
		/// Creates a new view model initialized from the given report's current page settings.
		/// Does NOT modify the report.
		/// </summary>
		/// <param name="report">The report whose page settings to read (not modified).</param>
		public PrinterSettingsSheetViewModel(SectionReport report)
		{
			_report = report;

			var pageSettings = report.PageSettings;
			_orientation = pageSettings.Orientation;
			_defaultPaperSize = pageSettings.DefaultPaperSize;
			_collate = pageSettings.Collate;
			_duplex = PrintingEnumConverters.ToGdi(pageSettings.Duplex);
			_defaultPaperSource = pageSettings.DefaultPaperSource;
			if (!_defaultPaperSource)
			{
				_curPaperSource = PrintingEnumConverters.ToGdi(pageSettings.PaperSource);
				if (_curPaperSource == PaperSourceKind.Custom)
				{
					_curPaperSourceName = pageSettings.PaperSourceName;
				}
			}
			MirrorMargins = pageSettings.MirrorMargins;
			Gutter = pageSettings.Gutter;
			// The collate index is the enum's numeric value, so CollateIndex setter casts it
			// straight back.
			_collateIndex = (int)_collate;
			_duplexIndex = DuplexToIndex(_duplex);

			PaperSizes = new BindingList<PaperSize>();
			PaperSources = new BindingList<object>();

			// Resolve the size source context from the report's current PaperKind + dimensions
			_paperSizeContext = new SectionPaperSizeContext();
			InitializeSizeSourceFromReport();

			// If initialization chose a size source (e.g. a printer), populate PaperSizes now
			// so that the source name and sizes are immediately available for selection init.
			foreach (var size in _paperSizeContext.AvailablePaperSizes)
				PaperSizes.Add(size);
			_paperSizeInitialized = true;

			// The display fields are written directly here rather than through
			// DisplayWidth/DisplayHeight, whose setters would push the rounded values back into
			// the custom paper and raise change events during construction.
			ComputeDisplayDimensions(out _displayWidth, out _displayHeight);
			InitializePaperSizeSelection();
			InitializePaperSourceSelection();
		}

		/// <summary>
		/// Whether margins are mirrored. Read from report; not edited in this dialog.
		/// </summary>
		public bool MirrorMargins { get; }

		/// <summary>
		/// Gutter margin value. Read from report; not edited in this dialog.
		/// </summary>
		public float Gutter { get; }

		/// <summary>
		/// Gets whether an async paper source population is in progress.
		/// </summary>
		public bool IsBusy
		{
			get => _isBusy;
			private set => SetProperty(ref _isBusy, value);
		}

		/// <summary>
		/// Paper size width in inches (for live preview rendering). Updates immediately on paper size change.
		/// </summary>
		public float PagePreviewWidth
		{
			get
			{
				var paper = _paperSizeContext.CurrentPaper;
				if (paper == null) return 0;
				return paper.Width / OneHundred;
			}
		}

		/// <summary>
		/// Paper size height in inches (for live preview rendering). Updates immediately on paper size change.
		/// </summary>
		public float PagePreviewHeight
		{
			get
			{
				var paper = _paperSizeContext.CurrentPaper;
				if (paper == null) return 0;
				return paper.Height / OneHundred;
			}
		}

		/// <summary>
		/// Gets if the current orientation is Landscape.
		/// </summary>
		public bool PreviewIsLandscape => _orientation == PageOrientation.Landscape;

		/// <summary>Default orientation option.</summary>
		public bool IsOrientationDefault
		{
			get => _orientation == PageOrientation.Default;
			set
			{
				if (value) SetOrientation(PageOrientation.Default);
			}
		}

		/// <summary>Portrait orientation option.</summary>
		public bool IsOrientationPortrait
		{
			get => _orientation == PageOrientation.Portrait;
			set
			{
				if (value) SetOrientation(PageOrientation.Portrait);
			}
		}

		/// <summary>Landscape orientation option.</summary>
		public bool IsOrientationLandscape
		{
			get => _orientation == PageOrientation.Landscape;
			set
			{
				if (value) SetOrientation(PageOrientation.Landscape);
			}
		}

		/// <summary>
		/// Gets or sets the page orientation directly.
		/// </summary>
		internal PageOrientation PageOrientation
		{
			get => _orientation;
			set => SetOrientation(value);
		}

		private void SetOrientation(PageOrientation orientation)
		{
			if (_orientation == orientation) return;
			_orientation = orientation;
			RaisePropertyChanged(nameof(IsOrientationDefault));
			RaisePropertyChanged(nameof(IsOrientationPortrait));
			RaisePropertyChanged(nameof(IsOrientationLandscape));
			RaisePropertyChanged(nameof(PreviewIsLandscape));
			UpdateDisplayDimensions();
		}

		/// <summary>
		/// Gets or sets paper width in display units (Inches/Cm) for Custom paper size.
		/// </summary>
		public decimal DisplayWidth
		{
			get => _displayWidth;
			set
			{
				SetProperty(ref _displayWidth, value, v =>
				{
					var inchValue = ToInches((float)v);
					UpdateCustomPaperDimensionWidth(inchValue);
				});
			}
		}

		/// <summary>
		/// Gets or sets paper height in display units (Inches/Cm) for Custom paper size.
		/// </summary>
		public decimal DisplayHeight
		{
			get => _displayHeight;
			set
			{
				SetProperty(ref _displayHeight, value, v =>
				{
					var inchValue = ToInches((float)v);
					UpdateCustomPaperDimensionHeight(inchValue);
				});
			}
		}

		/// <summary>
		/// Gets whether width and height inputs are enabled.
		/// </summary>
		public bool IsWidthHeightEnabled => !_defaultPaperSize && IsCustomPaperSize;

		/// <summary>
		/// Gets whether the current paper size is "Custom".
		/// </summary>
		public bool IsCustomPaperSize =>
			_paperSizeContext.CurrentPaper is { Kind: PaperKind.Custom } ps &&
			ps.PaperName == CommonResources.CUSTOMPAPER;

		/// <summary>
		/// Gets or sets the collate index (0 = No collation, 1 = Collate).
		/// </summary>
		public int CollateIndex
		{
			get => _collateIndex;
			set
			{
				SetProperty(ref _collateIndex, value, v =>
				{
					_collate = (GrapeCity.ActiveReports.PageSettings.PrinterCollate)v;
				});
			}
		}

		/// <summary>
		/// Gets or sets the duplex index (0 = None, 1 = Simplex, 2 = Horizontal, 3 = Vertical).
		/// </summary>
		public int DuplexIndex
		{
			get => _duplexIndex;
			set
			{
				SetProperty(ref _duplexIndex, value, v =>
				{
					_duplex = IndexToDuplex(v);
				});
			}
		}

		/// <summary>
		/// Gets the collection of available paper sizes for the current size source.
		/// </summary>
		public BindingList<PaperSize> PaperSizes { get; }

		/// <summary>
		/// Gets or sets the selected paper size.
		/// </summary>
		public PaperSize SelectedPaperSize
		{
			get => _paperSizeContext.CurrentPaper;
			set
			{
				if (_paperSizeContext.CurrentPaper != value)
				{
					_paperSizeContext.SetCurrentPaper(value);
					OnSelectedPaperSizeChanged();
				}
			}
		}

		/// <summary>
		/// Gets the available paper sources. The first item stands for the default paper source.
		/// </summary>
		public BindingList<object> PaperSources { get; }

		/// <summary>
		/// Gets or sets the selected paper source item.
		/// </summary>
		public object SelectedPaperSourceItem
		{
			get => _selectedPaperSourceItem;
			set
			{
				SetProperty(ref _selectedPaperSourceItem, value, _ =>
				{
					OnSelectedPaperSourceChanged();
				});
			}
		}

		/// <summary>
		/// Gets the list of available size source display names.
		/// </summary>
		public string[] SizeSourceNames => _paperSizeContext.GetAvailableSizeSourceNames();

		/// <summary>
		/// Gets or sets the currently selected size source name.
		/// </summary>
		public string SelectedSizeSource
		{
			get => _paperSizeContext.GetSelectedSizeSourceName();
			set
			{
				var descriptor = SizeSourceDescriptor.Parse(value);
				if (_paperSizeContext.SizeSourceDescriptor?.DisplayName != descriptor?.DisplayName)
				{
					OnSizeSourceChanged(value);
					RaisePropertyChanged(nameof(SelectedSizeSource));
				}
			}
		}

		/// <summary>
		/// Called when the size source changes from the View. Parses, updates context, and refreshes paper sizes.
		/// </summary>
		private async void OnSizeSourceChanged(string sourceName)
		{
			IsBusy = true;
			try
			{
				var descriptor = SizeSourceDescriptor.Parse(sourceName);
				await _paperSizeContext.ChangeSizeSourceAsync(descriptor);

				// Refresh PaperSizes with the new source's sizes
				PaperSizes.RaiseListChangedEvents = false;
				PaperSizes.Clear();
				foreach (var size in _paperSizeContext.AvailablePaperSizes)
					PaperSizes.Add(size);
				_paperSizeInitialized = true;
				PaperSizes.RaiseListChangedEvents = true;

				// Reselect: re-bind to view so the combo shows the newly selected source
				var selected = SelectedPaperSize;
				try
				{
					PaperSizes.ResetBindings();
				}
				catch { }
				SelectedPaperSize = selected;
				RaisePropertyChanged(nameof(SelectedPaperSize));
				RaisePropertyChanged(nameof(PagePreviewWidth));
				RaisePropertyChanged(nameof(PagePreviewHeight));
				RaisePropertyChanged(nameof(DisplayWidth));
				RaisePropertyChanged(nameof(DisplayHeight));
				RaisePropertyChanged(nameof(IsWidthHeightEnabled));
				RaisePropertyChanged(nameof(IsCustomPaperSize));
			}
			finally
			{
				IsBusy = false;
			}
		}

		/// <summary>
		/// Ensures paper sizes are loaded for the current size source.
		/// </summary>
		public void EnsurePaperSizesLoaded()
		{
			if (_paperSizeInitialized) return;
			OnSizeSourceChanged(_paperSizeContext.GetSelectedSizeSourceName());
		}

		/// <summary>
		/// Ensures paper sources are loaded.
		/// </summary>
		public void EnsurePaperSourcesLoaded()
		{
			if (_paperSourceInitialized) return;
			IsBusy = true;
			try
			{
				PaperSources.RaiseListChangedEvents = false;
				PaperSources.Clear();
				foreach (var source in SectionPaperSizeContext.GetAvailablePaperSources())
					PaperSources.Add(source);
				_paperSourceInitialized = true;
			}
			finally
			{
				PaperSources.RaiseListChangedEvents = true;
				PaperSources.ResetBindings();
				IsBusy = false;
			}
		}

		/// <summary>
		/// Initializes paper size selection from the report's current page settings.
		/// </summary>
		public void InitializePaperSizeSelection()
		{
			EnsurePaperSizesLoaded();
			// If the report uses the default size, or no sizes are available, the first entry (or
			// null when the list is empty) is selected and the default flag is set.
			if (_report.PageSettings.DefaultPaperSize || !PaperSizes.Any())
			{
				_defaultPaperSize = true;
				SelectedPaperSize = PaperSizes.FirstOrDefault();
				return;
			}

			// Try matching the report's PaperKind + dimensions (via cascade context)
			var currentPaper = _paperSizeContext.CurrentPaper;
			if (currentPaper != null)
			{
				var match = PaperSizes.FirstOrDefault(ps =>
					ps.Kind == currentPaper.Kind &&
					ps.PaperName == currentPaper.PaperName &&
					ps.Width == currentPaper.Width &&
					ps.Height == currentPaper.Height);
				if (match != null)
				{
					SelectedPaperSize = match;
					_defaultPaperSize = false;
					return;
				}
			}

			// Fallback: match by PaperKind only
			PaperSize matchingPaperSize = null;
			foreach (var size in PaperSizes)
			{
				if (size.Kind == PrintingEnumConverters.ToGdi(_report.PageSettings.PaperKind) &&
					(size.Kind != PaperKind.Custom || size.PaperName == _report.PageSettings.PaperName))
				{
					matchingPaperSize = size;
					break;
				}
			}

			if (matchingPaperSize != null)
			{
				// The generic custom entry takes the report's stored dimensions, so the dialog
				// shows the report's actual custom width and height.
				if (_report.PageSettings.PaperKind == Printing.PaperKind.Custom &&
					CommonResources.CUSTOMPAPER == matchingPaperSize.PaperName)
				{
					// PaperSize stores hundredths of an inch, so 8.5 inches becomes (int)(850 +
					// 0.5) = 850; the + 0.5 rounds instead of truncating, so 8.267 inches gives
					// 827 rather than 826.
					matchingPaperSize.Width = (int)(_report.PageSettings.PaperWidth * OneHundred + 0.5f);
					matchingPaperSize.Height = (int)(_report.PageSettings.PaperHeight * OneHundred + 0.5f);
				}
				SelectedPaperSize = matchingPaperSize;
			}
			else
			{
				_defaultPaperSize = true;
				SelectedPaperSize = PaperSizes.FirstOrDefault();
			}
		}

		/// <summary>
		/// Initializes paper source selection from the report's current page settings.
		/// </summary>
		public void InitializePaperSourceSelection()
		{
			try
			{
				EnsurePaperSourcesLoaded();
				SelectedPaperSourceItem = PaperSources.FirstOrDefault();
				if (!_report.PageSettings.DefaultPaperSource)
				{
					foreach (var item in PaperSources.OfType<PaperSource>())
					{
						if (item.Kind == PrintingEnumConverters.ToGdi(_report.PageSettings.PaperSource))
						{
							if (item.Kind != PaperSourceKind.Custom ||
								item.SourceName == _report.PageSettings.PaperSourceName)
							{
								SelectedPaperSourceItem = item;
								break;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Applies the staged changes back to the report's page settings.
		/// </summary>
		/// <returns>True if page settings were successfully applied.</returns>
		public bool Apply()
		{
			// Look up the report's PageSettings property
			var descriptor = TypeDescriptor.GetProperties(typeof(SectionReport))["PageSettings"];
			// Without a PageSettings property descriptor nothing is written, yet true is still
			// returned.
			if (descriptor == null) return true;

			// Build a new PageSettings with updated values
			var newSettings = new GrapeCity.ActiveReports.PageSettings
			{
				Margins = _report.PageSettings.Margins,
				MirrorMargins = _report.PageSettings.MirrorMargins,
				Gutter = _report.PageSettings.Gutter,
				Collate = _collate,
				Duplex = PrintingEnumConverters.ToCommon(_duplex),
				DefaultPaperSource = _defaultPaperSource,
				Orientation = _orientation,
			};

			if (!_defaultPaperSource)
			{
				newSettings.PaperSource = PrintingEnumConverters.ToCommon(_curPaperSource);
				if (_curPaperSource == PaperSourceKind.Custom)
				{
					newSettings.PaperSourceName = _curPaperSourceName;
				}
			}

			newSettings.DefaultPaperSize = _defaultPaperSize;
			// Paper kind and dimensions are written only when a non-default size is chosen; width,
			// height and name are written only for Custom kinds.
			if (!_defaultPaperSize)
			{
				var size = _paperSizeContext.CurrentPaper;
				if (size != null)
				{
					newSettings.PaperKind = PrintingEnumConverters.ToCommon(size.Kind);
					if (size.Kind == PaperKind.Custom)
					{
						// Hundredths of an inch are converted back to inches, for example 850
						// becomes 8.5.
						newSettings.PaperWidth = size.Width / OneHundred;
						newSettings.PaperHeight = size.Height / OneHundred;
						newSettings.PaperName = size.PaperName;
					}
				}
			}

			// Apply to report
			descriptor.SetValue(_report, newSettings);
			return true;
		}

		private void OnSelectedPaperSizeChanged()
		{
			var paperSize = _paperSizeContext.CurrentPaper;
			if (paperSize == null) return;

			RaisePropertyChanged(nameof(PagePreviewWidth));
			RaisePropertyChanged(nameof(PagePreviewHeight));
			UpdateDisplayDimensions();

			// Set _defaultPaperSize flag
			if (PaperSizes.Count > 0 && PaperSizes.IndexOf(paperSize) == 0)
			{
				_defaultPaperSize = true;
			}
			else
			{
				_defaultPaperSize = false;
			}

			// Update dependent properties
			RaisePropertyChanged(nameof(IsWidthHeightEnabled));
		}

		private void OnSelectedPaperSourceChanged()
		{
			// Index 0 of PaperSources stands for the default source; a null selection or an item
			// that is not a PaperSource also falls back to the default.
			if (_selectedPaperSourceItem == null || PaperSources.IndexOf(_selectedPaperSourceItem) == 0)
			{
				_defaultPaperSource = true;
			}
			else if (_selectedPaperSourceItem is PaperSource ps)
			{
				_defaultPaperSource = false;
				_curPaperSource = ps.Kind;
				// The source name is kept only for Custom sources, matching Apply, which writes
				// PaperSourceName only in that case.
				_curPaperSourceName = ps.Kind == PaperSourceKind.Custom ? ps.SourceName : string.Empty;
			}
			else
			{
				_defaultPaperSource = true;
			}
		}

		private void UpdateDisplayDimensions()
		{
			ComputeDisplayDimensions(out decimal w, out decimal h);
			if (_displayWidth != w)
			{
				_displayWidth = w;
				RaisePropertyChanged(nameof(DisplayWidth));
			}
			if (_displayHeight != h)
			{
				_displayHeight = h;
				RaisePropertyChanged(nameof(DisplayHeight));
			}
		}

		private void ComputeDisplayDimensions(out decimal width, out decimal height)
		{
			var w = PagePreviewWidth;
			var h = PagePreviewHeight;
			if (Globals.DesignUnits == MeasurementUnits.Metric)
			{
				w *= Globals.CmToInch;
				h *= Globals.CmToInch;
			}
			// In Landscape the shown width is the paper's height and the other way round; a Letter
			// sheet of 8.5 x 11 inches is shown as 11 wide by 8.5 high.
			if (_orientation == PageOrientation.Landscape)
			{
				width = (decimal)h;
				height = (decimal)w;
			}
			else
			{
				width = (decimal)w;
				height = (decimal)h;
			}
		}

		private void UpdateCustomPaperDimensionWidth(float inchValue)
		{
			var paper = _paperSizeContext.CurrentPaper;
			// Only the custom paper entry may be resized; edits to standard sizes are ignored.
			if (paper == null || !IsCustomPaperSize)
				return;

			// The edited value is the on-screen width, which in Landscape maps to the stored paper
			// height, mirroring the swap in ComputeDisplayDimensions.
			if (_orientation == PageOrientation.Landscape)
				paper.Height = (int)(inchValue * OneHundred + 0.5f);
			else
				paper.Width = (int)(inchValue * OneHundred + 0.5f);

			RaisePropertyChanged(nameof(PagePreviewWidth));
			RaisePropertyChanged(nameof(PagePreviewHeight));
		}

		private void UpdateCustomPaperDimensionHeight(float inchValue)
		{
			var paper = _paperSizeContext.CurrentPaper;
			if (paper == null || !IsCustomPaperSize)
				return;

			// The on-screen height maps to the stored paper width in Landscape, mirroring the swap
			// in ComputeDisplayDimensions.
			if (_orientation == PageOrientation.Landscape)
				paper.Width = (int)(inchValue * OneHundred + 0.5f);
			else
				paper.Height = (int)(inchValue * OneHundred + 0.5f);

			RaisePropertyChanged(nameof(PagePreviewWidth));
			RaisePropertyChanged(nameof(PagePreviewHeight));
		}

		private static float ToInches(float displayValue)
		{
			// In Metric mode the display value is divided by CmToInch, which reverses the
			// multiplication in ComputeDisplayDimensions.
			return Globals.DesignUnits == MeasurementUnits.Metric
				? displayValue / Globals.CmToInch
				: displayValue;
		}

		/// <summary>
		/// Unknown duplex values map to index 0, the same index as Duplex.Default.
		/// </summary>
		private static int DuplexToIndex(Duplex duplex)
		{
			return duplex switch
			{
				Duplex.Default => 0,
				Duplex.Simplex => 1,
				Duplex.Horizontal => 2,
				Duplex.Vertical => 3,
				_ => 0,
			};
		}

		private static Duplex IndexToDuplex(int index)
		{
			return index switch
			{
				0 => Duplex.Default,
				1 => Duplex.Simplex,
				2 => Duplex.Horizontal,
				3 => Duplex.Vertical,
				_ => Duplex.Default,
			};
		}

		/// <summary>
		/// Resolves the size source and paper size from the report's current PaperKind + dimensions
		/// so users see the actual value instead of Default.
		/// </summary>
		private void InitializeSizeSourceFromReport()
		{
			// If user explicitly chose Default, respect that
			if (_report.PageSettings.DefaultPaperSize) return;

			var paperKind = _report.PageSettings.PaperKind;
			var width = new PageReportModel.Length(_report.PageSettings.PaperWidth, PageReportModel.Length.Unit.Inch);
			var height = new PageReportModel.Length(_report.PageSettings.PaperHeight, PageReportModel.Length.Unit.Inch);

			// The lookup is always made in Portrait, because orientation is kept separately in
			// _orientation and applied only when display dimensions are computed.
			var (source, designSize) = PaperSizeFinder.FindPaperSizeWithCascade(paperKind, width, height, PageReportModel.PaperOrientation.Portrait);
			if (source != null)
				_paperSizeContext.SizeSourceDescriptor = source;

			if (designSize != null)
			{
				// Dimensions are converted to hundredths of an inch with rounding, matching how
				// PaperSize stores Width and Height; RawKind carries the paper kind because this
				// constructor takes no kind.
				var sizeType = new PaperSize(designSize.Name, (int)(designSize.Width.ToInches() * OneHundred + 0.5f), (int)(designSize.Height.ToInches() * OneHundred + 0.5f))
				{
					RawKind = (int)designSize.PaperKind
				};
				_paperSizeContext.SetCurrentPaper(sizeType);
			}
		}
	}
}
