/*
 * Provides the interactive editing surface of the sparkline designer. SparklineUI owns a behavior
 * and two adorner glyphs: a series value strip above the item and a groupings strip below it. It
 * also owns a lazily made control glyph for the item body. Mouse clicks go through
 * SparklineChartBehavior, which has the clicked glyph pick a part into SelectedItem and then shows
 * or hides the data adorner. Dragged report data is routed to the adorner glyphs under the drop
 * point, which write a series value or a grouping expression through the designer. Changing
 * SelectedItem invalidates the chart, and hiding the data adorner clears it.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using Cursor = System.Windows.Forms.Cursor;
using DialogResult = System.Windows.Forms.DialogResult;


namespace GrapeCity.ActiveReports.Dashboard.Design
{
	partial class SparklineChartDesigner
	{
		private sealed partial class SparklineUI : ReportItemBaseUI
		{
            /// <summary>
            /// The behavior must be created before the glyphs, because AdornerGlyph's constructor
            /// passes parentChartUI.Behavior to its base and would otherwise pass null.
            /// </summary>
            public SparklineUI(SparklineChartDesigner designer)
                : base(designer)
            {
                _behavior = new SparklineChartBehavior(this);
                Adorner.Glyphs.Add(new SeriesValueGlyph(this));
                Adorner.Glyphs.Add(new GroupingsGlyph(this));
            }

            /// <summary>
            /// The base was given a SparklineChartDesigner in the constructor, so this cast holds.
            /// </summary>
            SparklineChartDesigner Designer => (SparklineChartDesigner)base.Designer;

            private Behavior Behavior => _behavior;


            private sealed partial class SparklineChartBehavior : ReportItemBehavior
            {
                /// <summary>
                /// A null UI is rejected, since every handler below reads the UI's state.
                /// </summary>
                public SparklineChartBehavior(SparklineUI chartUI)
                {
                    if (chartUI == null)
                    {
                        throw new ArgumentNullException("chartUI");
                    }
                    this.chartUI = chartUI;
                }

                /// <summary>
                /// Treats the size-all cursor and the four resize cursors as move hits; any other
                /// cursor, including null, is not.
                /// </summary>
                private static bool IsMoveable(Cursor cursor)
                {
                    return cursor == Cursors.SizeAll
                        || cursor == Cursors.SizeNS
                        || cursor == Cursors.SizeWE
                        || cursor == Cursors.SizeNESW
                        || cursor == Cursors.SizeNWSE;
                }

                /// <summary>
                /// Only the control glyph can be moved, and only while the data adorner is not
                /// among the behavior service's adorners. Adorner glyphs, and anything the base
                /// refuses, return false.
                /// </summary>
                public override bool CanMoveGlyph(Glyph glyph)
                {
                    if (base.CanMoveGlyph(glyph))
                    {
                        if (glyph == chartUI.ControlGlyph)
                        {
                            //control glyph cannot be moved when chart is in edit mode
                            return !chartUI.Designer.BehaviorService.Adorners.Contains(chartUI.Adorner);
                        }
                    }
                    return false;
                }

                /// <summary>
                /// For sparkline glyphs, the glyph first selects the part under the pointer. An
                /// unfocused designer is then only focused. A focused one hides the data adorner
                /// when the click lands on a move hit, and shows it on any other click while it is
                /// hidden. The base handler always runs afterwards. For example, a second click on
                /// the body of a focused sparkline opens the data adorner.
                /// </summary>
                public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
                {
                    if (!(g.ComponentDesigner is SparklineChartDesigner))
                        return base.OnMouseDown(g, button, mouseLoc);

                    var se = g as IObjectSelector;
                    if (se != null)
                    {
                        se.SelectObjectAtPoint(mouseLoc);
                    }
                    if (!g.ComponentDesigner.Focused)
                    {
                        g.ComponentDesigner.Focus();
                    }
                    else if (IsMoveable(g.GetHitTest(mouseLoc)))
                    {
                        if (chartUI.AreAdornersVisible)
                        {
                            chartUI.RemoveDataAdorner();
                        }
                    }
                    else if (!chartUI.AreAdornersVisible)
                    {
                        chartUI.AddDataAdorner();
                    }

                    return base.OnMouseDown(g, button, mouseLoc);
                }

                #region Drag-Drop

                /// <summary>
                /// Accepts a drag only while move tracking is active, over a glyph other than the
                /// control glyph, and with data whose navigator is report data. Anything else sets
                /// the effect to None. The accepted DragDropInfo is stored in DragDrop, which
                /// OnDragDrop reads next.
                /// </summary>
                public override void OnDragOver(Glyph g, DragEventArgs eventArgs)
                {
                    if (eventArgs == null)
                    {
                        return;
                    }

                    if (!TrackingInfo.TrackMove || g is ChartControlGlyph || eventArgs.Data == null)
                    {
                        eventArgs.Effect = DragDropEffects.None;
                        return;
                    }

                    var dragInfo = new DefaultControlBehavior.DragDropInfo(this, g, eventArgs, false);
                    if (dragInfo.DataObjectNavigator == null ||
                        dragInfo.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
                    {
                        eventArgs.Effect = DragDropEffects.None;
                        return;
                    }

                    DragDrop = dragInfo;

                    eventArgs.Effect = DragDrop.Effects;
                }

                /// <summary>
                /// Falls back to the base handler when OnDragOver accepted nothing, tracking has
                /// stopped, or neither copy nor move is allowed. The same fallback covers a null
                /// glyph, the control glyph and missing data. Otherwise it rebuilds the drag info
                /// from the drop event and adds the field. Tracking and drag state are reset before
                /// the base is called.
                /// </summary>
                public override void OnDragDrop(Glyph g, DragEventArgs eventArgs)
                {
                    var dragInfo = DragDrop;
                    if (!dragInfo.Dragging || !TrackingInfo.TrackMove || eventArgs == null || (eventArgs.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0)
                    {
                        base.OnDragDrop(g, eventArgs);
                        return;
                    }

                    if (g == null || g is ChartControlGlyph || eventArgs.Data == null)
                    {
                        base.OnDragDrop(g, eventArgs);
                        return;
                    }

                    DragDrop = new DefaultControlBehavior.DragDropInfo(this, g, eventArgs, false);

                    DropChartData();

                    TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo();
                    DragDrop = new DefaultControlBehavior.DragDropInfo();
                    base.OnDragDrop(g, eventArgs);
                }

                /// <summary>
                /// Only report data is used, and a dataset object counts only when it resolves to a
                /// data field. The field is offered to each adorner glyph whose bounds contain the
                /// drop location.
                /// </summary>
                void DropChartData()
                {
                    if (DragDrop.DataObjectNavigator == null ||
                        DragDrop.DataObjectNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
                        return;

                    if (DragDrop.DataObjectNavigator.GetObject() is PageReportModel.IDataSet)
                    {
                        if (!DragDrop.DataFieldValueResolver.IsDataField())
                            return;
                    }

                    foreach (AdornerGlyph gl in chartUI.Adorner.Glyphs)
                    {
                        if (gl.Bounds.Contains(DragDrop.Location))
                        {
                            gl.AddDataField(DragDrop.DataObjectNavigator);
                        }
                    }
                }

                #endregion
            }

            #region Overriden members of base class

            /// <summary>
            /// Hiding the data adorner drops any part selection; the setter invalidates the chart
            /// only when something was selected.
            /// </summary>
            protected override void OnRemoveDataAdorner()
            {
                SelectedItem = null;
            }

            /// <summary>
            /// On first access the glyph is made and added to the default adorner, and this call
            /// returns it.
            /// </summary>
            public override Glyph ControlGlyph
            {
                get
                {
                    if (_controlGlyph == null)
                    {
                        _controlGlyph = new ChartControlGlyph(this);

                        Designer.BehaviorService.AddToDefaultAdorner(_controlGlyph);
                        return _controlGlyph;
                    }
                    return _controlGlyph;
                }
            }

            #endregion

            #region Glyphs

            private sealed partial class ChartControlGlyph : ControlBodyGlyph
            {
                public ChartControlGlyph(SparklineUI chartUI)
                    : base(chartUI.Designer.BehaviorService, chartUI.Designer, null)
                {
                    _chartUI = chartUI;
                }

                /// <summary>
                /// Returns the shared sparkline behavior, so clicks and drags on the item body go
                /// through SparklineChartBehavior. It returns null while _chartUI is not set.
                /// </summary>
                public override Behavior Behavior
                {
                    get
                    {
                        if (_chartUI == null)
                            return null;
                        return _chartUI.Behavior;
                    }
                }

                /// <summary>
                /// Uses the same UI context as the adorner glyphs.
                /// </summary>
                public override Guid UIContext => new Guid("{EA2237E6-FAD2-4c38-9786-96F743CF34AB}");

                /// <summary>
                /// The item itself is drawn unless only the selection needs painting. The base
                /// selection frame is drawn only while the data adorner is hidden.
                /// </summary>
                public override void Paint(PaintEventArgs pe)
                {
                    if (!PaintSelectionOnly(pe))
                    {
                        _chartUI.Designer.OnItemPaint(pe);
                    }

                    if (!_chartUI.AreAdornersVisible)
                    {
                        base.Paint(pe);
                    }
                }

                /// <summary>
                /// A click anywhere on the body selects the whole component, whatever the point.
                /// </summary>
                public void SelectObjectAtPoint(Point mouseLoc)
                {
                    _chartUI.SelectedItem = _chartUI.Designer.Component;
                }
            }

            private abstract partial class AdornerGlyph : Glyph
            {
                /// <summary>
                /// The base receives the UI's behavior, which must already exist when this runs.
                /// </summary>
                protected AdornerGlyph(SparklineUI parentChartUI)
                    : base(parentChartUI.Behavior)
                {
                    _chartUI = parentChartUI;
                }

                protected SparklineUI ChartUI => _chartUI;

                public override Guid UIContext => new Guid("{EA2237E6-FAD2-4c38-9786-96F743CF34AB}");

                /// <summary>
                /// Because ComponentDesigner is the sparkline designer, the mouse-down handler
                /// treats these glyphs as sparkline glyphs.
                /// </summary>
                public override Control ComponentDesigner => _chartUI.Designer;

                public override IComponent Component => _chartUI.Designer.Component;

                /// <summary>
                /// Returns null outside the glyph, which IsMoveable treats as no move hit. Inside
                /// the glyph, it returns the behavior's cursor.
                /// </summary>
                public override Cursor GetHitTest(Point p)
                {
                    if (!Bounds.Contains(p))
                    {
                        return null;
                    }
                    return Behavior.Cursor;
                }
            }

            private sealed partial class SeriesValueGlyph : AdornerGlyph
            {
                public SeriesValueGlyph(SparklineUI parentChartUI) : base(parentChartUI) { }

                /// <summary>
                /// When the first grouping already holds an expression, the field is resolved with
                /// both flags set; otherwise both are cleared. The resolved form therefore depends
                /// on whether the sparkline is grouped. A null result is ignored; any other result
                /// becomes the series value and may bind the dataset.
                /// </summary>
                public override void AddDataField(IDataFieldValueResolver resolver)
                {
                    string dataSetName;
                    bool forStatistics = ChartUI.Designer.IsAnyGroupExpression();
                    bool forGrouping = forStatistics;
                    ExpressionInfo value = resolver.ResolveDataFieldValue(ChartUI.Designer.ReportItem, forStatistics, forGrouping, out dataSetName);
                    if (value != null)
                    {
                        ChartUI.Designer.SetSeriesValue(value, dataSetName);
                    }
                }

                /// <summary>
                /// Points inside itemRect select the series value part, with -1 as its index; any
                /// other point selects the whole component.
                /// </summary>
                public override void SelectObjectAtPoint(Point p)
                {
                    //should select object even when AreAdornersVisible == false
                    if (itemRect.Contains(p))
                    {
                        ChartUI.SelectedItem = new SelectedObject(SelectedObjectType.SeriesValue, -1);
                    }
                    else
                    {
                        ChartUI.SelectedItem = ChartUI.Designer.Component;
                    }
                }

                /// <summary>
                /// A strip DataAdornerHeight tall, spanning the full client width and placed
                /// directly above the client rectangle. With a client top of 100 and a height of
                /// 20, the strip runs from 80 to 100.
                /// </summary>
                public override Rectangle Bounds
                {
                    get
                    {
                        if (ChartUI.Designer == null)
                        {
                            return Rectangle.Empty;
                        }
                        var client = ChartUI.Designer.GetClientRectangle();
                        var dataAdornerRect = new Rectangle(client.Left, client.Top, client.Width, ChartUI.DataAdornerHeight);
                        dataAdornerRect.Y -= dataAdornerRect.Height;
                        return dataAdornerRect;
                    }
                }
            }

            private sealed partial class GroupingsGlyph : AdornerGlyph
            {
                /// <summary>
                /// Starts with no label widths, so until widths are set every click falls through
                /// to selecting the component.
                /// </summary>
                public GroupingsGlyph(SparklineUI parentChartUI)
                    : base(parentChartUI)
                {
                    labelWidths = new int[0];
                }

                /// <summary>
                /// Resolves the field with both flags cleared and appends it as a grouping
                /// expression, binding the dataset when none is set.
                /// </summary>
                public override void AddDataField(IDataFieldValueResolver resolver)
                {
                    string dataSetName;
                    ExpressionInfo value = resolver.ResolveDataFieldValue(ChartUI.Designer.ReportItem, false, false, out dataSetName);
                    ChartUI.Designer.AddGroupingExpression(value, dataSetName);
                }

                /// <summary>
                /// Walks the labels left to right inside the bounds shrunk by 2 pixels. Each label
                /// starts 2 pixels further in, is 4 pixels shorter than the shrunk area, and is
                /// followed by a 1 pixel gap. With bounds starting at x = 0 and widths 30 and 40,
                /// label 0 covers x 4 to 33 and label 1 covers x 35 to 74. A click at x = 34 hits
                /// neither label and selects the component.
                /// </summary>
                public override void SelectObjectAtPoint(Point p)
                {
                    //should select object even when AreAdornersVisible == false

                    Rectangle itemRect = Bounds;
                    itemRect.Inflate(-2, -2);
                    int selectedIndex = -1;
                    int currentLabelRight = itemRect.Left + 2;
                    int currentLabelTop = itemRect.Top + 2;
                    int currentLabelHeight = itemRect.Height - 4;
                    for (int i = 0; i < labelWidths.Length; i++)
                    {
                        var rectangle = new Rectangle(currentLabelRight, currentLabelTop, labelWidths[i], currentLabelHeight);
                        if (rectangle.Contains(p))
                        {
                            selectedIndex = i;
                            break;
                        }
                        currentLabelRight += labelWidths[i] + 1;
                    }
                    if (selectedIndex >= 0)
                    {
                        ChartUI.SelectedItem = new SelectedObject(SelectedObjectType.GroupingExpression, selectedIndex);
                    }
                    else
                    {
                        ChartUI.SelectedItem = ChartUI.Designer.Component;
                    }
                }

                /// <summary>
                /// Has the same height as the series strip but sits directly below the client
                /// rectangle. With a client top of 100 and a height of 20, it starts at 120.
                /// </summary>
                public override Rectangle Bounds
                {
                    get
                    {
                        if (ChartUI.Designer == null)
                        {
                            return Rectangle.Empty;
                        }
                        var client = ChartUI.Designer.GetClientRectangle();
                        var dataAdornerRect = new Rectangle(client.Left, client.Top, client.Width, ChartUI.DataAdornerHeight);
                        dataAdornerRect.Y += client.Height;
                        return dataAdornerRect;
                    }
                }
            }

            #endregion

            #region SelectedObject
            internal sealed partial class SelectedObject
            {
                /// <summary>
                /// The index is the grouping label's position, or -1 for the series value.
                /// </summary>
                public SelectedObject(SelectedObjectType type, int index)
                {
                    SelectedType = type;
                    SelectedIndex = index;
                }
            }
            #endregion

            /// <summary>
            /// Holds either a SelectedObject for a chart part or the designer's component. The
            /// setter compares references, so assigning a new SelectedObject always invalidates the
            /// chart even when it names the same part, while reassigning the same component does
            /// not.
            /// </summary>
            public object SelectedItem
            {
                get { return selectedItem; }
                private set
                {
                    if (selectedItem == value)
                        return;
                    selectedItem = value;
                    InvalidateChart();
                }
            }
        }
    }
}
