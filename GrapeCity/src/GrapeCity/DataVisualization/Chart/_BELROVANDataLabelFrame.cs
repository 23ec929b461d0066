/*
 * Keeps a data label option for one point's label and turns a shape name into an image shape on
 * the label content, using the plot definition's image provider. It also decides when the
 * connecting line is shown: Auto mode hides it after layout, and no line is drawn when the
 * connection point lies within the point.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
	public class _BELROVANDataLabelFrame : _PointDataLabelFrame<IGCESLabelShapePrototype>, IPointDataLabelFrame, IDataLabelFrame, IDataLabelView, IOverlapLabelView, ILabelView, IView, IQueryInterface, IViewModel, IModel, IIdentityView {
		private string _shape;
		private IGCESDataLabelOption _option;

		public IGCESDataLabelOption option {
			get {
				return _option;
			}
			set {
				_option = value;
			}
		}

		public string shape {
			get {
				return _shape;
			}
			set {
				// Setting the same non-null name again skips the image lookup, while null always
				// clears the content's image shape.
				if (value != null && value == _shape) {
					return;
				}
				_shape = value;
				if (value == null) {
					_getContent()._setImageShape(null);
					return;
				}
				_getContent()._setImageShape(___pointView._getPlotView()._getDefinition()._imageProvider.getImageInfo(value));
			}
		}

		public _BELROVANDataLabelFrame(IPointView point, IGCESDataLabelOption option)
			: base(point, option.connectingLine) {
			this.option = option;
		}

		public override void _layoutLabel(IRender render, IRenderContext context) {
			base._layoutLabel(render, context);
			// This runs after base layout, so in Auto mode it hides the line whatever the base
			// layout set.
			if (option.connectingLineType == ConnectingLineType.Auto) {
				showConnectingLine = false;
			}
		}

		protected override bool _hasConntectLine() {
			if (!base._hasConntectLine()) {
				return false;
			}
			// The line is dropped when the anchored connection point falls inside the point, as
			// for a label placed over its own point.
			var textTransform = _getMatrixTransformInfo() as _AnchoredTransformInfo;
			return !BELROVANLabelUtil.pointContains(___pointView, textTransform.connectionPoint);
		}
	}
}
