/*
 * Holds the full manifest names of the viewer's embedded scripts, styles and per-language favicons
 * as fixed strings. Each name must match the embedded resource's name exactly for a lookup to find
 * it.
 */
namespace GrapeCity.ActiveReports.Web.Internal {
    /// <summary>
    /// Имена встроенных ресурсов просмотрщика, используемые везде по коду.
    /// </summary>
    internal static class ViewerAssets {
        /// <summary>
        /// The headless script is a separate resource from the full viewer script below it.
        /// </summary>
        public static string JsViewerHeadlessJsName { get; } = "GrapeCity.ActiveReports.Web.Resources.jsViewer.headless.min.js";
        public static string JsViewerJsName { get; } = "GrapeCity.ActiveReports.Web.Resources.jsViewer.min.js";
        public static string JsViewerCssName { get; } = "GrapeCity.ActiveReports.Web.Resources.jsViewer.min.css";
        public static string JsViewerChartJsName { get; } = "GrapeCity.ActiveReports.Web.Resources.jsViewer.chart.min.js";
        public static string JsViewerChartCssName { get; } = "GrapeCity.ActiveReports.Web.Resources.jsViewer.chart.min.css";
        /// <summary>
        /// These three names differ only in the language segment (en, zh, ja).
        /// </summary>
        public static string FavIconEn { get; } = "GrapeCity.ActiveReports.Web.Resources.en.favicon.ico";
        public static string FavIconZh { get; } = "GrapeCity.ActiveReports.Web.Resources.zh.favicon.ico";
        public static string FavIconJa { get; } = "GrapeCity.ActiveReports.Web.Resources.ja.favicon.ico";
    }
}
