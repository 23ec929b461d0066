/*
 * Holds shared sizes, gaps, paddings and colors for the designer's Windows Forms editors and
 * dialogs. ParametersDialog, for example, uses ButtonPanelPadding from here. Several values are
 * derived from others in this class, so they depend on the order in which they are declared.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class LayoutConstants
    {
        public const int EditorsRowHeight = 25;
        public const int EditorsRowsGap = 6;
        public const int EditorsColGap = 6;
        public const int ButtonPanelHeight = 60;
        public const int RowHeight = 32;
        public const int DefaultRowHeight = 25;
        public const int MediumWidth = 125;
        public const string DefaultParameterName = "Parameter";

        public static readonly Padding GroupPaddings = new Padding(6, 5, 6, 5);
        /// <summary>
        /// Derived from MediumWidth minus the left group padding: 125 - 6 = 119.
        /// </summary>
        public static readonly int MediumWidthInGroup = MediumWidth - GroupPaddings.Left;
        public static readonly Size DefaultClientSize = new Size(657, 520);
        public static readonly Size ChartPlotTypeIconSize = new Size(64, 64);
        public static readonly Color DefaultTextBoxValidBorderColor = DataBindingWizardResources.BorderColor.ToColor();
        public static readonly Color DefaultTextBoxInvalidBorderColor = Color.Red;
        /// <summary>
        /// Creates a TextBox when the class is initialized, just to read its default BackColor,
        /// which is then used as the valid background.
        /// </summary>
        public static readonly Color DefaultTextBoxValidBackgroundColor = new TextBox().BackColor;
        public static readonly Color DefaultTextBoxInvalidBackgroundColor = Color.FromArgb(255, 200, 200);
        public static readonly Color DefaultPreviewBackgroundColor = Color.LightGray;
        public static readonly Padding FormPadding = new Padding(18, 0, 18, 19);
        public static Padding DataRegionItemHeaderMargin = new Padding(0, 9, 0, 14);
        public static readonly Padding TextBoxPadding = new Padding(4, 4, 4, 6);
        public static readonly Padding LabelPadding = new Padding(4, 4, 4, 0);
        public static readonly Padding GroupLabelPadding = new Padding(6, 4, 6, 6);
        public static readonly Padding GroupComboBoxMargin = new Padding(1, 1, 1, 17);
        public static readonly Padding GroupRadioButtonMargin = new Padding(1, 5, 1, 1);
        public static readonly Padding ButtonPadding = new Padding(4, 0, 4, 0);
        public static readonly Padding DefaultMargin = new Padding(1, 3, 1, 20);
        /// <summary>
        /// Static readonly fields are initialized in textual order. FormPadding must therefore stay
        /// above this line and MainPanelPadding, or both would read an all-zero Padding. With the
        /// current order, ButtonPanelPadding is (18, 19, 18, 19) and MainPanelPadding is (18, 0,
        /// 18, 22).
        /// </summary>
        public static readonly Padding ButtonPanelPadding = new Padding(FormPadding.Left, 19, FormPadding.Right, FormPadding.Bottom);

        public static readonly Padding MainPanelPadding = new Padding(FormPadding.Left, FormPadding.Top, FormPadding.Right, 22);
    }
}
