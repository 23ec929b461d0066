using System;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    /// <summary>
    /// Collects information about rendering a control.
    /// </summary>
    public abstract class ControlInfo : UIInfoBase, IDisposable
    {
        /// <summary>
        /// About 4 pixels at 96 DPI.
        /// </summary>
        private const float _defaultTextPaddingLeft = 0.04167f;
        /// <summary>
        /// About 20 pixels at 96 DPI.
        /// </summary>
        private const float _defaultHeight = 0.20833f;

        private readonly Font _defaultFont;
        private readonly ControlSpacingInfo _controlSpacingInfo;
        private readonly AssociatedControlsInfo _associatedControlsInfo;
        
        /// <summary>
        /// Creates an instance of the <see cref="ControlInfo"/> class.
        /// </summary>
        /// <param name="serviceProvider">The context in which the control is rendered.</param>
        /// <param name="controlRendering">ControlRenderin to be communicated with.</param>
        protected ControlInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(controlRendering)
        {
            // The font is taken from DefaultFontFactory and is disposed by this instance in
            // Dispose.
            _defaultFont = DefaultFontFactory.ApplicationDefaultFont;
            // Each control info builds its own spacing and associated-controls helpers from the
            // same renderer.
            _controlSpacingInfo = new DefaultControlSpacingInfo(serviceProvider, controlRendering);
            _associatedControlsInfo = new DefaultAssociatedControlsInfo(serviceProvider, controlRendering);
        }

        /// <summary>
        /// Gets the desired font for a control's text.
        /// </summary>
        public virtual Font Font
        {
            get { return _defaultFont; }
        }

        /// <summary>
        /// Gets the horizontal padding in pixels between a control's left edge and text.
        /// </summary>
        public virtual int TextPadingLeft
        {
            // Converted on each read so it tracks the renderer's horizontal DPI.
            get { return ControlRendering.InchesToPixelsX(_defaultTextPaddingLeft); }
        }

        /// <summary>
        /// Gets the desired height of the control in pixels.
        /// </summary>
        public virtual int Height
        {
            get { return ControlRendering.InchesToPixelsY(_defaultHeight); }
        }

        /// <summary>
        /// Gets a reference to the <see cref="ControlSpacingInfo"/> instance for
        /// this control info.
        /// </summary>
        public virtual ControlSpacingInfo ControlSpacingInfo
        {
            get { return _controlSpacingInfo; }
        }

        /// <summary>
        /// Gets a reference to the <see cref="AssociatedControlsInfo"/> instance for
        /// a parent control.
        /// </summary>
        public virtual AssociatedControlsInfo AssociatedControlsInfo
        {
            get { return _associatedControlsInfo; }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing,
        /// or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose releases only the font; the spacing helpers are left to the garbage
            // collector.
            if (_defaultFont != null)
                _defaultFont.Dispose();
        }
    }
}
