/*
 * Shows a loader while the view model generates data regions, then swaps in either a data-region
 * selector under a header or a "not found" panel. Loading starts once the window handle exists,
 * and each GenerationStatusChanged event picks which of the three panels is visible. All three
 * panels share one 100% row in an outer table, and MoveToTop pushes the two hidden ones into
 * zero-height rows. InProgress shows the loader, Finished with at least one item shows the
 * selector, and any other case shows the empty-results panel.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.AIBased.SelectorPageControls;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.AIBased.SelectorPageControls.Selector;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common.Loader;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.AIBased
{
	internal class AIDataRegionsSelectorPage : LoaderBasedDataWizardPanel
	{
		private readonly AIDataRegionsSelectorPageViewModel _viewModel;

		#region UI Controls
		private TableLayoutPanel _selectorLayout;
		private DataRegionsSelector _selectorComponent;
		private TableLayoutPanel _layout;
		private TableLayoutPanel _emptyResultlayout;
		#endregion

		public AIDataRegionsSelectorPage(DataWizardUiFactory ui, AIDataRegionsSelectorPageViewModel viewModel) : base(ui)
		{
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

			LoaderText = DataBindingWizardResources.DataRegionsLoaderCaption;

			// Controls are built before events are wired, so a status change can never reach
			// panels that don't exist yet.
			InitializeComponent();
			SubscribeToEvents();
		}

		private void SubscribeToEvents()
		{
			// The load waits for HandleCreated so the page's controls have a window by the time
			// status events arrive.
			HandleCreated += OnHandleCreated; 

			_viewModel.GenerationStatusChanged += OnGenerationStatusChanged;
		}

		private async void OnHandleCreated(object sender, EventArgs e)
		{
			await _viewModel.LoadDataRegionsAsync();
		}

		private void OnGenerationStatusChanged(GenerationStatus status)
		{
			if (status==GenerationStatus.InProgress)
			{
				SetLoaderToVisibleState();
				return;
			}
			
			// Finished with no items, and any status other than InProgress or Finished, both land
			// in the else branch and show the empty-results panel.
			if (_viewModel.DataRegionsSelectorViewModel.Items.Any() && status==GenerationStatus.Finished)
			{
				// The wait cursor stays on only while the selector panel is moved and made
				// visible.
				Cursor = Cursors.WaitCursor;
				MoveToTop(_selectorLayout);
				_selectorLayout.Visible = true;
				Cursor = Cursors.Default;
			}
			else
			{
				MoveToTop(_emptyResultlayout);
				_emptyResultlayout.Visible = true;
			}
		}

		/// <summary>
		/// Both content panels are added to cell 0,0 and the loader is added last.
		/// SetLoaderToVisibleState then makes the loader the first panel the user sees.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();

			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

			Dock = DockStyle.Fill;

			_layout = CreateLayout();
			_selectorComponent = CreateSelectorComponent();
			_selectorLayout = CreateDataRegionsSelectorLayout();
			_emptyResultlayout = CreateEmptyResultsLayout();

			_layout.Controls.Add(_selectorLayout, 0, 0);
			_layout.Controls.Add(_emptyResultlayout, 0, 0);

			AddLoaderToLayout(_layout);

			SetLoaderToVisibleState();

			Controls.Add(_layout);

			ResumeLayout();

		}

		/// <summary>
		/// The three panels share cell 0,0. All of them are hidden, then the chosen one is re-added
		/// last and put in the cell, and only that one is shown by the caller. The other two go to the
		/// two zero-height rows: Mono's table layout places hidden controls as well and gives a cell
		/// claimed twice to the control added first, which left the shown panel in a zero-height row.
		/// </summary>
		private void MoveToTop(Control control)
		{
			_selectorLayout.Visible = false;
			_emptyResultlayout.Visible = false;
			LoaderLayout.Visible = false;
			_layout.Controls.Remove(control);
			_layout.Controls.Add(control, 0, 0);
			// The panels not chosen take rows 1 and 2 in the order of this array. Both of those
			// rows are zero height.
			var row = 1;
			foreach (var other in new Control[] { _selectorLayout, _emptyResultlayout, LoaderLayout })
			{
				if (other != control)
					_layout.SetRow(other, row++);
			}
		}

		private void SetLoaderToVisibleState()
		{
			MoveToTop(LoaderLayout);

			LoaderLayout.Visible = true;
		}

		/// <summary>
		/// Row 0 takes all the space, and rows 1 and 2 are fixed at zero height to hold the panels
		/// that are hidden.
		/// </summary>
		private TableLayoutPanel CreateLayout()
		{
			var layout = DataWizardUiFactory.VStack();
			layout.RowStyles.Clear();
			layout.RowStyles.Add(DataWizardUiFactory.RowPercent(100));
			layout.RowStyles.Add(DataWizardUiFactory.Row(0));
			layout.RowStyles.Add(DataWizardUiFactory.Row(0));

			return layout;
		}

		private TableLayoutPanel CreateEmptyResultsLayout()
		{
			var emptyResults = new AIDataRegionsEmptyResults(Ui);
			emptyResults.Dock = DockStyle.Fill;

			var layout = DataWizardUiFactory.VStack(emptyResults);
			layout.Dock = DockStyle.Fill;

			return layout;
		}

		/// <summary>
		/// This must run before CreateDataRegionsSelectorLayout, which places _selectorComponent
		/// under the header.
		/// </summary>
		private DataRegionsSelector CreateSelectorComponent()
		{
			return new DataRegionsSelector(Ui, _viewModel.DataRegionsSelectorViewModel)
			{
				Dock = DockStyle.Fill,
			};
		}

		private TableLayoutPanel CreateDataRegionsSelectorLayout()
		{
			var header = DataWizardUiFactory.Header(DataBindingWizardResources.AIDataRegionsSelectorDescription);

			var layout = DataWizardUiFactory.VStack(header, _selectorComponent);
			layout.Dock = DockStyle.Fill;

			return layout;
		}
	}
}
