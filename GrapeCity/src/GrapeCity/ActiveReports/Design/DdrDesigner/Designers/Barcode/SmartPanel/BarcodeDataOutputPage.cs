/*
 * Builds the data output step of the barcode smart panel: an element name and output editor, then
 * a render-as label and three radio buttons for auto, element and attribute. Each button starts
 * checked if the designer's current DataElementStyle matches it. All three share one
 * CheckedChanged handler that writes the chosen style back to the designer. The buttons are kept
 * in fields because that handler reads their Checked state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    /// <summary>
    /// Lets the user pick how the barcode is written to data output: auto, as an element or as an
    /// attribute.
    /// </summary>
    internal sealed class BarcodeDataOutputPage : BarcodePageBase
    {
        #region Constructors

        internal BarcodeDataOutputPage(BarcodeDesigner designer)
            : base(designer, "DataOutput_Panel")
        {
            this.InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Checked is set in each initializer before the handler is attached, so building the page
        /// writes nothing back to DataElementStyle. If the designer holds any style other than
        /// these three, no button starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this))
            {
                var renderAsLabel = new LabelEx(ServiceProvider, null)
                {
                    Text = GrapeCity.ActiveReports.Design.Resources.TextBoxSmartPanel.RenderAs,
                    TextAlign = ContentAlignment.BottomLeft
                };
                autoRenderButton = new RadioButtonEx(ServiceProvider)
                {
                    Text = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.Auto,
                    Checked = Designer.DataElementStyle == DataElementStyle.Auto
                };
                autoRenderButton.CheckedChanged += RenderAsChangedHandler;
                autoRenderButton.Indentions = 1;
                elementRenderButton = new RadioButtonEx(ServiceProvider)
                {
                    Text = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.Element,
                    Checked = Designer.DataElementStyle == DataElementStyle.ElementNormal
                };
                elementRenderButton.CheckedChanged += RenderAsChangedHandler;
                elementRenderButton.Indentions = 1;
                attributeRenderButton = new RadioButtonEx(ServiceProvider)
                {
                    Text = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.Attribute,
                    Checked = Designer.DataElementStyle == DataElementStyle.AttributeNormal
                };
                attributeRenderButton.CheckedChanged += RenderAsChangedHandler;
                attributeRenderButton.Indentions = 1;

                Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem));
                Controls.Add(renderAsLabel);
                Controls.Add(autoRenderButton);
                Controls.Add(elementRenderButton);
                Controls.Add(attributeRenderButton);
            }
        }

        /// <summary>
        /// Every button raises CheckedChanged when it is unchecked as well as checked, so each
        /// toggle runs this twice. Testing Checked means only the newly selected style is written.
        /// </summary>
        private void RenderAsChangedHandler(object sender, EventArgs e)
        {
            // If none is checked, for instance while the group is briefly cleared, the current
            // style is left as it is.
            if (autoRenderButton.Checked)
                Designer.DataElementStyle = DataElementStyle.Auto;
            else if (elementRenderButton.Checked)
                Designer.DataElementStyle = DataElementStyle.ElementNormal;
            else if (attributeRenderButton.Checked)
                Designer.DataElementStyle = DataElementStyle.AttributeNormal;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Read by RenderAsChangedHandler, in this order, to find the selected style.
        /// </summary>
        private RadioButtonEx autoRenderButton;
        private RadioButtonEx elementRenderButton;
        private RadioButtonEx attributeRenderButton;

        #endregion Fields

        #region Properties

        public override Guid UserContext => SmartPanelContexts.BarcodeSPDataOutputContext;

        #endregion Properties
    }
}
