/*
 * Hosts the library's tree control as a single full-size child and restyles it with a flat look: a
 * 9-point Segoe UI font, 24-pixel icons and rows, and no root lines. It supplies flat node images
 * and a per-type image lookup taken from a globally registered toolbox provider. Focus and
 * selection events of the tree become one boolean notification, FocusedNodeChanged. Designer,
 * service, add, clear and hide calls, plus all theming members, are passed through to the inner
 * control, which holds the actual state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
	/// <summary>
	/// Represent <see cref="ReportsLibrary"/> control with modern flat design
	/// </summary>
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	public partial class FlatReportsLibrary : UserControl, IObservableColorableControl, IIconicControl
	{
		/// <summary>
		/// Event for notifying, if report library has focused node
		/// </summary>
		public Action<bool> FocusedNodeChanged;

		/// <summary>
		/// Construct new instance of <see cref="FlatReportsLibrary"/>
		/// </summary>
		public FlatReportsLibrary()
		{
			// The inner control and its tree only exist after InitializeComponent, so every line
			// below depends on it running first.
			InitializeComponent();
			libraryInternal.treeViewMain.Font = new Font("Segoe UI", 9, FontStyle.Regular, GraphicsUnit.Point, (0xCC));
			libraryInternal.treeViewMain.ImageList.ImageSize = new Size(24, 24);
			libraryInternal.treeViewMain.ItemHeight = 24;
			libraryInternal.treeViewMain.ShowRootLines = false;
			// Losing focus always reports false. Gaining focus and changing the selection both
			// re-check the selected node, so listeners are updated from either path.
			libraryInternal.treeViewMain.LostFocus += RaiseLostFocus;
			libraryInternal.treeViewMain.GotFocus += RaiseFocusNode;
			libraryInternal.treeViewMain.AfterSelect += RaiseFocusNode;

			libraryInternal.ReportsLibraryNodeImage = Design.Resources.FlatExplorerImages.ReportsLibrary;
			libraryInternal.PageNodeImage = Design.Resources.FlatExplorerImages.PageReport;

			// Item icons are looked up by type name through GetImageFromTypeResolver, which may
			// return null.
			libraryInternal.GetImageFunction = (typeName) => GetImageFromTypeResolver(typeName);
		}

		private void RaiseLostFocus(object sender, EventArgs e) => FocusedNodeChanged?.Invoke(false);

		/// <summary>
		/// Reports true only when the selected node's Tag is a ReportEntry or a DependentNode. No
		/// selection, a Tag of another type or a null Tag all report false, because the "as" cast
		/// yields null and neither "is" test matches.
		/// </summary>
		private void RaiseFocusNode(object sender, EventArgs e)
		{
			System.Windows.Forms.TreeNode node = libraryInternal.treeViewMain.SelectedNode;
			if (node == null)
			{
				FocusedNodeChanged?.Invoke(false);
				return;
			}
			LibraryNode libraryNode = node.Tag as LibraryNode;
			FocusedNodeChanged?.Invoke(libraryNode is ReportEntry || libraryNode is DependentNode);
		}

		/// <summary>
		/// Yields null when the provider service is not registered or is not a
		/// ReportItemToolboxProvider, because of the "as" cast and the null-conditional call.
		/// </summary>
		private Image GetImageFromTypeResolver(string typeName)
		{
			var resolver = GlobalServices.Instance.GetService(typeof(ReportItemToolboxProvider2)) as ReportItemToolboxProvider;
			return resolver?.GetBitmapFromType(typeName);
		}

		/// <summary>
		/// Gets or sets the designer associated with this report library object.
		/// </summary>
		[ComVisible(false), Category("Designer")]
		public Designer ReportDesigner
		{
			get => libraryInternal.ReportDesigner;
			set => libraryInternal.ReportDesigner = value;
		}

		/// <summary>
		/// Internal pass-throughs; the values are stored only on the inner control.
		/// </summary>
		internal IReportsLibraryService ReportsLibraryService
		{
			get => libraryInternal.ReportsLibraryService;
			set => libraryInternal.ReportsLibraryService = value;
		}

		internal IServiceProvider ServiceProvider
		{
			get => libraryInternal.ServiceProvider;
			set => libraryInternal.ServiceProvider = value;
		}

		/// <summary>
		/// Add new report to library.
		/// </summary>
		/// <param name="report">Report.</param>
		/// <param name="nodeName">Specifies the name of the node to add.</param>
		public void Add(PageReport report, string nodeName) => libraryInternal.Add(report, nodeName);

		/// <summary>
		/// Reset inner structure;
		/// </summary>
		public void Clear()
		{
			libraryInternal.Clear();
			// Listeners are told false right after clearing, so they do not go on treating a node
			// as focused.
			FocusedNodeChanged?.Invoke(false);
		}

		/// <summary>
		/// Set visibility for component node.
		/// </summary>
		public void HideSelectedNode() => libraryInternal.HideSelectedNode();

		/// <inheritdoc/>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
		public Action ColorsChanged
		{
			// This and the other theming members below all delegate to the inner control through
			// its interfaces, so colors, elements and icon inversion come from it.
			get => ((IObservableColorableControl)libraryInternal).ColorsChanged;
			set => ((IObservableColorableControl)libraryInternal).ColorsChanged = value;
		}

		/// <inheritdoc/>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
		public Action<IColorableControl> ReApplyColors
		{
			get => ((IColorableControl)libraryInternal).ReApplyColors;
			set => ((IColorableControl)libraryInternal).ReApplyColors = value;
		}

		/// <inheritdoc/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls() => ((IColorableControl)libraryInternal).GetChildControls();

		/// <inheritdoc/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<ColorableElement> GetElements() => ((IColorableControl)libraryInternal).GetElements();

		/// <inheritdoc/>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
		public Func<Bitmap, Color, Bitmap> InvertIcon
		{
			get => ((IIconicControl)libraryInternal).InvertIcon;
			set => ((IIconicControl)libraryInternal).InvertIcon = value;
		}
	}
}
