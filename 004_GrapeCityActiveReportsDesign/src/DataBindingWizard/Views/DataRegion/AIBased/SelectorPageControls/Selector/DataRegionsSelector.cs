/*
 * Builds a scrolling vertical list of DataRegionItem cards, one for each item view model. Cards
 * are created for the items present at construction and for each batch the view model's ItemsAdded
 * event reports later. Each card is added in order to a new row whose fixed height grows with the
 * screen DPI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.AIBased.SelectorPageControls.Selector
{
    internal class DataRegionsSelector : DataWizardPanel
    {
        private readonly DataRegionsSelectorViewModel _viewModel;

        private TableLayoutPanel _itemsLayout;
        private float _scaleFactor = 1;
        private List<DataRegionItem> _items;

        public DataRegionsSelector(DataWizardUiFactory ui, DataRegionsSelectorViewModel viewModel)
            : base(ui)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            _items = new List<DataRegionItem>();
            // Ratio of current DPI to 96, e.g. 144 DPI gives 1.5; used to scale the fixed card
            // height. The screen's DPI as the designer reads it (Control.DeviceDpi is missing under Mono).
            _scaleFactor = Scaling.DpiForm / 96f;
            InitializeComponent();
            SubscribeToEvents();
            // Builds cards for items that exist before the ItemsAdded subscription could report
            // them.
            if (viewModel.Items.Any())
                CreateItemTemplates(_viewModel.Items);
        }

        private void SubscribeToEvents()
        {
            _viewModel.ItemsAdded += ItemsAdded;
        }

        private void ItemsAdded(IEnumerable<DataRegionItemViewModel> items)
        {
            CreateItemTemplates(items);
        }

        private TableLayoutPanel CreateItemsLayout()
        {
            // Docked to the top and auto-sized, so the stack grows one row per card inside the
            // scrolling panel.
            var panel = DataWizardUiFactory.VStack();
            panel.Padding = new Padding(15);
            panel.Dock = DockStyle.Top;
            panel.AutoSize = true;
            return panel;
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            var scrollablePanel = DataWizardUiFactory.Panel(true);

            _itemsLayout = CreateItemsLayout();
            scrollablePanel.Controls.Add(_itemsLayout);

            var wrapLayout = DataWizardUiFactory.DefaultTableLayout(
            1,
            (_) => DataWizardUiFactory.DefaultRowStyle,
            (columnStyles) =>
            {
                columnStyles.Add(DataWizardUiFactory.ColumnPercent(100));
            },
            (scrollablePanel, 0, 0));

            BackColor = DataWizardUiFactory.DataRegionSelectorItemColor;
            wrapLayout.Dock = DockStyle.Fill;

            Controls.Add(wrapLayout);

            ResumeLayout();
        }

        private void CreateItemTemplates(IEnumerable<DataRegionItemViewModel> items)
        {
            // A card height of 400 pixels at 96 DPI, scaled; for example, at 120 DPI the factor is
            // 1.25 and the row is 500 pixels.
            var itemHeaderHeight = Convert.ToInt32(400f * _scaleFactor);

            foreach (var item in items)
            {
                // Only non-null cards are added to _items, so this adds a 15-pixel top gap to
                // every card after the first and none to the first.
                var gap = (_items.Any() ? _items.Last() : null) != null ? 15 : 0;
                var dataRegionItem = new DataRegionItem(item, Ui, item.SelectionSettings)
                {
                    Dock = DockStyle.Fill,
                    Margin = new Padding(0, gap, 0, 0)
                };
                _items.Add(dataRegionItem);
                _itemsLayout.RowStyles.Add(DataWizardUiFactory.Row(itemHeaderHeight));
                // Count - 1 puts the card in the row whose style was added just above.
                _itemsLayout.Controls.Add(dataRegionItem, 0, _items.Count - 1);
            }
        }
    }
}
