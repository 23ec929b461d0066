/*
 * A WinForms user control that wraps a ReportsLibraryView docked to fill it, restyles that view's
 * tree and forwards designer, service, library and theming members to it. Focus and selection
 * events from the tree become calls to the FocusedNodeChanged callback, which gets true only while
 * a report or page node is selected. Node images come from the inner view's image properties and
 * from a bitmap resolver looked up through GlobalServices. InitializeComponent must run before the
 * constructor touches libraryInternal, since it creates that view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
	/// <summary>
	/// ReportsLibrary Control.
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FlatReportsLibrary : UserControl, IObservableColorableControl, IColorableControl, IIconicControl
	{
		private IContainer components;
		/// <summary>
		/// Every member except FocusedNodeChanged delegates to this view, and the constructor
		/// attaches handlers to its tree, so replacing it would leave those handlers on the old
		/// tree.
		/// </summary>
		ReportsLibraryView libraryInternal;
		/// <summary>
		/// Creates a new FlatReportsLibrary instance.
		/// </summary>
		public FlatReportsLibrary()
		{
			// Must come first because it constructs libraryInternal, which each following line
			// dereferences.
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			libraryInternal.treeViewMain.Font = DefaultFontFactory.ApplicationDefaultFont;
			// Icon size and row height are set to the same 24 pixels.
			libraryInternal.treeViewMain.ImageList.ImageSize = new Size(24, 24);
			libraryInternal.treeViewMain.ItemHeight = 24;
			libraryInternal.treeViewMain.ShowRootLines = false;
			// Losing focus always reports false, while gaining focus and every selection change
			// recompute the state in RaiseFocusNode.
			libraryInternal.treeViewMain.LostFocus += RaiseLostFocus;
			libraryInternal.treeViewMain.GotFocus += RaiseFocusNode;
			libraryInternal.treeViewMain.AfterSelect += RaiseFocusNode;
			libraryInternal.ReportsLibraryNodeImage = FlatExplorerImages.ReportsLibrary;
			libraryInternal.PageNodeImage = FlatExplorerImages.PageReport;
			// The resolver is looked up on each call, so images follow whatever service is
			// registered when a node needs one.
			libraryInternal.GetImageFunction = (type) => GetImageFromTypeResolver(type);
		}

		private void RaiseLostFocus(object sender, EventArgs e)
		{
			FocusedNodeChanged?.Invoke(false);
		}

		private void RaiseFocusNode(object sender, EventArgs e)
		{
			var selectedNode = libraryInternal.treeViewMain.SelectedNode;
			if (selectedNode is null)
			{
				FocusedNodeChanged?.Invoke(false);
				return;
			}
			// A tag that is null or not a LibraryNodeTag makes the cast yield null, so both type
			// tests fail and listeners get false.
			var nodeInfo = selectedNode.Tag as LibraryNodeTag;
			FocusedNodeChanged?.Invoke(nodeInfo is ReportNodeTag || nodeInfo is PageNodeTag);
		}

		/// <summary>
		/// The as-cast yields null when the service is missing or is not a
		/// FlatExplorerToolboxProvider, and the null-conditional call then returns null instead of
		/// throwing.
		/// </summary>
		private Image GetImageFromTypeResolver(string typeName) => ((IBitmapResolverService)(GlobalServices.Instance.GetService(typeof(IBitmapResolverService)) as FlatExplorerToolboxProvider))?.GetBitmapFromType(typeName);
		/// <summary>
		/// Gets or sets the <see cref="Designer"/> associated with this control.
		/// </summary>
		[ComVisible(false)]
		[Category("Designer")]
		public Designer ReportDesigner
		{
			get { return libraryInternal.ReportDesigner; }
			set { libraryInternal.ReportDesigner = value; }
		}
		internal IReportsLibraryService ReportsLibraryService
		{
			get { return libraryInternal.ReportsLibraryService; }
			set { libraryInternal.ReportsLibraryService = value; }
		}
		internal IServiceProvider ServiceProvider
		{
			get { return libraryInternal.ServiceProvider; }
			set { libraryInternal.ServiceProvider = value; }
		}
		/// <summary>
		/// Adds an item of certain type to the library.
		/// </summary>
		/// <param name="report"><see cref="PageReport"/> to be added to the library.</param>
		/// <param name="nodeName">Node caption.</param>
		public void Add(PageReport report, string nodeName)
		{
			libraryInternal.Add(report, nodeName);
		}

		/// <summary>
		/// Clears all elements from the library.
		/// </summary>
		public void Clear()
		{
			libraryInternal.Clear();
			// Clearing removes every node, so listeners are told explicitly that no report or page
			// node has focus.
			FocusedNodeChanged?.Invoke(false);
		}

		/// <summary>
		/// Hides the selected library item
		/// </summary>
		public void HideSelectedNode()
		{
			libraryInternal.HideSelectedNode();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged
		{
			// The explicit interface casts reach the inner view's implementations even when they
			// are explicit interface members.
			get => ((IObservableColorableControl)libraryInternal).ColorsChanged;
			set => ((IObservableColorableControl)libraryInternal).ColorsChanged = value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors
		{
			get => ((IColorableControl)libraryInternal).ReApplyColors;
			set => ((IColorableControl)libraryInternal).ReApplyColors = value;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls()
		{
			return ((IColorableControl)libraryInternal).GetChildControls();
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public IEnumerable<ColorableElement> GetElements()
		{
			return ((IColorableControl)libraryInternal).GetElements();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<Bitmap, Color, Bitmap> InvertIcon
		{
			get => ((IIconicControl)libraryInternal).InvertIcon;
			set => ((IIconicControl)libraryInternal).InvertIcon = value;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only managed disposal releases the container, and base.Dispose also disposes child
			// controls such as libraryInternal.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.libraryInternal = new GrapeCity.ActiveReports.Design.Win.Internal.ReportsLibraryView();
			this.libraryInternal.SuspendLayout();
			this.SuspendLayout();
			//
			// libraryInternal
			//
			this.libraryInternal.Location = new System.Drawing.Point(0, 0);
			this.libraryInternal.Dock = System.Windows.Forms.DockStyle.Fill;
			this.libraryInternal.Name = "libraryInternal";
			//
			// ReportsLibrary
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.Controls.Add(this.libraryInternal);
			this.Name = "ReportsLibrary";
			this.Size = new System.Drawing.Size(253, 211);
			this.libraryInternal.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
		/// <summary />
		public Action<bool> FocusedNodeChanged;
	}
}
