/*
 * Holds label layout defaults on top of ControlInfo; TextAlign is always BottomLeft, which LabelEx
 * copies into its own TextAlign at construction.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class LabelInfo : ControlInfo
    {
        public LabelInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }

        public ContentAlignment TextAlign
        {
            get { return ContentAlignment.BottomLeft; }
        }
    }
}
