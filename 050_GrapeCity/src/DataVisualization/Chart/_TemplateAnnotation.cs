/*
 * Wraps a content shape of type T as an annotation anchored to a chart point. Layout runs only
 * when content is set and the agent is a _PointAttachmentAgent that returns attach info. It
 * refreshes the content, copies its box into the anchored transform info, then positions by that
 * info. Rendering draws the content in a group transformed by _matrix.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _TemplateAnnotation<T> : _AnchoredPointAnnotation where T : IShapePrototype
	{
		private T srs;

		public _TemplateAnnotation(double? width = null, double? height = null, double? rotateAngle = null)
			: base(width, height, rotateAngle)
			{
			}

		public T _getContent()
		{
			return srs;
		}

		public void _setContent(T value)
		{
			srs = value;
		}

		public void _init()
		{
			_matrix = null;
		}

		/// <summary>
		/// Takes width and height from the content's box after refreshing it, and does nothing
		/// while no content is set.
		/// </summary>
		public void _refreshSize(IRender render)
		{
			if (_getContent() == null)
			{
				return;
			}
			srs._refresh(render);
			IRectangle rectangle = srs._box();
			width = rectangle.width;
			height = rectangle.height;
		}

		protected override IPoint _junction(PointAttachInfo info, IMatrix matrix)
		{
			return srs._junction(matrix, info);
		}

		protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
		{
			if (_getContent() != null)
			{
				if (agent is _PointAttachmentAgent)
				{
					PointAttachInfo pointAttachInfo = ((_PointAttachmentAgent)agent).pointAttachmentInfo(this);
					if (pointAttachInfo != null)
					{
						// The box is copied before layout so positioning uses the content's
						// current size.
						applyContentBox(render);
						_layoutWithPointAttachInfo(pointAttachInfo);
					}
				}
			}
		}

		private void applyContentBox(IRender render)
		{
			if (srs != null)
			{
				_refreshSize(render);
				IRectangle rectangle = srs._box();
				_AnchoredTransformInfo obj = _getMatrixTransformInfo() as _AnchoredTransformInfo;
				obj.left = rectangle.left;
				obj.top = rectangle.top;
				obj.width = rectangle.width;
				obj.height = rectangle.height;
			}
		}

		protected override void _renderAnnotation(IRender render, IRenderContext context)
		{
			// Drawing is skipped until layout has set a connection point.
			if ((_getMatrixTransformInfo() as _AnchoredTransformInfo).connectionPoint == null)
			{
				return;
			}
			srs._renderRefresh(render);
			render.drawGroup(null, null, _matrix, new CallbackGroupContentDraw(drawContent));
		}

		public void _updateTransformInfo(ITransformInfo info)
		{
			_transformInfo = info;
		}

		private void drawContent(IRender render)
		{
			srs._draw(render);
		}
	}
}
