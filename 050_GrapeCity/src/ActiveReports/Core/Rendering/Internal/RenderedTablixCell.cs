/*
 * Builds the rendered form of one tablix body cell from its definition and the data scope of that
 * cell. The constructor reads the data element name, output mode, merge policy and contents once.
 * Afterwards the properties only expose them, because their setters are private. Contents are
 * created through the rendering context only when the definition has contents, so CellContents can
 * stay null.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using System;
using GrapeCity.ActiveReports.Rendering;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class RenderedTablixCell : RenderComponent, ITablixCell
    {
        private ICellContents cellContents;
        private string dataElementName;
        private DataElementOutput dataElementOutput;
        private MergePolicy autoMerge;

        // ReSharper disable once TooManyArguments
        public RenderedTablixCell(IReportRenderingContext renderingContext, TablixCell cellDef, IDataScopeInternal dataCell)
        {
            if (cellDef == null)
                throw new ArgumentNullException(nameof(cellDef));
            if (dataCell == null)
                throw new ArgumentNullException(nameof(dataCell));

            // Null when the cell has no contents; it is still passed to GetDataElementOutput.
            var reportItemDef = cellDef.CellContents?.ReportItem;
            DataElementName = cellDef.DataElementName;
            DataElementOutput = GetDataElementOutput(cellDef, reportItemDef);
            AutoMerge = cellDef.AutoMergeMode;

            // Without contents no report item is created, so consumers must allow a null
            // CellContents.
            if (cellDef.CellContents != null)
            {
                var reportItem = renderingContext.CreateReportItem(reportItemDef, dataCell);
                // Spans are taken from the definition as they are; hidden rows or columns do not
                // change them here.
                CellContents = new CellContents2(cellDef.CellContents.ColSpan, cellDef.CellContents.RowSpan, reportItem);
            }
        }

        public ICellContents CellContents
        {
            get => cellContents;
            private set => cellContents = value;
        }

        public string DataElementName
        {
            get => dataElementName;
            private set => dataElementName = value;
        }

        public DataElementOutput DataElementOutput
        {
            get => dataElementOutput;
            private set => dataElementOutput = value;
        }

        public MergePolicy AutoMerge
        {
            get => autoMerge;
            private set => autoMerge = value;
        }

        private static DataElementOutput GetDataElementOutput(TablixCell cellDef, ReportItem reportItemDef)
        {
            // Auto is resolved locally to ContentsOnly, so a cell marked Auto never reaches the
            // shared converter.
            if (cellDef.DataElementOutput == PageReportModel.DataElementOutput.Auto)
                return DataElementOutput.ContentsOnly;
            return RenderTools.ConvertRdlDataElementOutput(cellDef.DataElementOutput, reportItemDef);
        }
    }
}
