/*
 * Exposes an overflow placeholder item at render time, reading its overflow name straight from the
 * report definition that the base program holds.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    internal sealed class OverflowPlaceHolder: ReportItemProgramBase, IOverflowPlaceHolder
    {
        public OverflowPlaceHolder(IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal parentContext)
            : base(program, parentContext)
        {
        }

        /// <summary>
        /// This is a direct cast, so a definition of any other type throws InvalidCastException.
        /// </summary>
        internal PageReportModel.OverflowPlaceHolder Definition => (PageReportModel.OverflowPlaceHolder)ReportItemDefinition;

        public string OverflowName => Definition.OverflowName;
    }
}
