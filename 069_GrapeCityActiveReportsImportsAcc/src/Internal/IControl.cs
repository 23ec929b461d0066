/*
 * Common control contract covering position, size, border and owning section, with visibility and
 * name inherited from IVisibleItem; implementations are disposable.
 */
using System;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface IControl : IVisibleItem, IDisposable
    {
        /// <summary>
        /// VisualControlBase builds this from the COM Section value, converted to an integer with
        /// the invariant culture.
        /// </summary>
        Section3 Section { get; }

        string Tag { get; }

        short Left { get; }

        short Top { get; }
        short Width { get; }

        short Height { get; }

        // ReSharper disable InconsistentNaming
        byte BorderStyle { get; }

        byte BorderWidth { get; }
        // ReSharper restore InconsistentNaming

        int BorderColor { get; }
    }
}
