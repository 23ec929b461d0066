namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Represents table of contents panel control.
	/// </summary>
	[TemplatePart(Name = TreeView, Type = typeof(System.Windows.Controls.TreeView))]
	[DesignTimeVisible(false)]
	public class TocPanel : Control
	{
		private const string TreeView = "TreeView";

		/// <summary>
		/// Set only when the template contains a TreeView named TreeView.
		/// </summary>
		private System.Windows.Controls.TreeView _treeView;

		/// <summary>
		/// Initializes a new instance of the <see cref="TocPanel" /> class.
		/// </summary>
		public TocPanel()
		{
			DefaultStyleKey = typeof(TocPanel);
		}

		/// <inheritdoc />
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_treeView = GetTemplateChild(TreeView) as System.Windows.Controls.TreeView;
		}

		/// <summary>
		/// Throws if read before the template is applied or when the TreeView part is missing.
		/// </summary>
		internal object SelectedItem => _treeView.SelectedItem;
	}
}
