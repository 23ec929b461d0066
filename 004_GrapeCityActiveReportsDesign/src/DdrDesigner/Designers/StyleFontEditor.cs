/*
 * Lays out six label-above editors for a style's font settings in a two-by-three grid: font
 * family, size, style and weight, plus color and text decoration. The style designer passed to the
 * constructor is kept in _designer, and every editor binding is taken from it when CreateControls
 * fills the grid.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Represents a panel of editors for the font settings of a style.
    /// </summary>
    internal sealed class StyleFontEditor : TableLayoutContainer
    {
        private StyleDesigner _designer;

        /// <summary>
        /// The trailing 2 and 3 match the grid indices used in CreateControls: the first index runs
        /// from 0 to 1 and the second from 0 to 2.
        /// </summary>
        public StyleFontEditor(IServiceProvider provider, StyleDesigner designer)
            : base(provider, designer, false, 2, 3)
        {
            _designer = designer;
            InitializeComponent();
        }

        /// <summary>
        /// The five-argument form binds the editor to a member of entityContainer and also passes a
        /// second container and member pair. The four font entries use it with a member of
        /// _designer.Font, paired with the designer's Font property.
        /// </summary>
        private TypedValueEditor CreateEditor(string label, object entityContainer, String entityMember,
                                              object entityEvaluateContainer, String entityEvaluateMember)
        {
            return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, label, entityContainer,
                                        entityMember,
                                        entityEvaluateContainer, entityEvaluateMember);
        }

        /// <summary>
        /// The three-argument form binds to a single container and member; color and decoration use
        /// it directly on the designer.
        /// </summary>
        private TypedValueEditor CreateEditor(string label, object entityContainer, String entityMember)
        {
            return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, label, entityContainer,
                                        entityMember);
        }

        protected override void CreateControls(object context)
        {
            // Editors are set in pairs that share the second index: family with size, style with
            // weight, and color with decoration. Member names come from the property descriptors,
            // such as FontFamilyProperty, rather than from string literals.
            Editors[0, 0] = CreateEditor(CommonSmartPanel.FontFamily, _designer.Font,
                                         _designer.Font.FontFamilyProperty.Name, _designer,
                                         _designer.FontProperty.Name);
            Editors[1, 0] = CreateEditor(CommonSmartPanel.FontSize, _designer.Font,
                                         _designer.Font.FontSizeProperty.Name, _designer,
                                         _designer.FontProperty.Name);
            Editors[0, 1] = CreateEditor(CommonSmartPanel.FontStyle, _designer.Font,
                                         _designer.Font.FontStyleProperty.Name, _designer,
                                         _designer.FontProperty.Name);
            Editors[1, 1] = CreateEditor(CommonSmartPanel.FontWeight, _designer.Font,
                                         _designer.Font.FontWeightProperty.Name, _designer,
                                         _designer.FontProperty.Name);
            Editors[0, 2] = CreateEditor(CommonSmartPanel.FontColor, _designer,
                                         _designer.ColorProperty.Name);
            Editors[1, 2] = CreateEditor(CommonSmartPanel.FontDecoration, _designer,
                                         _designer.TextDecorationProperty.Name);
        }
    }
}
