/*
 * The root list of chart members for one hierarchy, category or series.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using System.Collections.ObjectModel;

    internal class ChartHierarchy
    {
        public Collection<ChartMember> ChartMembers = new Collection<ChartMember>();
    }
}
