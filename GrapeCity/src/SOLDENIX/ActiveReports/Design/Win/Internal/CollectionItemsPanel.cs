/*
 * Keeps a ListBox in step with the view model's Items and binds Add/Remove buttons to its
 * commands, each button shown only if AvailableActions allows it. Selection flows both ways:
 * changes to SelectedItem update the ListBox, and ListBox selection sets SelectedItem.
 * _preventSelectedIndexUpdate stops the echo while the code itself changes the list. Event
 * handlers are detached by a disposable held in Bindings, so disposing the panel unhooks them.
 */
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Viewer.Common.Model;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    ///<summary>
    /// User control containing list and 2 control buttons for view model.
    /// The buttons are connected to the add / delete commands of <see cref="CollectionEditorBase{T}"/>.
    /// The list shows the view model items and is two-way connected to the selected item.
    /// </summary>
    /// <typeparam name="T"><see cref="ActiveModel"/></typeparam>
    internal class CollectionItemsPanel<T> : BindingPanelBase where T : ActiveModel
    {
        private Button _addButton;
        private Button _removeButton;
        private ListBox _itemsList;
        private CollectionEditorBase<T> _viewModel;
        /// <summary>
        /// True while the code is changing the ListBox, so SelectedIndexChanged does not write back
        /// to the view model.
        /// </summary>
        private bool _preventSelectedIndexUpdate;
        /// <summary>
        /// Property shown by the ListBox. A null or blank displayName keeps "Name".
        /// </summary>
        private readonly string _displayName = "Name";
        public CollectionItemsPanel(CollectionEditorBase<T> viewModel, ControlFactory ui, string displayName)
            : base(ui)
        {
            if (!string.IsNullOrWhiteSpace(displayName))
            {
                _displayName = displayName;
            }
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }
        private void BindToModel()
        {
            AddBindings(
                _addButton.Bind(_viewModel.AddCommand),
                _removeButton.Bind(_viewModel.DeleteCommand),
                _viewModel.Listen(x => x.SelectedItem, () =>
                {
                    // The guard keeps this programmatic selection from being sent back to the view
                    // model.
                    _preventSelectedIndexUpdate = true;
                    _itemsList.SelectedItem = _viewModel.SelectedItem;
                    _preventSelectedIndexUpdate = false;
                }));

            // Copies the current items once. After this, ListChanged keeps the ListBox up to date.
            foreach (var item in _viewModel.Items)
            {
                _itemsList.Items.Add(item);
            }

            _itemsList.SelectedItem = _viewModel.SelectedItem;
            _viewModel.Items.ListChanged += OnDataSetsOnListChanged;
            _itemsList.SelectedIndexChanged += OnDataSetsListOnSelectedIndexChanged;
            // Disposing this removes both handlers, so a disposed panel no longer reacts to the
            // collection.
            AddBindings(new ActionDisposable<object>(
                input =>
                {
                    _viewModel.Items.ListChanged -= OnDataSetsOnListChanged;
                    _itemsList.SelectedIndexChanged -= OnDataSetsListOnSelectedIndexChanged;
                },
                null));
        }

        /// <summary>
        /// List changed handler.
        /// </summary>
        private void OnDataSetsOnListChanged(object sender, ListChangedEventArgs args)
        {
            _preventSelectedIndexUpdate = true;
            switch (args.ListChangedType)
            {
                // An item added anywhere but the end is inserted at the same index. For example,
                // with 5 items after the add, NewIndex 2 inserts at 2, while NewIndex 4 falls to
                // the next case and appends.
                case ListChangedType.ItemAdded when args.NewIndex != _viewModel.Items.Count - 1:
                    _itemsList.Items.Insert(args.NewIndex, _viewModel.Items[args.NewIndex]);
                    break;
                case ListChangedType.ItemAdded:
                    _itemsList.Items.Add(_viewModel.Items[args.NewIndex]);
                    break;
                case ListChangedType.ItemChanged:
                    // Replaces the ListBox entry at the same index with the changed item.
                    _itemsList.Items[args.NewIndex] = _viewModel.Items[args.NewIndex];
                    break;
                case ListChangedType.ItemDeleted:
                    // For deletions, NewIndex is the position that was removed. Other change
                    // types, such as Reset, are ignored.
                    _itemsList.Items.RemoveAt(args.NewIndex);
                    break;
            }

            _preventSelectedIndexUpdate = false;
        }

        /// <summary>
        /// List selected index changed hadler.
        /// </summary>
        private void OnDataSetsListOnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (_preventSelectedIndexUpdate) return;
            // A null selection sets SelectedItem to null.
            _viewModel.SelectedItem = (T)_itemsList.SelectedItem;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Margin = Padding.Empty;
            Padding = Padding.Empty;

            _itemsList = new ListBox
            {
                IntegralHeight = false,
                DisplayMember = _displayName,
                Dock = DockStyle.Fill,
                Margin = new Padding(top: 1, left: 1, right: 1, bottom: 5)
            };
            _addButton = ControlFactory.Button(DataBindingWizardResources.AddCaption);
            _addButton.Dock = DockStyle.Top;
            _addButton.Height = 25;
            _addButton.Margin = new Padding(left: 0, top: 0, right: 6, bottom: 0);
            _addButton.Visible = _viewModel.AvailableActions.HasFlag(CollectionEditorAction.Add);

            _removeButton = ControlFactory.Button(DataBindingWizardResources.RemoveCaption);
            _removeButton.Dock = DockStyle.Top;
            _removeButton.Height = 25;
            _removeButton.Margin = new Padding(left: 6, top: 0, right: 0, bottom: 0);
            _removeButton.Visible = _viewModel.AvailableActions.HasFlag(CollectionEditorAction.Remove);

            var controlButtonsTable = new TableLayoutPanel
            {
                RowCount = 1,
                ColumnCount = 2,
                ColumnStyles =
                {
                    new ColumnStyle(SizeType.Percent, 50),
                    new ColumnStyle(SizeType.Percent, 50)
                },
                Dock = DockStyle.Top,
                Padding = Padding.Empty,
                Margin = Padding.Empty,
                Font = DefaultFontFactory.ApplicationDefaultFont
            };

            controlButtonsTable.Controls.Add(_addButton, 0, 0);
            controlButtonsTable.Controls.Add(_removeButton, 1, 0);

            var mainTable = new TableLayoutPanel
            {
                ColumnCount = 1,
                ColumnStyles =
                {
                    new ColumnStyle(SizeType.Percent, 100)
                },
                Dock = DockStyle.Fill,
                RowCount = 2,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                Font = DefaultFontFactory.ApplicationDefaultFont
            };

            mainTable.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            mainTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 50));

            mainTable.Controls.Add(_itemsList, 0, 0);
            mainTable.Controls.Add(controlButtonsTable, 0, 1);
            Controls.Add(mainTable);
            ResumeLayout(true);
        }
    }
}
