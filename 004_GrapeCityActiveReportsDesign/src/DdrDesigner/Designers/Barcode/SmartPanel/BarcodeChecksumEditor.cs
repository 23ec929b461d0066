#if !PageTableLayout
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Extensibility.Barcode;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed class BarcodeChecksumEditor : TableLayoutContainer
    {
        private readonly string _labelText;
        private readonly string _propertyName;
        public BarcodeChecksumEditor(IServiceProvider serviceProvider, object owner, string labelText, string propertyName) : base(serviceProvider, owner, false, 1, 1)
        {
            _labelText = labelText;
            _propertyName = propertyName;
            this.InitializeComponent();
        }

        protected override void CreateControls(object owner)
        {
            this.LabelText = Design.Resources.SmartPanels.Barcode.Checksum;
            this.Editors[0, 0] = new TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, _labelText, owner, this._propertyName) { Indentions = 1 };
        }
    }
}
#endif
