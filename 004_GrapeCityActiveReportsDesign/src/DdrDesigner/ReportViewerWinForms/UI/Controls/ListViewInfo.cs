/*
 * Supplies list-view metrics by overriding only Height, which converts a fixed inch value into
 * vertical pixels through the base class's rendering helper.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal class ListViewInfo : ControlInfo
    {
        private const float _listViewHeight = 1.145830f;

        public ListViewInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(serviceProvider, controlRendering)
        {
        }

        public override int Height
        {
            get { return ControlRendering.InchesToPixelsY(_listViewHeight); }
        }
    }
}
