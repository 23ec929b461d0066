/*
 * Groups the shared name, tag and visibility editors with an editor for the component's DataField
 * property in one smart-panel group.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	internal sealed class NameVisibilityTagDataFieldEditor : SmartPanelControlGroupingBase
	{
		public NameVisibilityTagDataFieldEditor(IServiceProvider serviceProvider, System.ComponentModel.IComponent component)
			: base(serviceProvider, component) { }

		protected override void InitializeComponent()
		{
			base.InitializeComponent();

			base.Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, _component as System.ComponentModel.IComponent, false));

			base.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				CommonSmartPanel.DataFieldLabel, _component as System.ComponentModel.IComponent, "DataField"));
		}
	}
}
