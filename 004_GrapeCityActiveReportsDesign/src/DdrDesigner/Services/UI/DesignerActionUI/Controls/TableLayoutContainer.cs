/*
 * Lays out a grid of editor controls for a designer action panel, with rows stacked under an
 * optional heading label. Editors is stored as a [column, row] array, and Create transposes a
 * [row, column] input into it. InitializeComponent then adds the label and every cell to Controls.
 * OnLayout and GetDesiredSize both call DoLayout, which positions each row for a given width and
 * returns the total size. The _isInitialized flag stops layout from running before the controls
 * are added or while a layout pass is already running.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal partial class TableLayoutContainer : DesignerActionContainer
    {
        /// <summary>
        /// Enumerates Editors in the array's own order, all rows of column 0 before column 1. A
        /// null cell passes through as null, and any other cell that is not a TypedValueEditor
        /// makes the cast throw when it is reached.
        /// </summary>
        public IEnumerable<TypedValueEditor> Items
        {
            get
            {
                return Editors.Cast<TypedValueEditor>();
            }
        }

        public string LabelText
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }

        public static TableLayoutContainer Create(IServiceProvider arg, Control[,] editors)
        {
            // The input is indexed [row, column], so dimension 1 gives the column count. Editors
            // is assigned only after the constructor runs, so autoGenerateControls is false and
            // InitializeComponent is called here once Editors is in place.
            var container = new TableLayoutContainer(arg, null, false, editors.GetLength(1), editors.GetLength(0))
            {
                Editors = Transpose(editors)
            };

            container.InitializeComponent();
            return container;
        }

        private static T[,] Transpose<T>(T[,] array)
        {
            var rowsCount = array.GetLength(0);
            var columnsCount = array.GetLength(1);
            var transposed = new T[columnsCount, rowsCount];
            for (var i = 0; i < rowsCount; i++)
            {
                for (var j = 0; j < columnsCount; j++)
                {
                    transposed[j, i] = array[i, j];
                }
            }
            return transposed;
        }

        protected TableLayoutContainer(IServiceProvider serviceProvider, object owner, bool autoGenerateControls, int columnsCount, int rowsCount) : base(serviceProvider, false)
        {
            _cachedLayoutSize = Size.Empty;
            Editors = new Control[columnsCount, rowsCount];
            _owner = owner;
            _columnsCount = columnsCount;
            _rowsCount = rowsCount;
            // When this is true, a derived CreateControls must fill Editors. When it is false, the
            // caller must call InitializeComponent later, and until then layout returns an empty
            // size.
            if (autoGenerateControls)
            {
                InitializeComponent();
            }
        }

        /// <summary>
        /// _isInitialized stays false while controls are created, so any layout triggered meanwhile
        /// does nothing. CreateControls runs first so a derived class can set the heading text and
        /// fill Editors, and the label is added only if its text is non-empty afterwards.
        /// </summary>
        protected void InitializeComponent()
        {
            _isInitialized = false;
            Dock = DockStyle.Top;
            using (new SuspendLayoutTransaction(this, true))
            {
                _label = new ControlGroupHeadingLabel(ServiceProvider);
                CreateControls(_owner);
                if (!string.IsNullOrEmpty(_label.Text))
                {
                    Controls.Add(_label);
                }

                var editors = Editors;
                var upperBoundX0 = editors.GetUpperBound(0);
                var upperBoundX1 = editors.GetUpperBound(1);
                for (var i = editors.GetLowerBound(0); i <= upperBoundX0; i++)
                {
                    for (var j = editors.GetLowerBound(1); j <= upperBoundX1; j++)
                    {
                        var editor = editors[i, j];
                        Controls.Add(editor);
                    }
                }
                _isInitialized = true;
            }
        }

        protected virtual void CreateControls(object owner)
        {
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            DoLayout(ClientSize.Width);
        }

        /// <summary>
        /// Clearing _isInitialized on entry makes any nested OnLayout raised by SetBounds return at
        /// once. The finally block sets it back even if positioning throws.
        /// </summary>
        private Size DoLayout(int width)
        {
            if (!_isInitialized)
            {
                return Size.Empty;
            }
            _isInitialized = false;

            try
            {
                bool heightAssigned = !string.IsNullOrEmpty(_label.Text);
                int y = heightAssigned ? _label.Bottom : 0;

                using (new SuspendLayoutTransaction(this, true))
                {
                    for (var i = 0; i < _rowsCount; i++)
                    {
                        var row = GetEditorsRow(i)
                            .Where(c => c != null)
                            .ToArray();

                        // A row whose cells are all null takes no vertical space.
                        if (row.Length == 0)
                        {
                            continue;
                        }

                        var firstControl = row[0];
                        var indent = LayoutUtils.GetIndention(ControlRendering, firstControl);
                        var gutters = new int[row.Length - 1];
                        for (var j = 1; j < row.Length; j++)
                        {
                            // Gutters are measured between adjacent non-null controls of the row.
                            gutters[j - 1] = LayoutUtils.GetGutter(ControlRendering, row[j - 1], row[j]);
                        }

                        var availableColumnsCount = FitColumns ? row.Length : _columnsCount;
                        var gutter = gutters.Length != 0
                            ? gutters.Sum()
                            : LayoutUtils.GetGutter(ControlRendering, firstControl, firstControl) * (availableColumnsCount - 1);
                        // Example: width 300, indent 10, two controls with a 6-pixel gutter, three
                        // columns and FitColumns false gives (300 - 10 - 6) / 3 = 94. A lone
                        // control has no measured gutters, so gutter(first, first) is reserved
                        // once for each remaining column gap.
                        var columnWidth = (width - indent - gutter) / availableColumnsCount;
                        var maxY = 0;
                        var maxHeight = 0;

                        for (var j = 0; j < row.Length; j++)
                        {
                            var x = j == 0
                                ? indent
                                : row[j - 1].Right + gutters[j - 1];
                            var control = row[j];
                            // Stack panels get the height they prefer at the column width. Other
                            // controls keep their current height and are only moved and resized
                            // horizontally.
                            if (control is StackPanel stackPanel)
                            {
                                var editorPreferredSize = stackPanel.GetPreferredSize(new Size(columnWidth, int.MaxValue));
                                stackPanel.SetBounds(x, y, columnWidth, editorPreferredSize.Height, BoundsSpecified.All);
                            }
                            else
                            {
                                control.SetBounds(x, y, columnWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                            }
                            maxHeight = Math.Max(maxHeight, control.Height);
                            maxY = Math.Max(maxY, control.Bottom);
                        }

                        // Bottom-docked controls shorter than the tallest control in the row are
                        // moved down by the difference, which lines their bottoms up with it. The
                        // next row starts at the lowest bottom.
                        row.Where(f => f.Dock == DockStyle.Bottom && f.Height != maxHeight).ForEach(f =>
                        {
                            f.SetBounds(f.Location.X, f.Location.Y + maxHeight - f.Height, 0, 0, BoundsSpecified.Location);
                        });

                        y = maxY;
                    }

                    if (heightAssigned)
                    {
                        _label.Width = width;
                    }
                }
                return new Size(width, y);
            }
            finally
            {
                _isInitialized = true;
            }
        }

        protected virtual bool FitColumns { get { return false; } }

        private IEnumerable<Control> GetEditorsRow(int rowIndex)
        {
            for (var i = 0; i < _columnsCount; i++)
            {
                yield return Editors[i, rowIndex];
            }
        }

        /// <summary>
        /// The last result is reused while the width is unchanged, so this path lays out again only
        /// when the parent width differs.
        /// </summary>
        public override Size GetDesiredSize(Size parentSize)
        {
            if (_cachedLayoutSize.Width == parentSize.Width)
            {
                return _cachedLayoutSize;
            }
            _cachedLayoutSize = DoLayout(parentSize.Width);
            return _cachedLayoutSize;
        }
    }
}
