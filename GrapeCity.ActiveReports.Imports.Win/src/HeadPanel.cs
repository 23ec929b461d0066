using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Imports.Win
{
    /// <summary>
    /// The header strip at the top of each wizard page (declared nowhere in the tree; written from the form's calls):
    /// it draws its Title, whose texts break lines at &lt;BR&gt; and draw a rule at &lt;HR&gt;, as the wizard's
    /// strings are written.
    /// </summary>
    internal class HeadPanel : Panel
    {
        private string _title = string.Empty;

        public HeadPanel()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        [Localizable(true)]
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value ?? string.Empty;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var top = 8;
            var first = true;
            foreach (var part in _title.Replace("<HR>", "\n<HR>\n").Split(new[] { "<BR>" }, System.StringSplitOptions.None))
            {
                foreach (var line in part.Split('\n'))
                {
                    if (line == "<HR>")
                    {
                        e.Graphics.DrawLine(SystemPens.ControlDark, 8, top, Width - 8, top);
                        top += 4;
                        continue;
                    }
                    using (var font = first ? new Font(Font, FontStyle.Bold) : null)
                    {
                        var bounds = new Rectangle(first ? 8 : 16, top, Width - 24, Height - top);
                        var size = TextRenderer.MeasureText(e.Graphics, line.Length == 0 ? " " : line, font ?? Font, bounds.Size, TextFormatFlags.WordBreak);
                        TextRenderer.DrawText(e.Graphics, line, font ?? Font, bounds, ForeColor, TextFormatFlags.WordBreak);
                        top += size.Height;
                    }
                }
                first = false;
            }
        }
    }
}
