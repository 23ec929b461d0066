/*
 * Builds the smart-panel pages for a map legend: a general page bound to LegendDesigner and a
 * title page bound to its nested TitleDesigner. Each page passes the service provider and a panel
 * name to ItemBasePage and fills itself in InitializeControls, which receives the designer that
 * the editors bind to. Each editor is identified by a resource label, a target object and a
 * property name string. That name comes from the designer's property descriptors or from Styles
 * constants.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static class LegendPages
	{
		public class GeneralPage : ItemBasePage<LegendDesigner>
		{
			public GeneralPage(IServiceProvider sp)
				: base(sp, "General_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, LegendDesigner designer)
			{
				// The legend-specific resource becomes the type text that MapSubItemLocationEditor
				// formats into its dock-outside-viewport label.
				controls.Add(
					new MapSubItemLocationEditor(ServiceProvider, designer.Location, Resources.MapSmartPanel.LegendDockOutsideRoot));
				AddEditor(Resources.MapSmartPanel.LegendGeneralLayoutLabel, designer, designer.LayoutProperty.Name);
				AddEditor(Resources.MapSmartPanel.LegendGeneralInterlacedRowsLabel, designer, designer.InterlacedRowsProperty.Name);
				AddEditor(Resources.MapSmartPanel.LegendGeneralInterlacedRowsColorLabel, designer, designer.InterlacedRowsColorProperty.Name);
				// Two-by-two grid: the auto-fit and equal-spacing switches share the first row,
				// and the minimum font size and wrap threshold share the second.
				AddTable(new TypedValueEditor[,]
				{
					{
						CreateEditor(Resources.MapSmartPanel.LegendGeneralAutoFitTextDisabledLabel, designer, designer.AutoFitTextDisabledProperty.Name),
						CreateEditor(Resources.MapSmartPanel.LegendGeneralEquallySpacedItemsLabel, designer, designer.EquallySpacedItemsProperty.Name)
					},
					{
						CreateEditor(Resources.MapSmartPanel.LegendGeneralMinFontSizeLabel, designer, designer.MinFontSizeProperty.Name),
						CreateEditor(Resources.MapSmartPanel.LegendGeneralTextWrapThresholdLabel, designer, designer.TextWrapThresholdProperty.Name)
					}
				});
			}
		}

		public class TitlePage : ItemBasePage<LegendDesigner.TitleDesigner>
		{
			public TitlePage(IServiceProvider sp)
				: base(sp, "Title_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, LegendDesigner.TitleDesigner designer)
			{
				AddEditor(Resources.MapSmartPanel.LegendTitleTextLabel, designer, designer.CaptionProperty.Name);
				// The background color editor targets designer.Style rather than the designer. The
				// text alignment editor below targets the designer itself, using the same kind of
				// Styles constant.
				AddEditor(Resources.MapSmartPanel.LegendTitleBackgroundColorLabel, designer.Style, Styles.BackgroundColor);
				AddHeader(Resources.CommonSmartPanel.Font);
				// All font settings come from one StyleFontEditor over the title style, indented
				// under the Font header.
				controls.Add(new StyleFontEditor(ServiceProvider, designer.Style).Indent());
				AddEditor(Resources.MapSmartPanel.LegendTitleTextAlignLabel, designer, Styles.TextAlign);
				AddHeader(Resources.MapSmartPanel.LegendTitleSeparatorGroupLabel);
				AddTable(new TypedValueEditor[,]
				{
					{
						CreateEditor(Resources.MapSmartPanel.LegendTitleSeparatorLabel, designer, designer.TitleSeparatorProperty.Name),
						CreateEditor(Resources.MapSmartPanel.LegendTitleSeparatorColorLabel, designer, designer.TitleSeparatorColorProperty.Name)
					}
				});
			}
		}
	}
}
