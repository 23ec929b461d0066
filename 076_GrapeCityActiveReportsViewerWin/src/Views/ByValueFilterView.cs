/*
 * Shows a filter's values as a checkable list with a search box and a select-all box, and keeps it
 * in sync both ways with a ByValueFilterViewModel. Setting Filter unbinds the old model and then
 * binds the new one. Binding clears the search, rebuilds the rows from FilteredValues, rebuilds
 * them again whenever FilteredValues changes, and binds select-all to SelectAllChecked. Each row
 * listens to its value's IsSelected, so changes made in the model re-check that row, while a
 * user's checks are written back to the model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel.Interactivity;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal sealed class ByValueFilterView : UserControl, IColorableControl
	{
		private ByValueFilterViewModel _filter;
		private IContainer components;
		private Panel container;
		private Panel nestedContainer;
		private CheckedListBox listValues;
		private CheckBox checkBoxSelectAll;
		private TextBox txtSearch;
		private Label lblSearch;
		private readonly DisposablesCollection _listeners = new DisposablesCollection();
		/// <summary>
		/// Not readonly because each list rebuild replaces it; it holds only the IsSelected
		/// subscriptions of the rows now shown.
		/// </summary>
		private DisposablesCollection _itemListeners = new DisposablesCollection();

		public ByValueFilterView()
		{
			InitializeComponent();
			LocalizeComponent();
		}

		public ByValueFilterViewModel Filter
		{
			get => _filter;
			set
			{
				if (_filter == value)
					return;

				// Unbinding before assigning releases the old model's subscriptions before the new
				// model's are added.
				UnbindFilter();
				_filter = value;
				BindFilter();
			}
		}

		private void LocalizeComponent()
		{
			lblSearch.Text = ViewerStrings.InteractivityPaneView_lblSearchText;
			checkBoxSelectAll.Text = ViewerStrings.InteractivityPaneView_checkBoxSelectAllText;
		}

		public IEnumerable<ColorableElement> GetElements()
		{
			return new[]
			{
				new ColorableElement
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Background,
					ApplyColor = color => BackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Text,
					ApplyColor = color => ForeColor = color
				}
			}
			.Concat(listValues.GetComponentElements())
			.Concat(txtSearch.GetComponentElements());
		}

		/// <summary>
		/// No child controls are reported, so theming reaches the inner list and search box only
		/// through GetElements.
		/// </summary>
		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// UnbindFilter releases the subscriptions on the filter and its values.
				components?.Dispose();
				UnbindFilter();
			}

			base.Dispose(disposing);
		}

		private void UnbindFilter()
		{
			_itemListeners.Dispose();
			_itemListeners = new DisposablesCollection();
			_listeners.Dispose();
		}

		private void BindFilter()
		{
			listValues.BeginUpdate();
			listValues.Items.Clear();
			this.txtSearch.Text = string.Empty;

			if (_filter != null)
			{
				// Resets the model's search so the new filter starts with its full list, matching
				// the emptied box.
				_filter.SearchText = string.Empty;
				RefreshListValues();

				_listeners.Add(
					_filter.Listen(x => x.FilteredValues, _ => RefreshListValues()));

				// A property can't be bound twice in WinForms, so any earlier Checked binding is
				// removed first.
				var oldBinding = checkBoxSelectAll.DataBindings["Checked"];
				if (oldBinding != null)
				{
					checkBoxSelectAll.DataBindings.Remove(oldBinding);
				}

				checkBoxSelectAll.DataBindings.Add("Checked", _filter, "SelectAllChecked", true, DataSourceUpdateMode.OnPropertyChanged);
			}
			else
			{
				var oldBinding = checkBoxSelectAll.DataBindings["Checked"];
				if (oldBinding != null)
				{
					checkBoxSelectAll.DataBindings.Remove(oldBinding);
				}

				checkBoxSelectAll.Checked = false;
			}

			listValues.EndUpdate();
		}

		private void TxtSearch_TextChanged(object sender, EventArgs e)
		{
			if (_filter == null)
				return;

			_filter.SearchText = txtSearch.Text;
		}

		private void ListValues_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (_filter == null)
				return;

			// ItemCheck fires before the check is committed, so e.NewValue is the pending state;
			// only rows with a matching FilteredValues entry are written back.
			if (e.Index < _filter.FilteredValues.Count)
			{
				var value = _filter.FilteredValues[e.Index];
				// Deferring lets the list finish its own check before the model's IsSelected
				// listener calls SetItemChecked on the same row; BeginInvoke needs a window
				// handle, hence the direct path.
				if (IsHandleCreated)
					BeginInvoke(new Action(() => value.IsSelected = e.NewValue == CheckState.Checked));
				else
					value.IsSelected = e.NewValue == CheckState.Checked;
			}
		}

		private void RefreshListValues()
		{
			listValues.BeginUpdate();
			listValues.Items.Clear();
			_itemListeners.Dispose();
			_itemListeners = new DisposablesCollection();

			if (_filter != null)
			{
				foreach (var value in _filter.FilteredValues)
				{
					var index = listValues.Items.Add(value.DisplayText);
					// SetItemChecked raises ItemCheck, which writes the same IsSelected value back
					// to the model.
					this.listValues.SetItemChecked(index, value.IsSelected);
					_itemListeners.Add(value.Listen(x => x.IsSelected, _ => SyncItemCheck(value)));
				}
			}

			listValues.EndUpdate();
		}

		private void SyncItemCheck(FilterValueViewModel value)
		{
			// Rows were added in FilteredValues order, so the value's position is its row, e.g.
			// position 2 updates row 2; -1 (no filter or value gone) changes nothing.
			var index = _filter?.FilteredValues.IndexOf(value) ?? -1;
			if (index >= 0 && index < listValues.Items.Count)
			{
				this.listValues.SetItemChecked(index, value.IsSelected);
			}
		}

		/// <summary>
		/// Docked controls are laid out from the last added, so the search box sits on top,
		/// select-all below it, and the list fills the rest.
		/// </summary>
		private void InitializeComponent()
		{
			container = new Panel();
			nestedContainer = new Panel();
			listValues = new CheckedListBox();
			checkBoxSelectAll = new CheckBox();
			txtSearch = new TextBox();
			lblSearch = new Label();
			SuspendLayout();
			container.SuspendLayout();
			nestedContainer.SuspendLayout();
			// container
			container.Dock = DockStyle.Fill;
			// nestedContainer
			nestedContainer.Dock = DockStyle.Fill;
			nestedContainer.Padding = new Padding(5, 0, 5, 0);
			// lblSearch
			lblSearch.Dock = DockStyle.Top;
			lblSearch.Name = "lblSearch";
			lblSearch.Padding = new Padding(3);
			lblSearch.Size = new Size(44, 19);
			lblSearch.TabIndex = 0;
			lblSearch.Text = "Search:";
			// txtSearch
			txtSearch.Dock = DockStyle.Top;
			txtSearch.Location = new Point(0, 19);
			txtSearch.Name = "txtSearch";
			txtSearch.Size = new Size(250, 20);
			txtSearch.TabIndex = 1;
			txtSearch.TextChanged += TxtSearch_TextChanged;
			// checkBoxSelectAll
			checkBoxSelectAll.AutoSize = true;
			checkBoxSelectAll.Dock = DockStyle.Top;
			checkBoxSelectAll.Location = new Point(0, 26);
			checkBoxSelectAll.Name = "checkBoxSelectAll";
			checkBoxSelectAll.Padding = new Padding(3, 4, 4, 4);
			checkBoxSelectAll.Size = new Size(359, 34);
			checkBoxSelectAll.TabIndex = 2;
			checkBoxSelectAll.Text = "Select All";
			// listValues
			listValues.CheckOnClick = true;
			listValues.Dock = DockStyle.Fill;
			listValues.FormattingEnabled = true;
			listValues.IntegralHeight = false;
			listValues.Name = "listValues";
			listValues.Size = new Size(250, 97);
			listValues.TabIndex = 3;
			listValues.ItemCheck += ListValues_ItemCheck;
			// ByValueFilterView
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			nestedContainer.Controls.Add(listValues);
			nestedContainer.Controls.Add(checkBoxSelectAll);
			nestedContainer.Controls.Add(txtSearch);
			container.Controls.Add(nestedContainer);
			container.Controls.Add(lblSearch);
			Controls.Add(container);
			Name = "ByValueFilterView";
			Size = new Size(250, 136);
			nestedContainer.ResumeLayout(false);
			container.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
