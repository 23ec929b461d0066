/*
 * Shows a slice action's slicers in a grid-style collection editor with Name, Type and Value
 * columns, whose headers come from resources. The panel adds that editor as a child and resizes it
 * on every layout pass to cover the whole client area.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
    internal class SliceActionEditor : ServiceDesignerPanel
    {
        private readonly DataGridCollectionEditor<Slicer, DesignSlicer> _sliceActionsEditor;

        public SliceActionEditor(IServiceProvider serviceProvider, DesignSliceAction sliceAction) : base(serviceProvider)
        {
            _sliceActionsEditor = new DataGridCollectionEditor<Slicer, DesignSlicer>(serviceProvider, sliceAction.Slicers, Resources.SmartPanels.Common.SliceActionEditor_SlicersTitle);
            _sliceActionsEditor.AddColumn("Name", Resources.SmartPanels.Common.SliceActionEditor_SlicerName);
            _sliceActionsEditor.AddColumn("Type", Resources.SmartPanels.Common.SliceActionEditor_SlicerType);
            _sliceActionsEditor.AddColumn("Value", Resources.SmartPanels.Common.SliceActionEditor_SlicerValue);
            Controls.Add(_sliceActionsEditor);
        }

        /// <summary>
        /// base.OnLayout is not called. The editor is placed at the origin with the client width
        /// and height; for example, a 300 by 200 client area gives bounds (0, 0, 300, 200).
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            var w = ClientRectangle.Width;
            var h = ClientRectangle.Height;
            _sliceActionsEditor.SetBounds(0, 0, w, h);
        }
    }
}
