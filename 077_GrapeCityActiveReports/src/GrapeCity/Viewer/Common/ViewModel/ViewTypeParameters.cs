/*
 * Immutable value that pairs a ViewType with a row count and a column count; a constructor sets
 * all three once and read-only getters return them.
 */
using System.ComponentModel;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common.ViewModel
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public struct ViewTypeParameters
    {
        private readonly ViewType _viewType;
        private readonly int _rowsCount;
        private readonly int _columnsCount;

        public ViewTypeParameters(ViewType viewType, int rowsCount, int columnsCount)
        {
            _viewType = viewType;
            _rowsCount = rowsCount;
            _columnsCount = columnsCount;
        }

        /// <summary>
        /// Shorthand for a one-cell layout: ViewTypeParameters(x) equals ViewTypeParameters(x, 1,
        /// 1). A default(ViewTypeParameters) gives 0 rows and 0 columns instead.
        /// </summary>
        public ViewTypeParameters(ViewType viewType) : this(viewType, 1, 1)
        {
        }

        public ViewType ViewType
        {
            get { return _viewType; }
        }

        public int RowsCount
        {
            get { return _rowsCount; }
        }

        public int ColumnsCount
        {
            get { return _columnsCount; }
        }
    }
}
