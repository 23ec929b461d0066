namespace GrapeCity.ActiveReports.Chart.Internal
{
    using System.Linq;
    using GrapeCity.ActiveReports.Chart.Graphics;

    /// <summary>
    /// Converts styling objects from the chart-area context to the drawing surface. The
    /// preserveColor flag decides whether the source color is kept. ResetMap clears the per-chart
    /// coordinate mapping, so it belongs between charts.
    /// </summary>
    internal interface IBackdropTranslator
    {
        /// <summary>
        /// Translates backdrop object from one context to another (from chartarea to drawing surface).
        /// </summary>
        /// <param name="bk">Original backdrop object.</param>
        /// <param name="preserveColor">Whether to keep the object's color.</param>
        /// <returns>Translated backdrop object.</returns>
        Backdrop Translate(Backdrop bk, bool preserveColor);

        /// <summary>
        /// Translates line object from one context to another (from chartarea to drawing surface).
        /// </summary>
        /// <param name="li">Line object to translate.</param>
        /// <param name="preserveColor">Whether to keep the object's color.</param>
        /// <returns>Translated line object.</returns>
        Line Translate(Line li, bool preserveColor);

        /// <summary>
        /// Translates text style object from one context to another (from chartarea to drawing surface).
        /// </summary>
        /// <param name="ts">Text style object to translate.</param>
        /// <param name="preserveColor">Whether to keep the object's color.</param>
        /// <returns>Translated text style object.</returns>
        TextStyle Translate(TextStyle ts, bool preserveColor);

        /// <summary>
        /// Clears CoordinateMappingDictionary for the current rendering chart.
        /// </summary>
        void ResetMap();
    }
}
