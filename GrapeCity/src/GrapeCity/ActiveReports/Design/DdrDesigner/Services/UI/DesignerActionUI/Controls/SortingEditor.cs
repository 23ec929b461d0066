/*
 * Edits the list of sort expressions held by a SortingPropertyProvider. A DesignSortingCollection
 * made from the provider's Sorting backs a one-column list view whose rows match the collection by
 * index. The selected row drives the expression editor and the two direction radio buttons. Every
 * edit pushes the whole collection back into the provider's Sorting inside a ComponentUpdate scope
 * and then calls the provider's Update. AddItem and Delete keep rows and collection aligned,
 * reselect a row and raise ItemChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal class SortingEditor : DesignerActionContainer, INonSortableCollectionWithAddEditor
	{
		/// <summary>
		/// BindSortingsList, AddItem and RefreshSelectedItem all format row text with this, so a
		/// refreshed row reads exactly like a freshly added one.
		/// </summary>
		private const string SortingItemFormat = " {0}";

		protected DesignSortingCollection SortingCollection { get; private set; }
		protected ListView SortingExpressionsListView { get; private set; }
		TypedValueEditor _expressionEditor;
		RadioButtonEx _radioButtonAscending;
		RadioButtonEx _radioButtonDescending;
		protected SortingPropertyProvider SortingPropertyProvider { get; private set; }

		/// <summary>
		/// Any change to the working collection is written through to the provider at once.
		/// </summary>
		private void ListChangedHandler(object sender, System.ComponentModel.ListChangedEventArgs e)
		{
			UpdateActualCollection();
		}

		/// <summary>
		/// InitializeComponents must run first because it creates the list view and editors that
		/// binding and SetChildEnabledState use. ListChanged is subscribed only after setup is
		/// done.
		/// </summary>
		public SortingEditor(IServiceProvider serviceProvider, SortingPropertyProvider sortingPropertyProvider) : base(serviceProvider, false)
		{
			SortingPropertyProvider = sortingPropertyProvider;
			SortingCollection = new DesignSortingCollection(sortingPropertyProvider.Sorting);
			InitializeComponents();
			BindSortingsList();
			SetChildEnabledState();
			SortingCollection.ListChanged += ListChangedHandler;
		}

		/// <summary>
		/// Removes the handler from the old collection so the discarded copy no longer triggers
		/// write-backs. It then builds a fresh working copy from the new provider, which must be
		/// non-null, and rebinds the list and editors.
		/// </summary>
		public void SetSortingPropertyProvider(SortingPropertyProvider provider)
		{
			if (SortingCollection != null)
			{
				SortingCollection.ListChanged -= ListChangedHandler;
			}
			SortingPropertyProvider = provider;
			SortingCollection = new DesignSortingCollection(provider.Sorting);
			BindSortingsList();
			SetChildEnabledState();
			SortingCollection.ListChanged += ListChangedHandler;
		}

		/// <summary>
		/// Rebuilds every row from the collection in order, so row i shows SortingCollection[i].
		/// The icon index follows GetDirectionIconIndex, matching the order asc then desc in which
		/// images are added.
		/// </summary>
		protected virtual void BindSortingsList()
		{
			SortingExpressionsListView.Items.Clear();
			foreach (DesignSorting sorting in SortingCollection)
			{
				SortingExpressionsListView.Items.Add(string.Format(SortingItemFormat, sorting), GetDirectionIconIndex(sorting.SortBy.Direction));
			}
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout (levent);
			if (SortingExpressionsListView != null)
			{
				if (SortingExpressionsListView.Columns.Count > 0)
				{
					// The header is hidden and there is a single column, so it is stretched to the
					// full list width on each layout.
					SortingExpressionsListView.Columns[0].Width = SortingExpressionsListView.Width;
				}
			}
		}

		private void InitializeComponents()
		{
			CollectionToolbar leftSortingExpressionSectionLabel = new CollectionToolbar(this, string.Empty, ServiceProvider);
			SortingExpressionsListView = new ListViewEx(ServiceProvider)
			{
				MultiSelect = false,
				View = System.Windows.Forms.View.Details,
				BorderStyle = System.Windows.Forms.BorderStyle.None,
				FullRowSelect = true
			};
			SortingExpressionsListView.Columns.Add(string.Empty);
			// Runs on every selection change, including deselection. The toolbar's button state is
			// refreshed only when a row is selected, while the editors are always rebound to the
			// current selection.
			SortingExpressionsListView.SelectedIndexChanged += (sender, args) =>
			{
				if (SortingExpressionsListView.SelectedIndices.Count != 0)
				{
					leftSortingExpressionSectionLabel.UpdateButtonState();
				}
				SetChildEnabledState();
			};
			// Doubles whatever default height the list view was created with.
			SortingExpressionsListView.Height = SortingExpressionsListView.Height * 2;
			ImageList imageList = new ImageList();
			imageList.Images.Add(CommonResources.asc);
			imageList.Images.Add(CommonResources.desc);
			SortingExpressionsListView.SmallImageList = imageList;
			SortingExpressionsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			AssociatedControlGroup sectGroup = new AssociatedControlGroup(leftSortingExpressionSectionLabel, SortingExpressionsListView, ServiceProvider);
			sectGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			// Bound to a throwaway DesignSorting until SetChildEnabledState rebinds it to the
			// selected sorting.
			_expressionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Expression, new DesignSorting(), "SortExpression");
			_expressionEditor.ValueChanged += (sender, args) =>
			{
				UpdateActualCollection();
				// Refreshing the selected row updates its text and icon after the expression edit.
				RefreshSelectedItem();
			};
			LabelEx directionLabel = new LabelEx(ServiceProvider, null)
			{
				Text = TextBoxSmartPanel.Direction
			};

			_radioButtonAscending = new RadioButtonEx(ServiceProvider)
			{
				Text = CommonResources.SortingEditor_InitializeComponents_Ascending
			};
			// Only the ascending button is hooked here. SetChildEnabledState detaches and
			// reattaches both buttons, and that is where the descending button gets its handler.
			_radioButtonAscending.CheckedChanged += UpdateSortingDirection;
			_radioButtonDescending = new RadioButtonEx(ServiceProvider)
			{
				Text = CommonResources.SortingEditor_InitializeComponents_Descending
			};
			Controls.Clear();
			Controls.Add(Stack(true, sectGroup, _expressionEditor, directionLabel, _radioButtonAscending, _radioButtonDescending));
		}

		private void UpdateSortingDirection(object sender, EventArgs e)
		{
			// Tag holds the sorting that SetChildEnabledState bound, which is a throwaway default
			// when nothing is selected; it is null only before that first binding. Toggling fires
			// CheckedChanged on both buttons, and each run reads the ascending button, so both
			// runs set the same direction.
			DesignSorting ds = _radioButtonAscending.Tag as DesignSorting;
			if (ds == null)
			{
				return;
			}
			ds.SortBy.Direction = _radioButtonAscending.Checked ? SortByDirection.Ascending : SortByDirection.Descending;
			UpdateActualCollection();
			RefreshSelectedItem();
		}

		private void RefreshSelectedItem()
		{
			// Checks the index against both the collection and the rows, so a stale selected index
			// cannot read past either one.
			if (SortingExpressionsListView.SelectedIndices.Count == 0)
				return;
			int index = SortingExpressionsListView.SelectedIndices[0];
			if (index < 0 || index >= SortingCollection.Count || index >= SortingExpressionsListView.Items.Count)
				return;
			DesignSorting sorting = SortingCollection[index];
			ListViewItem item = SortingExpressionsListView.Items[index];
			item.Text = string.Format(SortingItemFormat, sorting);
			item.ImageIndex = GetDirectionIconIndex(sorting.SortBy.Direction);
		}

		/// <summary>
		/// Takes a SortBy snapshot of the working collection before opening the update scope, so
		/// the provider's Sorting can be cleared and refilled inside it.
		/// </summary>
		private void UpdateActualCollection()
		{
			// get actual collection
			var sortBys = SortingCollection.GetSortings();

			// update real data source
			using (new ComponentUpdate(this.SortingPropertyProvider.Owner, this.SortingPropertyProvider.PropertyDescriptor))
			{
				this.DoActualCollectionUpdate(sortBys);
			}
		}

		/// <summary>
		/// Replaces the provider's Sorting wholesale: it clears the list, adds each SortBy in list
		/// order, then runs the provider's Update action. Overrides can change this strategy but
		/// still run inside the caller's ComponentUpdate scope.
		/// </summary>
		protected virtual void DoActualCollectionUpdate(IEnumerable<SortBy> sortBys)
		{
			// update real data source
			this.SortingPropertyProvider.Sorting.Clear();
			foreach (var sortBy in sortBys)
			{
				this.SortingPropertyProvider.Sorting.Add(sortBy);
			}
			this.SortingPropertyProvider.Update();
		}

		private void SetChildEnabledState()
		{
			// With no selection, the editors are disabled and bound to a fresh DesignSorting, so
			// they show its defaults rather than the last selection.
			bool enabled = SelectedSorting != null;
			DesignSorting ds = enabled ? SelectedSorting : new DesignSorting();
			SuspendLayout();
			_expressionEditor.Enabled = enabled;
			_expressionEditor.ComponentProperty = ComponentProperty.Create(ds, "SortExpression");
			// The handlers are detached while Checked is set, so syncing the buttons to the
			// selection does not write a direction back to the provider.
			_radioButtonAscending.CheckedChanged -= UpdateSortingDirection;
			_radioButtonDescending.CheckedChanged -= UpdateSortingDirection;
			_radioButtonAscending.Enabled = enabled;
			_radioButtonAscending.Checked = ds.SortBy.Direction == SortByDirection.Ascending;
			// Both buttons tag the same sorting; UpdateSortingDirection reads it from the
			// ascending button.
			_radioButtonAscending.Tag = ds;
			_radioButtonDescending.Enabled = enabled;
			_radioButtonDescending.Checked = ds.SortBy.Direction == SortByDirection.Descending;
			_radioButtonDescending.Tag = ds;
			_radioButtonAscending.CheckedChanged += UpdateSortingDirection;
			_radioButtonDescending.CheckedChanged += UpdateSortingDirection;
			ResumeLayout();
		}

		protected void OnItemChanged()
		{
			// Rebinds the editors before ItemChanged listeners run, so listeners see the editors
			// already on the new selection.
			SetChildEnabledState();
			if (ItemChanged != null)
				ItemChanged(this, EventArgs.Empty);
		}

		private DesignSorting SelectedSorting
		{
			get
			{
				if (SortingExpressionsListView.SelectedIndices.Count > 0)
				{
					int selIdx = SortingExpressionsListView.SelectedIndices[0];
					// A selected index past the end of the collection yields null, the same as
					// having no selection.
					if (selIdx >= 0 && selIdx < SortingCollection.Count)
					{
						return SortingCollection[selIdx];
					}
					return null;
				}
				return null;
			}
		}

		#region ICollectionEditor Members

		public void Delete()
		{
			if (!CanDelete)
				return;
			if (SortingExpressionsListView.SelectedIndices.Count == 0)
				return;
			// Removes the item from the collection, then the row at the same index, so the two
			// stay aligned. The previous row is then selected: deleting row 2 of 4 selects row 1,
			// and deleting row 0 selects the new row 0 if any rows remain.
			int index = SortingExpressionsListView.SelectedIndices[0];
			SortingCollection.RemoveAt(index);
			SortingExpressionsListView.SelectedIndices.Clear();
			SortingExpressionsListView.Items.RemoveAt(index);
			index = index > 0 ? index - 1 : index;
			if (SortingExpressionsListView.Items.Count > 0)
				SortingExpressionsListView.SelectedIndices.Add(index);
			OnItemChanged();
		}

		public bool CanDelete
		{
			// Only checks that some sorting exists; Delete also returns early when no row is
			// selected.
			get { return SortingCollection.Count > 0; }
		}

		public ICollection GetEntries()
		{
			// Returns the working collection, not the provider's Sorting.
			return SortingCollection;
		}

		public event EventHandler ItemChanged;

		#endregion

		#region ICollectionWithAddEditor Members

		public void AddItem()
		{
			// AddNew appends, so the new sorting is the last element and its row is appended at
			// the same index. The list is then focused and that row becomes the only selection,
			// which rebinds the editors through OnItemChanged.
			this.SortingCollection.AddNew();
			DesignSorting ds = SortingCollection[SortingCollection.Count - 1];
			SortingExpressionsListView.Items.Add(string.Format(SortingItemFormat, ds), GetDirectionIconIndex(ds.SortBy.Direction));
			SortingExpressionsListView.Select();
			SortingExpressionsListView.SelectedItems.Clear();
			SortingExpressionsListView.SelectedIndices.Add(SortingCollection.Count - 1);
			OnItemChanged();
		}

		#endregion

		private static int GetDirectionIconIndex(SortByDirection direction)
		{
			// Index into the list's image list: 0 for ascending and 1 for any other direction.
			return direction == SortByDirection.Ascending ? 0 : 1;
		}
	}
}
