/*
 * Hands out the viewer's default font. GetApplicationDefaultFont uses a registered factory
 * delegate when one is set; otherwise it creates a new Font of the resource-defined family at the
 * requested size and style. SetApplicationDefaultFont stores the delegate and forwards it to the
 * chart library's factory, so both draw from the same source. Fonts created before a call keep
 * their old settings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// Factory for creating font used by ActiveReports Windows Forms Web Viewer and Report Designer and Preview.
    /// Can also be changed by calling SetApplicationDefaultFont function.
    /// </summary>
    [SuppressMessage("Maintainability", "CA1724:Type names should not match namespaces", Justification = "This type name is used in Core visual controls(since v2). Changing the name can cause issues with clients porting from a previous version of ActiveReports.")]
    public static class DefaultFontFactory
    {
        /// <summary>
        /// Null until SetApplicationDefaultFont is called. It is shared by every caller in the
        /// process.
        /// </summary>
        private static Func<float, System.Drawing.FontStyle, System.Drawing.Font> _fontFactory;

        /// <summary>
        /// The size is parsed from a resource string on every read, using the current culture. Each
        /// read returns a new Font.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static System.Drawing.Font ApplicationDefaultFont => GetApplicationDefaultFont(float.Parse(GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.DefaultWinFormsNetCoreFontSize), System.Drawing.FontStyle.Regular);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static System.Drawing.Font GetApplicationDefaultFont(float fontSize, System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular)
        {
            return _fontFactory != null ? _fontFactory(fontSize, fontStyle) : new System.Drawing.Font(GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.DefaultWinFormsNetCoreFontFamily, fontSize, fontStyle);
        }

        public static void SetApplicationDefaultFont(Func<float, System.Drawing.FontStyle, System.Drawing.Font> fontFactory)
        {
            // Passing null returns this class to the resource-family fallback.
            _fontFactory = fontFactory;
            Chart.Win.DefaultFontFactory.SetDefaultWinFormsFont(fontFactory);
        }
    }
}
