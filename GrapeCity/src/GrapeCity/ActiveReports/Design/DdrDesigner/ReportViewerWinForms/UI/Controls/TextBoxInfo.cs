/*
 * Reports a text box height that is measured only once. The first read constructs a TextBoxEx from
 * the same service provider and keeps its DPI-scaled Height; -1 means not yet measured.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class TextBoxInfo : ServicedControlInfo
    {
        private int _textBoxHeight = -1;
        public TextBoxInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }
        public override int Height
        {
            get
            {
                if (_textBoxHeight == -1)
                {
                    TextBoxEx tempControl = new TextBoxEx(ServiceProvider);
                    _textBoxHeight = tempControl.Height;
                }

                return _textBoxHeight;
            }
        }
    }
}
