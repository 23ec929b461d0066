/*
 * Ordered list of StaticMember entries with a bulk add that tolerates null input.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [System.Serializable]
    public sealed class StaticMemberCollection : Collection<StaticMember>
    {
        public StaticMemberCollection()
        {
        }

        public void AddRange(IEnumerable<StaticMember> collection)
        {
            // Null input is ignored. Otherwise each element is appended through Add in sequence
            // order, with no duplicate check.
            if (collection == null)
            {
                return;
            }
            foreach (StaticMember cb in collection)
            {
                Add(cb);
            }
        }
    }
}
