/*
 * Exposes one column of a tablix view model as a selectable designer object whose Width can be
 * edited in a property grid. Everything goes through the view model given to Initialize, which
 * also registers an action list and drops that reference on dispose; after that, members fall back
 * to empty or default results. GetReportItems gathers the report items of the column's cells. The
 * Width setter resizes the column inside one ComponentUpdate, either spreading the change over the
 * other columns of a grid parent or resizing the whole component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    internal sealed class TablixColumnDescriptor : GridRowColumn
    {
        /// <summary>
        /// Null before Initialize and after disposal, which sends every member down its fallback
        /// branch.
        /// </summary>
        private TxViewModel _viewModel;

        /// <summary>
        /// Zero-based position in the view model's Columns; an index at or past Count makes
        /// GetReportItems and Width throw InvalidOperationException.
        /// </summary>
        public int Index { get; set; }

        public bool KeepSelected { get; set; }

        public void Initialize(TxViewModel viewModel)
        {
            _viewModel = viewModel;
            ActionLists.Add(new ReportItemActionList(this));
            Initialize();

            // After disposal, Parent and Designer return null and Width reads as Length.Zero.
            Disposed += (_, _) => _viewModel = null;
        }

        public override ReportItem Parent => _viewModel?.Designer == null ? null : (ReportItem)_viewModel.Designer.Component;

        public override Control Designer => _viewModel?.Designer is not null ? _viewModel.Designer : null;

        public override ReportItemCollection GetReportItems()
        {
            var result = new ReportItemCollection();

            if (_viewModel == null)
                return result;

            if (Index >= _viewModel.Columns.Count)
                throw new InvalidOperationException();

            var column = _viewModel.Columns[Index];
            var tx = _viewModel;
            var cells = tx.GetCellsForColumns(new List<TxColumn> {column});
            foreach (var cell in cells)
                result.Add(cell.ReportItem);

            return result;
        }

        [ShadowProperty("PropertyColumnWidth", "PropertyColumnWidthDescription")]
        [LocalizedCategory("Layout")]
        public Length Width
        {
            get {
                if (_viewModel == null)
                    return Length.Zero;
                if (Index >= _viewModel.Columns.Count)
                    throw new InvalidOperationException();
                return _viewModel.Columns[Index].Width;
            }
            set {
                if (_viewModel == null)
                    return;
                if (Index >= _viewModel.Columns.Count)
                    throw new InvalidOperationException();
                // With one column, a width edit is ignored.
                if (_viewModel.Columns.Count <= 1)
                    return;
                var column = _viewModel.Columns[Index];
                if (column.Width == value)
                    return;
                var tablixDesigner = _viewModel.Designer;
                var mw = _viewModel.GetMinWidth(column);
                var cw = tablixDesigner.ComponentWidth;
                // Requests below the column's minimum width are raised to that minimum.
                var nextSize = value >= mw ? value : mw;
                var cnWidth = column.Width;
                var delta = nextSize - cnWidth;
                var zero = tablixDesigner.DesignerCultureService.ZeroLength;
                using (new ComponentUpdate(tablixDesigner.Component)) {
                    if (tablixDesigner.IsParentGrid) {
                        // Other columns take the opposite change in proportion to their share of
                        // the remaining width. For example, with cw 10, this column at 4 and
                        // others at 2 and 4, a delta of +3 moves them by -1 and -2. Delta is then
                        // recomputed as cw minus the new column total (3 here), so a grid parent
                        // keeps its width.
                        if (ReportDesignHelpers.ApproxGreater(cw, cnWidth)) {
                            foreach (var column2 in _viewModel.Columns.Where(a => a != column))
                                _viewModel.ResizeColumn(column2, Length.Multiply(delta, -column2.Width.ToTwips() / (cw - cnWidth).ToTwips()), zero);
                            delta = cw - _viewModel.Columns.Select(a => a.Width).Aggregate(zero, (a, b) => a + b);
                        }
                    }

                    var size = tablixDesigner.RestrictToMinMaxSize(new DesignSize(tablixDesigner.ComponentWidth + delta, tablixDesigner.ComponentHeight));
                    // Shrinking always applies; growth applies only if the min/max restriction
                    // still lets the component get wider.
                    if (delta < Length.Zero || size.Width > tablixDesigner.ComponentWidth) {
                        _viewModel.ResizeColumn(column, delta, zero);
                        if (tablixDesigner.IsParentGrid) {
                            // A grid parent re-reads sizes from the view model, while other
                            // parents get their ComponentSize set directly.
                            tablixDesigner.SyncSizesWithViewModel();
                            tablixDesigner.ViewModel.Update(false);
                        }
                        else {
                            tablixDesigner.SetShadowProperty("ComponentSize", size);
                        }
                    }
                }
            }
        }

        public override string GetComponentName()
        {
            // The suffix is one-based, so Index 0 gives "_Column1".
            return $"{Parent.Name}_Column{Index + 1}";
        }

        public override string GetClassName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Property edits resolve to this descriptor, so Width's own getter and setter handle them.
        /// </summary>
        public override object GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
        {
            return this;
        }
    }
}
