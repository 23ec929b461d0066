/*
 * Handles mouse and drag-and-drop input on a chart designer's glyphs, and routes report data
 * fields dropped on the chart's data adorner to the right plot zone. OnDragOver checks each drag,
 * gives feedback and stores an accepted DragDropInfo in the inherited DragDrop property.
 * OnDragDrop rebuilds that info from the drop event and calls DropChartData. DropChartData
 * hit-tests the drop location against the adorner glyph bounds, then clears the tracking state.
 * Which zones are tested depends on whether the selected plot is a gauge, and
 * IsCustomColorFieldAllowed keeps drag feedback and the drop consistent for color fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.DefaultControlBehavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal class ChartBehavior : NonSurfaceDropBehavior
    {
        #region Fields (1)

        /// <summary>
        /// Designer whose DataAdorner glyph bounds, SelectedPlot and AddDataToPlot* methods drive
        /// every decision here; assigned once in the constructor.
        /// </summary>
        private DvChartDesigner _designer;

        #endregion Fields
        #region Constructors (1)

        public ChartBehavior(DvChartDesigner designer)
        {
            _designer = designer;
        }

        #endregion Constructors

        #region Methods (6)
        /// <summary>
        /// On mouse down behavior.
        /// </summary>
        /// <param name="glyph">Glyph that raised event</param>
        /// <param name="button">Mouse button pressed</param>
        /// <param name="location">Mouse click coordinates</param>
        public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point location)
        {
            // Glyphs owned by any other kind of designer get the default handling.
            if (!(glyph.ComponentDesigner is DvChartDesigner))
            {
                return base.OnMouseDown(glyph, button, location);
            }
            // The first click on an unfocused chart only focuses it and falls through to base.
            // Once the chart is focused, the method returns true without calling base.
            if (!glyph.ComponentDesigner.Focused)
            {
                glyph.ComponentDesigner.Focus();
                return base.OnMouseDown(glyph, button, location);
            }
            return true;
        }

        /// <summary>
        /// Drag behavior.
        /// </summary>
        /// <param name="glyph">Initiator of the event</param>
        /// <param name="e">Drag arguments</param>
        public override void OnDragOver(Glyph glyph, DragEventArgs e)
        {
            // A drop target is offered only during an active move, over a data adorner glyph, with
            // a non-null data object.
            if (!(TrackingInfo.TrackMove && glyph is BaseDataAdornerGlyph && e != null && e.Data != null))
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            // Built fresh on every drag-over so its Location and navigator reflect the current
            // pointer position. Only items in the ReportData category are accepted.
            DefaultControlBehavior.DragDropInfo dragDrop = new DefaultControlBehavior.DragDropInfo(this, glyph, e, false);
            if ((dragDrop.DataObjectNavigator == null ||
                dragDrop.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData))
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Example: a Pie plot with zero series groupings shows no drop effect while the
            // pointer is over the legends glyph, because it takes no color field.
            if (!IsCustomColorFieldAllowed())
            {
                Rectangle colorGlyphBounds = _designer.DataAdorner.LegendsGlyph.Bounds;
                // The location is read from the new dragDrop, not the previously stored DragDrop,
                // because the field is only reassigned after this test.
                if (colorGlyphBounds.Contains(dragDrop.Location))
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
            }

            // Stored only after all checks pass, so OnDragDrop sees the last accepted drag state.
            DragDrop = dragDrop;
            e.Effect = DragDrop.Effects;
        }

        public override void OnDragDrop(Glyph glyph, DragEventArgs e)
        {
            var dragDrop = DragDrop;

            // Falls back to base when no drag is in progress, tracking has stopped, or neither
            // Copy nor Move is allowed.
            if (!dragDrop.Dragging || !TrackingInfo.TrackMove
                || e == null || ((e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0))
            {
                base.OnDragDrop(glyph, e);
            }
            else
            {
                // Drops on the chart body, or without a glyph or data, are not routed to a plot
                // zone.
                if (glyph == null || glyph is ChartBodyGlyph || e.Data == null)
                {
                    base.OnDragDrop(glyph, e);
                }
                else
                {
                    // Rebuilt from the drop event so DropChartData tests the actual drop point,
                    // not the last drag-over point.
                    DragDrop = new DefaultControlBehavior.DragDropInfo(this, glyph, e, false);
                    DropChartData();
                    // Tracking and drag info are reset before base runs, so the next drag starts
                    // from an empty state.
                    TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo();
                    dragDrop = new DefaultControlBehavior.DragDropInfo();
                    DragDrop = dragDrop;
                    base.OnDragDrop(glyph, e);
                }
            }
        }

        private void DropChartData()
        {
            if (DragDrop.DataObjectNavigator == null ||
                DragDrop.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
            {
                return;
            }

            // A data set that ReportItemCreator accepts as a navigator is ignored here and adds
            // nothing to the plot.
            if (DragDrop.DataObjectNavigator.GetObject() is IDataSet)
            {
                if (ReportItemCreator.IsValidDataObjectNavigator(DragDrop.DataObjectNavigator))
                {
                    return;
                }
            }

            // Zones are tested in a fixed order, series first. If glyph bounds overlap, the
            // earlier zone wins and the method returns.
            Rectangle seriesGlyphBounds = _designer.DataAdorner.SeriesGlyph.Bounds;
            if (seriesGlyphBounds.Contains(DragDrop.Location))
            {
                _designer.AddDataToPlotSeries(DragDrop.DataObjectNavigator);
                return;
            }

            if (_designer.SelectedPlot.Component.Type != PlotType.Gauge)
            {
                Rectangle categoryGlyphBounds = _designer.DataAdorner.CategoryGlyph.Bounds;
                // A category drop also needs the adorner to report existing categories. Otherwise
                // the point falls through to the later tests.
                if (categoryGlyphBounds.Contains(DragDrop.Location) && _designer.DataAdorner.HasCategories())
                {
                    _designer.AddDataToPlotCategory(DragDrop.DataObjectNavigator);
                    return;
                }
            }

            if (_designer.SelectedPlot.Component.Type == PlotType.Gauge)
            {
                // Gauges take pointer fields here instead of categories or series groups.
                Rectangle rectangle = _designer.DataAdorner.GaugePointersGlyph.Bounds;
                if (rectangle.Contains(DragDrop.Location))
                {
                    _designer.AddDataToPlotPointer(DragDrop.DataObjectNavigator);
                    return;
                }
            }

            if (_designer.SelectedPlot.Component.Type != PlotType.Gauge)
            {
                Rectangle rectangle = _designer.DataAdorner.SeriesGroupGlyph.Bounds;
                if (rectangle.Contains(DragDrop.Location))
                {
                    _designer.AddDataToPlotSeriesGroup(DragDrop.DataObjectNavigator);
                    return;
                }
            }

            if (_designer.SelectedPlot.Component.Type != PlotType.Gauge)
            {
                Rectangle rectangle = _designer.DataAdorner.LegendsGlyph.Bounds;
                if ((rectangle).Contains(DragDrop.Location))
                {
                    // ActiveMenu picks the legend encoding that gets the field. Any value other
                    // than Color, Shape or Size throws ArgumentOutOfRangeException.
                    switch(_designer.DataAdorner.LegendsGlyph.ActiveMenu)
                    {
                        case GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.PlotGlyphType.Color:
                            // Repeats the drag-over rule, so a color drop on a plot that can't
                            // take one adds nothing.
                            if (!IsCustomColorFieldAllowed())
                            {
                                return;
                            }
                            _designer.AddDataToPlotColor(DragDrop.DataObjectNavigator);
                            break;
                        case GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.PlotGlyphType.Shape:
                            _designer.AddDataToPlotShape(DragDrop.DataObjectNavigator);
                            break;
                        case GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.PlotGlyphType.Size:
                            _designer.AddDataToPlotSize(DragDrop.DataObjectNavigator);
                            break;
                        default:  throw new ArgumentOutOfRangeException();
                    };
                    
                    return;
                }
            }

            if (_designer.SelectedPlot.Component.Type == PlotType.Gauge)
            {
                // Gauge labels are tested last. A drop outside every tested glyph leaves the plot
                // unchanged.
                Rectangle rectangle = _designer.DataAdorner.GaugeLabelsGlyph.Bounds;
                if (rectangle.Contains(DragDrop.Location))
                {
                    _designer.AddDataToPlotCustomLabel(DragDrop.DataObjectNavigator);
                    return;
                }
            }
        }

        private bool IsCustomColorFieldAllowed()
        {
            // Refuses only when there are zero series groupings and the plot is Pie, Pyramid or
            // Funnel. Example: a Funnel with one series grouping returns true.
            switch (_designer.SelectedPlot.SeriesGroupings.Count)
            {
                case 0:
                    if (_designer.SelectedPlot.Component.Type == PlotType.Pie
                        || _designer.SelectedPlot.Component.Type == PlotType.Pyramid
                        || _designer.SelectedPlot.Component.Type == PlotType.Funnel)
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Move glyph behavior.
        /// </summary>
        /// <param name="glyph">Glyph that was calling</param>
        /// <returns>True if the glyph can be moved</returns>
        public override bool CanMoveGlyph(Glyph glyph)
        {
            // A glyph is movable only when base allows it, it is the designer's control glyph, and
            // the data adorner exists but is not among the behavior service's current adorners.
            // Every other case returns false.
            if (base.CanMoveGlyph(glyph))
            {
                if (glyph == _designer.ControlGlyph)
                {
                    if (_designer.DataAdorner != null)
                    {
                        return !_designer.BehaviorService.Adorners.Contains(_designer.DataAdorner.Adorner);
                    }
                }
            }
            return false;
        }
        #endregion Methods
    }
}
