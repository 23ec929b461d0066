namespace GrapeCity.ActiveReports.Design.Resources.SmartPanels
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly-typed resources of the checkbox smart panel.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal class CheckBox
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal CheckBox()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("GrapeCity.ActiveReports.Design.Resources.SmartPanels.CheckBox", typeof(CheckBox).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's UI culture for lookups through this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        private static string Text(string name)
        {
            return ResourceManager.GetString(name, resourceCulture);
        }

        private static Bitmap Image(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, resourceCulture);
        }

        internal static string CheckAlignmentLabel { get { return Text("CheckAlignmentLabel"); } }
        internal static Bitmap CheckBoxGeneral_16 { get { return Image("CheckBoxGeneral_16"); } }
        internal static Bitmap CheckBoxGeneral_32 { get { return Image("CheckBoxGeneral_32"); } }
        internal static string CheckBoxSmartPanelAlignmentPageTitle { get { return Text("CheckBoxSmartPanelAlignmentPageTitle"); } }
        internal static string CheckBoxSmartPanelAlignmentTitle { get { return Text("CheckBoxSmartPanelAlignmentTitle"); } }
        internal static string CheckBoxSmartPanelAppearancePageTitle { get { return Text("CheckBoxSmartPanelAppearancePageTitle"); } }
        internal static string CheckBoxSmartPanelAppearanceTitle { get { return Text("CheckBoxSmartPanelAppearanceTitle"); } }
        internal static string CheckBoxSmartPanelFontPageTitle { get { return Text("CheckBoxSmartPanelFontPageTitle"); } }
        internal static string CheckBoxSmartPanelFontTitle { get { return Text("CheckBoxSmartPanelFontTitle"); } }
        internal static string CheckBoxSmartPanelGeneralPageTitle { get { return Text("CheckBoxSmartPanelGeneralPageTitle"); } }
        internal static string CheckBoxSmartPanelGeneralTitle { get { return Text("CheckBoxSmartPanelGeneralTitle"); } }
        internal static string CheckedText { get { return Text("CheckedText"); } }
    }
}
