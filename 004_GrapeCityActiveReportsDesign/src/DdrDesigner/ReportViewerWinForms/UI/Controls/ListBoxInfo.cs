/*
 * Supplies list-box metrics by overriding only Height, which converts a fixed inch value into
 * vertical pixels through the rendering helper held by the base class.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal sealed class ListBoxInfo : ControlInfo
    {
        private const float _listBoxHeight = 0.666667f;

        public ListBoxInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }

        public override int Height
        {
            get { return ControlRendering.InchesToPixelsY(_listBoxHeight); }
        }
    }
}
