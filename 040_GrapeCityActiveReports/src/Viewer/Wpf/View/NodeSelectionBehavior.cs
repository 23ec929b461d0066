namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using GrapeCity.ActiveReports.Viewer.Common.ViewModel.Interactivity;
	using GrapeCity.Viewer.Common.ViewModel.Interactivity;

	/// <summary>
	/// Attached behavior for tree view item that processes navigation when tree item is selected.
	/// </summary>
	public static class NodeSelectionBehavior
	{
		/// <summary>
		/// Identifies the <see cref="ScopeNode"/> attached property.
		/// </summary>
		public static readonly DependencyProperty ScopeNodeProperty =
			DependencyProperty.RegisterAttached("ScopeNode",
				typeof(InteractiveScopeNodeViewModel),
				typeof(NodeSelectionBehavior),
				new PropertyMetadata(null, OnScopeNodeChanged));

		/// <summary>
		/// Gets interactive node model corresponding to <see cref="TreeViewItem"/>.
		/// </summary>
		/// <param name="obj">View item.</param>
		public static InteractiveScopeNodeViewModel GetScopeNode(DependencyObject obj)
		{
			return (InteractiveScopeNodeViewModel)obj.GetValue(ScopeNodeProperty);
		}

		/// <summary>
		/// Sets interactive node model corresponding to <see cref="TreeViewItem"/>.
		/// </summary>
		/// <param name="obj">View item.</param>
		/// <param name="value">Node model.</param>
		public static void SetScopeNode(DependencyObject obj, InteractiveScopeNodeViewModel value)
		{
			obj.SetValue(ScopeNodeProperty, value);
		}

		private static void OnScopeNodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Only TreeViewItem hosts are handled; on any other element the property is stored but
			// has no effect.
			if (!(d is TreeViewItem treeViewItem))
				return;

			// Always detach first so reassigning a node never subscribes the handler twice; a null
			// value leaves the item unsubscribed.
			treeViewItem.Selected -= OnItemSelected;
			if (e.NewValue != null)
				treeViewItem.Selected += OnItemSelected;
		}

		private static void OnItemSelected(object sender, RoutedEventArgs e)
		{
			// Selected bubbles up through parent items, so only the item that was actually
			// selected may act, otherwise every ancestor would navigate too.
			if (sender != e.OriginalSource || !(sender is TreeViewItem item))
				return;

			var viewModel = GetScopeNode(item);
			if (viewModel == null)
				return;

			// The panel's selected node is updated before navigating, and navigation still runs
			// when no panel view model is found.
			var panelViewModel = FindViewModel(item);
			if (panelViewModel != null)
				panelViewModel.SelectedNode = viewModel;

			if (viewModel.NavigateCommand.CanExecute(null))
				viewModel.NavigateCommand.Execute(null);
		}

		/// <summary>
		/// Walks up the logical tree, falling back to the visual tree, until an element whose
		/// DataContext is the interactivity panel view model is reached; returns null at the root.
		/// </summary>
		private static InteractivityPanelViewModel FindViewModel(DependencyObject element)
		{
			var parent = element;
			while (parent != null)
			{
				if (parent is FrameworkElement frameworkElement &&
					frameworkElement.DataContext is InteractivityPanelViewModel panelViewModel)
				{
					return panelViewModel;
				}

				parent = LogicalTreeHelper.GetParent(parent) ?? VisualTreeHelper.GetParent(parent);
			}

			return null;
		}
	}
}
