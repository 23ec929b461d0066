/*
 * Builds a smart-panel section holding a labeled editor for a MaxiCode barcode's mode. The
 * constructor picks which owner property that editor binds to, and CreateControls places the
 * editor in cell [0, 0].
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed class MaxiCodeOptionsEditor : TableLayoutContainer
    {
        private readonly string _modeProperty;
        private readonly string _parentPropertyName;

        public MaxiCodeOptionsEditor(IServiceProvider serviceProvider, object owner, bool isPageBarcode)
            : base(serviceProvider, owner, false, 1, 1)
        {
            // For a page barcode the mode is the MaxiCodeMode property with an empty parent name.
            // Otherwise it is Mode under the MaxiCode parent property.
            _modeProperty = isPageBarcode ? "MaxiCodeMode" : "Mode";
            _parentPropertyName = isPageBarcode ? string.Empty : "MaxiCode";
            InitializeComponent();
            AccessibleName = "MaxiCodePanel";
        }

        protected override void CreateControls(object owner)
        {
            LabelText = ActiveReports.Design.Resources.SmartPanels.Barcode.MaxiCodeOptions;
            // The editor shows its caption above the value and binds to owner through the property
            // and parent names chosen in the constructor.
            Editors[0, 0] = new TypedValueEditor(
                ServiceProvider,
                LayoutStyle.LabelAbove,
                ActiveReports.Design.Resources.SmartPanels.Barcode.MaxiCodeOptionsMode,
                owner,
                _modeProperty,
                _parentPropertyName
            )
            { Indentions = 1 };
        }
    }
}
