/*
 * One report section with its paging, height, color, keep-together and shrink settings, plus its
 * own disposable control collection.
 */
using System;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface ISection : IVisibleItem, IDisposable
    {
        byte ForceNewPage { get; }

        bool RepeatSection { get; }

        int Height { get; }

        int BackColor { get; }

        bool KeepTogether { get; }

        bool CanShrink { get; }

        IControlCollection OpenControlCollection();
    }
}
