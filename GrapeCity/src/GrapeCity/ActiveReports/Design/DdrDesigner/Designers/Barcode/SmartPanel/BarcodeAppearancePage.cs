/*
 * Builds the appearance step of the barcode smart panel. A font editor, a border editor and a
 * background editor are each bound to the designer's style designer and report item. They are
 * placed in one stack on a page that scrolls when they overflow.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    using StyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
    /// <summary>
    /// Fonts, border and background for the barcode, stacked in one scrollable column.
    /// </summary>
    internal sealed class BarcodeAppearancePage : BarcodePageBase
    {
        #region Constructors

        /// <summary>
        /// Passes false for isSinglePanel, unlike the other barcode pages, which default to true.
        /// </summary>
        internal BarcodeAppearancePage(BarcodeDesigner designer)
            : base(designer, false, "Appearance_Panel")
        {
            this.InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Only the single Stack control is added to the page, so the order of the editors in the
        /// Stack call sets their order on screen.
        /// </summary>
        private void InitializeComponent()
        {
            AutoScroll = true;
            var fontEditor = new StyleFontEditor(ServiceProvider, Designer.StyleDesigner, ReportItem, true, true, true);
            var styleBorderEditor = new StyleBorderEditor(ServiceProvider, Designer.StyleDesigner, ReportItem);
            var styleBackgroundEditor = new StyleBackgroundEditor(ServiceProvider, Designer.StyleDesigner, ReportItem, false);

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Add(Stack(0, true, fontEditor, styleBorderEditor, styleBackgroundEditor));
            }
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Identifies this page to the smart panel by the barcode appearance context GUID.
        /// </summary>
        public override Guid UserContext => SmartPanelContexts.BarcodeSPAppearanceContext;

        #endregion Properties
    }
}
