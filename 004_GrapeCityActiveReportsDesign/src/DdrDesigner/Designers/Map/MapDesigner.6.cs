/*
 * Supplies the default look for a map title as part of the map designer's nested DefaultStyle
 * helper. It sets 2pt margins on every side, the background color, no gradient, a gray border
 * color, no border style, bold white 20pt Verdana text and a zero shadow offset. All of these go
 * into one settings collection that is then passed on in a single call.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    /// <summary>
    /// Defines a designer for map report item
    /// </summary>
    [ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed partial class MapDesigner : ReportItemDesigner, IComponentUpdateProvider, IComponentInvoker, IWizardProvider
    {
        private partial class DefaultStyle
        {
            /// <summary>
            /// Private and static, so only code inside DefaultStyle can call it.
            /// </summary>
            private static void Stylize(MapTitle reportItem)
            {
                // Each entry pairs a property path, written as an expression, with its value.
                // Nested paths such as Style.BorderColor.Default reach into the title's style
                // object. Enum values go through ConvertEnum rather than being typed as literal
                // text.
                Settings<MapTitle> settings = new Settings<MapTitle>
                {
                    { x => x.LeftMargin, "2pt" },
                    { x => x.RightMargin, "2pt" },
                    { x => x.TopMargin, "2pt" },
                    { x => x.BottomMargin, "2pt" },
                    { x => x.Style.BackgroundColor, "#00FFFFFF" },
                    { x => x.Style.BackgroundGradientType, ConvertEnum(BackgroundGradientType.None) },
                    { x => x.Style.BorderColor.Default, "Gray" },
                    { x => x.Style.BorderStyle.Default, ConvertEnum(BorderDrawingStyle.None) },
                    { x => x.Style.FontFamily, "Verdana" },
                    { x => x.Style.FontSize, "20pt" },
                    { x => x.Style.FontWeight, ConvertEnum(global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight.Bold) },
                    { x => x.Style.Color, "White" },
                    { x => x.Style.ShadowOffset, "0pt" }
                };
                // Hands the title and the finished collection, with every entry, to the
                // two-argument Stylize overload.
                Stylize(reportItem, settings);
            }
        }
    }
}
