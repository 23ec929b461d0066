using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor
{
    /// <summary>
    /// Color editor with transparent mode
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ColorTypeEditorWithTransparent : ColorTypeEditor
    {
        /// <summary>
        /// ctor
        /// </summary>
        public ColorTypeEditorWithTransparent()
            : base(true)
        {
        }
    }
}
