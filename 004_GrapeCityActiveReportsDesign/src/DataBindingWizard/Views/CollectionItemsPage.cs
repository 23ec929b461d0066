/*
 * Lays out a page with an item list on the left and an editor on the right, with optional title
 * and subtitle rows above them. The editor follows the view model's SelectedItem: it is enabled
 * only while something is selected and receives that item as its ViewModel. General pages skip
 * layout and binding in the constructor, which leaves CreateLayout and BindToModel to the caller.
 */
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal class CollectionItemsPage<TViewModel> : DataWizardPanel where TViewModel : ActiveModel
	{
		private readonly CollectionItemsViewModel<TViewModel> _viewModel;

		private CollectionItemsPanel<TViewModel> _items;

		private readonly CollectionItemEditor<TViewModel> _editor;
		private readonly string _title;
		private readonly string _subTitle;
		bool _isGeneralPage;
		/// <summary>
		/// This is the pixel width of the items column. A positive itemsWidth replaces it, and zero
		/// or a negative value keeps 174.
		/// </summary>
		int defaultWidth = 174;

		public CollectionItemsPage(
			string title,
			CollectionItemsViewModel<TViewModel> viewModel,
			DataWizardUiFactory ui,
			CollectionItemsPanel<TViewModel> items,
			CollectionItemEditor<TViewModel> editor,
			int itemsWidth = 0, 
			bool isGeneralPage = false,
			string subTitle = null
		) : base(ui)
		{
			_title = title;
			_subTitle = subTitle;
			_viewModel = viewModel;
			_items = items;
			_editor = editor;
			_isGeneralPage = isGeneralPage;
			if (itemsWidth > 0)
			{
				defaultWidth = itemsWidth;
			}

			// For a general page, neither the layout nor the selection binding exists until
			// CreateLayout and BindToModel are invoked from outside.
			if (isGeneralPage)
				return;

			// CreateLayout disables the editor, and BindToModel then re-enables it when an item is
			// already selected. In the reverse order, the editor would stay disabled despite a
			// selection.
			this.InitializeComponent();
			this.BindToModel();
		}

		/// <summary>
		/// This overload passes a null title, so the header row holds nothing and, being AutoSize,
		/// takes no height.
		/// </summary>
		public CollectionItemsPage(
			CollectionItemsViewModel<TViewModel> viewModel,
			DataWizardUiFactory ui,
			CollectionItemsPanel<TViewModel> items,
			CollectionItemEditor<TViewModel> editor) 
			: this(null, viewModel, ui, items, editor, 0, isGeneralPage: false, subTitle: null)
		{
		}

		void FocusControl()
		{
			if (_editor != null)
				_editor.Focus();
		}

		internal void BindToModel()
		{
			// The subscription is kept through AddBindings. On each selection change, the editor's
			// enabled state and its ViewModel are set from the new selection, which may be null.
			this.AddBindings(_viewModel.Listen(x => x.SelectedItem, () =>
			{
				_editor.Enabled = _viewModel.SelectedItem != null;
				_editor.ViewModel = _viewModel.SelectedItem;
			}));
			_viewModel.Items.ListChanged += (sender, args) =>
			{
				if (args.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded)
				{
					_editor.Focus();
				}
			};
			// Disable editor and clear it if nothing is selected.
			_editor.Enabled = _viewModel.SelectedItem != null;
			_editor.ViewModel = _viewModel.SelectedItem;
		}
		#region Non-public

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Margin = Padding.Empty;
			this.Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			var layout = CreateLayout();
			this.Controls.Add(layout);
			FocusControl();
			this.ResumeLayout(true);
		}

		internal Label CreateHeader()
		{
			var header = DataWizardUiFactory.Header(_title);
			header.Dock = DockStyle.Top;
			return header;
		}

		internal Label CreateSubHeader()
		{
			var subHeader = DataWizardUiFactory.Header(_subTitle);
			// The top padding is zeroed so the subtitle sits directly under the title row.
			subHeader.Padding = new Padding(subHeader.Padding.Left, 0, subHeader.Padding.Right, subHeader.Padding.Bottom);
			subHeader.Dock = DockStyle.Top;
			return subHeader;
		}

		internal TableLayoutPanel CreateLayout()
		{
			// With a subtitle, the rows are 0 for the title, 1 for the subtitle and 2 for the list
			// and editor. Without one, the rows are 0 for the title and 1 for the content.
			// Inserting the extra AutoSize row at index 1 keeps the 100% row last.
			bool isSubHeaderSet = !string.IsNullOrWhiteSpace(_subTitle);
			var layout = new TableLayoutPanel
			{
				ColumnCount = 3,
				ColumnStyles =
				{
					new ColumnStyle(SizeType.Absolute, defaultWidth),
					new ColumnStyle(SizeType.Absolute, 24),
					new ColumnStyle(SizeType.Percent, 100),
				},
				Dock = DockStyle.Fill,
				RowCount = isSubHeaderSet ? 3 : 2,
				RowStyles =
				{
					new RowStyle(SizeType.AutoSize),
					new RowStyle(SizeType.Percent, 100),
				},
				Margin = Padding.Empty,
				Padding = Padding.Empty
			};
			if (isSubHeaderSet)
			{
				layout.RowStyles.Insert(1, new RowStyle(SizeType.AutoSize));
			}
			// The list goes in column 0 and the editor in column 2. The 24-pixel column 1 between
			// them is left empty as a gap.
			layout.Controls.Add(_items, 0, isSubHeaderSet ? 2 : 1);
			layout.Controls.Add(_editor, 2, isSubHeaderSet ? 2 : 1);

			_items.Dock = DockStyle.Fill;
			_editor.Enabled = false;
			_editor.Dock = DockStyle.Fill;

			// Headers span all three columns. They are left out on general pages even when
			// CreateLayout is called for one.
			if (!string.IsNullOrWhiteSpace(_title) && !_isGeneralPage)
			{
				var header = CreateHeader();
				layout.Controls.Add(header, 0, 0);
				layout.SetColumnSpan(header, 3);
			}
			if (isSubHeaderSet && !_isGeneralPage)
			{
				var subHeader = CreateSubHeader();
				layout.Controls.Add(subHeader, 0, 1);
				layout.SetColumnSpan(subHeader, 3);
			}

			layout.Dock = DockStyle.Fill;
			return layout;
		}

		#endregion
	}
}
