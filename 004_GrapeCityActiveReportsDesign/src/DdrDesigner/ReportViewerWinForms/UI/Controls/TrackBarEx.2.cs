using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    #region Documentation ID=e56b37dbd5fd4a57bbb8967602640c1f

    /// <summary>
    ///     Represents a TrackBar control.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
#pragma warning disable 618
    internal sealed partial class TrackBarEx : TrackBar, ILayoutControl, ILayoutIndentable
#pragma warning restore 618
    {
        /// <summary>
        ///     Initializes a new instance of the TrackBarEx class that contains the specified factory.
        /// </summary>
        /// <param name="factory">A factory to create controls.</param>
        public TrackBarEx(IServiceProvider factory)
        {
            // Resolves the layout settings for this concrete type through the shared rendering
            // service, so the settings follow the runtime type.
            _controlInfo = new ControlRendering(factory).ControlInfo(GetType()) as TrackBarInfo;
            // Font must be set after _controlInfo is assigned, since it reads from it. If
            // ControlInfo returns a different type, the as cast yields null and this line throws
            // NullReferenceException.
            Font = _controlInfo.Font;
        }

        /// <summary>
        ///     Returns the ControlInfo object used for layout of the TrackBar control.
        /// </summary>
        public ControlInfo ControlInfo
        {
            get { return _controlInfo; }
        }

        /// <summary>
        /// Gets or sets the depth of the control in the containers.
        /// </summary>
        /// <value>
        /// As <see langword="int" />. The depth of the control in the containers.
        /// </value>
        /// <remarks>
        /// The indentation depth of the TrackBar control increases for each container in which it appears, starting at 0.
        /// </remarks>
        public int Indentions
        {
            get { return _indentions; }
            // The value is stored as given, with no range check, so callers must keep it at 0 or
            // above.
            set { _indentions = value; }
        }
    }
    #endregion
}
