/*
 * Holds a single ColorEditor, created with the holder and exposed through Editor, so the same
 * editor instance serves for the holder's whole lifetime.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class ColorEditorHolder : ColorEditorBase
    {
        private readonly ColorEditor _editor;

        public ColorEditorHolder()
        {
            _editor = new ColorEditor();
        }

        public ColorEditor Editor
        {
            get
            {
                return _editor;
            }
        }
    }
}
