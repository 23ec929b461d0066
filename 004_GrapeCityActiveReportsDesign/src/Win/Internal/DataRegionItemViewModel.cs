/*
 * Wraps one generated data region descriptor as a selectable preview item. The constructor checks
 * its dependencies and builds a StylePreviewViewModel keyed to the exact report item type,
 * configured with a renderer built from the designer host. UpdatePreviewSize later swaps in a
 * renderer for a given size and renders a bitmap off the calling thread. Renders run one after
 * another: each new size cancels the previous request's token and waits for the earlier task, and
 * only a request that is still uncancelled publishes its image. Selection changes are reported
 * through ItemUpdated so the owning collection can react.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common.Model;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DataRegionItemViewModel : ActiveModel
    {
        private readonly ReportItemDescriptor _wizardBaseModel;
        private bool _isSelected = false;
        private StylePreviewViewModel _colorsViewModel;
        private IServiceProvider _services;
        private RendererFactoryBase _previewRendererFactory;
        private SelectionSettings _selectionSettings;
        /// <summary>
        /// Size.Empty is 0x0, so a first call with a 0x0 size returns without rendering. The field
        /// is set only after a render completes uncancelled, so a size whose render is still
        /// pending is not yet treated as done.
        /// </summary>
        private Size _lastPreviewSize = Size.Empty;
        /// <summary>
        /// The token source and task belong to the most recent render request; each
        /// UpdatePreviewSize call that passes the size check replaces them.
        /// </summary>
        private CancellationTokenSource _renderCts;
        private Task _renderTask;
        
        public event Action<DataRegionItemViewModel> ItemUpdated;

        public DataRegionItemViewModel(ReportItemDescriptor wizardBaseModel, CatalogBase reportColorsProvider,
            IServiceProvider services, RendererFactoryBase previewRendererFactory, SelectionSettings selectionSettings)
        {
            // A null settings object is replaced with one holding a no-op callback and false, so
            // this item never hands out null settings.
            _selectionSettings = selectionSettings ?? new SelectionSettings(() => { }, false);
            _services = services ?? throw new ArgumentNullException(nameof(services));
            _wizardBaseModel = wizardBaseModel ?? throw new ArgumentNullException(nameof(wizardBaseModel));
            _previewRendererFactory = previewRendererFactory ?? throw new ArgumentNullException(nameof(previewRendererFactory));
            InitializeDefaults(wizardBaseModel, reportColorsProvider);
        }

        /// <summary>
        /// Matches the exact runtime type, not subclasses. Any other type, including a subtype of
        /// these three, throws ArgumentOutOfRangeException, and that aborts construction through
        /// InitializeDefaults.
        /// </summary>
        private ReportItemType GetReportItemType(ReportItem reportItem)
        {
            var reportItemType = reportItem.GetType();

            if (reportItemType == typeof(Tablix))
                return ReportItemType.Tablix;
            if (reportItemType == typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart))
                return ReportItemType.Chart;
            if (reportItemType == typeof(Table))
                return ReportItemType.Table;

            throw new ArgumentOutOfRangeException(nameof(reportItem));
        }

        private void ConfigureRenderer(ReportItemDescriptor descriptor)
        {
            var renderer = new ReportItemRenderOptions(_services.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost,
                descriptor);
            _colorsViewModel.ConfigureRenderer<ReportItemRenderOptions>(renderer);
        }

        private void InitializeDefaults(ReportItemDescriptor wizardBaseModel, CatalogBase reportColorsProvider)
        {
            // The renderer factory field must already be assigned here, which the constructor
            // ensures by setting it before calling this method.
            _colorsViewModel = new StylePreviewViewModel(reportColorsProvider,
            GetReportItemType(wizardBaseModel.ReportItem),
            _previewRendererFactory);
            ConfigureRenderer(wizardBaseModel);
            // _isSelected is already false, so the setter finds no change and raises no event.
            this.IsSelected = false;
        }

        #region Properties
        public ReportItemDescriptor WizardModel => _wizardBaseModel;
        public async Task UpdatePreviewSize(Size previewSize)
        {
            if (_lastPreviewSize == previewSize)
                return;

            // Captured before the token source is replaced, so this call can wait for the render
            // that was running when it started.
            var previousRender = _renderTask;
            _renderCts?.Cancel();
            _renderCts?.Dispose();
            _renderCts = new CancellationTokenSource();
            var token = _renderCts.Token;

            if (previousRender != null)
            {
                // Exceptions from the earlier render, including its cancellation, are swallowed
                // because that render's result is abandoned anyway.
                try { await previousRender; } catch (Exception) { }
                // If a newer call arrived during the wait, it has canceled this token and takes
                // over the render.
                if (token.IsCancellationRequested) return;
            }

            var renderer = new ReportItemRenderOptions(_services, _wizardBaseModel, previewSize);
            _colorsViewModel.ConfigureRenderer<ReportItemRenderOptions>(renderer);

            // The token only stops the task from starting; RenderPreviewBitmap is not given it, so
            // the check after the await is what discards stale bitmaps.
            var renderTask = Task.Run(() => _colorsViewModel.RenderPreviewBitmap(), token);
            _renderTask = renderTask;
            var bitmap = await renderTask;

            if (token.IsCancellationRequested) return;

            _lastPreviewSize = previewSize;
            _colorsViewModel.PreviewImage = bitmap;
        }        
        public StylePreviewViewModel ReportColorsViewModel { get => _colorsViewModel; }
        public SelectionSettings SelectionSettings { get => _selectionSettings; }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {

                // ItemUpdated fires only on a real change, so assigning the current value raises
                // nothing.
                if (this._isSelected != value)
                {
                    this.SetProperty(ref this._isSelected, value);
                    ItemUpdated?.Invoke(this);
                }
            }
        }
        public string Description { get => _wizardBaseModel.Description; }
        #endregion
    }
}
