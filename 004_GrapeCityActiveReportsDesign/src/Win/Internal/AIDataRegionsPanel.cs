/*
 * Shows a loader while the view model generates data regions, then replaces it with either a
 * header plus selectable list or a not-found message. Loading starts from the HandleCreated event,
 * and every later display change comes from the view model's GenerationStatusChanged event. All
 * three views sit in cell (0,0) of one outer layout; MoveToTop hides all of them and re-inserts
 * the chosen one, and the caller then makes only that one visible.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DataRegionsSelectorModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.AIDataRegionsSelectorPageViewModel;

	/// <summary>
	/// Represents the user interface for data regions selector
	/// </summary>
	internal class AIDataRegionsPanel : LoaderControl
	{
		/// <summary>
		/// Required by the constructor; it supplies the selector items, the status events and the
		/// load call.
		/// </summary>
		private DataRegionsSelectorModel _viewModel;
		private TableLayoutPanel _selectorLayout;
		/// <summary>
		/// Must exist before CreateDataRegionsSelectorLayout runs, because that layout embeds this
		/// list.
		/// </summary>
		private ReportColorsListView _selectorComponent;
		private TableLayoutPanel _layout;
		private TableLayoutPanel _emptyResultlayout;

		/// <summary>
		/// Initializes a new instance of the <see cref="AIDataRegionsPanel"/> class.
		/// </summary>
		/// <param name="viewModel">The view model to display.</param>
		public AIDataRegionsPanel(DesignControlFactory ui, DataRegionsSelectorModel viewModel) : base(ui)
		{
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			LoaderText = DataBindingWizardResources.DataRegionsLoaderCaption;
			InitializeComponent();
			SubscribeToEvents();
		}

		private void SubscribeToEvents()
		{
			// Loading waits until the control has a window, so status callbacks that show or hide
			// child views run after the handle exists.
			HandleCreated += OnHandleCreated;
			_viewModel.GenerationStatusChanged += OnGenerationStatusChanged;
		}

		private async void OnHandleCreated(object sender, EventArgs e)
		{
			// The finished load is not used here; the panel changes only through
			// OnGenerationStatusChanged.
			await _viewModel.LoadDataRegionsAsync();
		}

		/// <summary>
		/// InProgress shows the loader; Finished with at least one item shows the selector; any
		/// other status, or Finished with zero items, shows the empty-result panel.
		/// </summary>
		private void OnGenerationStatusChanged(GenerationStatus status)
		{
			if (status == GenerationStatus.InProgress)
			{
				SetLoaderToVisibleState();
			}
			else if (_viewModel.DataRegionsSelectorViewModel.Items.Any() && status == GenerationStatus.Finished)
			{
				// The wait cursor stays on while the selector layout is moved and shown, then the
				// default cursor returns.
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
		/// Order matters: the selector list is built before the layout that holds it, and the
		/// loader starts visible until the first status arrives.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new(96, 96);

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
		/// Hides all three views first, so after the caller sets one visible, only that one shows.
		/// </summary>
		private void MoveToTop(Control control)
		{
			_selectorLayout.Visible = false;
			_emptyResultlayout.Visible = false;
			LoaderLayout.Visible = false;
			_layout.Controls.Remove(control);
			_layout.Controls.Add(control, 0, 0);
		}

		private void SetLoaderToVisibleState()
		{
			MoveToTop(LoaderLayout);
			LoaderLayout.Visible = true;
		}

		private TableLayoutPanel CreateLayout()
		{
			var layout = DesignControlFactory.VStack(Array.Empty<Control>());
			layout.RowStyles.Clear();
			// One row takes all the height; the two rows after it are fixed at height zero.
			layout.RowStyles.Add(DesignControlFactory.RowPercent(100));
			layout.RowStyles.Add(DesignControlFactory.Row(0));
			layout.RowStyles.Add(DesignControlFactory.Row(0));

			return layout;
		}

		private TableLayoutPanel CreateEmptyResultsLayout()
		{
			var result = new NoDataRegionsPanel(Ui)
			{
				Dock = DockStyle.Fill,
			};

			var layout = DesignControlFactory.VStack(new Control[] { result });
			layout.Dock = DockStyle.Fill;

			return layout;
		}

		private ReportColorsListView CreateSelectorComponent()
		{
			return new ReportColorsListView(Ui, _viewModel.DataRegionsSelectorViewModel)
			{
				Dock = DockStyle.Fill
			};
		}

		private TableLayoutPanel CreateDataRegionsSelectorLayout()
		{
			var headerLabel = DesignControlFactory.Header(DataBindingWizardResources.AIDataRegionsSelectorDescription);

			var layout = DesignControlFactory.VStack(new Control[] { headerLabel, _selectorComponent });
			layout.Dock = DockStyle.Fill;

			return layout;
		}
	}
}
