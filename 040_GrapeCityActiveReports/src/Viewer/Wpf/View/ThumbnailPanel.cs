/*
 * A templated panel that holds thumbnails in a VirtualViewsControl. The control is looked up by
 * name when the template is applied and is exposed internally.
 */
namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage;

	[TemplatePart(Name = Views, Type = typeof(VirtualViewsControl))]
	[DesignTimeVisible(false)]
	public class ThumbnailPanel : Control
	{
		private const string Views = "Views";
		private VirtualViewsControl _views;

		/// <summary>
		/// Initializes a new instance of the <see cref="ThumbnailPanel" /> class.
		/// </summary>
		public ThumbnailPanel()
		{
			DefaultStyleKey = typeof(ThumbnailPanel);
		}

		/// <inheritdoc />
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_views = GetTemplateChild(Views) as VirtualViewsControl;
		}

		/// <summary>
		/// Null until OnApplyTemplate has run, or when the template has no VirtualViewsControl
		/// named Views.
		/// </summary>
		internal VirtualViewsControl ViewsInternal => _views;
	}
}
