namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using GrapeCity.Viewer.Common.ViewModel;

	[DesignTimeVisible(false)]
	[TemplatePart(Name = SinglePageViewer, Type = typeof(SinglePageViewer))]
	public class ReportViewer : Control
	{
		private ReportPaneViewModel _viewModel;

		private const string SinglePageViewer = "SinglePageViewer";

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportViewer" /> class.
		/// </summary>
		public ReportViewer()
		{
			DefaultStyleKey = typeof(ReportViewer);
			// In the designer no DataContext handler is attached, so the view model stays null.
			if (DesignerProperties.GetIsInDesignMode(this))
				return;

			DataContextChanged += OnDataContextChanged;
		}

		internal SinglePageViewer GetSinglePageViewer()
		{
			var singlepage = GetTemplateChild(SinglePageViewer) as SinglePageViewer;
			return singlepage;
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			// Any DataContext that is not a ReportPaneViewModel sets the field to null.
			_viewModel = DataContext as ReportPaneViewModel;
		}

		/// <inheritdoc />
		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			// Marks this pane active before any child handles the press; skipped when
			// DataContext is not a ReportPaneViewModel.
			if (_viewModel != null)
				_viewModel.IsActive = true;
			base.OnPreviewMouseDown(e);
		}
	}
}
