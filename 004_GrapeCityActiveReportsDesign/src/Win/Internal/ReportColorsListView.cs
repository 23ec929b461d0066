/*
 * Shows a vertical list of report-color cards, one `ReportColorsItemView` per data region item.
 * Cards for items that already exist are built in the constructor, and later items arrive through
 * `ItemsAdded` and are appended. Each card gets its own fixed row, with the height scaled for
 * screen DPI.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DataRegionItemViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.DataRegionItemViewModel;
	using DataRegionItemsViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.DataRegionsSelectorViewModel;

	internal class ReportColorsListView : BindableControl
	{
		private readonly DataRegionItemsViewModel _viewModel;
		private TableLayoutPanel? _itemsLayout;
		private readonly List<ReportColorsItemView> _items;
		/// <summary>
		/// Ratio of the device DPI to 96; for example, 144 DPI gives 1.5.
		/// </summary>
		private float _scaleFactor = 1f;
		
		public ReportColorsListView(DesignControlFactory ui, DataRegionItemsViewModel viewModel) : base(ui)
		{
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			_items = new List<ReportColorsItemView>();
			// This must be set before `CreateItemTemplates` runs, because the row height depends
			// on it.
			_scaleFactor = DeviceDpi / 96f;
			InitializeComponent();
			SubscribeToEvents();
			if (_viewModel.Items.Any())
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
			var itemsLayout = DesignControlFactory.VStack();
			itemsLayout.Padding = new Padding(15);
			itemsLayout.Dock = DockStyle.Top;
			itemsLayout.AutoSize = true;
			return itemsLayout;
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96F, 96F);

			var itemsPanel = DesignControlFactory.Panel(true);
			_itemsLayout = CreateItemsLayout();
			itemsPanel.Controls.Add(_itemsLayout);

			var layout = DesignControlFactory.DefaultTableLayout(
				1,
				_ => DesignControlFactory.DefaultRowStyle,
				columnStyles => columnStyles.Add(DesignControlFactory.ColumnPercent(100)),
				(itemsPanel, 0, 0));

			BackColor = DesignControlFactory.DataRegionSelectorItemColor;
			
			layout.Dock = DockStyle.Fill;
			Controls.Add(layout);
			
			ResumeLayout();
		}

		private void CreateItemTemplates(IEnumerable<DataRegionItemViewModel> items)
		{
			// At 96 DPI each row is 400 pixels; at 144 DPI it is 600.
			var height = Convert.ToInt32(400 * _scaleFactor);
			foreach (var item in items)
			{
				// The first card has no top margin, and every later card is pushed down 15 pixels.
				var margin = _items.Any() ? 15 : 0;
				var itemTemplate = new ReportColorsItemView(item, Ui,
					item.SelectionSettings)
				{
					Dock = DockStyle.Fill,
					Margin = new Padding(0, margin, 0, 0)
				};
				_items.Add(itemTemplate);
				_itemsLayout.RowStyles.Add(DesignControlFactory.Row(height));
				// Row `_items.Count - 1` is the row whose style was just added, so each new card
				// goes below the existing ones.
				_itemsLayout.Controls.Add(itemTemplate, 0, _items.Count - 1);
			}
		}
	}
}
