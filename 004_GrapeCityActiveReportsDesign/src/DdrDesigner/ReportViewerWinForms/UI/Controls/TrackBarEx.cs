/*
 * A WinForms TrackBar that takes its font from the layout info the rendering supplies for its
 * type. It also carries an indent count for layout code, and it is hidden from the toolbox and
 * from editor browsing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed class TrackBarEx : TrackBar, ILayoutControl, ILayoutIndentable
    {
        private readonly TrackBarInfo _controlInfo;
        private int _indentions = 0;

        #region Constructors

        public TrackBarEx(IServiceProvider serviceProvider)
        {
            // Builds its own rendering with a null second argument and asks it for this type's
            // info. If that info is not a TrackBarInfo, the cast yields null and the Font
            // assignment throws.
            _controlInfo = new ControlRendering(serviceProvider, null).ControlInfo(typeof(TrackBarEx)) as TrackBarInfo;
            Font = _controlInfo.Font;
        }

        #endregion

        #region ILayoutControl Members

        public ControlInfo ControlInfo
        {
            get { return _controlInfo; }
        }

        #endregion

        #region ILayoutIndentable Members

        public int Indentions
        {
            get
            {
                return _indentions;
            }

            set
            {
                _indentions = value;
            }
        }

        #endregion
    }
}
