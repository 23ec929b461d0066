/*
 * Holds the width and height for a generated component.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models
{
    public sealed class ComponentSize
    {
        public ComponentSize(Length width, Length height)
        {
            Width = width;
            Height = height;
        }

        public Length Width { get; }

        public Length Height { get; }

        /// <summary>
        /// Both dimensions must be valid, defined and non-zero; a zero width with any height makes
        /// the whole size invalid.
        /// </summary>
        public bool IsValid => Width.IsValid && !Width.IsUndefined && !Width.IsZero && Height.IsValid && !Height.IsUndefined && !Height.IsZero;
    }
}
