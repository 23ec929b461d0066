/*
 * Holds the shared sizes, paddings and colours used by ControlFactory and the dialogs. Several
 * static readonly values are built from others, and C# runs static field initialisers in textual
 * order. A field must therefore stay below the fields it reads; otherwise it would see their
 * default values.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class LayoutConstants
    {
        public static readonly Padding GroupPaddings = new Padding(6, 5, 6, 5);
        /// <summary>
        /// Computed as 125 − 6 = 119; GroupPaddings must remain declared above this line, or Left
        /// would read as 0 and the result would be 125.
        /// </summary>
        public static readonly int MediumWidthInGroup = LayoutConstants.MediumWidth - LayoutConstants.GroupPaddings.Left;
        public static readonly Size DefaultClientSize = new Size(657, 520);
        public static readonly Color DefaultTextBoxValidBorderColor = DataBindingWizardResources.BorderColor.ToColor();
        public static readonly Color DefaultTextBoxInvalidBorderColor = Color.Red;

        /// <summary>
        /// Creates a throwaway TextBox during static initialisation just to read the default
        /// TextBox back colour.
        /// </summary>
        public static readonly Color DefaultTextBoxValidBackgroundColor = new TextBox().BackColor;
        public static readonly Color DefaultTextBoxInvalidBackgroundColor = Color.FromArgb(255, 200, 200);
        public static readonly Padding FormPadding = new Padding(18, 0, 18, 19);

        public static readonly Padding TextBoxPadding = new Padding(4, 4, 4, 6);
        public static readonly Padding ButtonPadding = new Padding(4, 0, 4, 0);

        /// <summary>
        /// Derived from FormPadding, which gives (18, 19, 18, 19); FormPadding must stay above both
        /// derived paddings.
        /// </summary>
        public static readonly Padding ButtonPanelPadding = new Padding(FormPadding.Left, 19, FormPadding.Right, FormPadding.Bottom);
        /// <summary>
        /// Keeps FormPadding's sides and top but uses a 22-pixel bottom, which gives (18, 0, 18,
        /// 22).
        /// </summary>
        public static readonly Padding MainPanelPadding = new Padding(FormPadding.Left, FormPadding.Top, FormPadding.Right, 22);

        public const int EditorsRowHeight = 25;
        public const int EditorsRowsGap = 6;
        public const int EditorsColGap = 6;

        public const int ButtonPanelHeight = 60;

        public const int RowHeight = 32;
        public const int DefaultRowHeight = 25;
        public const int MediumWidth = 125;
        public const string DefaultParameterName = "Parameter";
    }
}
