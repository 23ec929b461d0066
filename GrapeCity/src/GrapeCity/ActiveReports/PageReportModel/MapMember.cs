using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Map member with a grouping and a single nested child member.
    /// </summary>
    public sealed class MapMember
    {
        ///<summary>Initializes MapMember with set default values.</summary>
        public MapMember()
        {
        }

        /// <summary>
        /// Grouping to be used in rendering the map member.
        /// </summary>
        public Grouping Group { get; set; }

        /// <summary>
        /// Specified child <see cref="MapMember"/> objects.
        /// </summary>
        public MapMember ChildMember { get; set; }
    }
}
