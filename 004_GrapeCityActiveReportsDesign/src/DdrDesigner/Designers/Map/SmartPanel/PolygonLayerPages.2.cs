/*
 * Provides the general smart-panel page for a map polygon layer's template. InitializeControls
 * adds editors in a fixed order from top to bottom: show label, label text, label placement, a row
 * for the label offsets, a row for the center point offsets, and last the scale factor. Each
 * editor is bound by property name to the given template designer.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static class PolygonLayerPages
	{
		public class GeneralPage : ItemBasePage<PolygonTemplateDesigner>
		{
			public GeneralPage(IServiceProvider provider) : base(provider, "General_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, PolygonTemplateDesigner component)
			{
				controls.Add(CreateEditor(MapSmartPanel.ShowLabel, component, component.ShowLabelProperty.Name));
				controls.Add(CreateEditor(MapSmartPanel.LabelTextLabel, component, component.LabelProperty.Name));
				controls.Add(CreateEditor(MapSmartPanel.LabelPlacementLabel, component, component.LabelPlacementProperty.Name));
				// The X and Y label offsets sit side by side in one table row.
				controls.Add(TableLayoutContainer.Create(ServiceProvider, new[,]
				{
					{
						CreateEditor(MapSmartPanel.OffsetX, component, component.OffsetXProperty.Name),
						CreateEditor(MapSmartPanel.OffsetY, component, component.OffsetYProperty.Name)
					}
				}));
				// The center point offsets get their own row below the label offsets.
				controls.Add(TableLayoutContainer.Create(ServiceProvider, new[,]
				{
					{
						CreateEditor(MapSmartPanel.CenterPointOffsetX, component, component.CenterPointOffsetXProperty.Name),
						CreateEditor(MapSmartPanel.CenterPointOffsetY, component, component.CenterPointOffsetYProperty.Name)
					}
				}));
				controls.Add(CreateEditor(MapSmartPanel.ScaleFactor, component, component.ScaleFactorProperty.Name));
			}
		}
	}
}
