/*
 * ContentPlaceHolder is a report item whose definition is a CustomReportItem. It builds its child
 * items from that definition in its own data scope and always reports its data output as contents
 * only.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.RenderingTree;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Programs;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.Graph.Lazy;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    internal sealed class ContentPlaceHolder : ReportItem, IContentPlaceHolder
    {
        public ContentPlaceHolder(IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal dataScope)
            : base(program, dataScope)
        {
        }

        /// <inheritdoc/>
        internal new PageReportModel.CustomReportItem ReportItemDefinition => base.ReportItemDefinition as PageReportModel.CustomReportItem;

        /// <summary>
        /// Determines the dataelementoutput of an item
        /// </summary>
        public override DataElementOutput DataElementOutput => DataElementOutput.ContentsOnly;

        /// <inheritdoc/>
        public IEnumerable<IReportItem> ReportItems => RenderingContext.CreateReportItems(this.ReportItemDefinition.ReportItems, DataScope);

        /// <inheritdoc/>
        public bool ConsumeWhiteSpace => ParentReport.ConsumeContainerWhitespace
            || (ReportItemDefinition.CustomProperties["ConsumeWhiteSpace"] != null
                && ReportItemDefinition.CustomProperties["ConsumeWhiteSpace"].Value.ToString().Equals(bool.TrueString, StringComparison.InvariantCultureIgnoreCase));
    }
}
