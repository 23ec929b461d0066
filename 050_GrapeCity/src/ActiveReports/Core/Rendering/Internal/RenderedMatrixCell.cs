/*
 * Represents one rendered cell of a matrix. It keeps the owning matrix, the cell's definition, its
 * data scope and a fixed width and height, and builds the cell's report items from the definition
 * within that data scope when asked. Data element name and output come from the owner matrix's
 * definition, so every cell of one matrix reports the same values for them.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Data;
using Matrix = GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix;
using RdlMatrixCell = GrapeCity.ActiveReports.PageReportModel.MatrixCell;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class RenderedMatrixCell : RenderComponent, IMatrixCell
	{
		private readonly Matrix ownerMatrix;
		private readonly RdlMatrixCell cellDef;
		private readonly IDataScopeInternal _dataCell;
		private Length _width;
		private Length _height;

		public RenderedMatrixCell(Matrix matrix, RdlMatrixCell cellDef, IDataScopeInternal dataCell, Length width, Length height)
		{
			this.ownerMatrix = matrix;
			this.cellDef = cellDef;
			this._dataCell = dataCell;
			Width = width;
			Height = height;
		}

		public string CellLabel => string.Empty;

		public string DataElementName => this.ownerMatrix.MatrixDefinition.CellDataElementName;

		public DataElementOutput DataElementOutput => RenderTools.ConvertRdlDataElementOutput(ownerMatrix.MatrixDefinition.CellDataElementOutput, ownerMatrix.MatrixDefinition);

		/// <summary>
		/// Each read of ReportItems calls CreateReportItems on the rendering context again, so both
		/// this property and RenderComponents go through it. This returns the first item, or null
		/// when the cell has none.
		/// </summary>
		public IReportItem ReportItem => ReportItems.FirstOrDefault();

		public override IEnumerable<IRenderComponent> RenderComponents => ReportItems.Cast<IRenderComponent>();

		public IEnumerable<IReportItem> ReportItems => ownerMatrix.RenderingContext.CreateReportItems(this.cellDef.ReportItems, this._dataCell);

		public Length Width
		{
			get => _width;
			private set => _width = value;
		}

		public Length Height
		{
			get => _height;
			private set => _height = value;
		}
	}
}
