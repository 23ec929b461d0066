/*
 * Places data labels for floating bars when the plot's axes are swapped. It creates one label
 * frame per accepted point, holding a label shape and bound to an attachment agent for that point.
 * As an axial padding consumer, _preparePadding measures every frame and stores y-range padding of
 * inside padding plus outside padding plus maxWidth. _yRangePadding returns that list, so it stays
 * null until _preparePadding has run. After the base layout, _alignConnectionPoints moves each
 * frame's connection point x to one shared column. That column sits at the left edge plus outside
 * padding when the y axis is reversed. Otherwise it sits at the layout's right edge minus outside
 * padding and maxWidth.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SwappedBarFloatingAxialDataLabelOverlayView : _BaseDataLabelOverlayView<IPlotView, IBelrovanSwappedBarFloatingDataLabelDefinition>, IAxialPaddingConsumer, IQueryInterface
	{
		/// <summary>
		/// Null until _preparePadding; then the first entry is 0 and the second is the reserved
		/// amount.
		/// </summary>
		private List<double> _yPadding;

		public _SwappedBarFloatingAxialDataLabelOverlayView(IPlotView plotView, IBelrovanSwappedBarFloatingDataLabelDefinition definition) : base(plotView, definition)
		{
		}

		/// <summary>
		/// This view reserves no padding along x.
		/// </summary>
		public List<double> _xRangePadding()
		{
			return null;
		}

		public List<double> _yRangePadding()
		{
			return this._yPadding;
		}

		protected override IDataLabelView _createDataLabelView(IPointView pointView)
		{
			// Points without label content get no label view.
			IDataLabelContent content = pointView._dataLabel();
			if (content == null)
			{
				return null;
			}
			// Accepted points are bar xy views, or funnel views whose plot swaps axes; every other
			// point gives null.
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
			// A per-point option of this type wins over the definition's shared option.
			IGCESSwappedBarFloatingDataLabelOption option = (pointView.text as IGCESSwappedBarFloatingDataLabelOption) ?? this._definition._option;
			GeneralPointDataLabelFrame frame = this._createLabelFrame(pointView, option);
			if (frame == null)
			{
				return null;
			}
			ILabelShapePrototype shape = this._createLabelShape(content, option);
			// Points that are not cartesian get a frame with no content and no agent bound.
			if (!(pointView is ICartesianPointView))
			{
				return frame;
			}
			IAttachmentAgentManager agentManager = new AttachmentAgentManager(new AttachmentAgent[]
			{
				new _BELROVANSwappedBarFloatingPointAttachmentAgent(pointView as ICartesianPointView)
			});
			if (shape == null || agentManager == null)
			{
				return null;
			}
			frame._setContent(shape);
			frame._bind(agentManager);
			return frame;
		}

		private GeneralPointDataLabelFrame _createLabelFrame(IPointView pointView, IGCESSwappedBarFloatingDataLabelOption option)
		{
			return new GeneralPointDataLabelFrame(pointView, option.connectingLine);
		}

		private ILabelShapePrototype _createLabelShape(IDataLabelContent content, IGCESSwappedBarFloatingDataLabelOption option)
		{
			_LabelShape _LabelShape = new _LabelShape(content.text);
			// The junction layouter receives both the option and the shape it belongs to.
			_LabelShape.junctionLayouter = new _BELROVANSwappedBarFloatingJunctionLayouter(option, _LabelShape);
			_LabelShape.textStyle = option.textStyle;
			_LabelShape.backgroundStyle = option.style;
			return _LabelShape;
		}

		private List<GeneralPointDataLabelFrame> _getLabelFrames()
		{
			return ArrayExtension.asArray<GeneralPointDataLabelFrame>(this._labelViews());
		}

		public void _preparePadding(IRender render)
		{
			IGCESSwappedBarFloatingDataLabelOption option = this._definition._option;
			double paddingOutside = 0.0;
			if (option.paddingOutside != 0.0)
			{
				paddingOutside = option.paddingOutside;
			}
			double paddingInside = 0.0;
			if (option.minPaddingInside != 0.0)
			{
				paddingInside = option.minPaddingInside;
			}
			double maxWidth = 0.0;
			foreach (GeneralPointDataLabelFrame frame in this._getLabelFrames())
			{
				// Sizes are refreshed before widths are read, so maxWidth reflects the current
				// render.
				frame._refreshSize(render);
				maxWidth = Math.b(frame.width, maxWidth);
			}
			// Example: minPaddingInside 4, paddingOutside 6 and maxWidth 50 store [0, 60].
			this._yPadding = new List<double>
			{
				0.0,
				paddingInside + paddingOutside + maxWidth
			};
		}

		protected override void _layoutContent(IRender render, IRenderContext context)
		{
			base._layoutContent(render, context);
			// Runs after the base layout, so the x it writes is the last one set in this pass.
			this._alignConnectionPoints();
		}

		private void _alignConnectionPoints()
		{
			double paddingOutside = 0.0;
			IGCESSwappedBarFloatingDataLabelOption option = this._definition._option;
			if (option.paddingOutside != 0.0)
			{
				paddingOutside = option.paddingOutside;
			}
			// The owner is cast to a bar plot view here, and only its y axis decides which edge is
			// used.
			if ((this._ownerView as IBarCartesianPlotView)._yAxisView()._scaleModel._getReversed())
			{
				IRectangle rectangle = this._ownerView._rectangle();
				foreach (GeneralPointDataLabelFrame frame in this._getLabelFrames())
				{
					_AnchoredTransformInfo transformInfo = frame._getMatrixTransformInfo() as _AnchoredTransformInfo;
					// Frames whose transform info is not anchored keep their connection point.
					if (transformInfo != null)
					{
						// Example: rectangle left 100 and paddingOutside 6 put every connection
						// point at x 106.
						transformInfo.connectionPoint.x = rectangle.left + paddingOutside;
					}
				}
			}
			else
			{
				// Widths come from the sizes already held by the frames, without refreshing them.
				double maxWidth = 0.0;
				foreach (GeneralPointDataLabelFrame frame in this._getLabelFrames())
				{
					maxWidth = Math.b(frame.width, maxWidth);
				}
				IRectangle layoutRectangle = this._ownerView._getLayoutView()._rectangle();
				foreach (GeneralPointDataLabelFrame frame in this._getLabelFrames())
				{
					_AnchoredTransformInfo transformInfo = frame._getMatrixTransformInfo() as _AnchoredTransformInfo;
					if (transformInfo != null)
					{
						// Example: layout right 500, paddingOutside 6 and maxWidth 50 give x 444
						// for every label.
						transformInfo.connectionPoint.x = layoutRectangle.right - paddingOutside - maxWidth;
					}
				}
			}
		}

		public override IQueryInterface queryInterface(string name)
		{
			// Adds the padding-consumer name; every other name is resolved by the base view.
			if (name == "IAxialPaddingConsumer")
			{
				return this;
			}
			return base.queryInterface(name);
		}
	}
}
