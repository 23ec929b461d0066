using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using WFSize = System.Drawing.Size;


namespace GrapeCity.ActiveReports.Design.ArDesigner.Controls
{
	[ToolboxItem(false)]
	internal class DataSourceEditorControl : TreeView
	{
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hwnd, int msg, int wparam, TV_HITTESTINFO lparam);

		private object _selectedItem;
		private object _currentSelectedItem;
		private IWindowsFormsEditorService _edSvc;
		private ISite _site;
		private bool _expansionSignClicked;

		private bool _allowSelection;
		private System.Windows.Forms.ImageList _dataSourceImages;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataSourceEditorControl"/> class.
		/// </summary>
		public DataSourceEditorControl()
		{
			InitializeComponent();
			_expansionSignClicked = false;
			_allowSelection = false;
		}

		/// <summary>
		/// Start.
		/// </summary>
		/// <param name="context">ITypeDescriptorContext.</param>
		/// <param name="edSvc">IWindowsFormsEditorService.</param>
		/// <param name="site">ISite.</param>
		/// <param name="currentSelectedItem">Object.</param>
		public void Start(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc,
			ISite site, object currentSelectedItem)
		{
			_edSvc = edSvc;
			_currentSelectedItem = currentSelectedItem;
			_site = site;
			Fill();
			// The width fits the widest item at any depth, plus room for a vertical scroll bar on
			// top of the item widths.
			Width = GetMaxItemWidth(Nodes) + SystemInformation.VerticalScrollBarWidth * 2;
			Height = 180;
			// DropDownControl blocks until the editor service closes the drop-down. Fill and the
			// sizing must therefore come first.
			_edSvc.DropDownControl(this);
		}

		/// <summary>
		/// A child node's Bounds are only valid while it is visible, so each node is expanded to
		/// measure its children. The finally block collapses it again only if it was collapsed
		/// before, which restores the user's expansion state even when measuring throws.
		/// </summary>
		private int GetMaxItemWidth(TreeNodeCollection nodes)
		{
			var maxWidth = 0;
			foreach (TreeNode node in nodes)
			{
				var nodeBounds = node.Bounds;
				var rightBound = nodeBounds.Left + nodeBounds.Width;
				var nodeIsExpanded = node.IsExpanded;
				try
				{
					maxWidth = Math.Max(rightBound, maxWidth);
					node.Expand();
					maxWidth = Math.Max(maxWidth, GetMaxItemWidth(node.Nodes));
				}
				finally
				{
					if (!nodeIsExpanded)
						node.Collapse();
				}
			}

			return maxWidth;
		}

		/// <summary>
		/// Dispose(bool disposing) executes in two distinct scenarios.
		/// If disposing equals true, the method has been called directly
		/// or indirectly by a user's code. Managed and unmanaged resources
		/// can be disposed.
		/// If disposing equals false, the method has been called by the
		/// runtime from inside the finalizer and you should not reference
		/// other objects. Only unmanaged resources can be disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Dispose managed resources.
				if (components != null)
				{
					components.Dispose();
				}
			}

			// Call Dispose on your base class.
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			var resources = new System.Resources.ResourceManager(typeof(DataSourceEditorControl));
			this._dataSourceImages = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// _dataSourceImages
			// 
			this._dataSourceImages.ImageSize = new WFSize(16, 16);
			this._dataSourceImages.Images.Clear();
			this._dataSourceImages.Images.Add((System.Drawing.Image)GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.CmdActiveReportsDataSource);
			this._dataSourceImages.Images.Add((System.Drawing.Image)GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.CmdDataSetDataSource);
			this._dataSourceImages.Images.Add((System.Drawing.Image)GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.CmdDataViewDataSource);
			this._dataSourceImages.Images.Add(new System.Drawing.Bitmap(16, 16));
			this._dataSourceImages.TransparentColor = System.Drawing.Color.Lime;
			// 
			// dataSourcesTreeView
			// 
			this.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.ImageList = this._dataSourceImages;
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "dataSourcesTreeView";
			this.Size = new System.Drawing.Size(180, 180);
			this.TabIndex = 0;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Fill.
		/// </summary>
		public void Fill()
		{
			Nodes.Clear();
			TreeNode activeReportsNode = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.CalroRenamicsDataSources) { ImageIndex = 0, SelectedImageIndex = 0 };
			TreeNode selectedNode = null;

			TreeNode currentNode = new TreeNode { Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.OleDBDataSource, ImageIndex = 0, SelectedImageIndex = 0 };

			// If the current value already has this type, that same instance is kept so its
			// existing settings survive. Otherwise a fresh, unconfigured instance is offered.
			if ((_currentSelectedItem != null) && _currentSelectedItem is ActiveReports.Data.OleDBDataSource)
			{
				selectedNode = currentNode;
				currentNode.Tag = _currentSelectedItem;
			}
			else
				currentNode.Tag = new ActiveReports.Data.OleDBDataSource();
			activeReportsNode.Nodes.Add(currentNode);

			currentNode = new TreeNode { Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.OdbcDataSource, ImageIndex = 0, SelectedImageIndex = 0 };

			if ((_currentSelectedItem != null) && _currentSelectedItem is ActiveReports.Data.OdbcDataSource)
			{
				selectedNode = currentNode;
				currentNode.Tag = _currentSelectedItem;
			}
			else
				currentNode.Tag = new ActiveReports.Data.OdbcDataSource();
			activeReportsNode.Nodes.Add(currentNode);

			currentNode = new TreeNode { Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.SqlDBDataSource, ImageIndex = 0, SelectedImageIndex = 0 };

			if ((_currentSelectedItem != null) && _currentSelectedItem is ActiveReports.Data.SqlDBDataSource)
			{
				selectedNode = currentNode;
				currentNode.Tag = _currentSelectedItem;
			}
			else
				currentNode.Tag = new ActiveReports.Data.SqlDBDataSource();
			activeReportsNode.Nodes.Add(currentNode);

			currentNode = new TreeNode { Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.XMLDataSource, ImageIndex = 0, SelectedImageIndex = 0 };

			if ((_currentSelectedItem != null) && _currentSelectedItem is ActiveReports.Data.XMLDataSource)
			{
				selectedNode = currentNode;
				currentNode.Tag = _currentSelectedItem;
			}
			else
				currentNode.Tag = new ActiveReports.Data.XMLDataSource();
			activeReportsNode.Nodes.Add(currentNode);

			currentNode = new TreeNode { Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.CsvDataSource, ImageIndex = 0, SelectedImageIndex = 0 };

			if ((_currentSelectedItem != null) && _currentSelectedItem is ActiveReports.Data.CsvDataSource)
			{
				selectedNode = currentNode;
				currentNode.Tag = _currentSelectedItem;
			}
			else
				currentNode.Tag = new ActiveReports.Data.CsvDataSource();
			activeReportsNode.Nodes.Add(currentNode);

			currentNode = new TreeNode { Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.JsonDataSource, ImageIndex = 0, SelectedImageIndex = 0 };

			if ((_currentSelectedItem != null) && _currentSelectedItem is ActiveReports.Data.JsonDataSource)
			{
				selectedNode = currentNode;
				currentNode.Tag = _currentSelectedItem;
			}
			else
				currentNode.Tag = new ActiveReports.Data.JsonDataSource();
			activeReportsNode.Nodes.Add(currentNode);

			Nodes.Add(activeReportsNode);

			TreeNode dataSetsNode = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataSets) { ImageIndex = 1, SelectedImageIndex = 1 };
			TreeNode dataViewsNode = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.DataViews) { ImageIndex = 2, SelectedImageIndex = 2 };
			// Only sited components on the design surface are listed. The surface is read through
			// the IDesignerHost service of the site given to Start.
			foreach (IComponent component in ((_site.GetService(typeof(IDesignerHost)) as IDesignerHost).Container.Components))
			{
				if (component.Site != null)
				{
					if (component is System.Data.DataSet dset)
					{
						currentNode = new TreeNode { Text = dset.Site.Name, ImageIndex = 1, SelectedImageIndex = 1 };

						if ((_currentSelectedItem != null) && _currentSelectedItem is System.Data.DataSet)
						{
							// Data sets are matched to the current value by site name, so the node
							// keeps the current instance rather than the component found on the
							// surface.
							if ((_currentSelectedItem as System.Data.DataSet).Site?.Name == dset.Site.Name)
							{
								selectedNode = currentNode;
								currentNode.Tag = _currentSelectedItem;
							}
							else
								currentNode.Tag = dset;
						}
						else
							currentNode.Tag = dset;
						dataSetsNode.Nodes.Add(currentNode);
					}
					else if (component is System.Data.DataView dview)
					{
						currentNode = new TreeNode { Text = dview.Site.Name, ImageIndex = 2, SelectedImageIndex = 2 };
						if ((_currentSelectedItem != null) && _currentSelectedItem is System.Data.DataView)
						{
							// Data views are matched by site name in the same way.
							if ((_currentSelectedItem as System.Data.DataView).Site.Name == dview.Site.Name)
							{
								selectedNode = currentNode;
								currentNode.Tag = _currentSelectedItem;
							}
							else
								currentNode.Tag = dview;
						}
						else
							currentNode.Tag = dview;
						dataViewsNode.Nodes.Add(currentNode);
					}
				}
			}
			// Empty groups are left out so the user sees no header with nothing to choose under
			// it.
			if (dataSetsNode.Nodes.Count > 0)
				Nodes.Add(dataSetsNode);
			if (dataViewsNode.Nodes.Count > 0)
				Nodes.Add(dataViewsNode);

			// The "no data source" entry uses an empty string rather than null as its Tag. That
			// way it counts as a real choice and closes the drop-down, which a null Tag would not.
			TreeNode emptyNode = new TreeNode(GrapeCity.ActiveReports.Design.Resources.CommonResources.NODATASOURCE) { ImageIndex = 3, SelectedImageIndex = 3, Tag = string.Empty };
			Nodes.Add(emptyNode);

			// Selection is enabled before the initial node is selected, so the tree shows the
			// current value as already picked when it opens.
			_allowSelection = true;
			if (selectedNode != null)
			{
				SelectedNode = selectedNode;
				SetSelectedItem(selectedNode);
			}
		}

		/// <summary>
		/// Gets the selected item.
		/// </summary>
		/// <value>The selected item.</value>
		public object SelectedItem
		{
			get { return _selectedItem; }
		}

		/// <summary>
		/// Determines whether the specified key is a regular input key or a special key that requires preprocessing.
		/// </summary>
		/// <param name="key">One of the <see cref="Keys"/> values.</param>
		/// <returns>
		/// true if the specified key is a regular input key; otherwise, false.
		/// </returns>
		protected override bool IsInputKey(Keys key)
		{
			// Return is claimed as an input key so it reaches OnKeyUp instead of being handled as
			// a dialog key by the host.
			if (key == Keys.Return)
				return true;
			return base.IsInputKey(key);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.KeyUp"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.KeyEventArgs"/> that contains the event data.</param>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			if (e.KeyData == Keys.Enter)
			{
				SetSelectedItem(SelectedNode);

				// The drop-down closes only when the focused node carries an item. Enter on a
				// group header leaves it open.
				if (_selectedItem != null)
				{
					_edSvc.CloseDropDown();
				}
			}
		}

		private void SetSelectedItem(TreeNode node)
		{
			// Group headers carry a null Tag, so selecting one gives no item and neither Enter nor
			// a click closes the drop-down.
			if (node == null || node.Tag == null)
			{
				_selectedItem = null;
				return;
			}

			_selectedItem = node.Tag;
		}

		private bool ExpansionSignClicked
		{
			get { return _expansionSignClicked; }
			set { _expansionSignClicked = value; }
		}

		protected override void OnAfterCollapse(TreeViewEventArgs e)
		{
			base.OnAfterCollapse(e);
			ExpansionSignClicked = false;
		}

		protected override void OnAfterExpand(TreeViewEventArgs e)
		{
			base.OnAfterExpand(e);
			ExpansionSignClicked = false;
		}

		protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
		{
			// The flag is set before the base call so it is already in place by the time the
			// left-button handler reads it.
			ExpansionSignClicked = true;
			base.OnBeforeCollapse(e);
		}

		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			ExpansionSignClicked = true;
			base.OnBeforeExpand(e);
		}

		/// <summary>
		/// Gets a <see cref="T:System.Windows.Forms.TreeNode"/> at the specified location.
		/// </summary>
		/// <param name="x">The horizontal location where the node is to be found. </param>
		/// <param name="y">The vertical location where the node is to be found. </param>
		/// <returns>
		/// A <see cref="T:System.Windows.Forms.TreeNode"/> at the specified point,
		/// in tree view control coordinates, or null if there is no node at that location.
		/// </returns>
		private TreeNode GetNodeAtXAndY(int x, int y)
		{
			// Hit-tests through the native tree so a click beside an item is told apart from a
			// click on it. GetNodeAt by itself matches the whole row.
			TV_HITTESTINFO info = new TV_HITTESTINFO
			{
				pt_x = x,
				pt_y = y
			};
			// 0x1111 is the Win32 TVM_HITTEST message. It fills info.flags with where the point
			// lies, and a zero result means no item is under the point.
			IntPtr num = SendMessage(Handle, 0x1111, 0, info);

			if (num == IntPtr.Zero)
			{
				return null;
			}
			// Only flags 2 (on the item icon) and 4 (on the item label) count as a hit. A click on
			// the indent, the button or the empty area to the right of an item returns null, so it
			// selects nothing.
			if (info.flags != 4 && info.flags != 2)
			{
				return null;
			}
			else
			{
				return GetNodeAt(x, y);
			}
		}

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				// 0x201 is the Win32 WM_LBUTTONDOWN message. The base handler runs first, so the
				// tree's own selection and expand handling is done before this code hit-tests the
				// point.
				case 0x201:
					base.WndProc(ref m);
					// Clicks are ignored until Fill has built the tree. Otherwise a click that
					// arrives before the tree is filled could set the selection or close the
					// drop-down.
					if (_allowSelection)
					{
						// The left-button lParam packs the click point: the low 16 bits are x,
						// read as a signed short, and the high 16 bits are y. For example, an
						// lParam of 0x00320014 gives x = 20 and y = 50.
						TreeNode hitNode = GetNodeAtXAndY(((short)((long)m.LParam)), (((int)((long)m.LParam)) >> 0x10));
						// A click on a node's plus or minus sign raises the Before/After expand
						// and collapse handlers, which set ExpansionSignClicked. In that case the
						// drop-down stays open and the current value is kept, so expanding a group
						// does not count as choosing it.
						if (hitNode != null && hitNode.Tag != null && !ExpansionSignClicked)
						{
							SetSelectedItem(hitNode);
							_edSvc.CloseDropDown();
						}
						// Reset after each click so a stale expand or collapse cannot stop the
						// next real pick from closing the drop-down.
						ExpansionSignClicked = false;
					}
					break;

				default:
					base.WndProc(ref m);
					break;
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		[ComVisible(false)]
		public class TV_HITTESTINFO
		{
			public int pt_x;
			public int pt_y;
			public int flags;
			public IntPtr hItem;

			public TV_HITTESTINFO()
			{
				this.flags = 0;
			}
		}

	}
}
