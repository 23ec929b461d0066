using System.Collections.ObjectModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// A collection of hex-coded RGB expressions as defined in the Cascading Style Specification.
    /// </summary>
    public class CustomPaletteColorsCollection : Collection<ExpressionInfo>
    {
    }
}
