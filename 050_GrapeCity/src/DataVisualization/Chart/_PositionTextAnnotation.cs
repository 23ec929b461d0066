/*
 * A rectangle annotation that holds text, sizes its box from the measured text and draws the text
 * inside that box. Layout measures the text through the render and stores width and height in the
 * shared _TextTransformInfo. _beforeRender repeats that layout under the annotation's styles while
 * keeping the connection point, and _renderAnnotation reads the same info to place, centre and
 * clip the text. Overflow defaults to Wrap, and alignment defaults to Left when wrapping and
 * Center otherwise.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public class _PositionTextAnnotation : _PositionRectangleAnnotation
	{
		private string _text;
		private double _maxWidth = double.MaxValue;
		/// <summary>
		/// When set, this takes precedence over maxWidth during layout.
		/// </summary>
		private double? _fixedWidth;
		private readonly System.Nullable<GrapeCity.DataVisualization.Options.TextOverflow> _overflow;
		private readonly System.Nullable<GrapeCity.DataVisualization.Options.HAlign> _alignment;

		public _PositionTextAnnotation(System.Nullable<GrapeCity.DataVisualization.Options.TextOverflow> overflow, System.Nullable<GrapeCity.DataVisualization.Options.HAlign> textAlignment)
		{
			_overflow = overflow;
			_alignment = textAlignment;
		}

		public double? fixedWidth
		{
			get
			{
				return _fixedWidth;
			}
			set
			{
				// A null or non-positive value falls to the else branch and clears the fixed
				// width.
				if (value > 0)
				{
					_fixedWidth = value;
				}
				else
				{
					_fixedWidth = null;
				}
			}
		}

		public double maxWidth
		{
			get
			{
				return _maxWidth;
			}
			set
			{
				// A non-positive value is ignored and the previous limit stays; the default
				// MaxValue leaves the width unbounded.
				if (value > 0)
				{
					_maxWidth = value;
				}
			}
		}

		public string text
		{
			get
			{
				return _text;
			}
			set
			{
				// A null value is ignored, but an empty string is stored and then makes layout
				// skip the annotation.
				if (value != null)
				{
					_text = value;
				}
			}
		}

		protected GrapeCity.DataVisualization.Options.TextOverflow _textOverflow()
		{
			return _NativeExtension._toNonNullEnum(_overflow, GrapeCity.DataVisualization.Options.TextOverflow.Wrap);
		}

		protected GrapeCity.DataVisualization.Options.HAlign _textAlignment()
		{
			// For example, with overflow Wrap and no alignment given, Left is returned; with any
			// other overflow it is Center.
			if ((_textOverflow() != GrapeCity.DataVisualization.Options.TextOverflow.Wrap))
			{
				return _NativeExtension._toNonNullEnum(_alignment, GrapeCity.DataVisualization.Options.HAlign.Center);
			}
			return _NativeExtension._toNonNullEnum(_alignment, GrapeCity.DataVisualization.Options.HAlign.Left);
		}

		protected override IMatrixTransformInfo _createTransformInfo()
		{
			return new _TextTransformInfo();
		}

		protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
		{
			// With null or empty text, no size is computed and base layout is skipped too.
			if (text != null && "" != text)
			{
				_TextTransformInfo transformInfo = _getMatrixTransformInfo() as _TextTransformInfo;
				transformInfo.text = text;
				_layoutTextAnnotation(render, transformInfo);
				base._layoutAnnotation(render, agent, context);
			}
		}

		protected override void _beforeRender(IRender render, IRenderContext context)
		{
			_TextTransformInfo transformInfo = _getMatrixTransformInfo() as _TextTransformInfo;
			// A null flag counts as lerped, so layout is redone only when the flag is explicitly
			// false.
			if (IsNotLerped(transformInfo._lerped))
			{
				// Styles are applied before measuring so the text is measured with the
				// annotation's own font, then the transform is restored.
				render.beginTransform();
				_StyleUtility._applyAllStyle(render, _annotationStyle());
				_applyStyle(render);
				_layoutTextAnnotation(render, _attachmentAgent(), context);
				render.restoreTransform();
			}
			base._beforeRender(render, context);
		}

		private bool IsNotLerped(bool? a)
		{
			return a == null ? false : !a.GetValueOrDefault();
		}

		private void _layoutTextAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
		{
			var transformInfo = _getMatrixTransformInfo() as _TextTransformInfo;
			// The connection point is copied here and written back after base layout, so
			// re-measuring does not move it.
			var connectionPoint = transformInfo.connectionPoint.clone();
			_layoutTextAnnotation(render, transformInfo);
			base._layoutAnnotation(render, agent, context);
			transformInfo.connectionPoint.x = connectionPoint.x;
			transformInfo.connectionPoint.y = connectionPoint.y;
		}

		protected override void _renderAnnotation(IRender render, IRenderContext context)
		{
			_TextTransformInfo ti = _getMatrixTransformInfo() as _TextTransformInfo;
			if (ti.text == null || ti.connectionPoint == null)
			{
				return;
			}
			// The box is drawn only when it has a visible fill or a stroke.
			if (!_ColorUtility._isTransparent(render.fill) || render.strokeWidth > 0)
			{
				base._renderAnnotation(render, context);
			}

			double strokeWidth = _strokeWidth();
			GrapeCity.DataVisualization.Options.TextOverflow textOverflow = _textOverflow();
			// Stroke is removed on both sides; for example, height 30 with stroke 2 gives 26.001.
			double textHeight = ti.height - strokeWidth * 2d + 0.001;
			double textWidth = ti.width - strokeWidth * 2d + 0.001;
			IMultiLineStringMetricsResult textMetrics = render.measureMultiLineString(ti.text, textWidth, _textOverflow(), null);
			// This centres the text vertically: top 0, height 30, stroke 2 and text height 16
			// gives 2 + 5 = 7; overflowing text starts at the inner top.
			double textTop = ti.top + strokeWidth + System.Math.Max((ti.height - strokeWidth * 2d - textMetrics.size.height) / 2d, 0d);

			void DrawText(IRender r)
			{
				IRectangle rect = new Rect(ti.left + strokeWidth, textTop, textWidth, textMetrics.size.height);
				r.drawMultiLineString(ti.text, rect, textOverflow, _textAlignment(), null, null, null);
			}
			void DrawClippedText(IRender r)
			{
				IRegion clip = null;
				// A clip region is built only when the measured text exceeds the inner box.
				if (textMetrics.size.width > textWidth || textMetrics.size.height > textHeight)
				{
					clip = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(ti.left + strokeWidth, textTop, textWidth, textHeight);
				}
				r.drawGroup(null, clip, null, DrawText);
			}

			// With no inner space, only the box may already have been drawn.
			if (textWidth <= 0 || textHeight <= 0)
			{
				return;
			}
			render.drawGroup(null, null, _matrix, DrawClippedText);
		}

		private void _layoutTextAnnotation(IRender render, _TextTransformInfo transformInfo)
		{
			string text = transformInfo.text;
			double strokeWidth = _strokeWidth();
			GrapeCity.DataVisualization.Options.TextOverflow textOverflow = _textOverflow();
			IMultiLineStringMetricsResult tm;
			if (fixedWidth != null)
			{
				// The measuring width is the fixed width less one stroke, and the box width is the
				// fixed width plus one stroke.
				tm = render.measureMultiLineString(text, fixedWidth.Value - strokeWidth, textOverflow, null);
				transformInfo.width = fixedWidth.Value + strokeWidth;
			}
			else
			{
				tm = render.measureMultiLineString(text, maxWidth - strokeWidth, textOverflow, null);
				// For example, text width 80, stroke 2 and maxWidth 100 give min(82, 100) + 2 =
				// 84.
				transformInfo.width = System.Math.Min(tm.size.width + strokeWidth, maxWidth) + strokeWidth;
			}
			transformInfo.height = tm.size.height + strokeWidth * 2;
		}
	}
}
