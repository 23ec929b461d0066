/*
 * Builds the general smart-panel page for a map distance scale. It places a location editor, a
 * group heading, and an indented table of editors for the scale color and the scale border color.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static class DistanceScalePages
	{
		public class GeneralPage : ItemBasePage<DistanceScaleDesigner>
		{
			public GeneralPage(IServiceProvider serviceProvider) : base(serviceProvider, "General_Panel") { }

			protected override void InitializeControls(Control.ControlCollection controls, DistanceScaleDesigner designer)
			{
				controls.Add(new MapSubItemLocationEditor(ServiceProvider, designer.Location, Resources.MapSmartPanel.MapDistanceScaleDockOutsideRoot));
				controls.Add(new ControlGroupHeadingLabel(ServiceProvider){ Text = Resources.MapSmartPanel.MapDistanceScaleGeneralScaleGroupLabel });
				// Each inner array of the two-dimensional initializer is one table row. Here the
				// single row places the color and border-color editors side by side.
				controls.Add(TableLayoutContainer.Create(ServiceProvider, new[,]
				{
					{
						CreateEditor(Resources.MapSmartPanel.MapDistanceScaleGeneralScaleColor, designer, designer.ScaleColorProperty.Name),
						CreateEditor(Resources.MapSmartPanel.MapDistanceScaleGeneralScaleBorderColor, designer, designer.ScaleBorderColorProperty.Name)
					},
				}).Indent(1));
			}
		}
	}
}
