namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    /// <summary>
    /// Представляет собой закрытую часть класса Series, которая участвует
    /// в рисовании серии
    /// </summary>
    internal sealed class DefaultSeriesStyles : GrapeCity.ActiveReports.Core.Rendering.Tablix2.SeriesStyleSet
    {
    }
}
