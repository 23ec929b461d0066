/*
 * Keeps the list of data region candidates a user picks from, each wrapped in an item view model
 * that renders its own preview. The constructor builds one designer host, one renderer core on
 * that host and a preview renderer factory over that core, so every item's previews are drawn
 * through the same host. Report items passed to AddItems are cloned before being wrapped. Each
 * item's ItemUpdated is routed through OnItemUpdated, which enforces single selection when the
 * settings ask for it and then raises this class's own ItemUpdated.
 */
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.Base;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardViewModels;
using GrapeCity.ActiveReports.Design.DesignerHost;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector
{
    internal class DataRegionsSelectorViewModel : ActiveModel
    {
        private IReportColorsProvider _reportColorsProvider;
        private List<DataRegionItemViewModel> _items;
        private IServiceProvider _services;
        private SelectionSettings _selectionSettings;
        private IPreviewRendererFactory _previewRendererFactory;
        private IReportItemCloner _cloner;

        public DataRegionsSelectorViewModel(IReportColorsProvider reportColorsProvider, IServiceProvider services, SelectionSettings selectionSettings, IReportWizardNameCreationService nameCreationService, IReportItemCloner? reportItemCloner = null)
        {
            _selectionSettings = selectionSettings;
            _services = services ?? throw new ArgumentNullException(nameof(services));
            _reportColorsProvider = reportColorsProvider ?? throw new ArgumentNullException(nameof(reportColorsProvider));
            // The host created here is shared: the renderer core draws on it, and the default
            // cloner is bound to its report.
            var designerHost = new Win.Internal.DesignerHost2();

            var core = new DesignerRendererCore(designerHost);
            _previewRendererFactory = new DesignPreviewRendererFactory(core);
            // GetLoadedReport loads the default report into the new host on its first call, so the
            // cloner gets a live report before any preview has been rendered.
            _cloner = reportItemCloner ?? new ReportItemCloner(nameCreationService, designerHost, core.GetLoadedReport().Report);

            Items = new List<DataRegionItemViewModel>();
        }

        public event Action<IEnumerable<DataRegionItemViewModel>>? ItemsAdded;

        public event Action? ItemUpdated;

        public List<DataRegionItemViewModel> Items
        {
            get => _items;
            set
            {
                if (_items != value)
                {
                    SetProperty(ref _items, value);
                }
            }
        }

        public void AddItems(IEnumerable<ReportItemDescriptor> items)
        {
            // Each view model is built around a clone produced by _cloner, not around the report
            // item that was passed in.
            var toAdd = items.Select(item =>
                {
                    var itemViewModel = new DataRegionItemViewModel(new ReportItemDescriptor(_cloner.Clone(item.ReportItem), item.Description), _reportColorsProvider, _services, _previewRendererFactory, _selectionSettings);
                    itemViewModel.ItemUpdated += OnItemUpdated;
                    return itemViewModel;
                })
                .ToList();
            // AddRange changes the existing list in place, so the Items setter does not run;
            // ItemsAdded is how listeners learn of the new entries.
            Items.AddRange(toAdd);
            ItemsAdded?.Invoke(toAdd);
        }

        /// <summary>
        /// A null settings object counts as multi-selection here. OnItemUpdated uses the same
        /// rule.
        /// </summary>
        public bool IsSingleSelectionMode => _selectionSettings?.IsSingleSelection ?? false;

        private void OnItemUpdated(DataRegionItemViewModel item)
        {
            if (IsSingleSelectionMode)
            {
                if (item.IsSelected)
                {
                    // This runs only when the reporting item is now selected. For example, with A
                    // selected and B becoming selected, A is set to false and only B stays
                    // selected. Only IsSelected on the entries changes, not the list itself, so
                    // enumerating _items while deselecting does not alter what is being
                    // enumerated.
                    var itemsToDeselect = _items.Where(x => x != item && x.IsSelected);
                    foreach (var itemToDeselect in itemsToDeselect)
                    {
                        itemToDeselect.IsSelected = false;
                    }
                }
            }
            // Raised for every item update in either mode, after any deselection has been done.
            ItemUpdated?.Invoke();
        }
    }
}
