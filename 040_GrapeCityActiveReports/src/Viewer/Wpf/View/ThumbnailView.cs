/*
 * A thumbnail item in the virtualized view list. It selects itself whenever a mouse button is
 * released over it and exposes a paper brush for its template.
 */
namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using GrapeCity.ActiveReports.Viewer.Wpf.Internal;
	using GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage;
	using GrapeCity.Viewer.Common.ViewModel;

	[DesignTimeVisible(false)]
	public class ThumbnailView : VirtualViewsControlItem
	{
		public static readonly DependencyProperty PaperBrushProperty =
			DependencyProperty.Register(
				nameof(PaperBrush),
				typeof(System.Windows.Media.Brush),
				typeof(ThumbnailView),
				new PropertyMetadata(System.Windows.Media.Brushes.Transparent));

		public ThumbnailView()
		{
			DefaultStyleKey = typeof(ThumbnailView);
		}

		protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);
			// Any mouse button selects the item, not only the left one.
			IsSelected = true;
		}

		public System.Windows.Media.Brush PaperBrush
		{
			get { return (System.Windows.Media.Brush)GetValue(PaperBrushProperty); }
			set { SetValue(PaperBrushProperty, value); }
		}
	}
}
