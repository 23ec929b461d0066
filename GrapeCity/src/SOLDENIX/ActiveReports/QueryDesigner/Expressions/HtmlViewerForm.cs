/*
 * Shows web content in a resizable form that is filled by a WebBrowser with its context menu off.
 * On a display above 96 DPI, each finished page load triggers Ctrl+Plus keystrokes that zoom the
 * page in, and closing the form navigates back to a blank page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

#nullable disable
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal class HtmlViewerForm : Form
    {
        private readonly WebBrowser _browser;

        protected override void OnClosed(EventArgs e)
        {
            // Replaces the loaded page with a blank one before the base close handling runs.
            _browser.Navigate("about:blank");
            base.OnClosed(e);
        }

        public string Url
        {
            // The address is parsed only when the version check passes, so a null or relative
            // string throws only on engines of version 9 or later; older engines get a blank page
            // whatever the value.
            set => _browser.Url = _browser.Version.Major >= 9 ? new Uri(value) : new Uri("about:blank");
        }

        public HtmlViewerForm()
        {
            MinimumSize = new Size(500, 500);
            _browser = new WebBrowser()
            {
                Dock = DockStyle.Fill,
                IsWebBrowserContextMenuEnabled = false
            };
            _browser.DocumentCompleted += OnBrowserDocumentCompleted;
            _browser.PreviewKeyDown += OnBrowserPreviewKeyDown;
            Controls.Add(_browser);
        }

        private void OnBrowserDocumentCompleted(
          object sender,
          WebBrowserDocumentCompletedEventArgs e)
        {
            using (Bitmap bitmap = new Bitmap(1, 1))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    float scale = graphics.DpiX / 96f;
                    // At scales up to 1.01, meaning 96 DPI or marginally above, the page keeps its
                    // default zoom.
                    if (scale <= 1.01)
                        return;
                    // This counts the zoom steps after the first one. At 144 DPI the scale is 1.5
                    // and num is 2, so three presses go out in all; at 120 DPI the scale is 1.25,
                    // giving two presses; above 4 it gives six.
                    int num = scale <= 1f ? 0 : (scale <= 1.25 ? 1 : (scale <= 1.5 ? 2 : (scale <= 2f ? 3 : (scale <= 4f ? 4 : 5))));
                    // BeginInvoke posts the work so it runs after this handler returns. Each extra
                    // press is posted again from inside, so it queues behind the first. Select
                    // gives the browser focus so that SendKeys reaches it.
                    _browser.BeginInvoke(new MethodInvoker((() =>
                    {
                        _browser.Select();
                        SendKeys.Send("^{ADD}");
                        for (int index = 0; index < num; ++index)
                        {
                            _browser.BeginInvoke(new MethodInvoker((() =>
                            {
                                _browser.Select();
                                SendKeys.Send("^{ADD}");
                            })));
                        }
                    })));
                }
            }
        }

        /// <summary>
        /// Ctrl with F, L, N, O or P, and F5 on its own, are flagged as input keys so the browser
        /// receives them as ordinary input; all other keys keep their default handling.
        /// </summary>
        private static void OnBrowserPreviewKeyDown(
          object sender,
          PreviewKeyDownEventArgs e)
        {
            if (e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.F:
                        e.IsInputKey = true;
                        break;
                    case Keys.L:
                        e.IsInputKey = true;
                        break;
                    case Keys.N:
                        e.IsInputKey = true;
                        break;
                    case Keys.O:
                        e.IsInputKey = true;
                        break;
                    case Keys.P:
                        e.IsInputKey = true;
                        break;
                }
            }
            if (e.KeyCode != Keys.F5)
                return;
            e.IsInputKey = true;
        }
    }
}
