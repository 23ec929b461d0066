/*
 * Builds a single-cell designer panel holding one indented editor, labelled above, for the
 * MaxiCode mode. As in the GS1 composite panel, useObjectPath chooses between the prefixed
 * MaxiCodeMode property with an empty parent name and Mode under the MaxiCode parent property.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed partial class MaxiCodeOptionsEditor : TableLayoutContainer
    {
        public MaxiCodeOptionsEditor(IServiceProvider serviceProvider, object component, bool useObjectPath)
            : base(serviceProvider, component, false, 1, 1)
        {
            _modeProperty = useObjectPath ? "MaxiCodeMode" : "Mode";
            _parentPropertyName = useObjectPath ? string.Empty : "MaxiCode";
            InitializeComponent();
            AccessibleName = "MaxiCodePanel";
        }

        protected override void CreateControls(object component)
        {
            LabelText = BarcodeSmartPanel.MaxiCodeOptions;
            // Unlike the GS1 composite editors, this one sets no Dock here.
            Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.MaxiCodeOptionsMode, component, _modeProperty, _parentPropertyName)
            {
                Indentions = 1
            };
        }
    }
}
