/*
 * Sets the default look of a map legend and its title. One overload builds a table that pairs
 * property selectors with default values, then passes the legend and the table to a two-argument
 * Stylize overload of the nested DefaultStyle helper.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Rdl;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Components;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.Win.DdrDesigner;
using GrapeCity.ActiveReports.Design.Win.DdrDesigner.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    /// <summary>
    /// Provides access to the map control designer.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never ), ToolboxItem( false )]
    internal sealed partial class MapDesigner : ReportItemDesigner, IComponentUpdateProvider, IComponentInvoker, IWizardProvider
    {
        private partial class DefaultStyle
        {
            /// <summary>
            /// Overload for MapLegend. Despite its name, objectType is the legend instance being
            /// styled, not a type.
            /// </summary>
            private static void Stylize( MapLegend objectType )
            {
                // The collection initializer calls Add once per pair, so the entries stay in the
                // order listed. Selectors can reach into nested objects, such as
                // Style.BorderStyle.Default or MapLegendTitle.Style. Sizes are given as point
                // strings. Enum values go through ConvertEnum rather than being stored directly.
                var settings = new Settings<MapLegend>
                {
                    { x => x.LeftMargin, "0pt" },
                    { x => x.RightMargin, "2pt" },
                    { x => x.TopMargin, "2pt" },
                    { x => x.BottomMargin, "2pt" },
                    { x => x.Style.BackgroundColor, "#BDBDBD" },
                    { x => x.Style.BackgroundGradientType, ConvertEnum<BackgroundGradientType>( BackgroundGradientType.None ) },
                    { x => x.Style.BorderStyle.Default, ConvertEnum<BorderDrawingStyle>( BorderDrawingStyle.None ) },
                    { x => x.Style.FontFamily, "Verdana" },
                    { x => x.Style.Color, "#5E5E5E" },
                    { x => x.Style.ShadowOffset, "1pt" },
                    { x => x.MapLegendTitle.Style.BackgroundColor, "#00FFFFFF" },
                    { x => x.MapLegendTitle.Style.FontFamily, "Verdana" },
                    { x => x.MapLegendTitle.Style.FontSize, "12pt" },
                    { x => x.MapLegendTitle.Style.FontWeight, ConvertEnum<FontWeight>( FontWeight.Bold ) },
                    { x => x.MapLegendTitle.Style.Color, "#5E5E5E" }
                };
                // Having two arguments, this call resolves to the overload that applies the
                // settings table, not back to this method.
                Stylize( objectType, settings );
            }
        }
    }
}
