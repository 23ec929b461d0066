/*
 * Base class for the viewer's ScrollViewer behaviors. It exposes an IsEnabled attached property
 * that defaults to true and forwards changes to a virtual hook. On attach and on every DataContext
 * change it reads the host's ViewTypeViewModel, fills the pane and viewer model fields through
 * PickModels, and then calls OnInitialize.
 */
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Framework.Implementation
{
	public abstract class ScrollBehavior : Behaviors.Behavior<ScrollViewer>
	{
		public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
			"IsEnabled", typeof(bool), typeof(ScrollBehavior), new UIPropertyMetadata(true, OnIsEnabledChanged));

		protected ReportPaneModel PaneViewModel;
		protected ViewerModel ViewerModel;
		protected ViewTypeViewModel Model;

		protected ScrollBehavior()
		{
			IsEnabled = true;
		}

		protected override void Attach(ScrollViewer host)
		{
			InitializeModel();
			host.DataContextChanged += OnHostOnDataContextChanged;
		}

		protected override void Detach(ScrollViewer host)
		{
			host.DataContextChanged -= OnHostOnDataContextChanged;
			Model = null;
		}

		private void OnHostOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			InitializeModel();
		}

		private void InitializeModel()
		{
			Model = this.HostObject.DataContext as ViewTypeViewModel;
			// A DataContext that is not a ViewTypeViewModel clears both model fields and skips
			// OnInitialize.
			if (Model == null)
			{
				PaneViewModel = null;
				ViewerModel = null;
				return;
			}
			Model.PickModels((model, paneModel) =>
			{
				PaneViewModel = paneModel;
				ViewerModel = model;
			});
			OnInitialize(Model);
		}

		public bool IsEnabled
		{
			get => (bool)GetValue(IsEnabledProperty);
			set => SetValue(IsEnabledProperty, value);
		}

		/// <summary>
		/// This static property-changed callback routes the new value to the instance's virtual
		/// hook, so subclasses such as the pan behavior can react.
		/// </summary>
		private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ScrollBehavior)d).OnIsEnabledChanged((bool) e.NewValue);
		}

		protected virtual void OnIsEnabledChanged(bool isEnabled)
		{
		}

		protected virtual void OnInitialize(ViewTypeViewModel viewModel)
		{
		}

		/// <summary>
		/// Looks up the element named Presenter in the host's name scope, then the element named
		/// PageBorder in that presenter's content. Returns null if the host, presenter or content
		/// is missing or of the wrong type.
		/// </summary>
		protected static UIElement FindPageUiElement(ScrollViewer hostObject)
		{
			if (hostObject == null)
				return null;
			if (!(hostObject.FindName("Presenter") is ContentPresenter presenter))
				return null;
			if (!(presenter.Content is FrameworkElement content))
				return null;
			return content.FindName("PageBorder") as UIElement;
		}
	}
}
