/*
 * Wraps one generated report item as a selectable preview. It picks a ReportColorsViewModel for
 * the item's kind, renders a preview bitmap for a requested size, and raises ItemUpdated when the
 * selection changes. UpdatePreviewSize allows one render at a time: it cancels the previous
 * request and waits for that render to end before it reconfigures the shared renderer.
 */
using System;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector
{
    internal class DataRegionItemViewModel : ActiveModel
    {
        public event Action<DataRegionItemViewModel> ItemUpdated;

        public DataRegionItemViewModel(
            ReportItemDescriptor wizardBaseModel,
            Services.IReportColorsProvider reportColorsProvider,
            IServiceProvider services,
            IPreviewRendererFactory previewRendererFactory,
            SelectionSettings selectionSettings)
        {
            // A missing SelectionSettings is replaced by one with a no-op callback and false.
            _selectionSettings = selectionSettings ?? new SelectionSettings(() => { }, false);
            _services = services ?? throw new ArgumentNullException(nameof(services));
            _wizardBaseModel = wizardBaseModel ?? throw new ArgumentNullException(nameof(wizardBaseModel));
            _previewRendererFactory = previewRendererFactory ?? throw new ArgumentNullException(nameof(previewRendererFactory));
            // This must run after the fields above are set, because it reads
            // _previewRendererFactory and _services.
            InitializeDefaults(wizardBaseModel, reportColorsProvider);
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of Tablix, Chart or Table throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private ReportItemType GetReportItemType(ReportItem reportItem)
        {
            var reportItemType = reportItem.GetType();
            if (reportItemType == typeof(GrapeCity.ActiveReports.PageReportModel.Tablix))
            {
                return ReportItemType.Tablix;
            }
            else if (reportItemType == typeof(PageReportModel.DV.Chart))
            {
                return ReportItemType.Chart;
            }
            else if (reportItemType == typeof(PageReportModel.Table))
            {
                return ReportItemType.Table;
            }
            throw new ArgumentOutOfRangeException(nameof(reportItem));
        }

        private void ConfigureRenderer(ReportItemDescriptor descriptor)
        {
            // This first configuration passes the designer host and a null size. UpdatePreviewSize
            // later replaces it with a sized one.
            var renderOptions = new AIBasedWizardPreviewOptions(
                _services.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost,
                descriptor, null);
            _colorsViewModel.ConfigureRenderer(renderOptions);
        }
        private void InitializeDefaults(ReportItemDescriptor wizardBaseModel, Services.IReportColorsProvider reportColorsProvider)
        {
            _colorsViewModel = new ReportColorsViewModel(reportColorsProvider, GetReportItemType(wizardBaseModel.ReportItem), _previewRendererFactory);
            ConfigureRenderer(wizardBaseModel);
            // The field already defaults to false, so this raises neither a property change nor
            // ItemUpdated.
            IsSelected = false;
        }

        public ReportItemDescriptor WizardModel => _wizardBaseModel;

        public async Task UpdatePreviewSize(Size previewSize)
        {
            // _lastPreviewSize is set only after a render that finished without being cancelled,
            // so a size whose render was cancelled is tried again.
            if (_lastPreviewSize == previewSize)
                return;

            var previousRender = _renderTask;
            _renderCts?.Cancel();
            _renderCts?.Dispose();
            _renderCts = new CancellationTokenSource();
            var token = _renderCts.Token;

            // A render already running still reads the shared preview model, so it must end
            // before the model is set up for the new size.
            if (previousRender != null)
            {
                try { await previousRender; } catch (Exception) { }
                // If a newer call cancelled this one while it was waiting, it gives up without
                // rendering.
                if (token.IsCancellationRequested) return;
            }

            var renderOptions = new AIBasedWizardPreviewOptions(_services, _wizardBaseModel, previewSize);
            _colorsViewModel.ConfigureRenderer(renderOptions);

            // The token only stops the task from starting. RenderPreviewBitmap itself is not given
            // the token, so a render that has started runs to the end.
            var renderTask = Task.Run(() => _colorsViewModel.RenderPreviewBitmap(), token);
            _renderTask = renderTask;
            try
            {
                await renderTask;
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                return;
            }
            var bmp = renderTask.Result;
            // Example: size A is requested, then size B right after. B cancels A's token and
            // waits; A's render finishes, A sees the cancel here and drops its bitmap; then B
            // renders and stores its own.
            if (token.IsCancellationRequested)
                return;

            _lastPreviewSize = previewSize;
            _colorsViewModel.PreviewImage = bmp;
        }

        public ReportColorsViewModel ReportColorsViewModel => _colorsViewModel;

        public SelectionSettings SelectionSettings => _selectionSettings;

        private readonly ReportItemDescriptor _wizardBaseModel;

        private bool _isSelected;

        private ReportColorsViewModel _colorsViewModel;

        private System.IServiceProvider _services;

        private IPreviewRendererFactory _previewRendererFactory;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    // ItemUpdated fires only when the value actually changes, and after the
                    // property change notification.
                    SetProperty(ref _isSelected, value);
                    ItemUpdated?.Invoke(this);
                }
            }
        }

        private SelectionSettings _selectionSettings;

        private Size _lastPreviewSize;

        private CancellationTokenSource _renderCts;

        private Task _renderTask;

        public string Description => _wizardBaseModel.Description;
    }
}
