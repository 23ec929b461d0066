/*
 * View model for a page setup dialog that exposes the paper, margins, layout, watermark and
 * preview page of a PageSetupModel as bindable properties and paging commands. The constructor
 * subscribes to the model's PageSettings, Watermark and LayoutSettings, so every model change
 * re-raises property-changed for the properties derived from it. Setters write straight back to
 * the model, and that in turn fires those refreshes. Sizes are stored in model units and converted
 * for display, where metric values are shown divided by ten. Preview rendering is wired only
 * outside the design tool, and margin validation is reported through LastError.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;


namespace GrapeCity.Viewer.Common.ViewModel
{
    public class PageSetupViewModel : ActiveModel
    {
        private readonly PageSetupModel _model;
        private readonly IApplicationContext _context;
        private readonly Dictionary<PaperSize, string> _paperSizesMap;
        private readonly PaperSizeUnit _units;
        /// <summary>
        /// True when the page's paper size is not one of the printer's sizes; while set, PaperWidth
        /// and PaperHeight read the custom fields below instead of the model.
        /// </summary>
        private bool _isCustomPaperSize;
        /// <summary>
        /// Custom dimensions kept in model units (not display units); they default to 1 and are
        /// used to build the PaperSize when the custom entry is chosen.
        /// </summary>
        private double _customPaperWidth = 1;
        private double _customPaperHeight = 1;
        private PageView _previewPage;
        /// <summary>
        /// Stays null until the Document listener runs, so page-index changes before that only
        /// refresh the page counter and commands, without rendering.
        /// </summary>
        private IDocumentRenderer _renderer;

        #region consts

        #endregion

        #region construktor

        public PageSetupViewModel(PageSetupModel model, IApplicationContext context)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            _model = model;
            _context = context;

            // Built once here from the printer's sizes; it supplies both the combo labels and the
            // reverse lookup from a label back to a PaperSize.
            _paperSizesMap = CreatePaperSizesMap( _model.PrinterSettings.PaperSizes );

            // Any PageSettings change refreshes paper, orientation and margin properties and
            // re-evaluates LastError, since margins are validated against the paper size.
            _model.Observe(m => m.PageSettings, ps => ps.Listen(p => RefreshPageSettingsUI()));
            _model.Observe(m => m.PageSettings, ps => ps.Listen(p => this.RaisePropertyChanged(()=>LastError)));

            _model.Observe(m => m.Watermark, w => w.Listen(p => RefreshWatermarkUI()));

            _model.Observe(m => m.LayoutSettings, w => w.Listen(p => RefreshPageLayoutUI()));

            // Units are fixed from the initial paper size, and every later conversion and the
            // UnitsName label use this value.
            _units = model.PageSettings.PaperSize.Units;
            // Custom detection relies on PaperSize equality with the printer's list; a size not
            // found there seeds the custom width and height from the model.
            _isCustomPaperSize = !_model.PrinterSettings.PaperSizes.Contains(_model.PageSettings.PaperSize);
            if (_isCustomPaperSize)
            {
                _customPaperWidth = _model.PageSettings.PaperSize.Size.Width;
                _customPaperHeight = _model.PageSettings.PaperSize.Size.Height;
            }

            // In the design tool no renderer is created and these listeners are not attached, so
            // PagePreview stays null.
            if (GrapeCity.ActiveReports.Viewer.Common.Internal.DesignToolState.NotInDesignTool)
            {
                // Renders only when there is both a page index and a renderer, but always
                // refreshes the counter text and command states.
                _model.Listen(m => m.CurrentPageIndex, () =>
                {
                    if (_model.CurrentPageIndex.HasValue)
                    {
                        if (_renderer != null)
                        {
                            PagePreview = _renderer.RenderPage(_model.CurrentPageIndex.Value);
                        }
                    }

                    RefreshPreviewUI();
                });

                _model.Listen(m => m.Document, () =>
                {
                    // A new renderer is created for each document, for the paper device kind, and
                    // the current page is rendered right away if an index is set.
                    _renderer = _context.CreateRenderer(_model.Document, DeviceKind.Paper);
                    if (_model.CurrentPageIndex.HasValue)
                    {
                        PagePreview = _renderer.RenderPage(_model.CurrentPageIndex.Value);
                    }

                    RefreshPreviewUI();
                });

                // Page counts feed the "+" suffix in CurrentPageAndCount and the Next/Last
                // availability, so both are refreshed.
                _model.Listen(m => m.Document, d => d.PageCount, RefreshPreviewUI);
                _model.Listen(m => m.Document, d => d.TotalPageCount, RefreshPreviewUI);
            }

            // Lifted comparisons on a null index are false, so First, Previous and Last are
            // disabled when no page is selected. Next checks HasValue explicitly; with PageCount 5
            // and index 4 it is disabled.
            GoFirstPage = new DelegateCommand(() => { _model.CurrentPageIndex = 0; }, () => _model.CurrentPageIndex > 0);
            GoPreviousPage = new DelegateCommand(() => { _model.CurrentPageIndex--; },
                () => _model.CurrentPageIndex > 0);
            GoNextPage = new DelegateCommand(() => { _model.CurrentPageIndex++; },
                () => _model.CurrentPageIndex.HasValue && _model.CurrentPageIndex < _model.Document.PageCount - 1);
            GoLastPage = new DelegateCommand(() => { _model.CurrentPageIndex = _model.Document.PageCount - 1; },
                () => _model.CurrentPageIndex < _model.Document.PageCount - 1);

            _model.Observe(m => m.PageSettings, p => p.Listen(ps => RaisePropertyChanged(() => PaperSizeIn)));
            _model.Observe(m => m.PageSettings, p => p.Listen(ps => RaisePropertyChanged(() => PaperOrientation)));
        }

        private void RefreshPreviewUI()
        {
            RaisePropertyChanged(() => CurrentPageAndCount);
            RefreshCommandsState();
        }

        private void RefreshWatermarkUI()
        {
            RaisePropertyChanged(() => WatermarkText);
            RaisePropertyChanged(() => WatermarkFontFamily);
            RaisePropertyChanged(() => WatermarkRotationAngle);
            RaisePropertyChanged(() => WatermarkFontSizeInPoints);
            RaisePropertyChanged(() => WatermarkColorARGB);
        }

        private void RefreshPageLayoutUI()
        {
            RaisePropertyChanged(() => CurrentPageScale);
            RaisePropertyChanged(() => CurrentPageOrder);
            RaisePropertyChanged(() => CurrentPagesPerSheet);
            RaisePropertyChanged(() => AdvancedLayoutControlsEnabled);
            RaisePropertyChanged(() => MarginControlsEnabled);
            RaisePropertyChanged(() => PrintPageBorders);
            RaisePropertyChanged(() => AutoRotatePages);
            RaisePropertyChanged(() => IsCurrentPageScaleIsNotNone);
        }

        private void RefreshPaperUI()
        {
            RaisePropertyChanged(() => PaperHeight);
            RaisePropertyChanged(() => PaperWidth);
            RaisePropertyChanged(() => CurrentPaperSizeName);
        }

        private void RefreshPageSettingsUI()
        {
            RefreshPaperUI();
            RaisePropertyChanged(() => IsPortrait);
            RaisePropertyChanged(() => IsLandscape);
            RaisePropertyChanged(() => LeftMargin);
            RaisePropertyChanged(() => RightMargin);
            RaisePropertyChanged(() => TopMargin);
            RaisePropertyChanged(() => BottomMargin);
            RaisePropertyChanged(() => MaxBottomMargin);
            RaisePropertyChanged(() => MaxLeftMargin);
            RaisePropertyChanged(() => MaxRightMargin);
            RaisePropertyChanged(() => MaxTopMargin);
        }

        /// <summary>
        /// All is used only to visit each command; the lambda returns true, so no command is
        /// skipped.
        /// </summary>
        private void RefreshCommandsState()
        {
            new IDelegateCommand[] { GoNextPage, GoPreviousPage, GoFirstPage, GoLastPage }
                .All(command => { command.RaiseCanExecuteChanged(); return true; });
        }

        #endregion

        #region properties

        /// <summary>
        /// Printer size labels come first and the custom entry is appended last; a new array is
        /// built on each read.
        /// </summary>
        public string[] PaperSizes => new List<string>(_paperSizesMap.Values.ToArray()) { Resources.CustomPaperName }.ToArray();

        public string[] PaperSourceNames => new[] { _model.PrinterSettings.PrinterName };

        /// <summary>
        /// There is a single source entry, the printer name, and assignments are ignored.
        /// </summary>
        public string CurrentPaperSourceName
        {
            get { return _model.PrinterSettings.PrinterName; }
            set { }
        }

        public string CurrentPaperSizeName
        {
            get
            {
                // When not custom, the paper size must be a key of the map, or ToString throws.
                return _isCustomPaperSize
                    ? Resources.CustomPaperName
                    : ToString(_paperSizesMap, _model.PageSettings.PaperSize);
            }
            set
            {
                // Choosing the custom label builds a new PaperSize from the stored custom
                // dimensions. Any other label is looked up back to its PaperSize, and an unknown
                // label throws.
                _isCustomPaperSize = Resources.CustomPaperName == value;
                _model.PageSettings.PaperSize = _isCustomPaperSize
                    ? new PaperSize(Resources.CustomPaperName, true, _units, new Size(_customPaperWidth, _customPaperHeight))
                    : FromString(_paperSizesMap, value);
            }
        }

        public string UnitsName { get { return UnitsToString(_units); } }

        public Size PaperSizeIn { get { return _model.PageSettings.PaperSize.GetSizeIn(); } }

        public Orientation PaperOrientation { get { return _model.PageSettings.PaperOrientation; } }

        public decimal PaperWidth
        {
            get
            {
                return (decimal)ToUserUnits(
                    _isCustomPaperSize ? _customPaperWidth : _model.PageSettings.PaperSize.Size.Width, _units);
            }
            set
            {
                // The early return keeps a bound control that writes back the same value from
                // turning a standard size into a custom one.
                if( value == PaperWidth ) return;
                // When leaving a standard size, the other dimension is copied from the current
                // standard size, so only the edited side changes. For example, metric width 210 is
                // shown as 21; entering 20 stores width 200 and keeps the height.
                if (!_isCustomPaperSize)
                {
                    _customPaperWidth = FromUserUnits((double)value, _units);
                    _customPaperHeight = FromUserUnits((double)PaperHeight, _units);
                }
                else { _customPaperWidth = FromUserUnits((double)value, _units); }
                _isCustomPaperSize = true;
                // Setting the name to the custom label pushes a new PaperSize into the model,
                // which triggers the paper refresh.
                CurrentPaperSizeName = Resources.CustomPaperName;
            }
        }

        public decimal PaperHeight
        {
            get
            {
                return (decimal)ToUserUnits(
                    _isCustomPaperSize ? _customPaperHeight : _model.PageSettings.PaperSize.Size.Height, _units);
            }
            set
            {
                if (value == PaperHeight) return;
                // Mirrors PaperWidth: leaving a standard size copies the current width, so only
                // the height changes.
                if (!_isCustomPaperSize) 
                {
                    _customPaperHeight = FromUserUnits((double)value, _units);
                    _customPaperWidth = FromUserUnits((double)PaperWidth, _units);
                }
                else { _customPaperHeight = FromUserUnits((double)value, _units); }
                _isCustomPaperSize = true;
                CurrentPaperSizeName = Resources.CustomPaperName;
            }
        }

        public bool IsPortrait
        {
            get { return _model.PageSettings.PaperOrientation == Orientation.Portrait; }
            set { _model.PageSettings.PaperOrientation = value ? Orientation.Portrait : Orientation.Landscape; }
        }

        public bool IsLandscape
        {
            get { return _model.PageSettings.PaperOrientation == Orientation.Landscape; }
            // Delegates to IsPortrait, so setting false selects portrait.
            set { IsPortrait = !value; }
        }

        public decimal LeftMargin
        {
            get { return (decimal)ToUserUnits(_model.PageSettings.Margins.Left, _units); }
            // Margin is replaced as a whole with one side changed; the value is converted back to
            // model units and narrowed to float.
            set { _model.PageSettings.Margins = new Margin((float)FromUserUnits((double)value, _units), _model.PageSettings.Margins.Right, _model.PageSettings.Margins.Top, _model.PageSettings.Margins.Bottom);
                      RaisePropertyChanged(() => LastError);
            }
        }

        public decimal RightMargin
        {
            get { return (decimal)ToUserUnits(_model.PageSettings.Margins.Right, _units); }
            set
            {
                _model.PageSettings.Margins = new Margin(_model.PageSettings.Margins.Left, (float)FromUserUnits((double)value, _units), _model.PageSettings.Margins.Top, _model.PageSettings.Margins.Bottom);
                RaisePropertyChanged(() => LastError);
            }
        }

        public decimal TopMargin
        {
            get { return (decimal)ToUserUnits(_model.PageSettings.Margins.Top, _units); }
            set { _model.PageSettings.Margins = new Margin(_model.PageSettings.Margins.Left, _model.PageSettings.Margins.Right,  (float)FromUserUnits((double)value, _units), _model.PageSettings.Margins.Bottom);
                      RaisePropertyChanged(() => LastError);
            }
        }

        public decimal BottomMargin
        {
            get { return (decimal)ToUserUnits(_model.PageSettings.Margins.Bottom, _units); }
            set { _model.PageSettings.Margins = new Margin(_model.PageSettings.Margins.Left, _model.PageSettings.Margins.Right, _model.PageSettings.Margins.Top, (float)FromUserUnits((double)value, _units));
                      RaisePropertyChanged(() => LastError);
            }
        }

        /// <summary>
        /// Each maximum equals the paper dimension in display units; MarginError treats a margin
        /// equal to it as invalid.
        /// </summary>
        public decimal MaxLeftMargin { get { return PaperWidth; } }
        public decimal MaxRightMargin { get { return PaperWidth; } }
        public decimal MaxTopMargin { get { return PaperHeight; } }
        public decimal MaxBottomMargin { get { return PaperHeight; } }

        public PageScalingMode CurrentPageScale
        {
            get { return _model.LayoutSettings.PageScaling; }
            set { _model.LayoutSettings.PageScaling = value; }
        }

        public string[] PagesPerSheet
        {
            get { return _model.LayoutSettings.SupportedPagesPerSheet.Select(i => i.ToString()).ToArray(); }
        }

        public string CurrentPagesPerSheet
        {
            get { return _model.LayoutSettings.PagesPerSheet.ToString(); }
            // Int32.Parse throws on text that is not an integer, so only entries from
            // PagesPerSheet are expected here.
            set { _model.LayoutSettings.PagesPerSheet = Int32.Parse(value); }
        }

        /// <summary>
        /// Advanced layout options apply only in multiple-pages scaling; margins are editable in
        /// every mode except None.
        /// </summary>
        public bool AdvancedLayoutControlsEnabled => _model.LayoutSettings.PageScaling == PageScalingMode.MultiplePages;

        public bool MarginControlsEnabled => _model.LayoutSettings.PageScaling != PageScalingMode.None;

        public bool IsCurrentPageScaleIsNotNone => _model.LayoutSettings.PageScaling != PageScalingMode.None;
        
        public PagesOrder CurrentPageOrder
        {
            get { return _model.LayoutSettings.PagesOrder; }
            set { _model.LayoutSettings.PagesOrder = value; }
        }

        public bool PrintPageBorders
        {
            get { return _model.LayoutSettings.IsPrintPageBorder; }
            set { _model.LayoutSettings.IsPrintPageBorder = value; }
        }

        public bool AutoRotatePages
        {
            get { return _model.LayoutSettings.IsAutoRotatePages; }
            set { _model.LayoutSettings.IsAutoRotatePages = value; }
        }

        public string WatermarkText
        {
            get { return _model.Watermark.Text; }
            set { _model.Watermark.Text = value; }
        }

        public string WatermarkFontFamily
        {
            get { return _model.Watermark.FontFamily; }
            set { _model.Watermark.FontFamily = value; }
        }

        public float WatermarkFontSizeInPoints
        {
            get { return _model.Watermark.FontSize; }
            set { _model.Watermark.FontSize = value; }
        }

        public int WatermarkColorARGB
        {
            get { return _model.Watermark.TextColor.ToArgb(); }
            // The color travels as a packed ARGB integer in both directions.
            set { _model.Watermark.TextColor = Color.FromArgb(value); }
        }

        public decimal WatermarkRotationAngle
        {
            // The angle is truncated to a whole number on read, so 45.7 is shown as 45, while
            // writes keep the fraction.
            get { return (decimal)(int)_model.Watermark.Angle; }
            set { _model.Watermark.Angle = (float)value; }
        }

#pragma warning disable 108
        public IDelegateCommand GoPreviousPage { get; private set; }

        public IDelegateCommand GoNextPage { get; private set; }

        public IDelegateCommand GoFirstPage { get; private set; }

        public IDelegateCommand GoLastPage { get; private set; }
#pragma warning restore 108

        public int? CurrentPageIndex
        {
            get { return _model.CurrentPageIndex; }
        }

        public string CurrentPageAndCount
        {
            get {
                if (_model == null) return string.Empty;
                // Shows a one-based page over the page count, with "+" when more pages exist in
                // total. For index 2, PageCount 10 and TotalPageCount 12 this gives "3/10+". A
                // null index formats as "/10".
                return $@"{_model.CurrentPageIndex + 1 }/{_model.Document.PageCount}{ (_model.Document.TotalPageCount > _model.Document.PageCount ? "+" : "")}";
                }
            set
            {
                if (CurrentPageAndCount == value) return;
                // Only the text before the slash is read and converted from one-based to
                // zero-based. Exceptions from the model are swallowed, and the final raise makes
                // the box show the actual page again after invalid input.
                value = value.Split('/')[0];
                int preview;
                if (int.TryParse(value, out preview))
                {
                    try
                    {
                        int currentPage = preview - 1;
                        _model.CurrentPageIndex = currentPage;
                    }
                    catch
                    {
                    }
                }
                RaisePropertyChanged(() => CurrentPageAndCount);
            }
        }

        private string MarginError
        {
            get
            {
                // Single margins are checked before sums, and the first failure wins. With width
                // 21, left 12 and right 10, neither margin alone reaches 21, but their sum of 22
                // yields the left-and-right error.
                if( LeftMargin >= PaperWidth ) return Resources.MarginError_Left;
                if( RightMargin >= PaperWidth ) return Resources.MarginError_Right;
                if( TopMargin >= PaperHeight ) return Resources.MarginError_Top;
                if( BottomMargin >= PaperHeight ) return Resources.MarginError_Bottom;
                if( ( LeftMargin + RightMargin ) >= PaperWidth ) return Resources.MarginError_LeftAndRight;
                if( ( TopMargin + BottomMargin ) >= PaperHeight ) return Resources.MarginError_TopAndBottom;
                return String.Empty;
            }
        }

        public string LastError
        {
            get
            {
                // Returns the margin message unchanged; an empty string means the margins are
                // valid.
                string error = MarginError;
                if(error == String.Empty) return String.Empty;
                return error; 
            }
        }

        public DocumentModel OriginalDocument { get; set; }
        public ReportModelBase ReportModel { get; set; }
        public PageView PagePreview
        {
            get { return _previewPage; }
            set
            {
                SetProperty(() => PagePreview, ref _previewPage, value);
            }
        }
        
        #endregion

        #region method

        private static double ToUserUnits(double original, PaperSizeUnit paperUnit)
        {
            // Metric model values are shown divided by ten, and FromUserUnits multiplies them
            // back; US values pass through unchanged.
            return paperUnit == PaperSizeUnit.Metric ? original / 10.0 : original;
        }

        private static double FromUserUnits(double userValue, PaperSizeUnit paperUnit)
        {
            return paperUnit == PaperSizeUnit.Metric ? userValue * 10.0 : userValue;
        }

        /// <summary>
        /// First throws when nothing matches. For duplicate labels, FromString returns the first
        /// matching key.
        /// </summary>
        private static string ToString<T>(Dictionary<T, string> dictionary, T value) { return dictionary.First(i => i.Key.Equals(value)).Value; }
        private static T FromString<T>(Dictionary<T, string> dictionary, string value) { return dictionary.First(i => i.Value == value).Key; }

        #region Private

        private enum RotationRange
        {
            All, Current,
            Specific
        }

        private static Dictionary<PaperSize, string> CreatePaperSizesMap(IEnumerable<PaperSize> paperSizes)
        {
            // The indexer overwrites rather than adds, so equal PaperSize entries keep the last
            // label. A label has the form "Name (width x height unit)" in display units.
            return paperSizes.Aggregate(new Dictionary<PaperSize, string>(), (dictionary, item) =>
            {
                dictionary[item] = $@"{item.Name} ({ToUserUnits(item.Size.Width, item.Units)} x {ToUserUnits(item.Size.Height, item.Units)} {UnitsToString(item.Units)})";
                return dictionary;
            });
        }

        private static string UnitsToString(PaperSizeUnit unit)
        {
            // Throws for any unit other than US or Metric, which would also fail the map built in
            // the constructor.
            switch (unit)
            {
                case PaperSizeUnit.US: return Resources.MeasureUnit_Inch;
                case PaperSizeUnit.Metric: return Resources.MeasureUnit_Cantimeter;
                default: throw new ArgumentOutOfRangeException(nameof(unit));
            }
        }
        #endregion
        #endregion
    }
}
