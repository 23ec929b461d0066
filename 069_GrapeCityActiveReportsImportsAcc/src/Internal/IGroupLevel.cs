/*
 * One grouping level of a report: a sort order flag, the grouped expression, the grouping mode and
 * interval, keep-together setting, and whether header and footer bands exist.
 */
using System;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface IGroupLevel : IDisposable
    {
        bool SortOrder { get; }

        string ControlSource { get; }

        int GroupOn { get; }

        int GroupInterval { get; }

        byte KeepTogether { get; }

        bool GroupHeader { get; }

        bool GroupFooter { get; }
    }
}
