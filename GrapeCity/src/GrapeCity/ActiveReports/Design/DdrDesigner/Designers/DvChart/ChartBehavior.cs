/*
 * Handles mouse and drag-and-drop input for a chart item on the design surface. A mouse down
 * either picks a chart template from the type selector, gives the item focus, leaves size and move
 * to the base behavior, or shows the data adorner. Drag over accepts only report data dragged over
 * a data adorner glyph and stores that drag state in DragDrop. OnDragDrop reads that state, sends
 * the field to the plot slot under the drop point through DropChartData, and then resets
 * TrackingInfo and DragDrop.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	class ChartBehavior : GrapeCity.ActiveReports.Design.Win.Internal.NonSurfaceDropBehavior
	{

		 private DvChartDesigner _designer;

		public ChartBehavior(DvChartDesigner designer) : base()
		{
			_designer = designer;
		}

		public override bool OnMouseDown(Glyph g, MouseButtons button, System.Drawing.Point mousePos)
		{
			if(_designer.ShowChartTypeSelector)
			{
				// The glyph is cast to TypeSelectorGlyph whenever the selector is shown; a null
				// result means the click hit no chart type, so the base behavior handles it.
				var v =((TypeSelectorGlyph)g).GetTypeAtPoint(mousePos);
				if (v == null)
					return base.OnMouseDown(g, button, mousePos);

				using (new Tools.ComponentUpdate.ComponentUpdate(_designer.ReportItem))
				{
					_designer.ShowChartTypeSelector = false;
					// The template name joins the type text with the subtype text, with "Plain"
					// removed; if Type renders as "Bar" and Subtype as "Plain", the result is
					// "Bar", and a null Subtype leaves only the type name.
					var typeName = v.Type.ToString() + v.Subtype?.ToString()?.Replace("Plain", "");
					// A name with no matching DvChartTemplateType is ignored, but the selector
					// stays hidden.
					if (System.Enum.TryParse(typeName, out DvChartTemplateType type))
						_designer.SetTemplate(type);
				}
				// The click counts as handled even when no template was applied.
				return true;
			}

			if (!(g.ComponentDesigner is DvChartDesigner designer))
				return base.OnMouseDown(g, button, mousePos);

			// The first click on an unfocused chart only focuses it; later clicks reach the hit
			// test below.
			if (!g.ComponentDesigner.Focused)
			{
				g.ComponentDesigner.Focus();
				return base.OnMouseDown(g, button, mousePos);
			}

			var state = g.GetHitTest(mousePos);

			var sizeMove = g.Behavior.GetSizeMoveCapabilities(g, mousePos, state);

			// Any size or move capability at the point means the click is on a handle, so no
			// adorner is added.
			if (sizeMove.HasFlag(SizeMoveCapabilities.CanSizeVertically) ||
				sizeMove.HasFlag(SizeMoveCapabilities.CanSizeHorizontally) ||
				sizeMove.HasFlag(SizeMoveCapabilities.CanMoveHorizontally) ||
				sizeMove.HasFlag(SizeMoveCapabilities.CanMoveVertically))
			{
				return true;
			}

			// The data adorner is added only when it is not already visible.
			if (!_designer.DataAdornersVisible)
				_designer.AddDataAdorner();

			return true;
		}

		public override void OnDragOver(Glyph g, DragEventArgs e)
		{
			//if we are in ChartTypeSelector we don't want to allow drag and drop
			if (_designer.ShowChartTypeSelector)
			{
				e.Effect=DragDropEffects.None;
				return;
			}
			// Drops are offered only while a move is tracked and the pointer is over a data
			// adorner glyph.
			if (!TrackingInfo.TrackMove || !(g is UI.BaseDataAdornerGlyph) || e == null || e.Data == null)
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			var dragInfo = new DefaultControlBehavior.DragDropInfo(this, g, e, false);

			if (dragInfo.DataObjectNavigator == null || dragInfo.DataObjectNavigator.ObjectCategory != Services.Data.DataObjectNavigator.Category.ReportData)
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			// Stored so that OnDragDrop can read the same drag state.
			DragDrop = dragInfo;
			e.Effect = DragDrop.Effects;
		}

		public override void OnDragDrop(Glyph g, DragEventArgs e)
		{
			var dragInfo = DragDrop;

			// Requires the drag state stored by OnDragOver and a Copy or Move effect; otherwise
			// only the base runs.
			if (!dragInfo.Dragging || !TrackingInfo.TrackMove || e == null || (e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0)
			{
				base.OnDragDrop(g, e);
				return;
			}

			// Drops on the chart body are left to the base behavior.
			if (g == null || g is ChartBodyGlyph || e.Data == null)
			{
				base.OnDragDrop(g, e);
				return;
			}

			// The info is rebuilt from the drop event so that its Location is the drop point used
			// by DropChartData.
			DragDrop = new DefaultControlBehavior.DragDropInfo(this, g, e, false);
			DropChartData();

			// Tracking and drag state are cleared after routing, so the next drag starts fresh.
			TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo();

			DragDrop = new DefaultControlBehavior.DragDropInfo();

			base.OnDragDrop(g, e);
		}

		/// <summary>
		/// The dataset must be compatible, and the first glyph whose bounds contain the drop point
		/// wins, checked in this order: values, category (non-gauge), pointers (gauge), encodings
		/// (non-gauge), labels (gauge).
		/// </summary>
		private void DropChartData()
		{
			var dragInfo = DragDrop;
			if (dragInfo.DataObjectNavigator == null || dragInfo.DataObjectNavigator.ObjectCategory != Services.Data.DataObjectNavigator.Category.ReportData)
				return;

			if (!_designer.IsDataSetCompatible(dragInfo.DataObjectNavigator.GetObject() as PageReportModel.IDataSet))
			{
				return;
			}

			if (_designer.DataAdorner.ValuesGlyph.Bounds.Contains(dragInfo.Location))
			{
				_designer.AddDataToPlotValues(dragInfo.DataObjectNavigator);
				return;
			}

			if (_designer.SelectedPlot.Component.PlotChartType != PageReportModel.DV.PlotChartType.Gauge &&
				_designer.DataAdorner.CategoryGlyph.Bounds.Contains(dragInfo.Location))
			{
				_designer.AddDataToPlotCategory(dragInfo.DataObjectNavigator);
				return;
			}

			if (_designer.SelectedPlot.Component.PlotChartType == PageReportModel.DV.PlotChartType.Gauge &&
				_designer.DataAdorner.GaugePointersGlyph.Bounds.Contains(dragInfo.Location))
			{
				_designer.AddDataToPlotPointer(dragInfo.DataObjectNavigator);
				return;
			}

			if (_designer.SelectedPlot.Component.PlotChartType != PageReportModel.DV.PlotChartType.Gauge &&
				_designer.DataAdorner.EncodingsGlyph.Bounds.Contains(dragInfo.Location))
			{
				// The encodings glyph routes by its active menu; a menu value with no case here
				// throws.
				switch (_designer.DataAdorner.EncodingsGlyph.ActiveMenu)
				{
					case PlotGlyphType.Details:
						_designer.AddDataToPlotDetails(dragInfo.DataObjectNavigator);
						return;
					case PlotGlyphType.Color:
						_designer.AddDataToPlotColor(dragInfo.DataObjectNavigator);
						return;
					case PlotGlyphType.Shape:
						_designer.AddDataToPlotShape(dragInfo.DataObjectNavigator);
						return;
					case PlotGlyphType.Size:
						_designer.AddDataToPlotSize(dragInfo.DataObjectNavigator);
						return;
					case PlotGlyphType.Text:
						_designer.AddDataToPlotText(dragInfo.DataObjectNavigator);
						return;
					default:
						throw new System.ArgumentOutOfRangeException();
				}
			}

			if (_designer.SelectedPlot.Component.PlotChartType == PageReportModel.DV.PlotChartType.Gauge &&
				_designer.DataAdorner.GaugeLabelsGlyph.Bounds.Contains(dragInfo.Location))
			{
				_designer.AddDataToPlotCustomLabel(dragInfo.DataObjectNavigator);
			}
		}

		/// <summary>
		/// Returns true only for the control glyph, when the base allows the move and a data
		/// adorner exists but is not in the behavior service's adorners; every other case returns
		/// false.
		/// </summary>
		public override bool CanMoveGlyph(Glyph g)
		{
			if (base.CanMoveGlyph(g))
			{
				if (g == _designer.ControlGlyph)
				{
					if (_designer.DataAdorner != null)
						return !_designer.BehaviorService.Adorners.Contains(_designer.DataAdorner.Adorner);
				}
			}
			return false;
		}
	}
}
