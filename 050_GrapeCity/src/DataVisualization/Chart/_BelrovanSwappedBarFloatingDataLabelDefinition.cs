/*
 * Defines floating data labels for swapped-axis bar plots. For each qualifying point view it
 * builds a label frame that carries the option's connecting line. It fills that frame with a text
 * shape styled from the option and binds it to an attachment agent that anchors on the bar's end.
 * Labels are drawn in front of the plot, cloned through the swapped-bar option cloner, and
 * rendered through a dedicated overlay view.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BelrovanSwappedBarFloatingDataLabelDefinition : _BaseDataLabelDefinition<IGCESSwappedBarFloatingDataLabelOption>, IBelrovanSwappedBarFloatingDataLabelDefinition, IDataLabelDefinition, IOverlayDefinition, IQueryInterface
	{
		public _BelrovanSwappedBarFloatingDataLabelDefinition(IPlotDefinition plotDefinition, IGCESSwappedBarFloatingDataLabelOption option) : base(plotDefinition, option, OverlayDisplay.Front)
	{
		}

		public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker => _BELROVANSwappedBarFloatingDataLabelOptionCloneMarker._belroVanSwappedBarFloatingDataLabelOptionCloneMarker;

		public override IDataLabelView _getDataLabelView(IPointView pointView)
		{
			IGCESSwappedBarFloatingDataLabelOption text;
			GeneralPointDataLabelFrame generalPointDataLabelFrame;
			ILabelShapePrototype labelShape;
			IAttachmentAgentManager bind;
			IDataLabelContent dataLabelContent;

			dataLabelContent = pointView._dataLabel();
			if (dataLabelContent == null)
			{
				return null;
			}
			// Bar point views are accepted directly, and funnel point views only when their plot
			// view has swapped axes. Any other point view gets no label.
			if (!(pointView is _BarXyCartesianPointView))
			{
				if (!(pointView is _FunnelCartesianPointView))
				{
					return null;
				}
				if (!(pointView as _FunnelCartesianPointView)._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes())
				{
					return null;
				}
			}
			text = pointView.text as IGCESSwappedBarFloatingDataLabelOption;
			generalPointDataLabelFrame = _getDataLabelFrame(pointView, text);
			if (generalPointDataLabelFrame == null)
			{
				return generalPointDataLabelFrame;
			}
			labelShape = _getLabelShape(dataLabelContent, text);
			// A point view that is not cartesian gets the frame back without content or binding,
			// because the attachment agent needs a cartesian view.
			if (!(pointView is ICartesianPointView))
			{
				return generalPointDataLabelFrame;
			}
			bind = new AttachmentAgentManager(new AttachmentAgent[]
			{
				new _BELROVANSwappedBarFloatingPointAttachmentAgent(pointView as ICartesianPointView)
			});
			// A missing shape discards the whole frame and yields null.
			if (labelShape == null)
			{
				return null;
			}
			generalPointDataLabelFrame._setContent(labelShape);
			generalPointDataLabelFrame._bind(bind);
			return generalPointDataLabelFrame;
		}

		private GeneralPointDataLabelFrame _getDataLabelFrame(IPointView pointView, IGCESSwappedBarFloatingDataLabelOption option)
		{
			return new GeneralPointDataLabelFrame(pointView, option.connectingLine);
		}

		private ILabelShapePrototype _getLabelShape(IDataLabelContent dataContent, IGCESSwappedBarFloatingDataLabelOption option)
		{
			_LabelShape labelShape;

			labelShape = new _LabelShape(dataContent.text);
			// The junction layouter holds this same shape and reads its box each time, so the
			// connector meets the left middle of the label's current box.
			labelShape.junctionLayouter = new _BELROVANSwappedBarFloatingJunctionLayouter(option, labelShape);
			labelShape.textStyle = option.textStyle;
			labelShape.backgroundStyle = option.style;
			return labelShape;
		}

		public override IOverlayView _buildOverlayView(IPlotView plotView)
		{
			return new _SwappedBarFloatingAxialDataLabelOverlayView(plotView, this);
		}
	}
}
