/*
 * Turns a point view into a donut-flipping data label view and supplies the overlay view that
 * hosts such labels. _getDataLabelView builds a frame that carries rotation and offset, and a
 * label shape that is either a bubble or a plain label. It then binds the frame to an attachment
 * agent that places it at a segment edge.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart{
	public class _BelrovanDonutFlippingDataLabelDefinition:_BaseDataLabelDefinition<IGCESDonutFlippingDataLabelOption>
	{
		
		public _BelrovanDonutFlippingDataLabelDefinition(IPlotDefinition plotDefinition, IGCESDonutFlippingDataLabelOption option):base(plotDefinition, option, OverlayDisplay.Front){

		}

		public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker => _BELROVANDonutFlippingDataLabelOptionCloneMarker._belroVanDonutFlippingDataLabelOptionCloneMarker;

		/// <summary>
		/// Returns null when the point has no data label, is not a radial bar point view, or its
		/// plot swaps axes. The option is read from the point view's text rather than from this
		/// definition.
		/// </summary>
		public override IDataLabelView _getDataLabelView(IPointView pointView)
		{
			var dataLabel = pointView._dataLabel();
			if(dataLabel == null) return null;
			if(pointView is IBarRadialCartesianPointView cartesianpv){
				if(pointView._getPlotView()._getDefinition()._plotConfigOption.swapAxes) return null;

                var j = pointView as IBarRadialCartesianPointView;
				var gg = j.text as IGCESDonutFlippingDataLabelOption; 
				var j1 = this.buildFrame((IPointView)j,(IGCESDonutFlippingDataLabelOption)gg);
				var k = this.buildLabelShape(dataLabel, gg);

				var j2 = new AttachmentAgentManager(new AttachmentAgent[]{new _BELROVANDonutFlippingPointAttachmentAgent(j, gg.placement, gg.position)});
				j1._setContent(k);
				j1._bind(j2);
				return j1;
			}
			return null;

		}

		private GeneralPointDataLabelFrame buildFrame(IPointView pointView, IGCESDonutFlippingDataLabelOption option){
			var frame = new GeneralPointDataLabelFrame(pointView, option.connectingLine);
			frame.rotate = option.angle;
			frame.relativeRotate = option.relativeAngle;
			// Offsets are applied only when the option's offset parses to a coordinate; otherwise
			// the frame keeps its default offsets.
			var offset = AnnotationLib._parseCoordinateValue(option.offset);
			if(offset!=null){
				frame.xOffset = offset.x;
				frame.yOffset = offset.y;
			}
			return frame;
		}
		private ILabelShapePrototype buildLabelShape(IDataLabelContent content, IGCESDonutFlippingDataLabelOption option){
			ILabelShapePrototype result;
			// Both shapes get the same text and background styles and a junction layouter bound to
			// the option and the shape. Only the bubble shape uses the bubble layouter.
			if(option.shape==DataLabelShapeType.Bubble){
				var lbc = new _BubbleLabel(content.text);
				lbc.textStyle = option.textStyle;
				lbc.backgroundStyle = option.style;
				lbc.junctionLayouter = new _BELROVANDonutFlippingBubbleJunctionLayouter(option, lbc);
				result = lbc;
			}else{
				var lsh = new _LabelShape(content.text);
				lsh.junctionLayouter = new _BELROVANDonutFlippingJunctionLayouter(option, lsh);
				lsh.textStyle = option.textStyle;
				lsh.backgroundStyle = option.style;
				result = lsh;
			}
			return result;
		}
		public override IOverlayView _buildOverlayView(IPlotView plotView)
		{
			return new _BelrovanDonutFlippingDataLabelOverlayView(plotView, this);
		}
	}
}
