/*
 * Reports the pixel height of a text box by building a throwaway TextBoxEx once and caching its
 * Height.
 */
using System;
using System.Windows.Forms;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class TextBoxInfo : ServicedControlInfo
    {
        private int _textBoxHeight = -1;

        #region Constructors
        public TextBoxInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        { }
        #endregion

        #region public properties
        public override int Height
        {
            get
            {
                // -1 marks the height as not yet measured. The first read creates the control with
                // the service provider and a null second argument, and later reads return the
                // stored value without creating another control.
                if (_textBoxHeight == -1)
                {
                    TextBoxEx textBox = new TextBoxEx(ServiceProvider, null);
                    _textBoxHeight = textBox.Height;
                }
                return _textBoxHeight;
            }
        }
        #endregion
    }
}
