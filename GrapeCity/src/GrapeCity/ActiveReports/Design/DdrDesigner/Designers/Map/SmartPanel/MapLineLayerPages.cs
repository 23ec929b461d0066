/*
 * Builds the smart-panel pages for a map line layer's line template. The general page covers label
 * text, placement and offsets, and the appearance page covers border, background, line and shadow
 * settings. Both pages bind to the same LineTemplateDesigner and lay out editors in
 * InitializeControls with group headings, side-by-side tables and indented single editors. Style
 * values are addressed through Styles constants, and template-specific values through the
 * designer's property names.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static class MapLineLayerPages
	{
		public class GeneralPage : ItemBasePage<LineTemplateDesigner>
		{
			public GeneralPage(IServiceProvider sp)
				: base(sp, "General_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, LineTemplateDesigner designer)
			{
				controls.Add(CreateEditor(Resources.MapSmartPanel.LabelTextLabel, designer, designer.LabelProperty.Name));
				controls.Add(CreateEditor(Resources.MapSmartPanel.LabelPlacementLabel, designer, designer.LabelPlacementProperty.Name));
				// The X and Y offsets share one row.
				controls.Add(
					TableLayoutContainer.Create(
						ServiceProvider,
						new TypedValueEditor[,]
						{
						{
							CreateEditor(Resources.MapSmartPanel.OffsetX, designer, designer.OffsetXProperty.Name),
							CreateEditor(Resources.MapSmartPanel.OffsetY, designer, designer.OffsetYProperty.Name)
						}
						}));
			}
		}

		public class AppearancePage : ItemBasePage<LineTemplateDesigner>
		{
			public AppearancePage(IServiceProvider sp) 
				: base(sp, "Appearance_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, LineTemplateDesigner designer)
			{
				controls.Add(
					new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.CommonSmartPanel.Border });
				// Unlike the shared map appearance page, this border group pairs color with width
				// and has no border style editor.
				controls.Add(
					TableLayoutContainer.Create(
						ServiceProvider,
						new TypedValueEditor[,]
						{
						{
							CreateEditor(Resources.CommonSmartPanel.BorderColorLabel, designer, Styles.BorderColor),
							CreateEditor(Resources.CommonSmartPanel.BorderWidthLabel, designer, Styles.BorderWidth)
						}
						})
					.Indent());
				controls.Add(
					new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.CommonSmartPanel.BackgroundLabel });
				// The background editors are added through AddEditor and indented one by one
				// rather than grouped in a table.
				AddEditor(Resources.CommonSmartPanel.BackgroundColorLabel, designer, Styles.BackgroundColor).Indent();
				AddEditor(Resources.CommonSmartPanel.BackgroundFillGradientLabel, designer, Styles.BackgroundGradientType).Indent();
				AddEditor(Resources.CommonSmartPanel.BackgroundFillGradientEndColorLabel, designer, Styles.BackgroundGradientEndColor).Indent();

				// Line style and template width are template properties, so their names are read
				// from the designer rather than from Styles.
				controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.MapSmartPanel.LineCaption });
				controls.Add(
					TableLayoutContainer.Create(
						ServiceProvider,
						new TypedValueEditor[,]
						{
							{
								CreateEditor(Resources.MapSmartPanel.LineStyleLabel, designer, designer.LineStyleProperty.Name),
								CreateEditor(Resources.MapSmartPanel.LineTemplateWidthLabel, designer, designer.WidthProperty.Name)
							}
						})
					.Indent());
				// The shadow offset editor stands alone under the miscellaneous heading.
				controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.MapSmartPanel.MiscCaption });
				controls.Add(CreateEditor(Resources.MapSmartPanel.ShadowOffsetLabel, designer, Styles.ShadowOffset).Indent());
			}
		}
	}
}
