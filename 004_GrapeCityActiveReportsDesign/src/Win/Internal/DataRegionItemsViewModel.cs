/*
 * Holds the list of preview items for generated data regions and coordinates their selection. The
 * constructor creates one private designer host, renderer and preview factory shared by every
 * item, plus a cloner that copies incoming report items into that host's report. AddItems wraps
 * the clones in DataRegionItemViewModel instances, subscribes to their ItemUpdated and announces
 * the new batch. Item changes come back through OnItemUpdated, which enforces single selection
 * when that mode is configured and re-raises ItemUpdated.
 */
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DataRegionItemsViewModel : ActiveModel
    {
        private CatalogBase _reportColorsProvider;
        private List<DataRegionItemViewModel> _items;
        IServiceProvider _services;
        private SelectionSettings _selectionSettings;
        private RendererFactoryBase _previewRendererFactory;
        private global::ReportItemCloner _cloner;

        /// <summary>
        /// Event raised after items were loaded into the selection area
        /// </summary>
        public event Action<IEnumerable<DataRegionItemViewModel>> ItemsAdded;

        /// <summary>
        /// Event raised when an item changes its <see cref="DataRegionItemViewModel.IsSelected"/> state
        /// </summary>
        public event Action ItemUpdated;

        public DataRegionItemsViewModel(CatalogBase reportColorsProvider, IServiceProvider services, SelectionSettings selectionSettings, NameCreationService2 nameCreationService, global::ReportItemCloner reportItemCloner = null)
        {
            // May be null; items then fall back to their own default settings, and
            // IsSingleSelectionMode reports false.
            _selectionSettings = selectionSettings;
            _services = services ?? throw new ArgumentNullException(nameof(services));
            _reportColorsProvider = reportColorsProvider ?? throw new ArgumentNullException(nameof(reportColorsProvider));

            DesignerHost2 designerHost = new DesignerHost2();
            DesignerHostRenderer hostRenderer = new DesignerHostRenderer(designerHost);
            _previewRendererFactory = new ReportItemRendererFactory(hostRenderer);

            // When no cloner is supplied, one is built over the same designer host, so the clones
            // belong to the report that the previews render from.
            _cloner = reportItemCloner ?? new ReportItemCloner(nameCreationService, designerHost, hostRenderer.GetLoadedReport().Report);

            Items = new List<DataRegionItemViewModel>();
        }

        /// <summary>
        /// Loads current items to viewer area
        /// </summary>
        /// <param name="items">items to load</param>
        public void AddItems(IEnumerable<ReportItemDescriptor> items)
        {
            // ToList runs the query once, so the same instances get handlers, join Items and go to
            // ItemsAdded. A deferred query would build new view models on each enumeration.
            var loadedItems = items.Select(item =>
            {
                // Each report item is cloned, so the caller's descriptors are not changed.
                DataRegionItemViewModel loadedItem = new DataRegionItemViewModel(new ReportItemDescriptor(_cloner.Clone(item.ReportItem), item.Description), _reportColorsProvider, _services, _previewRendererFactory, _selectionSettings);
                loadedItem.ItemUpdated += OnItemUpdated;
                return loadedItem;
            }).ToList();

            Items.AddRange(loadedItems);

            ItemsAdded?.Invoke(loadedItems);
        }

        /// <summary>
        /// Deselecting another item re-enters this method for that item, so one selection can raise
        /// ItemUpdated more than once. Example: A is selected and then B is selected.
        /// OnItemUpdated(B) sets A to false, OnItemUpdated(A) raises ItemUpdated, and then B's call
        /// raises it again.
        /// </summary>
        private void OnItemUpdated(DataRegionItemViewModel item)
        {
            //Multi selection mode by default, we handle case for SingleSelection mode 
            if (_selectionSettings?.IsSingleSelection ?? false)
            {
                //If the source item became selected - set all remaining
                //items in the list to false
                if (item.IsSelected == true)
                    foreach (var x in this._items.Where(x => x != item && x.IsSelected == true))
                        x.IsSelected = false;
            }

            //Notify of changes in the collection
            ItemUpdated?.Invoke();
        }

        #region Properties
        public List<DataRegionItemViewModel> Items
        {
            get => _items;
            set
            {
                if (_items != value)
                {
                    this.SetProperty(ref this._items, value);
                }
            }
        }
        public bool IsSingleSelectionMode => _selectionSettings?.IsSingleSelection ?? false;
        #endregion
    }
}
