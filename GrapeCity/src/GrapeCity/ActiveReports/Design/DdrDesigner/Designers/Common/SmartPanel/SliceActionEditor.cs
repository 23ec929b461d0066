/*
 * Smart-panel page for a slice action. It shows the action's Slicers collection in one grid editor
 * with Name, Type and Value columns and stretches that grid over the whole panel.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
    internal class SliceActionEditor : LayoutContainerPanel
    {
        private readonly
            DataGridCollectionEditor<PageReportModel.Slicer, DesignSlicer> _sliceActionsEditor;

        public SliceActionEditor(IServiceProvider serviceProvider,
            DesignSliceAction designer)
            : base(serviceProvider)
        {
            // Rows are DesignSlicer designers, which attach the slicer-name list converter to
            // their Name property.
            _sliceActionsEditor =
                new DataGridCollectionEditor<PageReportModel.Slicer, DesignSlicer>(
                    serviceProvider, designer.Slicers, CommonSmartPanel.SliceActionEditor_SlicersTitle);
            _sliceActionsEditor.AddColumn("Name", CommonSmartPanel.SliceActionEditor_SlicerName);
            _sliceActionsEditor.AddColumn("Type", CommonSmartPanel.SliceActionEditor_SlicerType);
            _sliceActionsEditor.AddColumn("Value", CommonSmartPanel.SliceActionEditor_SlicerValue);

            Controls.Add(_sliceActionsEditor);
        }

        /// <summary>
        /// The grid always gets the full client rectangle. The base layout is not called, so
        /// nothing else is placed here.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            var w = ClientRectangle.Width;
            var h = ClientRectangle.Height;

            _sliceActionsEditor.SetBounds(0, 0, w, h);
        }
    }
}
