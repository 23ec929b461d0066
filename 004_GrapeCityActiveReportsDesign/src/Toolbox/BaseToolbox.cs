using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
	/// <summary>
	/// Base class for listbar-based toolboxes.
	/// </summary>
	public abstract partial class BaseToolbox : GroupListbar, IToolboxService, ISelectableToolbox
	{
		// The surface whose cursor follows the selected tool, and the host the Designer hands in.
		private Control _designSurface;

		internal IDesignerHost DesignerHost { get; set; }

		internal BaseToolbox()
		{
		}

		internal BaseToolbox(bool designMode)
			: base(designMode)
		{
		}

		internal BaseToolbox(Control designSurface)
		{
			_designSurface = designSurface;
		}

		internal Control DesignSurface
		{
			set
			{
				_designSurface = value;
			}
		}

		/// <summary>
		/// Adds a creator for a specified format to the toolbox.
		/// </summary>
		/// <param name="creator">An object that contains the creator method. The object reference cannot be </param>
		/// <param name="format">A string specifying the format. </param>
		/// <param name="host">The host from which to add the toolbox item; this automatically adds the toolbox item to the toolbox for the specified designer. If null, the toolbox item is made globally available to all toolbox users. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Adds a creator for a specified format to the toolbox.
		/// </summary>
		/// <param name="creator">An object that contains the creator method. The object reference cannot be </param>
		/// <param name="format">A string specifying the format. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddCreator(ToolboxItemCreatorCallback creator, string format)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Adds a <see cref="T:System.Drawing.Design.ToolboxItem"></see> from a <see cref="T:System.Drawing.Design.ToolboxItem"></see> when the referenced toolbox item, if any, is not visually displayed.
		/// </summary>
		/// <param name="toolboxItem">The toolbox item to add. </param>
		/// <param name="category">The category under which to display the toolbox item. May be null to indicate no category. </param>
		/// <param name="host">The host from which the request comes. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host)
		{
			var button = CreateButton(toolboxItem);


			// The image list is created lazily so the first added item has somewhere to store its
			// bitmap.
			if (SmallImages == null)
				SmallImages = new ImageList();
			// The bitmap's magenta pixels become transparent in the small image list, and the
			// returned index ties the button to its image.
			button.SmallImageId = SmallImages.Images.Add(toolboxItem.Bitmap, System.Drawing.Color.Magenta);

			AddToolboxGroup(button, category);
		}

		/// <summary>
		/// Adds a <see cref="System.Drawing.Design.ToolboxItem"/> from a <see cref="System.Drawing.Design.ToolboxItem"/> when the referenced toolbox item, if any, is not visually displayed.
		/// </summary>
		/// <param name="toolboxItem">The toolbox item to add.</param> 
		/// <param name="host">The host from which the request comes. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host)
		{
			// Items added without a category go to the "General" group, and this path never sets a
			// small image.
			AddToolboxGroup(CreateButton(toolboxItem), "General");
		}

		public virtual void AddToolboxItem(ToolboxItem toolboxItem, string category)
		{
			var button = CreateButton(toolboxItem);


			if (SmallImages == null)
				SmallImages = new ImageList();
			button.SmallImageId = SmallImages.Images.Add(toolboxItem.Bitmap, System.Drawing.Color.Magenta);

			AddToolboxGroup(button, category);
		}

		/// <summary>
		/// Adds a <see cref="System.Drawing.Design.ToolboxItem"/> to the toolbox.
		/// </summary>
		/// <param name="toolboxItem">The toolbox item to add.</param> 
		public void AddToolboxItem(ToolboxItem toolboxItem)
		{
			// Like the linked overload without a category, this adds to "General" without
			// registering a bitmap.
			AddToolboxGroup(CreateButton(toolboxItem), "General");
		}


		/// <summary>
		/// Creates the tool button of the given toolbox item; each toolbox kind gives its own button look.
		/// </summary>
		internal abstract Button CreateButton(ToolboxItem toolboxItem);

		private void AddToolboxGroup(Button button, string category)
		{
			var group = Groups.FirstOrDefault(c => c.Text == category);
			if (group == null)
			{
				// An unknown category creates its group on first use, so groups appear in the
				// order their first tool was added.
				group = new Group { Text = category, TextAlignment = System.Drawing.StringAlignment.Near };
				Groups.Add(group);
			}

			// A tool whose type name is already in the group is not added again, so adding the
			// same item twice leaves one button.
			if (group.Tools[button.ToolboxItem.TypeName] == null)
				group.Tools.Add(button);
		}

		/// <summary>
		/// Configures and displays a dialog box that contains the toolbox items in this toolbox.
		/// </summary>
		/// <param name="toolboxUser">The tool user that is displaying the dialog box. </param>
		public void ConfigureToolboxItems(IToolboxUser toolboxUser)
		{
			ConfigureToolboxItems(toolboxUser, a => true);
		}

		private void ConfigureToolboxItems(IToolboxUser toolboxUser, Func<Group, bool> condition)
		{
			// Null entries in Groups are skipped before the condition runs.
			foreach (var tool in Groups.Where(c => c != null && condition.Invoke(c)).SelectMany(c => c.Tools.Cast<Tool>()))
			{
				// Each tool is enabled only when the toolbox user supports its item, so
				// unsupported tools stay visible but greyed.
				tool.Enabled = toolboxUser.GetToolSupported(tool.ToolboxItem);
			}
		}

		/// <summary>
		/// Returns the toolbox item contained in the specified data object.
		/// </summary>
		/// <param name="serializedObject">An object implementing IDataObject that contains the toolbox item to retrieve. </param>
		/// <param name="host">The designer host processing this service request. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host)
		{
			if (serializedObject is DataObject)
			{
				// Only a concrete DataObject is read; any other IDataObject implementation yields
				// null.
				return (serializedObject as DataObject).GetData(typeof(ToolboxItem)) as ToolboxItem;
			}

			return null;
		}

		/// <summary>
		/// Returns the toolbox item contained in the specified data object.
		/// </summary>
		/// <param name="serializedObject">An object implementing IDataObject that contains the toolbox item to retrieve. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ToolboxItem DeserializeToolboxItem(object serializedObject)
		{
			if (serializedObject is DataObject)
			{
				return (serializedObject as DataObject).GetData(typeof(ToolboxItem)) as ToolboxItem;
			}

			return null;
		}

		/// <summary>
		/// Returns the currently selected toolbox item.
		/// </summary>
		/// <param name="host">The designer host processing this service request. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ToolboxItem GetSelectedToolboxItem(IDesignerHost host)
		{
			return GetSelectedToolboxItem();
		}

		public ToolboxItem GetSelectedToolboxItem()
		{
			var group = Selected;
			var tool = group?.SelectedTool;

			return tool?.ToolboxItem;
		}

		/// <summary>
		/// Retrieves the items for the specified toolbox tab.
		/// </summary>
		/// <param name="category">The name of the toolbox tab for which to retrieve toolbox items. Can be null. </param>
		/// <param name="host">The designer host processing this service request. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host)
		{
			return GetToolboxItems(category);
		}

		/// <summary>
		/// Retrieves the items for the specified toolbox tab.
		/// </summary>
		/// <param name="category">The name of the toolbox tab for which to retrieve toolbox items. Can be null. </param>
		public ToolboxItemCollection GetToolboxItems(string category)
		{
			// A null category matches only groups whose text is also null.
			return GetToolboxItems(a => a.Text == category);
		}

		/// <summary>
		/// Indicates if a toolbox item is selected.
		/// </summary>
		bool ISelectableToolbox.HasSelectedToolboxItem()
		{
			foreach (Group group in Groups)
			{
				// A pressed tool in any group counts, not only one in the selected group.
				var any = group.Tools.Cast<Tool>().Any(a => a.Pressed);
				if (any) return true;
			}
			return false;
		}

		private ToolboxItemCollection GetToolboxItems(Func<Group, bool> condition)
		{
			// Items come out in group order, then tool order within each group.
			return new ToolboxItemCollection(Groups.Where(c => c != null && condition.Invoke(c)).SelectMany(d => d.Tools.Cast<Tool>().Select(b => b.ToolboxItem)).ToArray());
		}

		/// <summary>
		/// Retrieves the available toolbox items for display in the toolbox, for display for the toolbox user corresponding to designerHost.
		/// </summary>
		/// <param name="host">The designer host requesting the toolbox items. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ToolboxItemCollection GetToolboxItems(IDesignerHost host)
		{
			return GetToolboxItems();
		}

		/// <summary>
		/// Retrieves the available toolbox items for display in the toolbox, for display.
		/// </summary>
		public ToolboxItemCollection GetToolboxItems()
		{
			return GetToolboxItems(a => true);
		}

		/// <summary>
		/// Indicates whether the serialized object contains any filter attribute matches of filterAttributes.
		/// </summary>
		/// <param name="serializedObject">An object implementing IDataObject that contains one or more ToolboxItem objects. This parameter cannot be null. </param>
		/// <param name="filterAttributes">A collection of attributes to match. Can be null to indicate no filtering. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsSupported(object serializedObject, ICollection filterAttributes)
		{
			return false;
		}

		/// <summary>
		/// Indicates whether the serialized object contains any filter attribute matches.
		/// </summary>
		/// <param name="serializedObject">An object implementing IDataObject that contains one or more ToolboxItem objects. This parameter cannot be null. </param>
		/// <param name="host">The designer host processing this service request. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsSupported(object serializedObject, IDesignerHost host)
		{
			return false;
		}

		/// <summary>
		/// Indicates whether the specified data contains a serialized toolbox item within an ITypeDescriptorContext.
		/// </summary>
		/// <param name="serializedObject"> An object implementing  that may contain a serialized toolbox item.</param>
		/// <param name="host">The designer host processing this service request. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsToolboxItem(object serializedObject, IDesignerHost host)
		{
			return IsToolboxItem(serializedObject);
		}

		/// <summary>
		/// Indicates whether the specified data contains a serialized toolbox item.
		/// </summary>
		/// <param name="serializedObject">An object implementing that may contain a serialized toolbox item. This parameter may be null, in which case the default implementation returns false. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsToolboxItem(object serializedObject)
		{
			var data = serializedObject as DataObject;
			// A null or non-DataObject input returns false rather than throwing.
			return data != null && data.GetDataPresent(typeof(ToolboxItem));
		}

		/// <summary>
		/// Removes a creator for a given format.
		/// </summary>
		/// <param name="host">The host from which to remove the format.</param> 
		/// <param name="format">The format to remove. </param> 
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveCreator(string format, IDesignerHost host)
		{
			throw new NotImplementedException("The method or operation is not implemented.");
		}

		/// <summary>
		/// Removes a creator for a given format.
		/// </summary>
		/// <param name="format">The format to remove. </param> 
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveCreator(string format)
		{
			throw new NotImplementedException("The method or operation is not implemented.");
		}

		/// <summary>
		/// Removes the specified ToolboxItem from the specified category.
		/// </summary>
		/// <param name="toolboxItem">The toolbox item to remove. </param>
		/// <param name="category">The category from which to remove the toolbox item. May be null to remove the toolbox item from all categories. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveToolboxItem(ToolboxItem toolboxItem, string category)
		{
			RemoveToolboxItem(toolboxItem, a => category == null || a.Text == category);
		}

		private void RemoveToolboxItem(ToolboxItem toolboxItem, Func<Group, bool> condition)
		{
			// Every group that meets the condition is searched, so with the match-all
			// condition the item is removed from all groups.
			foreach (var group in Groups.Where(condition).ToList())
			{
				// Matching is by display name against the tool text, not by type name, so two tools
				// with the same caption cannot be told apart here.
				var tool = group.Tools.Cast<Tool>().FirstOrDefault(c => toolboxItem.DisplayName.CompareTo(c.Text) == 0);
				if (tool != null)
					group.Tools.Remove(tool);
			}
		}

		/// <summary>
		/// Removes the specified ToolboxItem from all toolbox categories.
		/// </summary>
		/// <param name="toolboxItem">The toolbox item to remove. </param>
		public void RemoveToolboxItem(ToolboxItem toolboxItem)
		{
			RemoveToolboxItem(toolboxItem, a => true);
		}

		/// <summary>
		/// Clears selection IF the user used the selected toolboxitem.
		/// </summary>
		public void SelectedToolboxItemUsed()
		{
			var group = Selected;
			// Clearing the checked state drops the selection, so the next click on the surface
			// does not place another control.
			group?.ClearChecked();
		}

		/// <summary>
		/// Serializes the specified ToolboxItem.
		/// </summary>
		/// <param name="toolboxItem">The toolbox item to serialize. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object SerializeToolboxItem(ToolboxItem toolboxItem)
		{
			DataObject dataObject = null;

			// A null item produces a null result instead of an empty data object.
			if (toolboxItem != null)
				dataObject = new DataObject(toolboxItem);

			return dataObject;
		}

		/// <summary>
		/// Called to change the cursor to the selected toolbox's cursor when hovering over a component tray of a VS IDE.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool SetCursor()
		{
			// Without a design surface the cursor is left unchanged and false tells the caller
			// nothing was set.
			if (_designSurface == null)
				return false;

			// The cross cursor shows only while a tool is selected in the selected group;
			// otherwise the default cursor is restored.
			if (Selected == null)
				_designSurface.Cursor = Cursors.Default;
			else if (Selected.SelectedTool == null)
				_designSurface.Cursor = Cursors.Default;
			else
				_designSurface.Cursor = Cursors.Cross;
			return true;
		}

		/// <summary>
		/// Sets the selected item using a serialized toolbox item within an ITypeDescriptorContext.
		/// </summary>
		/// <param name="toolboxItem">The serialized toolbox within a context</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetSelectedToolboxItem(ToolboxItem toolboxItem)
		{
			// The display name is the fallback when there is no designer host or the item's type
			// cannot be resolved through it.
			string toolType = toolboxItem.DisplayName;
			if (this.DesignerHost != null)
			{
				Type type = toolboxItem.GetType(this.DesignerHost);
				if (type != null)
				{
					toolType = DesignerUtilities.GetDisplayNameForType(type);
				}
			}

			// The selected group is searched first so a tool that appears in several groups
			// resolves to the one already showing.
			if (Selected != null)
			{
				foreach (Tool t in Selected.Tools)
				{
					if (t.Text == toolType)
					{
						Selected.SelectedTool = t;
						return;
					}
				}
			}

			foreach (Group g in Groups)
			{
				foreach (Tool t in g.Tools)
				{
					if (t.Text == toolType)
					{
						// A match found in another group selects that group and its tool.
						Selected = g;
						g.SelectedTool = t;
						return;
					}
				}
			}
		}

		[Browsable(false)]
		public System.Drawing.Design.CategoryNameCollection CategoryNames
		{
			get
			{
				// Category names follow the order of Groups.
				string[] categories = new string[Groups.Count];
				int i = 0;

				foreach (Group g in Groups)
				{
					categories[i] = g.Text;
					i++;
				}

				return new System.Drawing.Design.CategoryNameCollection(categories);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string SelectedCategory
		{
			get
			{
				if (Selected == null)
					return string.Empty;
				return Selected.Text;
			}
			set
			{
				// An unknown category name leaves the current selection unchanged.
				foreach (Group g in Groups)
				{
					if (g.Text == value)
					{
						Selected = g;
						return;
					}
				}
			}
		}

		public void EnableCategory(string category, bool enable)
		{
			var cat = Groups.FirstOrDefault(a => a.Text == category);

			if (cat == null)
				return;

			// The group and each of its tools are switched together so no tool stays enabled
			// inside a disabled group.
			cat.Enabled = enable;

			foreach (var btn in cat.Tools)
				((Tool)btn).Enabled = enable;


		}

		public void ChangeVisibilityCategory(string category, bool enableVisibility)
		{
			var cat = Groups.FirstOrDefault(a => a.Text == category);

			if (cat == null)
				return;

			// Visibility is applied to the group and every tool in it alike.
			cat.Visible = enableVisibility;

			foreach (var btn in cat.Tools)
				((Tool)btn).Visible = enableVisibility;

		}

		public void EnsureCategories()
		{
			EnsureCategory(a => true);
		}

		private void EnsureCategory(Func<Group, bool> condition)
		{
			// A group is enabled only while at least one of its tools is enabled, so a group with
			// no tools ends up disabled.
			foreach (Group c in Groups.Where(b => b != null && condition.Invoke(b)))
				c.Enabled = c.Tools.Cast<Tool>().Any(d => d.Enabled);
		}

		[Category("Groups")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public IList<Group> Groups => ToolGroups;

		[Obsolete("Replaced with Groups property")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public System.Collections.ObjectModel.ReadOnlyCollection<Group> GetGroups()
		{
			return new System.Collections.ObjectModel.ReadOnlyCollection<Group>(Groups);
		}

		/// <summary>
		/// Raises  the DoubleClick event.
		/// </summary>
		/// <param name="e">A MouseArgs that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			// Only a left double-click picks a tool; other buttons fall through to the base
			// handling.
			if (e.Button != MouseButtons.Left)
				base.OnMouseDoubleClick(e);
			else if (this.DesignerHost != null)
			{
				ToolboxItem toolboxItem = null;

				object item = this.HitTest(e.X, e.Y);
				if (item != null && item is Tool)
				{
					Tool tool = (Tool)item;
					// A double-click on a disabled tool is ignored without reaching the base
					// handler.
					if (!tool.Enabled)
						return;
					toolboxItem = tool.ToolboxItem;
				}
				// The root component's designer receives the picked tool, and nothing happens when
				// it is not a toolbox user or no tool was hit.
				IToolboxUser user = this.DesignerHost.GetDesigner(this.DesignerHost.RootComponent) as IToolboxUser;
				if (user != null && toolboxItem != null)
					user.ToolPicked(toolboxItem);
			}
		}

		/// <summary>
		/// Raises the OnToolClicked event.
		/// </summary>
		/// <param name="e">A ToolClickEventArgs that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnToolClicked(ToolClickEventArgs e)
		{
			// The base handler runs first, so the button's Checked state is already updated when
			// read below.
			base.OnToolClicked(e);
			if (this.DesignerHost != null)
			{
				if (!e.Tool.Enabled)
					return;
				if (e.Tool != null)
				{
					ToolboxItem toolboxItem = e.Tool.ToolboxItem;
				}

				if (Selected != null)
					Selected.SelectedTool = ((Button)e.Tool).Checked ? e.Tool : null;

			}
		}

		private bool ShouldSerializeItems()
		{
			return false;
		}

		public void Reorder(Design.Designer designer)
		{
			var host = designer.DesignerHost;
			if (host == null)
				return;

			// Tools are re-enabled against the root designer of the given designer's host; a
			// designer without a host is left alone.
			var toolboxUser = host.GetDesigner(host.RootComponent) as IToolboxUser;
			if (toolboxUser != null)
			{
				ConfigureToolboxItems(toolboxUser);
			}
		}
	}
}
