/*
 * Places a list of items on the left and an editor on the right for an ItemListModel, with an
 * optional title and subtitle spanning every column. When the model's SelectedItem changes, the
 * editor receives it as its ViewModel and is enabled only while an item is selected. Adding an
 * item to the list moves focus to the editor. For a general page the constructor returns before
 * building the layout and binding, which leaves CreateLayout and BindToModel to the caller.
 */
using System.Windows.Forms;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CollectionEditorBase2<T0> : BindableControl
		where T0 : ActiveModel
	{
		private readonly ItemListModel<T0> _viewModel;
		private CollectionListAdapter<T0> _items;
		private readonly ViewModelEditorBase<T0> _editor;
		private readonly string _title;
		private readonly string _subTitle;
		private bool _isGeneralPage;
		/// <summary>
		/// Pixel width of the item list column; an itemsWidth above zero replaces 174.
		/// </summary>
		private int defaultWidth = 174;

		public CollectionEditorBase2(string title, ItemListModel<T0> viewModel, DesignControlFactory ui, CollectionListAdapter<T0> items, ViewModelEditorBase<T0> editor, int itemsWidth = 0, bool isGeneralPage = false, string subTitle = null)
		: base(ui)
		{
			_title = title;
			_subTitle = subTitle;
			_viewModel = viewModel;
			_items = items;
			_editor = editor;
			_isGeneralPage = isGeneralPage;

			if (itemsWidth > 0)
				defaultWidth = itemsWidth;

			// A general page gets no layout or binding from the constructor.
			if (isGeneralPage)
				return;

			InitializeComponent();
			BindToModel();
		}

		public CollectionEditorBase2(ItemListModel<T0> viewModel, DesignControlFactory ui, CollectionListAdapter<T0> items, ViewModelEditorBase<T0> editor)
		: this(null, viewModel, ui, items, editor, 0, false, null)
		{ }

		private void FocusControl()
		{
			if (_editor != null)
				_editor.Focus();
		}

		internal void BindToModel()
		{
			AddBindings(
				_viewModel.Listen(x => x.SelectedItem, () =>
				{
					_editor.Enabled = _viewModel.SelectedItem is not null;
					_editor.ViewModel = _viewModel.SelectedItem;
				})
			);
			// Only ItemAdded moves focus; deletes, moves and resets do not.
			_viewModel.Items.ListChanged += (sender, args) => { if (args.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded) _editor.Focus(); };
			// Applies the current selection at bind time, the same way the listener does on later
			// changes.
			_editor.Enabled = _viewModel.SelectedItem is not null;
			_editor.ViewModel = _viewModel.SelectedItem;
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			Margin = System.Windows.Forms.Padding.Empty;
			Padding = System.Windows.Forms.Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);

			var panel = CreateLayout();
			Controls.Add(panel);

			FocusControl();
			ResumeLayout(true);
		}

		internal Label CreateHeader()
		{
			var header = DesignControlFactory.Header(_title);
			header.Dock = DockStyle.Top;
			return header;
		}

		internal Label CreateSubHeader()
		{
			var subHeader = DesignControlFactory.Header(_subTitle);
			// Drops the top padding so the subtitle sits close under the title.
			subHeader.Padding = new Padding(subHeader.Padding.Left, 0, subHeader.Padding.Right, subHeader.Padding.Bottom);
			subHeader.Dock = DockStyle.Top;
			return subHeader;
		}

		internal TableLayoutPanel CreateLayout()
		{
			var hasSubHeader = !string.IsNullOrWhiteSpace(_subTitle);
			var layout = new TableLayoutPanel()
			{
				ColumnCount = 3,
				ColumnStyles =
				{
					new ColumnStyle(SizeType.Absolute, defaultWidth),
					new ColumnStyle(SizeType.Absolute, 24),
					new ColumnStyle(SizeType.Percent, 100)
				},
				Dock = DockStyle.Fill
			};
			// With a subtitle the rows are title 0, subtitle 1, content 2; otherwise they are
			// title 0, content 1.
			layout.RowCount = hasSubHeader ? 3 : 2;
			layout.RowStyles.Add(new RowStyle());
			layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			layout.Margin = System.Windows.Forms.Padding.Empty;
			layout.Padding = System.Windows.Forms.Padding.Empty;
			if (hasSubHeader)
			{
				// The inserted auto-sized style pushes the 100% style to index 2, so the content
				// row fills the remaining height.
				layout.RowStyles.Insert(1, new RowStyle());
			}
			// Column 1 stays empty as a 24-pixel gap between the list and the editor.
			layout.Controls.Add(_items, 0, hasSubHeader ? 2 : 1);
			layout.Controls.Add(_editor, 2, hasSubHeader ? 2 : 1);

			// setting dock to empty cells does not work - they are covered by not empty cell with dock:fill property and collapsed
			_items.Dock = DockStyle.Fill;

			// The editor starts disabled until BindToModel sees a selected item.
			_editor.Enabled = false;
			_editor.Dock = DockStyle.Fill;

			// Each header is added only when its text is not blank and this is not a general page.
			if (!string.IsNullOrWhiteSpace(_title) && !_isGeneralPage)
			{
				var header = CreateHeader();
				layout.Controls.Add(header, 0, 0);
				layout.SetColumnSpan(header, 3);
			}

			if (hasSubHeader && !_isGeneralPage)
			{
				var subHeader = CreateSubHeader();
				layout.Controls.Add(subHeader, 0, 1);
				layout.SetColumnSpan(subHeader, 3);
			}

			layout.Dock = DockStyle.Fill;

			return layout;
		}
	}
}
