/*
 * Builds a grouped smart-panel section that adds a NameVisibilityTagEnabledEditor and then a
 * labelled DataField editor, both bound to the same component.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
    internal sealed class NameVisibilityTagDataFieldEditor : SmartPanelControlGroupingBase
    {
        public NameVisibilityTagDataFieldEditor(IServiceProvider serviceProvider, IComponent component)
            : base(serviceProvider, component)
        {
        }

        /// <summary>
        /// Both children receive the component cast with "as", so they get null if it is not an
        /// IComponent.
        /// </summary>
        protected override void InitializeComponent()
        {
            base.InitializeComponent();
            Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider,_component as IComponent,false));
            var dataFieldEditor = new TypedValueEditor(
                ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.DataFieldLabel, _component as IComponent, "DataField");
            Controls.Add(dataFieldEditor);
        }
    }
}
