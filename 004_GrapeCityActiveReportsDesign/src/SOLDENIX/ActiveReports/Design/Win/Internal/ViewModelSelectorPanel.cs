using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Represents the control for editing list properties.
    /// </summary>
    /// <typeparam name="T0"> The type of the item.</typeparam>
    internal partial class ViewModelSelectorPanel<T0> : BindingPanelBase
        where T0 : ActiveModel
    {
        /// <summary>
        /// Initializes the new instance of the <see cref="ViewModelSelectorPanel{T0}"/> class.
        /// </summary>
        /// <remarks>The editor will push the label on the top of the control.</remarks>
        public ViewModelSelectorPanel(string title, IDataSetCollection<T0> viewModel, BindingContext ui, CollectionEditorPanel<T0> items, ViewModelEditorBase<T0> editor)
            : base(ui)
        {
            // The title is null when the untitled constructor is used, and no header row is added
            // then.
            _title = title;
            _viewModel = viewModel;
            _items = items;
            _editor = editor;

            InitializeComponent();
            // Runs after InitializeComponent, because the bindings update the editor that the
            // layout has already placed.
            BindToModel();
        }

        /// <summary>
        /// Initializes the new instance of the <see cref="ViewModelSelectorPanel{T0}"/> class.
        /// The editor will not push the label on the top of the control.
        /// </summary>
        public ViewModelSelectorPanel(IDataSetCollection<T0> viewModel, BindingContext ui, CollectionEditorPanel<T0> items, ViewModelEditorBase<T0> editor)
            : this(null, viewModel, ui, items, editor)
        {
        }

        private void BindToModel()
        {
            // Whenever the selection changes, the editor shows the selected item and is disabled
            // while nothing is selected.
            AddBindings(
                _viewModel.Listen(x => x.SelectedItem, () =>
                {
                    _editor.Enabled = _viewModel.SelectedItem != null;
                    _editor.ViewModel = _viewModel.SelectedItem;
                })
            );
            _viewModel.Items.ListChanged += (s, e) =>
            {
                // Adding an item moves focus to the editor so the new entry can be filled in
                // straight away.
                if (e.ListChangedType == ListChangedType.ItemAdded)
                    _editor.Focus();
            };
            // Applies the current selection immediately, because the listener only reacts to later
            // changes.
            _editor.Enabled = _viewModel.SelectedItem != null;
            _editor.ViewModel = _viewModel.SelectedItem;
        }

        /// <summary>
        /// Builds the layout with the item list, the item editor and the optional title.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            Margin = Padding.Empty;
            Padding = Padding.Empty;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96.0F, 96.0F);
            TableLayoutPanel outerLayout = new TableLayoutPanel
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
                    new RowStyle(SizeType.AutoSize),
                    new RowStyle(SizeType.Percent, 100),
                },
                Margin = Padding.Empty,
                Padding = Padding.Empty,
            };
            outerLayout.Controls.Add(_items, 0, 1);
            outerLayout.Controls.Add(_editor, 2, 1);
            _items.Dock = DockStyle.Fill;
            _editor.Enabled = false;
            _editor.Dock = DockStyle.Fill;
            if (!string.IsNullOrWhiteSpace(_title))
            {
                var label = Ui.Header(_title);
                label.Dock = DockStyle.Top;
                outerLayout.Controls.Add(label, 0, 0);
                outerLayout.SetColumnSpan(label, 3); // span all columns
            }

            Controls.Add(outerLayout);
            _editor.Focus();
            ResumeLayout(true);
        }

        /// <summary>
        /// Mirrors the selection update done inside BindToModel.
        /// </summary>
        private void UpdateEditor()
        {
            _editor.Enabled = _viewModel.SelectedItem != null;
            _editor.ViewModel = _viewModel.SelectedItem;
        }

        private void OnItemsListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemAdded)
                _editor.Focus();
        }
    }
}
