/*
 * Represents one rendered matrix body cell. It pairs a cell definition with the data scope at the
 * meeting point of its row and column, and its size is fixed when it is constructed.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components.Matrix;
using Matrix = GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class RenderedMatrixCell : RenderComponentBase, IMatrixCell
    {
        private readonly Matrix _matrix;

        private readonly MatrixCell _cellDefinition;

        private readonly IDataScopeInternal _dataScope;

        private Length _width;

        private Length _height;
        public RenderedMatrixCell(Matrix matrix, MatrixCell cellDefinition, IDataScopeInternal dataScope, Length width, Length height)
        {
            _matrix = matrix;
            _cellDefinition = cellDefinition;
            _dataScope = dataScope;
            Width = width;
            Height = height;
        }
        /// <summary>
        /// Always empty.
        /// </summary>
        public string CellLabel => string.Empty;
        /// <summary>
        /// The name and output setting come from the matrix definition, so every cell of the matrix
        /// shares them.
        /// </summary>
        public string DataElementName => _matrix.MatrixDefinition.CellDataElementName;

        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput DataElementOutput => RenderTools.ConvertRdlDataElementOutput(_matrix.MatrixDefinition.CellDataElementOutput, _matrix.MatrixDefinition);

        /// <summary>
        /// Returns the first created item, or null when the cell has none.
        /// </summary>
        public IReportItem ReportItem => ReportItems.FirstOrDefault();

        public override IEnumerable<IRenderComponent> RenderComponents => ReportItems.Cast<IRenderComponent>();

        /// <summary>
        /// Each read asks the rendering context to create the items again from the cell definition
        /// in this cell's scope, so ReportItem and RenderComponents each start a fresh creation.
        /// </summary>
        public IEnumerable<IReportItem> ReportItems => _matrix.RenderingContext.CreateReportItems(_cellDefinition.ReportItems, _dataScope);

        /// <summary>
        /// Width and Height are set only by the constructor.
        /// </summary>
        public Length Width
        {
            get { return _width; }
            private set { _width = value; }
        }

        public Length Height
        {
            get { return _height; }
            private set { _height = value; }
        }
    }
}
