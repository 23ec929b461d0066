/*
 * Gives a newly designed map viewport its default look by collecting property paths with their
 * values in a Settings object and handing both to the generic Stylize overload. The settings cover
 * margins, a top-to-bottom gradient background, a solid white border, a shadow, and labelled
 * meridian and parallel grid lines.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    using GrapeCity.ActiveReports;
    using GrapeCity.ActiveReports.Design;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
    using GrapeCity.ActiveReports.Design.DdrDesigner.DesignerUtilities;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.PageReportModel;
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed partial class MapDesigner : ReportItemDesigner, IComponentUpdateProvider, IComponentInvoker, IWizardProvider
    {
        private partial class DefaultStyle
        {
            private static void Stylize(MapViewport viewport)
            {
                // Each Add pairs a property path on the viewport with its value, mostly as text;
                // nothing reaches the viewport until the call at the end.
                MapDesigner.DefaultStyle.Settings<MapViewport> obj = new MapDesigner.DefaultStyle.Settings<MapViewport>();
                obj.Add(x => x.LeftMargin, "20pt");
                obj.Add(x => x.RightMargin, "0pt");
                obj.Add(x => x.TopMargin, "2pt");
                obj.Add(x => x.BottomMargin, "20pt");
                // Enum values go through ConvertEnum rather than being written as literal strings
                // like the other settings.
                obj.Add(x => x.Style.BackgroundGradientType, MapDesigner.ConvertEnum<BackgroundGradientType>(BackgroundGradientType.TopBottom));
                obj.Add(x => x.Style.BackgroundColor, "#DFE3E6");
                obj.Add(x => x.Style.BackgroundGradientEndColor, "#D3D7DA");
                obj.Add(x => x.Style.BorderStyle.Default, MapDesigner.ConvertEnum<BorderDrawingStyle>(BorderDrawingStyle.Solid));
                obj.Add(x => x.Style.BorderColor.Default, "White");
                obj.Add(x => x.Style.ShadowOffset, "1pt");
                obj.Add(x => x.MapMeridians.ShowLabels, "True");
                obj.Add(x => x.MapMeridians.Style.BorderColor.Default, "#C3CAD0");
                obj.Add(x => x.MapMeridians.Style.FontFamily, "Verdana");
                obj.Add(x => x.MapMeridians.Style.FontSize, "8pt");
                // Three format sections cover positive, negative and zero longitudes, and the
                // negative section drops the minus sign. For example, 45 shows as "45°E", -30 as
                // "30°W", and 0 as "0°".
                obj.Add(x => x.MapMeridians.Style.Format, "#°E;#°W;0°");
                obj.Add(x => x.MapMeridians.Style.Color, "#5E5E5E");
                obj.Add(x => x.MapParallels.ShowLabels, "True");
                obj.Add(x => x.MapParallels.Style.BorderColor.Default, "#C3CAD0");
                obj.Add(x => x.MapParallels.Style.FontFamily, "Verdana");
                obj.Add(x => x.MapParallels.Style.FontSize, "8pt");
                // Latitudes follow the same pattern, with N for positive and S for negative
                // values.
                obj.Add(x => x.MapParallels.Style.Format, "#°N;#°S;0°");
                obj.Add(x => x.MapParallels.Style.Color, "#5E5E5E");
                // The settings are applied to the viewport only at this point.
                global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.MapDesigner.DefaultStyle.Stylize<MapViewport>(viewport, obj);
            }
        }
    }
}
