/*
 * Base for an overlay item that attaches one annotation to a single cartesian point view. The
 * constructor stores the point view, has the subclass build the annotation through
 * _createAnnotation, applies the overlay option's offset, then binds to the point view's
 * attachment manager. Layout and rendering stay blocked until that binding has left bindStateType
 * at "View".
 */
using System;
namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _TextPointAnnotationOverlayItemView : _AnnotationOverlayItemView
	{
		protected readonly ICartesianPointView _pointView;
		protected abstract IAnnotation _createAnnotation();

		public _TextPointAnnotationOverlayItemView(IAnnotationOverlayView overlayView, ICartesianPointView pointView) : base(overlayView)
		{
			this._pointView = pointView;

			// _createAnnotation is abstract and is called here, inside the base constructor, so
			// the subclass override runs before the subclass constructor body.
			this._updateAnnotation(this._createAnnotation());

			// This runs after _updateAnnotation has been given the new annotation; the offset is
			// applied only when parsing returns a value.
			var doubleSizeOffset = AnnotationLib._parseCoordinateValue(this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().offset);
			if (doubleSizeOffset != null)
			{
				this._annotation.xOffset = doubleSizeOffset.x;
				this._annotation.yOffset = doubleSizeOffset.y;
			}

			this._bindPointView(pointView);
		}

		protected override string _createIdentityContent()
		{
			#region contract

			#endregion
			// The identity combines the point id and the owner overlay id, so one point shown by
			// two overlays yields two distinct identities.
			return _Util.HashCode("overlay-item" + this._pointView._id() + this._ownerView._id());
		}

		public IAnnotationOverlayView _textAnnotationOverlayView()
		{
			#region contract

			#endregion

			return this._ownerView;
		}

		#region bind

		public void _bindPointView(ICartesianPointView pointView)
		{
			#region contract

			#endregion

			// With a null point view nothing is bound, and both readiness checks below stay false.
			if (pointView == null) return;

			AttachmentAgentManager result = pointView._getAttachmentAgentManager();
			if (this._bindAttachmentManager(result, "View"))
			{
				// The parent view is set only when binding under "View" succeeds.
				this.___parentView = pointView;
			}
		}

		#endregion

		#region layout

		/// <summary>
		/// 布局结束后，且与部件绑定后，创建 annotation
		/// </summary>
		protected override bool _isLayoutContextReady()
		{
			// "View" is the bind state requested in _bindPointView, so layout waits for that
			// binding as well as for the base conditions.
			return (this.bindStateType == "View") && (base._isLayoutContextReady());
		}

		#endregion

		#region render

		/// <summary>
		/// 渲染绑定数据
		/// </summary>
		protected override bool _isRenderContextReady()
		{
			return (this.bindStateType == "View") && (base._isRenderContextReady());
		}

		#endregion

	}
}
