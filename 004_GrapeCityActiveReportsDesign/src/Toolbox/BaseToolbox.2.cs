using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
	/// <summary>
	/// Basic implementation of System.Drawing.Design.IToolboxService and System.Drawing.Design.IToolboxUser
	/// </summary>
	public abstract partial class BaseToolbox : GroupListbar, IToolboxService
	{
		#region Constructors
		internal BaseToolbox()
		{ }

		internal BaseToolbox(bool serializable) : base(serializable)
		{ }

		internal BaseToolbox(global::System.Windows.Forms.Control designSurface)
        {
            _designSurface = designSurface;
        }
		#endregion

		#region Internal members
		/// <summary>
		/// Attaches IToolboxUser to this instance
		/// </summary>
		internal Control DesignSurface
		{
			set => _designSurface = value;
		}
		#endregion

		#region IToolboxService members
        public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host)
        {
			throw new Exception("The method or operation is not implemented.");
		}

        public void AddCreator(ToolboxItemCreatorCallback creator, string format)
        {
			throw new Exception("The method or operation is not implemented.");
		}

        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host)
        {
			Button button = CreateButton(toolboxItem);
			// The image list is created lazily so that buttons added before any images exist still
			// get a valid list to index into.
			if (this.SmallImages == null)
			{
				SmallImages = new ImageList();
			}
			// The bitmap is added with magenta as its transparent colour, and the returned index
			// ties the button to its image in the shared small image list.
			button.SmallImageId = SmallImages.Images.Add(toolboxItem.Bitmap, Color.Magenta);
			this.AddToolboxGroup(button, category);
		}

		/// <summary>
		/// Adds System.Drawing.Design.ToolboxItem instance into the category "General"
		/// </summary>
		/// <param name="toolboxItem">Instance of System.Drawing.Design.ToolboxItem</param>
		/// <param name="host">Designer host</param>
		public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host)
		{
			// This overload gives the button no small image, unlike the overload that takes a
			// category.
			AddToolboxGroup(CreateButton(toolboxItem), "General");
		}

		/// <summary>
		/// Adds System.Drawing.Design.ToolboxItem into the specified category
		/// </summary>
		/// <param name="toolboxItem">Instance of System.Drawing.Design.ToolboxItem</param>
		/// <param name="category">Category name</param>
		public virtual void AddToolboxItem(ToolboxItem toolboxItem, string category)
		{
			Button button = CreateButton(toolboxItem);
			if (this.SmallImages == null)
			{
				SmallImages = new ImageList();
			}
			button.SmallImageId = SmallImages.Images.Add(toolboxItem.Bitmap, Color.Magenta);
			this.AddToolboxGroup(button, category);
        }

		/// <summary>
		/// Adds System.Drawing.Design.ToolboxItem instance into the category "General"
		/// </summary>
		/// <param name="toolboxItem">Instance of System.Drawing.Design.ToolboxItem</param>
		public void AddToolboxItem(ToolboxItem toolboxItem)
		{
			AddToolboxGroup(CreateButton(toolboxItem), "General");
		}

		private void AddToolboxGroup(Button button, string category)
        {
			string category1 = category;
			// Categories are matched by exact, case-sensitive text; the first group with that text
			// receives the button.
			Group group = ToolGroups.FirstOrDefault(c => c.Text == category1);
			// An unknown category is created on demand and appended after the existing groups, so
			// category order follows the order of first use.
			if (group == null)
			{
				group = new Group { Text = category1, TextAlignment = StringAlignment.Near };
				ToolGroups.Add(group);
			}
			// A button is added only when no tool in the group is already found under the item's
			// type name, so adding the same item twice leaves one button.
			if (group.Tools[button.ToolboxItem.TypeName] == null)
			{
				group.Tools.Add(button);
			}
		}

		/// <summary>
		/// Sets the enabled state of each ToolboxItem.
		/// </summary>
		/// <param name="toolboxUser">The System.Drawing.Design.IToolboxUser to set the state with.</param>
		[SuppressMessage("Microsoft.Design", "CA1062:DisposeObjectsBeforeLosingScope")]
		public void ConfigureToolboxItems(IToolboxUser toolboxUser)
		{
			ConfigureToolboxItems(toolboxUser, a => true);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:DisposeObjectsBeforeLosingScope")]
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private void ConfigureToolboxItems(IToolboxUser toolboxUser, Func<Group, bool> condition)
        {
			var toolboxItems = new List<ToolboxItem>();
			// Null groups are skipped before the condition runs, so the condition never receives
			// null.
			var tools = ToolGroups
				.Where(c => c != null && condition(c))
				.SelectMany(e => e.Tools.Cast<Tool>());
			foreach (var tool in tools)
			{
				// Each tool's enabled state is replaced, not combined, with what the toolbox user
				// reports, so a tool disabled earlier becomes enabled again when the user supports
				// it.
				tool.Enabled = toolboxUser.GetToolSupported(tool.ToolboxItem);
			}
		}

		/// <summary>
		/// Returns a toolbox item instance that corresponds with the given serialized object.
		/// </summary>
		/// <param name="serializedObject">The object to retrieve a corresponding toolbox item from.</param>
		/// <param name="host">The designer host that owns the toolbox item instance.</param>
		/// <returns>
		/// A toolbox item instance that corresponds with the given serialized object, or null if no matching instance exists.
		/// </returns>
		public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host)
		{
			// Only a DataObject can be turned back into an item; anything else gives null, and so
			// does a DataObject without ToolboxItem data.
			if (serializedObject is DataObject)
				return (serializedObject as DataObject).GetData(typeof(ToolboxItem)) as ToolboxItem;

			return null;
		}

		/// <summary>
		/// Returns a toolbox item instance that corresponds with the given serialized object.
		/// </summary>
		/// <param name="serializedObject">The object to retrieve a corresponding toolbox item from.</param>
		/// <returns>
		/// A toolbox item instance that corresponds with the given serialized object, or null if no matching instance exists.
		/// </returns>
		public ToolboxItem DeserializeToolboxItem(object serializedObject)
		{
			if (serializedObject is DataObject)
				return (serializedObject as DataObject).GetData(typeof(ToolboxItem)) as ToolboxItem;

			return null;
		}

		/// <summary>
		/// Gets the System.Drawing.Design.ToolboxItem that corresponds with the item that is currently selected.
		/// </summary>
		/// <param name="host">The designer host that owns the selected toolbox item instance.</param>
		/// <returns>
		/// The System.Drawing.Design.ToolboxItem that corresponds with the toolbox item that is currently selected
		/// or null if no item is selected.
		/// </returns>
		public ToolboxItem GetSelectedToolboxItem(IDesignerHost host)
		{
			return GetSelectedToolboxItem();
		}

		/// <summary>
		/// Gets the System.Drawing.Design.ToolboxItem that corresponds with the item that is currently selected.
		/// </summary>
		/// <returns>
		/// The System.Drawing.Design.ToolboxItem that corresponds with the toolbox item that is currently selected
		/// or null if no item is selected.
		/// </returns>
		public ToolboxItem GetSelectedToolboxItem()
		{
			if (Selected == null)
			{
				return null;
			}
			Tool tool = Selected.SelectedTool;
			if (tool == null)
			{
				return null;
			}
			return tool.ToolboxItem;
		}

		/// <summary>
		/// Gets a collection of the toolbox items that are currently in the specified category.
		/// </summary>
		/// <param name="category">The category to retrieve the toolbox items from.</param>
		/// <param name="host">The designer host that owns the toolbox items in the collection.</param>
		/// <returns>
		/// A collection of System.Drawing.Design.ToolboxItem objects assigned to the specified category
		/// or null if the category does not exist or specify a valid category name.
		/// </returns>
		public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host)
		{
			return GetToolboxItems(category);
		}

		/// <summary>
		/// Gets a collection of the toolbox items that are currently in the specified category.
		/// </summary>
		/// <param name="category">The category to retrieve the toolbox items from.</param>
		/// <returns>
		/// A collection of System.Drawing.Design.ToolboxItem objects assigned to the specified category
		/// or null if the category does not exist or specify a valid category name.
		/// </returns>
		public ToolboxItemCollection GetToolboxItems(string category)
		{
			return GetToolboxItems(a => a.Text == category);
		}

		private ToolboxItemCollection GetToolboxItems(Func<Group, bool> condition)
		{
			// The result is a snapshot array; later changes to the groups do not show up in a
			// collection already returned. An unknown category gives an empty collection, not
			// null.
			return new ToolboxItemCollection(this.ToolGroups
				.Where(c => c != null && condition(c))
				.SelectMany(d => d.Tools.Cast<Tool>().Select(b => b.ToolboxItem))
				.ToArray());
		}

		/// <summary>
		/// Gets a collection of all the toolbox items that can be serialized with a designer host.
		/// </summary>
		/// <param name="host">The designer host that owns the toolbox item instance.</param>
		/// <returns>
		/// All the current categories of the toolbox service, or null if no categories are present.
		/// </returns>
		public ToolboxItemCollection GetToolboxItems(IDesignerHost host)
		{
			return GetToolboxItems();
		}

		/// <summary>
		/// Gets a collection of all the toolbox items that can be serialized with a designer host.
		/// </summary>
		/// <returns>
		/// All the current categories of the toolbox service, or null if no categories are present.
		/// </returns>
		public ToolboxItemCollection GetToolboxItems()
		{
			return GetToolboxItems(a => true);
		}

		public bool IsSupported(object serializedObject, ICollection filterAttributes)
		{
			return false;
		}

		public bool IsSupported(object serializedObject, IDesignerHost host)
		{
			return false;
		}

		public bool IsToolboxItem(object serializedObject, IDesignerHost host)
		{
			return IsToolboxItem(serializedObject);
		}

		public bool IsToolboxItem(object serializedObject)
		{
			// Only a DataObject that carries a ToolboxItem format counts as a toolbox item; any
			// other object gives false.
			return serializedObject is DataObject && (serializedObject as DataObject).GetDataPresent(typeof(ToolboxItem)) ;
		}

		public void RemoveCreator(string format, IDesignerHost host)
		{
			throw new NotImplementedException("The method or operation is not implemented.");
		}

		public void RemoveCreator(string format)
		{
			throw new NotImplementedException("The method or operation is not implemented.");
		}

		/// <summary>
		/// Removes a toolbox item from the specified category.
		/// </summary>
		/// <param name="toolboxItem">The toolbox item to remove from the specified category.</param>
		/// <param name="category">The category to remove the toolbox item from.</param>
		public void RemoveToolboxItem(ToolboxItem toolboxItem, string category)
		{
			RemoveToolboxItem(toolboxItem, a => a.Text == category);
		}

		private void RemoveToolboxItem(ToolboxItem toolboxItem, Func<Group, bool> condition)
        {
			Group group = ToolGroups.FirstOrDefault(condition);
			if (group == null)
			{
				return;
			}
			// Tools are matched by their visible text against the item's display name, not by type
			// name as when adding, and only the first match in the first matching group is
			// removed.
			Tool tool = group.Tools.Cast<Tool>().FirstOrDefault(c => toolboxItem.DisplayName.CompareTo(c.Text) == 0);
			if (tool != null)
			{
				group.Tools.Remove(tool);
			}
		}

		/// <summary>
		/// Removes a toolbox item from the toolbox items collection.
		/// </summary>
		/// <param name="toolboxItem">The toolbox item to remove from the overall collection.</param>
		public void RemoveToolboxItem(ToolboxItem toolboxItem)
		{
			// Every group is searched, one at a time.
			foreach (Group g in ToolGroups.ToList())
				RemoveToolboxItem(toolboxItem, a => a == g);
		}

		/// <summary>
		/// Indicates that the toolbox item that is currently selected was used. This typically results in the pointer getting set as the current selection.
		/// </summary>
		public void SelectedToolboxItemUsed()
		{
			// The selected group is read once into a local so the null check and the call use the
			// same group.
			var g = Selected;
			if (g != null)
				g.ClearChecked();
		}

		/// <summary>
		/// Returns a serialized object that corresponds to the given toolbox item.
		/// </summary>
		/// <param name="toolboxItem">The toolbox item to create a serialized object from.</param>
		/// <returns>A serialized object that represents the given toolbox item, or null if it cannot create the serialized object.</returns>
		public object SerializeToolboxItem(ToolboxItem toolboxItem)
		{
			DataObject result = null;
			if (toolboxItem != null)
			{
				// The DataObject made here is the form that IsToolboxItem and
				// DeserializeToolboxItem recognise.
				result = new DataObject(toolboxItem);
			}
			return result;
		}

		/// <summary>
		/// Returns true if the cursor was actually set.
		/// </summary>
		public bool SetCursor()
		{
			// With no design surface attached, nothing is set and false tells the caller to fall
			// back to its own cursor.
			if (_designSurface == null)
				return false;
			if (Selected == null)
			{
				_designSurface.Cursor = Cursors.Default;
			}
			else if (Selected.SelectedTool == null)
			{
				_designSurface.Cursor = Cursors.Default;
			}
			else
			{
				// A cross cursor is shown only while a tool is selected in the current group,
				// which signals that a click will place an item.
				_designSurface.Cursor = Cursors.Cross;
			}
			return true;
		}

		/// <summary>
		/// Sets the toolbox item that is currently selected in the toolbox UI.
		/// </summary>
		/// <param name="toolboxItem">The toolbox item to select.</param>
		public void SetSelectedToolboxItem(ToolboxItem toolboxItem)
        {
			//Compare by display name
			string displayName = toolboxItem.DisplayName;
			if (DesignerHost != null)
			{
				//Define display name from type name. We must not use Object's type since designer
				//could be loaded in a DesignerRegion from another AppDomain (VS)
				//which would be different from the type and the test (IsTypeVisible) will fail
				Type type = toolboxItem.GetType(DesignerHost);
				// When the host cannot resolve the type, the item's own display name is kept for
				// the comparison.
				if (type != null)
				{
					displayName = DesignerUtilities.GetDisplayNameForType(type);
				}
			}
			
			//First search the selected tab
			if (Selected != null)
			{
				// The current group is searched first so that a tool whose name appears in several
				// groups is picked where the user is already looking.
				foreach (Tool t in Selected.Tools)
				{
					if (t.Text == displayName)
					{
						Selected.SelectedTool = t;
						return;
					}
				}
			}

			//Next search all tabs
			foreach (Group g in Groups)
			{
				foreach (Tool t in g.Tools)
				{
					if (t.Text == displayName)
					{
						Selected = g;
						g.SelectedTool = t;
						return;
					}
				}
			}
		}

		#endregion
		#region IToolboxUser members

		/// <summary>
		/// Collection of category names in this toolbox
		/// </summary>
		[Browsable(false)]
		public CategoryNameCollection CategoryNames
		{
			get
			{
				// Names follow group order; an empty toolbox gives an empty collection.
				string[] catArray = new string[Groups.Count];
				int i = 0;
				foreach (Group g in Groups)
				{
					catArray[i] = g.Text;
					i++;
				}
				return new CategoryNameCollection(catArray);
			}
		}

		/// <summary>
		/// Name of selected category in this toolbox
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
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
				// An unknown category name leaves the selection unchanged.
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

		/// <summary>
		/// Enables or disables toolbox group
		/// </summary>
		/// <param name="category">Group name</param>
		/// <param name="enable">Flag to set</param>
		public void EnableCategory(string category, bool enable)
		{
			// An unknown category is ignored. The group and each of its tools are set together so
			// that they stay in step.
			Group g = ToolGroups.FirstOrDefault(a => a.Text == category);
			if (g == null)
				return;
			g.Enabled = enable;
			foreach (object o in g.Tools)
				((Tool)o).Enabled = enable;
		}

		/// <summary>
		/// Enables or disables toolbox group visibility
		/// </summary>
		/// <param name="category">Group name</param>
		/// <param name="enableVisibility">Flag to set</param>
		public void ChangeVisibilityCategory(string category, bool enableVisibility)
		{
			Group g = ToolGroups.FirstOrDefault(a => a.Text == category);
			if (g == null)
				return;
			// Hiding a group also hides each of its tools, so showing it again restores every
			// tool, including any hidden one by one before.
			g.Visible = enableVisibility;
			foreach (object o in g.Tools)
				((Tool)o).Visible = enableVisibility;
		}

		/// <summary>
		/// Checks and sets enabled state for toolbox groups that haveno enabled toolbox items.
		/// </summary>
		public void EnsureCategories()
		{
			EnsureCategory(c => true);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		private void EnsureCategory(Func<Group, bool> condition)
		{
			// A group stays enabled only while at least one of its tools is enabled; a group with
			// no tools is disabled.
			foreach (Group g in ToolGroups.Where(b => b != null && condition(b)))
				g.Enabled = g.Tools.Cast<Tool>().Any(d => d.Enabled);
		}

		/// <summary>
		/// Gets or sets item groups
		/// </summary>
		[Category("Groups"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public IList<Group> Groups => ToolGroups;

		/// <summary>
		/// Gets read-only collection of the item groups
		/// </summary>
		[Obsolete("Replaced with Groups property")]
		public ReadOnlyCollection<Group> GetGroups()
		{
			return new ReadOnlyCollection<Group>(Groups);
		}
		#endregion

		#region Toolbox actions

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			// Check to see if the left button is clicked, if it is let the base handle it
			if (e.Button != MouseButtons.Left)
			{
				base.OnMouseDoubleClick(e);
				return;
			}

			if (DesignerHost == null)
				return;
			ToolboxItem t = null;
			var o = HitTest(e.X, e.Y);
			// A double-click that hits no tool, such as on a group header, picks nothing.
			if (o != null && o is Tool)
			{
				var b = (Tool)o;
				if (!b.Enabled)
					return;	//disabled tool can not be activated
				t = b.ToolboxItem;
			}

			// The item goes straight to the root designer when that designer is an IToolboxUser;
			// otherwise the double-click has no effect.
			if (DesignerHost.GetDesigner(DesignerHost.RootComponent) is IToolboxUser tu && t != null)
				tu.ToolPicked(t);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:DisposeObjectsBeforeLosingScope")]
		protected override void OnToolClicked(ToolClickEventArgs e)
		{
			 // The base handler runs first so the button's checked state is already updated when
			 // it is read below.
			 base.OnToolClicked(e);
			if (DesignerHost == null)
				return;
			//handle for disabled tools
			if (!e.Tool.Enabled)
				return;	//disabled tool can not be activated
			var tb = e.Tool;
			ToolboxItem toolboxItem = null;
			if (tb != null)
				toolboxItem = tb.ToolboxItem;
			
			if (Selected != null)
			{
				// Clicking a checked button makes it the selected tool; clicking it again clears
				// the selection so the pointer comes back.
				Selected.SelectedTool = ((Button)e.Tool).Checked ? e.Tool : null;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		private bool ShouldSerializeItems()
		{
			// Always false, so the designer never writes the items into generated code.
			return false;
		}
		#endregion

		#region Updating Toolbox

		[SuppressMessage("Microsoft.Design", "CA1062:DisposeObjectsBeforeLosingScope")]
		public void Reorder(Designer designer)
		{
			var dh = designer.DesignerHost;
			if (dh == null)
				return;
			// Tool enabled states are refreshed only when the root designer is an IToolboxUser;
			// with no host, nothing changes.
			if (dh.GetDesigner(dh.RootComponent) is IToolboxUser tu)
				ConfigureToolboxItems(tu);
		}
		#endregion
	}
}
