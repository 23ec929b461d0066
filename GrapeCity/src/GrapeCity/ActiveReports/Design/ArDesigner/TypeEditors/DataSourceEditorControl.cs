/*
 * Provides a drop-down property editor for a section report's data source.
 * DataSourceUIEditor.EditValue creates a DataSourceEditorControl, and that control's Start fills a
 * tree, sizes it and shows it through the editor service. The tree lists the built-in data source
 * kinds, the DataSet and DataView components of the designer host, and a none entry. A left click
 * on a node's label or icon, or Enter, copies that node's Tag into SelectedItem and closes the
 * drop-down. EditValue then reads SelectedItem: built-in kinds go on to a modal DatasourceDialog,
 * the none entry clears the value, and any other change also clears the report's DataMember.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	[ToolboxItem(false)]
	internal class DataSourceEditorControl : TreeView
	{
		#region MARGINATION TRICKS
		/// <summary>
		/// Used only by GetNodeAtXAndY to run the tree's hit test: the point goes in through the
		/// structure, and the code reads flags from the same object after the call.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr a, int b, int c, TV_HITTESTINFO d);
		/// <summary>
		/// The field order matches the layout the hit-test message expects: the point's x and y,
		/// then the result flags and the item handle.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), ComVisible(false)]
		public class TV_HITTESTINFO
		{
			public int pt_x;
			public int pt_y;
			public int flags;
			public IntPtr hItem;
			public TV_HITTESTINFO()
			{
				flags = 0;
			}
		}
		#endregion

		#region PRIVATE FIELDS
		/// <summary>
		/// Holds the Tag of the node last chosen or preselected by Fill, or null after Enter on a
		/// group node without a Tag. DataSourceUIEditor reads it after the drop-down closes.
		/// </summary>
		private object _selectedItem = null;
		/// <summary>
		/// Holds the value passed to Start. Fill compares every node against it, so the matching
		/// node reuses this object as its Tag and is preselected.
		/// </summary>
		private object _currentSelectedItem = null;
		private IWindowsFormsEditorService _edSvc;
		private IContainer components = null;
		private ImageList _dataSourceImages;
		private ISite _site;
		/// <summary>
		/// Set by the before-expand and before-collapse overrides, and cleared after the change and
		/// after each handled click. While it is true, a click does not select.
		/// </summary>
		private bool _expansionSignClicked;
		/// <summary>
		/// Stays false until Fill has built the tree, and WndProc ignores clicks for selection
		/// before then.
		/// </summary>
		private bool _allowSelection;
		#endregion	//	PRIVATE FIELDS

		#region CONSTRUCTORS & SYNTHESIZED VIRTUAL FUNCTIONS & SYNTHESIZED FRIEND SUBROUTINES
		/// <summary>
		/// Initializes a new instance of the <see cref="DataSourceEditorControl" /> class.
		/// </summary>
		public DataSourceEditorControl()
		{
			InitializeComponent();
			_expansionSignClicked = false;
			_allowSelection = false;
		}

		/// <summary>
		/// Starts the specified context.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="edSvc">The ed SVC.</param>
		/// <param name="site">The site.</param>
		/// <param name="selectedItem">The selected item.</param>
		public void Start(ITypeDescriptorContext context, IWindowsFormsEditorService edSvc, ISite site, object selectedItem)
		{
			_edSvc = edSvc;
			_currentSelectedItem = selectedItem;

			// Drop down the TreeView's Windows Forms Editor
			_site = site;
			// Fill must run before the width is measured, because GetMaxItemWidth reads the bounds
			// of the nodes it creates.
			Fill();
			// The width is the rightmost node edge found on any level plus two scroll bar widths;
			// for example, a widest edge of 150 with a 17-pixel scroll bar gives 184.
			Width = GetMaxItemWidth(Nodes) + SystemInformation.VerticalScrollBarWidth * 2;
			Height = 180;
			// DropDownControl returns only once the drop-down is closed, which is why EditValue
			// can read SelectedItem right after Start returns.
			_edSvc.DropDownControl(this);
		}

		/// <summary>
		/// Gets the width of the max item.
		/// </summary>
		/// <param name="nodeCollection">The node collection.</param>
		/// <returns></returns>
		private int GetMaxItemWidth(TreeNodeCollection nodeCollection)
		{
			// Walks the tree depth first, taking each node's right edge. Child bounds are only
			// measurable while the parent is expanded, so each node is expanded while its children
			// are measured, and the finally block collapses it again if it was collapsed before.
			int result = 0;
			foreach (TreeNode node in nodeCollection)
			{
				Rectangle bounds = node.Bounds;
				int bw = bounds.Left + bounds.Width;
				bool isExpanded = node.IsExpanded;
				try
				{
					result = Math.Max(bw, result);
					node.Expand();
					result = Math.Max(result, GetMaxItemWidth(node.Nodes));
				}
				finally
				{
					if (!isExpanded)
					{
						node.Collapse();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control"/> and its child controls and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Fill uses these image indices: 0 for the built-in kinds and their group, 1 for DataSets,
		/// 2 for DataViews, and 3 for the blank bitmap shown on the none entry.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ResourceManager resources = new ResourceManager(typeof(DataSourceEditorControl));
			_dataSourceImages = new ImageList(components);
			this.SuspendLayout();
			// 
			// dataSourceImages
			// 
			_dataSourceImages.ImageSize = new Size(16, 16);
			_dataSourceImages.Images.Clear();
			_dataSourceImages.Images.Add(GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.CmdActiveReportsDataSource);
			_dataSourceImages.Images.Add(GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.CmdDataSetDataSource);
			_dataSourceImages.Images.Add(GrapeCity.ActiveReports.Design.Resources.DataSourceDialogResources.CmdDataViewDataSource);
			_dataSourceImages.Images.Add(new Bitmap(16, 16));
			_dataSourceImages.TransparentColor = System.Drawing.Color.Lime;
			// 
			// dataSourcesTreeView
			// 
			this.BorderStyle = BorderStyle.None;
			this.ImageList = _dataSourceImages;
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "dataSourcesTreeView";
			this.Size = new System.Drawing.Size(180, 180);
			this.TabIndex = 0;
			this.ResumeLayout(false);
		}
		#endregion

		#region PUBLIC SUBROUTINES, FUNCTIONS & PROPERTIES
		public void Fill()
		{
			// The whole tree is rebuilt on each call. Group nodes get no Tag, so they can never
			// close the drop-down; every leaf gets a Tag.
			Nodes.Clear();
			TreeNode node = new TreeNode(CommonResources.CalroRenamicsDataSources) { ImageIndex = 0, SelectedImageIndex = 0 };
			TreeNode toSelect = null;

			TreeNode item = new TreeNode()
			{
				Text = CommonResources.OleDBDataSource,
				ImageIndex = 0,
				SelectedImageIndex = 0
			};
			// If the current value is of this kind, it becomes the Tag so the edited object keeps
			// its settings; otherwise a new default instance is offered. The same pattern repeats
			// for each of the six kinds.
			if (_currentSelectedItem != null && (_currentSelectedItem is OleDBDataSource))
			{
				toSelect = item;
				item.Tag = _currentSelectedItem;
			}
			else
			{
				item.Tag = new OleDBDataSource();
			}
			node.Nodes.Add(item);

			item = new TreeNode()
			{
				Text = CommonResources.OdbcDataSource,
				ImageIndex = 0,
				SelectedImageIndex = 0
			};
			if (_currentSelectedItem != null && (_currentSelectedItem is OdbcDataSource))
			{
				toSelect = item;
				item.Tag = _currentSelectedItem;
			}
			else
			{
				item.Tag = new OdbcDataSource();
			}
			node.Nodes.Add(item);
			
			item = new TreeNode()
			{
				Text = CommonResources.SqlDBDataSource,
				ImageIndex = 0,
				SelectedImageIndex = 0
			};
			if (_currentSelectedItem != null && (_currentSelectedItem is SqlDBDataSource))
			{
				toSelect = item;
				item.Tag = _currentSelectedItem;
			}
			else
			{
				item.Tag = new SqlDBDataSource();
			}
			node.Nodes.Add(item);

			item = new TreeNode()
			{
				Text = CommonResources.XMLDataSource,
				ImageIndex = 0,
				SelectedImageIndex = 0
			};
			if (_currentSelectedItem != null && (_currentSelectedItem is XMLDataSource))
			{
				toSelect = item;
				item.Tag = _currentSelectedItem;
			}
			else
			{
				item.Tag = new XMLDataSource();
			}
			node.Nodes.Add(item);


			item = new TreeNode()
			{
				Text = CommonResources.CsvDataSource,
				ImageIndex = 0,
				SelectedImageIndex = 0
			};
			if (_currentSelectedItem != null && (_currentSelectedItem is CsvDataSource))
			{
				toSelect = item;
				item.Tag = _currentSelectedItem;
			}
			else
			{
				item.Tag = new CsvDataSource();
			}
			node.Nodes.Add(item);


			item = new TreeNode()
			{
				Text = CommonResources.JsonDataSource,
				ImageIndex = 0,
				SelectedImageIndex = 0
			};
			if (_currentSelectedItem != null && (_currentSelectedItem is JsonDataSource))
			{
				toSelect = item;
				item.Tag = _currentSelectedItem;
			}
			else
			{
				item.Tag = new JsonDataSource();
			}
			node.Nodes.Add(item);

			Nodes.Add(node);
			TreeNode datasetsCollection = new TreeNode(CommonResources.DataSets) { ImageIndex = 1, SelectedImageIndex = 1 };
			TreeNode dataviewsCollection = new TreeNode(CommonResources.DataViews) { ImageIndex = 2, SelectedImageIndex = 2 };

			// Only sited components of the designer host are listed, because their site names
			// become the node text and are used to match the current value.
			foreach (IComponent component in (_site.GetService(typeof(IDesignerHost)) as IDesignerHost).Container.Components)
			{
				if (component.Site != null)
				{
					if (component is System.Data.DataSet)
					{
						System.Data.DataSet ds = component as System.Data.DataSet;
						item = new TreeNode()
						{
							Text = ds.Site.Name,
							ImageIndex = 1,
							SelectedImageIndex = 1
						};
						if (_currentSelectedItem != null && ((_currentSelectedItem is System.Data.DataSet)))
						{
							// A DataSet matches the current value by site name, not by reference.
							// The matching node keeps the current object as its Tag and is
							// preselected.
							if ((_currentSelectedItem as System.Data.DataSet).Site?.Name == ds.Site.Name)
							{
								toSelect = item;
								item.Tag = _currentSelectedItem;
							}
							else
							{
								item.Tag = ds;
							}
						}
						else
						{
							item.Tag = ds;
						}
						datasetsCollection.Nodes.Add(item);
					}
					else if (component is System.Data.DataView)
					{
						System.Data.DataView dv = component as System.Data.DataView;
						item = new TreeNode()
						{
							Text = dv.Site.Name,
							ImageIndex = 2,
							SelectedImageIndex = 2
						};
						if (_currentSelectedItem != null && ((_currentSelectedItem is System.Data.DataView)))
						{
							if ((_currentSelectedItem as System.Data.DataView).Site.Name == dv.Site.Name)
							{
								toSelect = item;
								item.Tag = _currentSelectedItem;
							}
							else
							{
								item.Tag = dv;
							}
						}
						else
						{
							item.Tag = dv;
						}
						dataviewsCollection.Nodes.Add(item);
					}
				}
			}
			// Empty groups are left out, so the DataSets or DataViews node appears only when the
			// host has at least one such component.
			if (datasetsCollection.Nodes.Count > 0)
			{
				Nodes.Add(datasetsCollection);
			}
			if (dataviewsCollection.Nodes.Count > 0)
			{
				Nodes.Add(dataviewsCollection);
			}
			// The none entry's Tag is an empty string, which EditValue maps to a null data source
			// with DataMember cleared.
			TreeNode noneItem = new TreeNode(CommonResources.NODATASOURCE) { ImageIndex = 3, SelectedImageIndex = 3, Tag = string.Empty };
			Nodes.Add(noneItem);
			// Selection by click is enabled only now that all nodes exist.
			_allowSelection = true;
			if (toSelect != null)
			{
				// Presetting the selection means SelectedItem already holds the current value if
				// the drop-down closes without a new choice. On a new control with no match, it
				// stays null.
				SelectedNode = toSelect;
				SetSelectedItem(toSelect);
			}
		}

		/// <summary>
		/// Gets the selected item.
		/// </summary>
		/// <value>The selected item.</value>
		public object SelectedItem { get { return _selectedItem; } }
		#endregion	//	PUBLIC SUBROUTINES, FUNCTIONS & PROPERTIES

		#region PROTECTED SUBROUTINES, FUNCTIONS & PROPERTIES
		protected override bool IsInputKey(Keys keyData)
		{
			// Claiming Return as an input key keeps it from being handled as a dialog key, so
			// OnKeyUp receives it.
			if (keyData == Keys.Return)
				return true;
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			// Close the drop down on enter key
			if (e.KeyData == Keys.Return)
			{
				// Enter on a group node gives a null item, and the drop-down stays open.
				SetSelectedItem(SelectedNode);
				if (_selectedItem != null)
				{
					_edSvc.CloseDropDown();
				}
			}
		}

		private void SetSelectedItem(TreeNode node)
		{
			if (node == null || node.Tag == null)
			{
				_selectedItem = null;
			}
			else
			{
				_selectedItem = node.Tag;
			}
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
		/// <summary>
		/// Any expand or collapse, whether from the plus or minus sign or from code such as
		/// GetMaxItemWidth, sets the flag before the change and clears it afterwards.
		/// </summary>
		protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
		{
			ExpansionSignClicked = true;
			base.OnBeforeCollapse(e);
		}

		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			ExpansionSignClicked = true;
			base.OnBeforeExpand(e);
		}

		private TreeNode GetNodeAtXAndY(int xPos, int yPos)
		{
			// Returns the node under the point only when the hit test succeeds and reports flags 4
			// or 2; any other flag value gives null.
			TV_HITTESTINFO hInfo = new TV_HITTESTINFO();
			hInfo.pt_x = xPos;
			hInfo.pt_y = yPos;

			// A zero result means the hit test found no item under the point.
			if (SendMessage(Handle, 4369/*0x1111*/, 0, hInfo) == IntPtr.Zero)
				return null;

			if (hInfo.flags != 4 && hInfo.flags != 2)
				return null;

			return GetNodeAt(xPos, yPos);
		}

		protected override void WndProc(ref Message m)
		{
			//0x0201h -> WM_LBUTTONDOWN
			if (m.Msg == 0x0201)
			{
				// Only left-button-down is handled here. base.WndProc runs first so the tree
				// processes the click before the hit test.
				base.WndProc(ref m);
				if (_allowSelection)
				{
					// The low word of LParam is the signed x and the high word is y; for example,
					// LParam 0x00320014 gives x 20 and y 50.
					int xPos = (short)(int)m.LParam;
					int yPos = ((int)m.LParam) >> 16;
					TreeNode hitNode = GetNodeAtXAndY(xPos, yPos);
					// Group nodes, which have no Tag, and clicks flagged as expand or collapse are
					// ignored, and the drop-down stays open.
					if ((hitNode != null) && (hitNode.Tag != null) && (!ExpansionSignClicked))
					{
						SetSelectedItem(hitNode);
						_edSvc.CloseDropDown();
					}
					// Reset so the next click starts unflagged.
					ExpansionSignClicked = false;
				}
			}
			else
			{
				base.WndProc(ref m);
			}
		}
		#endregion
	}

	/// <summary>
	/// Internal use only.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DataSourceUIEditor : System.Drawing.Design.UITypeEditor
	{
		/// <summary>
		/// Holds the control from the most recent EditValue call; a new one is created on each
		/// call.
		/// </summary>
		private DataSourceEditorControl _dataSourceEditor;

		#region PUBLIC SUBROUTINES, FUNCTIONS & PROPERTIES
		/// <summary>
		/// 	<para>Edits the specified object's value using the editor style 
		///       indicated by the <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle" /> method.</para>
		/// </summary>
		/// <param name="context">
		///   <para>An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that can be used to gain additional context information.</para>
		/// </param>
		/// <param name="provider">
		///   <para>An <see cref="T:System.IServiceProvider" /> that this editor can use to obtain services.</para>
		/// </param>
		/// <param name="value">
		///   <para>The object to edit.</para>
		/// </param>
		/// <returns>
		/// 	<para>The new value of the object. If the value of the object has not changed, this should return the same object it was passed.</para>
		/// </returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The value is returned unchanged unless there is an editor service, the instance is a
			// sited SectionReport and, where the designer service exists, its ShowDataSourceIcon
			// is true.
			IWindowsFormsEditorService edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (edSvc == null)
				return value;

			SectionReport report = (context.Instance) as SectionReport;
			if (report == null)
				return value;

			IComponent comp = context.Instance as IComponent;
			if (comp == null || comp.Site == null)
				return value;

			IARDesignerService designerUtil = comp.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
			if (designerUtil != null)
			{
				if (!(designerUtil.ShowDataSourceIcon))
					return value;
			}

			_dataSourceEditor = new DataSourceEditorControl();
			// The descriptor is looked up before the drop-down so that DataMember can be cleared
			// through it after a change. It is null if the report exposes no such property, and
			// then DataMember is left alone.
			PropertyDescriptor dataMemberDescriptor = TypeDescriptor.GetProperties(report)["DataMember"];
			_dataSourceEditor.Start(context, edSvc, comp.Site, report.DataSource);
			object data = _dataSourceEditor.SelectedItem;
			// Built-in kinds, whether a new default or the current object, go through the modal
			// DatasourceDialog. OK clears DataMember and returns the dialog's result; cancel keeps
			// report.DataSource.
			if (data is OleDBDataSource ||
				data is OdbcDataSource ||
				data is SqlDBDataSource ||
				data is XMLDataSource ||
				data is CsvDataSource ||
				data is JsonDataSource)
			{
				IUIService srv = comp.Site.GetService(typeof(IUIService)) as IUIService;
				// Without a UI service the dialog cannot be shown, so the original value is kept.
				if (srv == null) return value;
				IARDesignerService imgService = comp.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
				var dsDialog = new DatasourceDialog(report, srv, imgService == null) { Text = CommonResources.REPORTDATASOURCETITLE,
					DataSource = data };
				if (srv.ShowDialog(dsDialog) == DialogResult.OK)
				{
					if (dataMemberDescriptor != null)
						dataMemberDescriptor.SetValue(report, null);

					return dsDialog.DataSource;
				}

				return report.DataSource;
			}

			// Only the none node carries an empty string.
			if (data is string && (string)data == string.Empty)
			{
				if (dataMemberDescriptor != null)
					dataMemberDescriptor.SetValue(report, null);
				return null;
			}

			// DataSet or DataView choices, or null, are returned as they are. DataMember is
			// cleared only when the reference differs from the report's current source.
			if (data != report.DataSource && dataMemberDescriptor != null)
				dataMemberDescriptor.SetValue(report, null);

			return data;
		}

		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// The DropDown style makes the property grid show an arrow button that calls
			// EditValue.
			return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
		}

		#endregion	//	PUBLIC SUBROUTINES, FUNCTIONS & PROPERTIES
	}
}
