/*
 * Gives a map color scale a fixed default look by pairing property selectors with default values
 * and handing them to a shared apply step. The defaults cover zero margins, a short tick mark,
 * grey bar border and text, a white background with no gradient or border, Verdana text with a
 * grouped number format, and a bold 10pt title.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using BackgroundGradientType = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BackgroundGradientType;
using FontWeight = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed partial class MapDesigner : ReportItemDesigner, IComponentUpdateProvider, IComponentInvoker, IWizardProvider
	{
		private partial class DefaultStyle
		{
			private static void Stylize(MapColorScale a)
			{
				// Each entry maps a lambda selecting a property path, including nested Style and
				// title paths, to its default; enum defaults pass through ConvertEnum instead of
				// being written as literals.
				var settings = new Settings<MapColorScale>
				{
					{ x => x.LeftMargin, "0pt" },
					{ x => x.RightMargin, "0pt" },
					{ x => x.TopMargin, "0pt" },
					{ x => x.BottomMargin, "0pt" },
					{ x => x.TickMarkLength, "2pt" },
					{ x => x.ColorBarBorderColor, "#5e5e5e" },
					{ x => x.HideEndLabels, "False" },
					{ x => x.NoDataText, "No data" },
					{ x => x.Style.BackgroundGradientType, ConvertEnum(BackgroundGradientType.None) },
					{ x => x.Style.BackgroundColor, "White" },
					{ x => x.Style.BorderStyle.Default, ConvertEnum(BorderDrawingStyle.None) },
					{ x => x.Style.BorderColor.Default, "#5e5e5e" },
					{ x => x.Style.FontFamily, "Verdana" },
					{ x => x.Style.Format, "#,##0.##" },
					{ x => x.Style.Color, "#5e5e5e" },
					{ x => x.Style.ShadowOffset, "1pt" },
					{ x => x.MapColorScaleTitle.Style.FontFamily, "Verdana" },
					{ x => x.MapColorScaleTitle.Style.FontSize, "10pt" },
					{ x => x.MapColorScaleTitle.Style.FontWeight, ConvertEnum(FontWeight.Bold) },
					{ x => x.MapColorScaleTitle.Style.Color, "#5E5E5E" }
				};
				// The values are applied by the two-argument Stylize overload, which receives the
				// finished settings collection.
				Stylize(a, settings);
			}
		}
	}
}
