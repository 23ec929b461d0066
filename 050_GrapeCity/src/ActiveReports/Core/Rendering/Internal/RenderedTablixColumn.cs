/*
 * Wraps one column definition for rendering: a null definition throws, and the width is read once
 * in the constructor and cannot change afterwards.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class RenderedTablixColumn : ITablixColumn
    {
        private Length width;

        internal RenderedTablixColumn(TablixColumn column)
        {
            if (column == null)
                throw new ArgumentNullException(nameof(column));
            Width = column.Width;
        }

        public Length Width
        {
            get => width;
            private set => width = value;
        }
    }
}
