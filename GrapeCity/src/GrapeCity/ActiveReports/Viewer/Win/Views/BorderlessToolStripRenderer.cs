/*
 * Renders tool strips in the professional style, with square corners and no outer border.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    internal class BorderlessToolStripRenderer : ToolStripProfessionalRenderer
    {
        public BorderlessToolStripRenderer()
        {
            RoundedEdges = false;
        }

        /// <summary>
        /// An empty override skips the base class's border drawing entirely.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
    }
}
