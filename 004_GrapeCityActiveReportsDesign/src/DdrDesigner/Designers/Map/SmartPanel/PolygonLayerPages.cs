/*
 * Builds the General smart-panel page for a map polygon layer template. It covers label
 * visibility, text and placement, two side-by-side X/Y rows (one for the label offset and one for
 * the center point offset) and a scale factor. Every editor is bound by property name to the
 * template designer passed to InitializeControls and is added straight to the given collection in
 * display order.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static class PolygonLayerPages
	{
		public class GeneralPage : ItemBasePage<PolygonTemplateDesigner>
		{
			public GeneralPage(IServiceProvider serviceProvider) : base(serviceProvider, "General_Panel")
			{
			}

			protected override void InitializeControls(System.Windows.Forms.Control.ControlCollection controls, PolygonTemplateDesigner designer)
			{
				controls.Add(CreateEditor(SmartPanels.Map.ShowLabel, designer, designer.ShowLabelProperty.Name));
				controls.Add(CreateEditor(SmartPanels.Map.LabelTextLabel, designer, designer.LabelProperty.Name));
				controls.Add(CreateEditor(SmartPanels.Map.LabelPlacementLabel, designer, designer.LabelPlacementProperty.Name));
				// Each table has a single row, which puts the X and Y editors next to each other.
				controls.Add(TableLayoutContainer.Create(ServiceProvider, new[,]
				{
					{
						CreateEditor(SmartPanels.Map.OffsetX, designer, designer.OffsetXProperty.Name),
						CreateEditor(SmartPanels.Map.OffsetY, designer, designer.OffsetYProperty.Name),
					},
				}));
				controls.Add(TableLayoutContainer.Create(ServiceProvider, new[,]
				{
					{
						CreateEditor(SmartPanels.Map.CenterPointOffsetX, designer, designer.CenterPointOffsetXProperty.Name),
						CreateEditor(SmartPanels.Map.CenterPointOffsetY, designer, designer.CenterPointOffsetYProperty.Name),
					},
				}));
				controls.Add(CreateEditor(SmartPanels.Map.ScaleFactor, designer, designer.ScaleFactorProperty.Name));
			}
		}
	}
}
