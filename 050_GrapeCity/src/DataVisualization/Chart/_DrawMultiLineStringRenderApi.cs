/*
 * Draws text wrapped into several lines inside a rectangle, aligning each line.
 * drawMultiLineString skips null or empty text, wraps the drawing in a group when clipping or a
 * transform is given, and delegates to _drawMultiLineStringLtr. That method gets a measurer from
 * _measureMultiLineStringRenderApi. The measurer is a "measureMultiLineString" API from the shared
 * builder collection, looked up with this instance's plugins, or else a default measurer built
 * from the wrap policy. Lines are then placed one after another: top-down for horizontal writing,
 * or right-to-left for vertical writing.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DrawMultiLineStringRenderApi : IDrawMultiLineStringRenderApi, IRenderApi
    {
		/// <summary>
		/// Plugins passed to the shared builder collection when looking up a measuring API.
		/// </summary>
		private PluginCollection pluginCollection;


		public _DrawMultiLineStringRenderApi(PluginCollection pluginCollection)
		{
			api = "drawMultiLineString";
			this.pluginCollection = pluginCollection;
		}

		/// <summary>
		/// The wrap policy is used only by the fallback measurer; a plugin-supplied measurer is
		/// returned as is.
		/// </summary>
		protected IMeasureMultiLineStringRenderApi _measureMultiLineStringRenderApi(IStringWrapPolicy wordWrapPolicy)
		{
			var measureMultiLineStringRenderApi = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders().renderApi("measureMultiLineString", null, this.pluginCollection);
			if ((measureMultiLineStringRenderApi != null) && (measureMultiLineStringRenderApi is IMeasureMultiLineStringRenderApi))
			{
				return measureMultiLineStringRenderApi as IMeasureMultiLineStringRenderApi;
			}
			return new _MeasureMultiLineStringRenderApi(wordWrapPolicy);
		}

		void _drawMultiLineStringLtr(IRenderEngine renderEngine, IStringWrapPolicy wordWrapPolicy, string s, IRectangle rectangle, TextOverflow overflow, HAlign alignment, System.Collections.Generic.List<string> separators)
		{
			double tx;
			double ty;

			// In vertical mode text wraps to the rectangle height, and columns run leftward from
			// the right edge.
			if (renderEngine.textWritingMode == TextWritingMode.Vertical)
			{
				var measureMultiLineStringRenderApi = this._measureMultiLineStringRenderApi(wordWrapPolicy);
				var multiLineStringResult = measureMultiLineStringRenderApi.measureMultiLineString(renderEngine, s, rectangle.height, overflow, separators);
				tx = rectangle.right;
				ty = rectangle.top;

				foreach (var lineStringMetricsResult in multiLineStringResult.lineMetricsResults)
				{
					// The width is subtracted before drawing, so with right = 100 and two columns
					// 12 wide the columns start at x = 88, then 76.
					tx -= lineStringMetricsResult.size.width;
					// In vertical mode the alignment acts along the column: Left keeps the top,
					// Center adds half the spare height, and Right puts the text against the
					// bottom.
					switch (alignment)
					{
						case HAlign.Left:
							renderEngine.drawString(lineStringMetricsResult.text, tx, ty, null, null);
							break;

						case HAlign.Center:
							renderEngine.drawString(lineStringMetricsResult.text, tx, ty + (rectangle.height - lineStringMetricsResult.size.height) / 2, null, null);
							break;

						case HAlign.Right:
							renderEngine.drawString(lineStringMetricsResult.text, tx, ty + rectangle.height - lineStringMetricsResult.size.height, null, null);
							break;
					}
				}
			}
			else
			{
				var measureMultiLineStringRenderApi = this._measureMultiLineStringRenderApi(wordWrapPolicy);
				// In horizontal mode text wraps to the rectangle width.
				var multiLineStringResult = measureMultiLineStringRenderApi.measureMultiLineString(renderEngine, s, rectangle.width, overflow, separators);
				tx = rectangle.left;
				ty = rectangle.top;

				foreach (var lineStringMetricsResult in multiLineStringResult.lineMetricsResults)
				{
					ty += lineStringMetricsResult.size.height;
					switch (alignment)
					{
						case HAlign.Left:
							renderEngine.drawString(lineStringMetricsResult.text, tx, ty, null, null);
							break;

						case HAlign.Center:
							// For example, width 100 and a line width of 40 give x = left + 30.
							renderEngine.drawString(lineStringMetricsResult.text, tx + (rectangle.width - lineStringMetricsResult.size.width) / 2, ty, null, null);
							break;

						case HAlign.Right:
							renderEngine.drawString(lineStringMetricsResult.text, tx + rectangle.width - lineStringMetricsResult.size.width, ty, null, null);
							break;
					}
				}
			}
		}

		public void drawMultiLineString(IRenderEngine renderEngine, IStringWrapPolicy wordWrapPolicy, string s, IRectangle rectangle, TextOverflow overflow, HAlign alignment, IRegion clipping = null, IMatrix transform = null, System.Collections.Generic.List<string> separators = null)
		{
			if (_NativeExtension._isNullOrEmptyString(s))
			{
				return;
			}
			// endGroup must follow startGroup to close the group holding the clipping and
			// transform.
			if (clipping != null || transform != null)
			{
				renderEngine.startGroup(null, clipping, transform);
				this._drawMultiLineStringLtr(renderEngine, wordWrapPolicy, s, rectangle, overflow, alignment, separators);
				renderEngine.endGroup();
				return;
			}
			this._drawMultiLineStringLtr(renderEngine, wordWrapPolicy, s, rectangle, overflow, alignment, separators);
		}

		public string api { get; private set; }
	}
}
