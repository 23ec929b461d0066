/*
 * Presents an editable list of color expressions in a one-column grid and reports edits to its
 * host through two events. SetColors wraps each ExpressionInfo in a DesignColor row, puts the rows
 * in a DesignColors binding list and binds the grid to that list. Colors reads the rows back and
 * skips rows that have no expression. List changes pass from DesignColors through
 * ListChangedHandler to ListChanged, which stays silent until the first SetColors call completes.
 * Moves of the current cell raise ItemChanged, and Delete and CanDelete act on the grid's current
 * row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using DataGridViewComboboxColumnEx = GrapeCity.ActiveReports.Design.Controls.DataGridViewComboboxColumnEx;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.
    DesignerActionUI.Controls
{
    /// <summary>
    /// Most members read _designColors, which stays null until SetColors runs, so Delete, CanDelete
    /// and Colors must be used after SetColors.
    /// </summary>
    internal sealed class CustomColorsGrid : UserControl, INonSortableCollectionEditor
    {
        private readonly IServiceProvider _serviceProvider;
        private System.Windows.Forms.DataGridView _dataGrid;
        private const string CustomColorsMappingName = "DesignColors";
        /// <summary>
        /// Holds the row objects the grid is bound to; SetColors replaces it with a new list each
        /// time it is called.
        /// </summary>
        private DesignColors _designColors;
        private System.ComponentModel.IContainer components;

        public event EventHandler ItemChanged;
        public event EventHandler ListChanged;
        /// <summary>
        /// Starts true so the rows added and bound during the first SetColors do not raise
        /// ListChanged; SetColors clears it at its end, and nothing sets it back.
        /// </summary>
        private bool _suppressChangeEvents = true;

        public CustomColorsGrid(IServiceProvider serviceProvider)
        {
            _suppressChangeEvents = true;

            _serviceProvider = serviceProvider;

            InitializeComponent();

            InitializeControls();
            // Only current-cell moves are hooked here; list edits reach this control through the
            // DesignColors subscription made in SetColors.
            HookGridEvents();
        }

        private void HookGridEvents()
        {
            _dataGrid.CurrentCellChanged += CurrentCellChangedHandler;
        }

        private void UnhookGridEvents()
        {
            if (_dataGrid == null)
            {
                return;
            }
            _dataGrid.CurrentCellChanged -= CurrentCellChangedHandler;
        }

        private void CurrentCellChangedHandler(object sender, EventArgs e)
        {
            OnItemChanged();
        }

        private void OnItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Forwards the DesignColors list as the sender, so subscribers receive the list rather
        /// than this control.
        /// </summary>
        private void ListChangedHandler(object sender, EventArgs e)
        {
            if (_suppressChangeEvents)
            {
                return;
            }
            ListChanged?.Invoke(sender, e);
        }


        /// <summary>
        /// Does nothing when no colors are set or CanDelete refuses the current row, so callers
        /// need not check CanDelete first.
        /// </summary>
        public void Delete()
        {
            if (_designColors == null)
            {
                return;
            }

            if (!CanDelete)
            {
                return;
            }

            // Both indexes are read before removal because RemoveAt changes the grid rows that
            // CurrentCell refers to.
            var selectedRowIndex = _dataGrid.CurrentCell.RowIndex;
            var currentColumnIndex = _dataGrid.CurrentCell.ColumnIndex;
            _designColors.RemoveAt(selectedRowIndex);
            // If the removed row was the last real row and not the first, focus moves to the same
            // column one row up and the method returns without raising ItemChanged. For example,
            // with 3 colors and row 2 removed, Count becomes 2 and the cell at row 1 becomes
            // current.
            if (selectedRowIndex >= _designColors.Count && selectedRowIndex > 0)
            {
                _dataGrid.ClearSelection();
                _dataGrid.CurrentCell = _dataGrid[currentColumnIndex, selectedRowIndex - 1];
                return;
            }
            else
            {
                // In every other case focus jumps to the top-left cell, after which ItemChanged is
                // raised.
                _dataGrid.CurrentCell = _dataGrid[0, 0];
            }
            OnItemChanged();
        }

        public bool CanDelete
        {
            get
            {
                if (_designColors == null)
                {
                    return false;
                }
                // Refuses when there is no current cell, when the row index is outside the real
                // rows (such as the grid's new-row line at index Count), or when the only row
                // holds no expression yet.
                if (_dataGrid.CurrentCell == null
                    || _dataGrid.CurrentCell.RowIndex < 0
                    || _dataGrid.CurrentCell.RowIndex >= _designColors.Count
                    || (_dataGrid.CurrentCell.RowIndex == 0 && _designColors.Count == 1
                        && _designColors[0].ColorExpression == null))
                {
                    return false;
                }
                // Only rows not flagged IsNew can be deleted.
                return _designColors[_dataGrid.CurrentCell.RowIndex].IsNew == false;
            }
        }

        public ICollection GetEntries()
        {
            return Colors;
        }

        /// <summary>
        /// Returns all the items in the collection editor.
        /// </summary>
        public ExpressionInfo[] Colors
        {
            get
            {
                // Rows created through OnAddingNew carry a null expression until a color is
                // entered, and this filter drops them. For example, two set colors plus one fresh
                // blank row give an array of 2.
                List<ExpressionInfo> colorList = new List<ExpressionInfo>();

                foreach (DesignColor customColor in _designColors)
                {
                    if (customColor.ColorExpression != null)
                    {
                       colorList.Add(customColor.ColorExpression);
                    }
                }
                return colorList.ToArray();
            }
        }

        public void SetColors(ICollection<ExpressionInfo> colors)
        {
            // A null collection is treated as empty and gives a grid with no color rows.
            var designColorList = new List<DesignColor>(colors != null ? colors.Count : 0);
            if (colors != null)
            {
                foreach (ExpressionInfo color in colors)
                {
                    designColorList.Add(new DesignColor(color, _serviceProvider));
                }
            }
            _designColors = new DesignColors(designColorList, _serviceProvider);
            // Subscribed before RebindGrid, but ListChangedHandler still swallows the events until
            // the flag is cleared below.
            _designColors.ListChangedEvent += ListChangedHandler;
            RebindGrid();

            _suppressChangeEvents = false;
        }

        #region Component Design

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Detaches the cell-change handler so the disposed grid no longer calls back into this
            // control.
            if (disposing)
            {
                UnhookGridEvents();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Data Row

        /// <summary>
        /// One grid row: the grid's Color column edits the string form of the wrapped expression,
        /// and the IEditableObject methods let the binding list save and restore it during an edit.
        /// </summary>
        private sealed class DesignColor : IEditableObject, IServiceProvider
        {
            public const string CustomColorProperty = "Color";
            private ExpressionInfo _color;
            private ExpressionInfo _oldColor;
            private readonly IServiceProvider _serviceProvider;
            private bool _editing;
            private bool isNew;

            public DesignColor(ExpressionInfo color, IServiceProvider serviceProvider)
            {
                _color = color;
                _serviceProvider = serviceProvider;
                isNew = false;
            }

            [TypeConverter(typeof(ColorAlphaExpressionInfoConverter))]
            [Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor), typeof(UITypeEditor))]
            public string Color
            {
                // Each access makes a new StringExpressionInfoConverter and turns the stored
                // expression into display text.
                get
                { 
                    var converter = new StringExpressionInfoConverter();
                    return converter.ConvertToString(_color);
                }
                set
                {
                    var converter = new StringExpressionInfoConverter();
                    // A null value is parsed as ExpressionInfo.EmptyString instead, so the setter
                    // always stores the result of a conversion.
                    var colorExpression =
                        (ExpressionInfo)converter.ConvertFromString(
                            value ?? ExpressionInfo.EmptyString);
                    _color = colorExpression;
                }
            }

            internal ExpressionInfo ColorExpression
            {
                get { return _color; }
            }

            public object GetService(Type serviceType)
            {
                return _serviceProvider.GetService(serviceType);
            }

            public bool IsNew => isNew;

            public void EndEdit()
            {
                isNew = false;
                _editing = false;
            }

            public void CancelEdit()
            {
                _editing = false;
                // Puts back the value saved by BeginEdit by casting it to a string and passing it
                // through the Color setter.
                Color = (string)_oldColor;
            }

            public void BeginEdit()
            {
                // Repeated BeginEdit calls during one edit keep the first saved value, so
                // CancelEdit restores the state from before the whole edit.
                if (_editing)
                {
                    return;
                }
                _editing = true;
                _oldColor = (ExpressionInfo)Color;
            }
        }


        /// <summary>
        /// Binding list that allows add, edit and remove, creates blank rows for the grid's new-row
        /// line and reports every change through ListChangedEvent.
        /// </summary>
        private sealed class DesignColors : BindingList<DesignColor>
        {
            public DesignColors(IList<DesignColor> colors, IServiceProvider serviceProvider)
                : base(colors)
            {
                AllowNew = true;
                AllowEdit = true;
                AllowRemove = true;
                _serviceProvider = serviceProvider;
            }

            protected override void OnAddingNew(AddingNewEventArgs e)
            {
                base.OnAddingNew(e);
                // The new row holds a null expression, which the Colors property skips until a
                // color is set.
                e.NewObject = new DesignColor(null, _serviceProvider);
            }


            /// <summary>
            /// Inserts a second reference above the item and then removes the original, which has
            /// moved down by one. For example, [A,B,C] with index 1 becomes [B,A,B,C] and then
            /// [B,A,C]. The caller must pass an index of at least 1.
            /// </summary>
            public void MoveUp(int index)
            {
                var designColor = this[index];
                Insert(index - 1, designColor);
                RemoveAt(index + 1);
            }

            /// <summary>
            /// Inserts at index+2 because the copy must land below the next item, then removes the
            /// original, which is still at index. For example, [A,B,C] with index 0 becomes
            /// [A,B,A,C] and then [B,A,C].
            /// </summary>
            public void MoveDown(int index)
            {
                var designColor = this[index];
                Insert(index + 2, designColor);
                RemoveAt(index);
            }

            public event EventHandler ListChangedEvent;
            private readonly IServiceProvider _serviceProvider;

            /// <summary>
            /// Committing a new row raises ListChangedEvent here as well as through OnListChanged.
            /// </summary>
            public override void EndNew(int itemIndex)
            {
                base.EndNew(itemIndex);
                ListChangedEvent?.Invoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// Every BindingList notification (add, remove, item change, reset) is forwarded as a
            /// plain event with no details.
            /// </summary>
            protected override void OnListChanged(ListChangedEventArgs e)
            {
                base.OnListChanged(e);
                ListChangedEvent?.Invoke(this, EventArgs.Empty);
            }

        }

        #endregion

        #region DataGrid Setup
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CustomColorsGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CustomColorsGrid";
            this.Size = new System.Drawing.Size(175, 173);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Runs after InitializeComponent, so the size set at its end replaces the one set there.
        /// </summary>
        private void InitializeControls()
        {
            _dataGrid = DataGridEx.SmartPanelGrid(_serviceProvider);
            _dataGrid.RowHeadersVisible = false;
            _dataGrid.MultiSelect = false;
            ((System.ComponentModel.ISupportInitialize)(_dataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // colorsGrid
            // 
            this._dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._dataGrid.Location = new System.Drawing.Point(0, 0);
            this._dataGrid.Name = "colorsGrid";
            this._dataGrid.RowHeadersWidth = 20;
            this._dataGrid.Size = new System.Drawing.Size(224, 152);
            this._dataGrid.TabIndex = 0;
            this._dataGrid.RowHeadersWidth = 16;
            this.Controls.Add(this._dataGrid);
            this.Name = "ColorsGrid";
            this.Size = new System.Drawing.Size(224, 152);
            ((System.ComponentModel.ISupportInitialize)(this._dataGrid)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Sets up the grid by rebinding it.
        /// </summary>
        private void RebindGrid()
        {
            // The grid is hidden while its data source and columns are rebuilt, and the finally
            // block shows it again even if binding throws.
            _dataGrid.Hide();
            try
            {
                _dataGrid.DataSource = _designColors;
                // Setting DataSource may generate columns, and clearing them leaves only the
                // single color column added below.
                _dataGrid.Columns.Clear();

                var col = new DataGridColorColumn(_serviceProvider)
                {
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                    DataPropertyName = "Color",
                    HeaderText = GrapeCity.ActiveReports.Design.Resources.CommonResources.CustomColorHeader
                };

                _dataGrid.Columns.Add(col);
                // Rows take the combo column's height so the color editor cell fits in each row.
                _dataGrid.RowTemplate.Height = DataGridViewComboboxColumnEx.ComboHeight;
            }
            finally
            {
                _dataGrid.Show();
            }
        }
        #endregion
    }
}
