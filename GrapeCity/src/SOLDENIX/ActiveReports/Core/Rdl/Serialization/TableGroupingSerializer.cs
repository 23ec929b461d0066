using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// Grouping serializer class
    /// </summary>
    internal sealed class TableGroupingSerializer : GroupingSerializer
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="manager">The manager object</param>
        public TableGroupingSerializer(RdlSerializationContext manager)
            : base(manager, "TableGrouping")
        {
        }

        /// <summary>
        /// With Break true, Start becomes StartAndEnd and any other value becomes Between; with
        /// false, StartAndEnd or Start becomes Start and anything else becomes None.
        /// </summary>
        protected override void ReadPageBreakAtEnd(Grouping obj, RdlXmlReader node)
        {
            if (node.Read(false))
                obj.PageBreak.BreakLocation = obj.PageBreak.BreakLocation == BreakLocation.Start ? BreakLocation.StartAndEnd : BreakLocation.Between;
            else
                obj.PageBreak.BreakLocation = obj.PageBreak.BreakLocation == BreakLocation.StartAndEnd || obj.PageBreak.BreakLocation == BreakLocation.Start ? BreakLocation.Start : BreakLocation.None;
        }

        /// <summary>
        /// With Break true, End or Between becomes StartAndEnd and anything else becomes Start;
        /// with false, StartAndEnd becomes End, End and Between are kept and anything else becomes None.
        /// </summary>
        protected override void ReadPageBreakAtStart(Grouping obj, RdlXmlReader node)
        {
            if (node.Read(false))
                obj.PageBreak.BreakLocation = obj.PageBreak.BreakLocation == BreakLocation.End || obj.PageBreak.BreakLocation == BreakLocation.Between ? BreakLocation.StartAndEnd : BreakLocation.Start;
            else
                obj.PageBreak.BreakLocation = obj.PageBreak.BreakLocation == BreakLocation.StartAndEnd ? BreakLocation.End : obj.PageBreak.BreakLocation == BreakLocation.End || obj.PageBreak.BreakLocation == BreakLocation.Between ? obj.PageBreak.BreakLocation : BreakLocation.None;
        }
    }
}
