/*
 * Places a list panel in a fixed 174 px column, then a 24 px gap, then the item editor filling the
 * rest. An optional header spans all three columns. The editor is enabled only when the view model
 * has a SelectedItem, and it receives that item whenever the selection changes. Adding an item
 * moves focus to the editor.
 */
using GrapeCity.Viewer.Common.Model;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Container for collection editor.
    /// </summary>
    /// <typeparam name="T"><see cref="ActiveModel"/></typeparam>
    internal class CollectionEditorPanel<T> : BindingPanelBase where T : ActiveModel
    {
        private readonly CollectionEditorBase<T> _viewModel;
        private CollectionItemsPanel<T> _items;
        private readonly ViewModelControl<T> _editor;
        private readonly string _title;

        /// <summary>
        /// Create instance of <see cref="CollectionEditorPanel{T}"/> .
        /// </summary>
        public CollectionEditorPanel(string title, CollectionEditorBase<T> viewModel, ControlFactory ui, CollectionItemsPanel<T> items, ViewModelControl<T> editor)
            : base(ui)
        {
            _title = title;
            _viewModel = viewModel;
            _items = items;
            _editor = editor;
            InitializeComponent();
            // Must run after InitializeComponent, which disables the editor. This call then
            // applies the real selection state.
            BindToModel();
        }

        /// <summary>
        /// Create instance of <see cref="CollectionEditorPanel{T}"/> .
        /// </summary>
        public CollectionEditorPanel(CollectionEditorBase<T> viewModel, ControlFactory ui, CollectionItemsPanel<T> items, ViewModelControl<T> editor)
            : this(null, viewModel, ui, items, editor)
        {
        }

        /// <summary>
        /// Bind to view model.
        /// </summary>
        private void BindToModel()
        {
            // This bound only to enable/disable editor, nothing more.
            AddBindings(
                _viewModel.Listen(x => x.SelectedItem, () =>
                {
                    // A null selection disables the editor and also passes null as its ViewModel.
                    _editor.Enabled = _viewModel.SelectedItem != null;
                    _editor.ViewModel = _viewModel.SelectedItem;
                }));

            // Any item added to the collection moves focus to the editor, so the new item can be
            // edited at once.
            _viewModel.Items.ListChanged += (s, e) =>
            {
                if (e.ListChangedType == ListChangedType.ItemAdded)
                {
                    _editor.Focus();
                }
            };

            // Applies the current selection immediately, not only when SelectedItem later changes.
            _editor.Enabled = _viewModel.SelectedItem != null;
            _editor.ViewModel = _viewModel.SelectedItem;
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            Margin = Padding.Empty;
            Padding = Padding.Empty;

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96, 96);
            var tableLayoutPanel = new TableLayoutPanel
            {
                ColumnCount = 3,
                ColumnStyles =
                {
                    new ColumnStyle(SizeType.Absolute, 174),
                    new ColumnStyle(SizeType.Absolute, 24),
                    new ColumnStyle(SizeType.Percent, 100),
                },
                Dock = DockStyle.Fill,
                RowCount = 2,
                RowStyles =
                {
                    new RowStyle(),
                    new RowStyle(SizeType.Percent, 100)
                },
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };

            tableLayoutPanel.Controls.Add(_items, 0, 1);
            tableLayoutPanel.Controls.Add(_editor, 2, 1);

            _items.Dock = DockStyle.Fill;
            _editor.Enabled = false;
            _editor.Dock = DockStyle.Fill;

            if (!string.IsNullOrWhiteSpace(_title))
            {
                var header = ControlFactory.Header(_title);
                header.Dock = DockStyle.Top;
                tableLayoutPanel.Controls.Add(header, 0, 0);
                tableLayoutPanel.SetColumnSpan(header, 3);
            }

            Controls.Add(tableLayoutPanel);
            _editor.Focus();
            ResumeLayout(true);
        }
    }
}
