/*
 * Holds the shared spacing, sizes, colours and default names used by the data binding wizard
 * views. Some values are derived from others: MediumWidthInGroup and GroupLabelPadding come from
 * GroupPaddings, and ButtonPanelPadding and MainPanelPadding come from FormPadding. Changing a
 * base value therefore shifts the values derived from it. Static readonly fields are set in
 * declaration order when the type initializes, so each derived field has to stay below the field
 * it reads.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    static class ViewSettings
    {
        public static readonly Padding GroupPaddings = new Padding(6, 5, 6, 5);

        public const int EditorsRowHeight = 25;
        public const int EditorsRowsGap = 6;
        public const int EditorsColGap = 6;
        /// <summary>
        /// ParametersForm uses this as the height of its button strip and adds it to the dialog's
        /// minimum height.
        /// </summary>
        public const int ButtonPanelHeight = 60;

        public const int RowHeight = 32;
        public const int DefaultRowHeight = 25;

        public const int MediumWidth = 125;
        /// <summary>
        /// 125 - 6 = 119, which keeps a control inside a group box flush with one outside it.
        /// </summary>
        public static readonly int MediumWidthInGroup = MediumWidth - GroupPaddings.Left;
        public static readonly Size DefaultClientSize = new Size(657, 520);
        public static readonly Size ChartPlotTypeIconSize = new Size(64, 64);

        public static readonly Color DefaultTextBoxValidBorderColor = DataBindingWizardResources.BorderColor.ToColor();
        public static readonly Color DefaultTextBoxInvalidBorderColor = Color.Red;
        /// <summary>
        /// Takes the default background colour from a fresh TextBox created during type
        /// initialization.
        /// </summary>
        public static readonly Color DefaultTextBoxValidBackgroundColor = new TextBox().BackColor;
        public static readonly Color DefaultTextBoxInvalidBackgroundColor = Color.FromArgb(255, 200, 200);
        public static readonly Color DefaultPreviewBackgroundColor = Color.LightGray;

        public static readonly Padding FormPadding = new Padding(18, 0, 18, 19);
        /// <summary>
        /// This field is not readonly, so an assignment anywhere changes it for every view that
        /// reads it afterwards.
        /// </summary>
        public static Padding DataRegionItemHeaderMargin = new Padding(0, 9, 0, 14);



        public static readonly Padding TextBoxPadding = new Padding(4, 4, 4, 6);
        public static readonly Padding LabelPadding = new Padding(4, 4, 4, 0);
        /// <summary>
        /// With GroupPaddings at (6, 5, 6, 5), this comes to (6, 4, 6, 6).
        /// </summary>
        public static readonly Padding GroupLabelPadding = new Padding(GroupPaddings.Left, 4, GroupPaddings.Right, 6);
        public static readonly Padding GroupComboBoxMargin = new Padding(1, 1, 1, 17);
        public static readonly Padding GroupRadioButtonMargin = new Padding(1, 5, 1, 1);

        public static readonly Padding ButtonPadding = new Padding(4, 0, 4, 0);

        public static readonly Padding DefaultMargin = new Padding(1, 3, 1, 20);
        /// <summary>
        /// With FormPadding at (18, 0, 18, 19), this comes to (18, 19, 18, 19).
        /// </summary>
        public static readonly Padding ButtonPanelPadding = new Padding(FormPadding.Left, 19, FormPadding.Right, FormPadding.Bottom);
        /// <summary>
        /// With FormPadding at (18, 0, 18, 19), this comes to (18, 0, 18, 22).
        /// </summary>
        public static readonly Padding MainPanelPadding = new Padding(FormPadding.Left, FormPadding.Top, FormPadding.Right, 22);

        public const string DefaultParameterName = "Parameter";
    }
}
