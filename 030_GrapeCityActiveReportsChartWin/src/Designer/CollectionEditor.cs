/*
 * A WinForms user control that shows an IList of arbitrary objects in a list box and lets the user
 * add, delete and reorder them from a four-button tool strip. Each object is wrapped in a
 * ListItem, which supplies its display text. Assigning ItemList rebuilds the list box. Adding asks
 * ItemAdd subscribers to create the object, while delete and reorder ask BeforeDelete or
 * BeforeReorder subscribers, which can veto through a ref flag. Edits go to the IList and the list
 * box together so both keep the same order, and each selection change recomputes button state and
 * raises SelectionChange.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	/// <summary>
	/// Control used to edit collections of components.
	/// </summary>
	internal sealed class CollectionEditor : UserControl
	{
		#region Controls Declaration
		private ListBoxEx listBoxItems;
		private System.Windows.Forms.ToolStrip toolStripCmds;
		private System.Windows.Forms.ToolStripButton toolStripAddButton;
		private System.Windows.Forms.ToolStripButton toolStripDeleteButton;
		private System.Windows.Forms.ToolStripButton toolStripOrderUpButton;
		private System.Windows.Forms.ToolStripButton toolStripOrderDownButton;
		#endregion
 
		// Fields and Events ---------------------------------------------------------
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// When true, the SelectedIndexChanged handler returns at once; UpdateItemName raises it
		/// around an item replacement.
		/// </summary>
		private bool				skipSelectionChange = false;
		/// <summary>
		/// The edited collection; may be null, which leaves the list box empty and makes add, swap
		/// and delete leave it alone.
		/// </summary>
		private System.Collections.IList itemsList = null;

		// Internal item wrapper for CollectionEditor
		private struct ListItem
		{
			/// <summary>
			/// Because ListItem is a struct, the list box's Contains and IndexOf compare wrappers
			/// field by field, so two wrappers of the same object count as equal.
			/// </summary>
			private object _value;

			public  object Value
			{
				get	{return _value;}
			}

			/// <summary>
			/// The list box shows entries through ToString, so this decides the text of each row.
			/// </summary>
			public override string ToString()
			{
				return GetDisplayText(this.Value);
			}

			public ListItem(object value)
			{
				_value = value;
			}

			// Internal method used to extract the display text from a list item
			private static string GetDisplayText(object item)
			{
				//Get the display type
				if (item == null) return string.Empty;

				object source = item;
				string returnValue = string.Empty;

				// try to get a Name property first
				PropertyDescriptor nameProp = TypeDescriptor.GetProperties(source)["Name"];
				// Order of choice: a non-empty Name property, then the type converter's string,
				// then the bare type name; an object whose Name is "Series1" shows as "Series1".
				if (nameProp != null)
				{
					returnValue = (string) nameProp.GetValue(source);
					if (returnValue != null && returnValue.Length > 0)
						return returnValue;
				}

				// In case of no Name property - fetch one from specified converter
				TypeConverter cvtr = TypeDescriptor.GetConverter(source);
				returnValue = cvtr.ConvertToString(source);

				// An empty converter result falls back to the runtime type name, so a non-null
				// item never shows as a blank row.
				if (returnValue == null || returnValue.Length == 0)
				{
					returnValue = source.GetType().Name;
				}

				return returnValue;
			}
		}
		#region Delegates
		/// <summary>
		/// The handler supplies the created object through the out parameter; leaving it null means
		/// nothing is added.
		/// </summary>
		internal delegate void ItemAddEvent(out object newItem);
		internal delegate void SelectionChangeEvent(object selectedItem);
		/// <summary>
		/// Receives a list-box index; a handler sets Cancel to true to forbid the action for that
		/// item.
		/// </summary>
		internal delegate void BeforeActionEvent(int index, ref bool Cancel);
		#endregion
		#region Buttons Index Enum
		/// <summary>
		/// Values match the order the buttons are added to toolStripCmds in InitializeComponent,
		/// which updateButtonsState relies on when indexing Items.
		/// </summary>
		private enum ButtonIndex
		{
			Add = 0,
			Delete,
			OrderUp,
			OrderDown
		}
		#endregion

		private ItemAddEvent				itemAdd = null;
		private SelectionChangeEvent		selectionChange = null;
		private BeforeActionEvent 		beforeReorder = null;
		private BeforeActionEvent 		beforeDelete = null;
		// Constructors -------------------------------------------------------------
		public CollectionEditor()
		{
			InitializeComponent();
			// Must follow InitializeComponent because the buttons must exist, and it overrides any
			// tooltip text applied from resources.
			LocalizeComponent();
		}

		private void LocalizeComponent()
		{
			this.toolStripAddButton.ToolTipText = ResourceStrings.controlCollectionEditorToolAddButtonTooltip;
			this.toolStripDeleteButton.ToolTipText = ResourceStrings.controlCollectionEditorToolDeleteButtonTooltip;
			this.toolStripOrderUpButton.ToolTipText = ResourceStrings.controlCollectionEditorToolOrderUpButtonTooltip; 
			this.toolStripOrderDownButton.ToolTipText = ResourceStrings.controlCollectionEditorToolOrderDownButtonTooltip; 
		}
		#region Cleanup
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();

				this.itemsList = null;
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollectionEditor));
            this.listBoxItems = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.ListBoxEx();
            this.toolStripCmds = new System.Windows.Forms.ToolStrip();
            this.toolStripAddButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripDeleteButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripOrderUpButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripOrderDownButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripCmds.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBoxItems
            // 
            this.listBoxItems.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.listBoxItems, "listBoxItems");
            this.listBoxItems.Name = "listBoxItems";
            this.listBoxItems.SelectedIndexChanged += new System.EventHandler(this.listBoxItems_SelectedIndexChanged);
            // 
            // toolStripCmds
            // 
            this.toolStripCmds.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripAddButton,
            this.toolStripDeleteButton,
            this.toolStripOrderUpButton,
            this.toolStripOrderDownButton});
            resources.ApplyResources(this.toolStripCmds, "toolStripCmds");
            this.toolStripCmds.Name = "toolStripCmds";
            this.toolStripCmds.TabStop = true;
            // 
            // toolStripAddButton
            // 
            resources.ApplyResources(this.toolStripAddButton, "toolStripAddButton");
            this.toolStripAddButton.Image = global::GrapeCity.ActiveReports.Chart.Win.Resources.Add;
            this.toolStripAddButton.Name = "toolStripAddButton";
            this.toolStripAddButton.Click += new System.EventHandler(this.toolStripAddButton_Click);
            // 
            // toolStripDeleteButton
            // 
            resources.ApplyResources(this.toolStripDeleteButton, "toolStripDeleteButton");
            this.toolStripDeleteButton.Image = global::GrapeCity.ActiveReports.Chart.Win.Resources.Remove;
            this.toolStripDeleteButton.Name = "toolStripDeleteButton";
            this.toolStripDeleteButton.Click += new System.EventHandler(this.toolStripDeleteButton_Click);
            // 
            // toolStripOrderUpButton
            // 
            this.toolStripOrderUpButton.DoubleClickEnabled = true;
            resources.ApplyResources(this.toolStripOrderUpButton, "toolStripOrderUpButton");
            this.toolStripOrderUpButton.Image = global::GrapeCity.ActiveReports.Chart.Win.Resources.MoveUp;
            this.toolStripOrderUpButton.Name = "toolStripOrderUpButton";
            this.toolStripOrderUpButton.Click += new System.EventHandler(this.toolStripOrderUpButton_Click);
            // 
            // toolStripOrderDownButton
            // 
            resources.ApplyResources(this.toolStripOrderDownButton, "toolStripOrderDownButton");
            this.toolStripOrderDownButton.Image = global::GrapeCity.ActiveReports.Chart.Win.Resources.MoveDown;
            this.toolStripOrderDownButton.Name = "toolStripOrderDownButton";
            this.toolStripOrderDownButton.Click += new System.EventHandler(this.toolStripOrderDownButton_Click);
            // 
            // CollectionEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.listBoxItems);
            this.Controls.Add(this.toolStripCmds);
            this.Name = "CollectionEditor";
            this.toolStripCmds.ResumeLayout(false);
            this.toolStripCmds.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region Private Methods ------------------------------------------------

		/// <summary>
		/// Swaps two list-box rows and the matching objects in itemsList, with any exception
		/// swallowed.
		/// </summary>
		private void swapItems(int index1,int index2)
		{
			try
			{
				ListItem item1 = (ListItem)this.listBoxItems.Items[index1];
				ListItem item2 = (ListItem)this.listBoxItems.Items[index2];

				#region Swap in itemsList
				// Returning here also leaves the list box unswapped, so with no list nothing
				// changes.
				if(this.itemsList == null)
					return;
				// Positions in itemsList are found by the wrapped objects, not by the list-box
				// indexes.
				int ind1 = this.itemsList.IndexOf(item1.Value);
				int ind2 = this.itemsList.IndexOf(item2.Value);

				if(ind1 >=0 && ind2 >= 0)
				{
					object temp = this.itemsList[ind1];
					this.itemsList[ind1] = this.itemsList[ind2];
					this.itemsList[ind2] = temp;
				}
				#endregion

				#region Swap in listBoxItems
				object obj = this.listBoxItems.Items[index1];
				this.listBoxItems.Items[index1] = this.listBoxItems.Items[index2];
				this.listBoxItems.Items[index2] = obj;
				#endregion
			}
			catch {}
		}

		// Sets buttons according to the current selection state
		private void updateButtonsState()
		{
			if (this.toolStripCmds == null)
				return;
			// With no list box the index is -1, so every button except Add is disabled.
			int selIndex = this.listBoxItems != null? this.listBoxItems.SelectedIndex : -1;

			this.toolStripCmds.Items[(int)ButtonIndex.Add].Enabled       = true;
			// Each CanDelete or CanReorder call runs the subscribers, so veto handlers run on
			// every selection change; with 3 items and selIndex 2, OrderDown is off because 2 < 2
			// fails, and OrderUp asks about indexes 2 and 1.
			this.toolStripCmds.Items[(int)ButtonIndex.Delete].Enabled    = (selIndex >= 0) && this.CanDelete(selIndex) ; 
			this.toolStripCmds.Items[(int)ButtonIndex.OrderUp].Enabled   = (selIndex>0) && this.CanReorder(selIndex) && this.CanReorder(selIndex - 1);
			this.toolStripCmds.Items[(int)ButtonIndex.OrderDown].Enabled = (selIndex >= 0) && (selIndex  < (this.listBoxItems.Items.Count-1)) && this.CanReorder(selIndex) && this.CanReorder(selIndex + 1);
		}

		// Sets buttons according to the current selection state, fetches selected object and fire the SelectionChange event if list box is not empty
		private void listBoxItems_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(skipSelectionChange)
				return;
			
			updateButtonsState();

			// A cleared selection raises no event here; Populate and the delete handler raise
			// SelectionChange(null) themselves.
			if (this.listBoxItems.SelectedItem != null)
			{
				ListItem li = (ListItem)this.listBoxItems.SelectedItem;
				this.OnSelectionChange(li.Value);
			}
		}
		#endregion

		#region Public Properties -------------------------------------------------
		// Returns and sets the list of objects being edited
		[Browsable(false)]
		public System.Collections.IList ItemList
		{
			get	{return itemsList;}

			set
			{	
				if (itemsList != value)
					itemsList = value;
	
				// Runs even when the same list is assigned again, so reassigning refreshes the
				// display.
				this.Populate();
			}
		}
		// Returns ToolStrip with collections editor buttons
		[Browsable(false)]
		public ToolStrip Toolbar
		{
			get {return this.toolStripCmds;}
		}

		// Returns and sets currently selected collection item
		[Browsable(false)]
		public object SelectedItem
		{
			get 
			{
				return (this.listBoxItems.SelectedItem == null)?
					null : ((ListItem)this.listBoxItems.SelectedItem).Value;
			}

			set 
			{
				// Lookup relies on struct equality of the wrapper; a null or absent value clears
				// the selection instead.
				object newItem =  new ListItem(value);
				
				if (value == null || !this.listBoxItems.Items.Contains(newItem))
				{
					this.listBoxItems.ClearSelected();
				}
				else
					this.listBoxItems.SelectedItem = newItem;
			}
		}

		#endregion

		#region Public Methods ----------------------------------------------------
		// populate listBox with elements from itemsList
		public void Populate()
		{
			// Rebuilds every row from itemsList in order.
			this.listBoxItems.Items.Clear();
			for(var i = 0; this.itemsList != null && i < this.itemsList.Count; i++)
				this.listBoxItems.Items.Add(new ListItem(this.itemsList[i]));
				
			// Setting SelectedIndex raises SelectedIndexChanged, whose handler updates buttons and
			// raises SelectionChange; an empty list raises nothing, so both are done by hand
			// below.
			if(this.listBoxItems.Items.Count > 0)
				this.listBoxItems.SelectedIndex = 0;		// This operation will update all either
			else
			{
				this.OnSelectionChange(null);
				this.updateButtonsState();
			}
		}

		// Add item to the listBox 
		public void AddItemToList(object newItem)
		{
			// A null item, such as when no ItemAdd subscriber exists, is ignored.
			if (newItem != null)
			{
				if (this.itemsList != null)
				{
					try
					{
						// The IList is changed first, so if Add throws, the list box stays
						// unchanged and only the message box appears.
						this.itemsList.Add(newItem);
						// Items.Add returns the new row's index, and selecting it raises
						// SelectionChange for the new object.
						this.listBoxItems.SelectedIndex = this.listBoxItems.Items.Add(new ListItem(newItem));
					}
					catch(Exception ex)
					{
						System.Windows.Forms.MessageBox.Show(String.Format(ResourceStrings.collectionEditorCannotAddItemText,
							ex.Message, ex.StackTrace, ex.ToString()), ResourceStrings.collectionEditorCannotAddItemCaption,
							MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					}
				}
			}
		}

		// Replace old item with its new version in the listBox (internal use)
		public void UpdateItemName(object item)
		{
			// Wrapping lets IndexOf find the row, and writing the wrapper back makes the list box
			// read its ToString again after a rename.
			item = new ListItem(item);
			int itemIndex = this.listBoxItems.Items.IndexOf(item);

			if(itemIndex >= 0)
			{
				// Guards against the row replacement being handled as a user selection change.
				this.skipSelectionChange = true;
				this.listBoxItems.Items[itemIndex] = item;
				this.skipSelectionChange = false;
			}
		}
		#endregion

		#region Public Properties ---------------------------------------------

		[Browsable(false)]
		public int ItemCount
		{
			get {return this.listBoxItems.Items.Count;}
		}

		[Browsable(false)]
		public Control ButtonAdd
		{
			// Returns the whole tool strip holding all four buttons, the same object as Toolbar.
			get {return this.toolStripCmds;}
		}

		#endregion
		#region Events
		/// <summary>
		/// Custom accessors combine subscribers into the private delegate fields that the
		/// invocators below call.
		/// </summary>
		public event ItemAddEvent ItemAdd
		{
			add{ itemAdd += value; }
			remove{ itemAdd -= value; }
		}

		public event SelectionChangeEvent SelectionChange
		{
			add{ selectionChange += value; }
			remove{ selectionChange -= value; }
		}
		public event BeforeActionEvent BeforeReorder
		{
			add{ beforeReorder += value; }
			remove{ beforeReorder -= value; }
		}
		public event BeforeActionEvent BeforeDelete
		{
			add{ beforeDelete += value; }
			remove{ beforeDelete -= value; }
		}

		#endregion
		#region Events Invocators

		// Fire the SelectionChange event
		private void OnSelectionChange(object selectedItem)
		{
			if(selectionChange != null)
			{
				selectionChange(selectedItem);
			}
		}

		// Remove 'deletedItem' from itemsList
		private void OnItemDelete(object deletedItem)
		{
			// Only the IList is changed; the caller removes the list-box row. IList.Remove drops
			// the first matching entry.
			if(this.itemsList != null)
			{
				if(this.itemsList.Contains(deletedItem)) 
					this.itemsList.Remove(deletedItem);
			}
		}

		// Fire the ItemAdd event
		private void OnItemAdd(out object newItem)
		{
			if (this.itemAdd != null)
			{
				itemAdd(out newItem);
			}
			else
			{
				newItem = null;
			}
		}

		/// <summary>
		/// All subscribers share one cancel flag, so the value left after the last one decides;
		/// with no subscriber reordering is allowed.
		/// </summary>
		private bool CanReorder(int index)
		{
			bool cancel = false;
			if (this.beforeReorder  != null)
			{
				beforeReorder(index, ref cancel);
			}

			return !cancel;
		}

		private bool CanDelete(int index)
		{
			bool cancel = false;
			if (this.beforeDelete  != null)
			{
				beforeDelete(index, ref cancel);
			}

			return !cancel;
		}
		#endregion
		#region Buttons Click Handlers

		// Add new item - fire ItemAdd event, update list-box if new item is created 
		private void toolStripAddButton_Click(object sender, System.EventArgs e)
		{
			// Errors from the ItemAdd handler are shown in a message box captioned with the
			// enclosing form's text.
			try
			{
				//for this operation toolbar should fire OnItemAdd
				object newItem = null;
				this.OnItemAdd(out newItem);
				
				this.AddItemToList(newItem);
			}
			catch (Exception ex)
			{
				// Walks up the parent chain to the first Form, or stops at null when the control
				// is not hosted in one.
				Control owner = this;
				while (!(owner is Form) && owner != null) owner = owner.Parent;
				MessageBox.Show(this, ex.Message, owner != null? owner.Text : string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		// Delete current item - remove it from the item list and update list-box 
		private void toolStripDeleteButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				//1. remove from the item list
				int index = this.listBoxItems.SelectedIndex;
				// The veto is asked again at click time because handlers may answer differently
				// than when the button was enabled.
				if (this.listBoxItems.SelectedItem != null && this.CanDelete(index))
				{
					ListItem li = (ListItem)this.listBoxItems.SelectedItem;
					this.OnItemDelete(li.Value);

				
					//2. Update listbox
					int currentItem				= this.listBoxItems.SelectedIndex;
					this.listBoxItems.Items.RemoveAt(currentItem);
					
					//3. Select item properly
					if(currentItem >= this.listBoxItems.Items.Count)
						currentItem--;
					
					// Deleting the only row leaves -1 and an empty list, so SelectionChange(null)
					// tells subscribers nothing is selected.
					if(currentItem >= 0)
						this.listBoxItems.SelectedIndex = currentItem;
					else
						if (this.listBoxItems.Items.Count == 0)
						OnSelectionChange(null);
				}
			}
			catch (Exception ex)
			{
				Control owner = this;
				while (!(owner is Form) && owner != null) owner = owner.Parent;
				MessageBox.Show(this, ex.Message, owner != null? owner.Text : string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

		}

		// Swap objects in the list-box
		private void toolStripOrderUpButton_Click(object sender, System.EventArgs e)
		{
			// Both the moving item and its neighbour must allow reordering; from index 2 the rows
			// 2 and 1 swap and the selection follows to 1.
			int index = this.listBoxItems.SelectedIndex;
			if ((index > 0) && this.CanReorder(index)&& this.CanReorder(index - 1))
			{
				this.swapItems(listBoxItems.SelectedIndex,listBoxItems.SelectedIndex-1);
				this.listBoxItems.SelectedIndex = index - 1;
			}
		}
		
		// Swap objects in the list-box
		private void toolStripOrderDownButton_Click(object sender, System.EventArgs e)
		{
			// Index must not be the last row; from index 0 of 3 the rows 0 and 1 swap and the
			// selection moves to 1.
			int index = this.listBoxItems.SelectedIndex;
			if (
				(index >= 0) && 
				(index < (this.listBoxItems.Items.Count - 1)) &&
				this.CanReorder(index)&& this.CanReorder(index + 1)
			)
			{
				this.swapItems(listBoxItems.SelectedIndex,listBoxItems.SelectedIndex+1);
				this.listBoxItems.SelectedIndex = index + 1;
			}
		}
		#endregion
	}
}
