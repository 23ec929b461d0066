/*
 * Draws a list of pre-measured text lines inside a rectangle through a render engine. Lines stack
 * top to bottom, or right to left when the engine's writing mode is vertical. The public entry
 * ignores a null list, then draws directly or, when a clipping region or transform is given, wraps
 * all lines in one engine group. The static constructor builds one shared instance, and the api
 * name is fixed at construction.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DrawMultiLinesRenderApi : IDrawMultiLinesRenderApi, IRenderApi
    {
        public static readonly _DrawMultiLinesRenderApi _drawMultiLinesRenderApi;

        private string _api;

        public _DrawMultiLinesRenderApi()
        {
          api = "drawMultiLines";
        }

        private void drawLines(IRenderEngine renderEngine, List<ILineStringMetricsResult> lines, IRectangle rectangle, HAlign alignment)
        {
          if (lines == null)
            return;
          TextWritingMode? textWritingMode = renderEngine.textWritingMode;
          TextWritingMode verticalMode = TextWritingMode.Vertical;
          // Only a writing mode that is set and equal to Vertical selects the column layout; a
          // null mode falls to the horizontal branch.
          if (textWritingMode.GetValueOrDefault() == verticalMode & textWritingMode.HasValue)
          {
            double x = rectangle.right;
            double top = rectangle.top;
            foreach (ILineStringMetricsResult current in lines)
            {
              // x moves left by each line's width before drawing, so the first line takes the
              // rightmost column; here the alignment places each column vertically.
              x -= current.size.width;
              switch (alignment)
              {
                case HAlign.Left:
                  renderEngine.drawString(current.text, x, top, null, null);
                  break;
                case HAlign.Center:
                  renderEngine.drawString(current.text, x, top + (rectangle.height - current.size.height) / 2.0, null, null);
                  break;
                case HAlign.Right:
                  renderEngine.drawString(current.text, x, top + rectangle.height - current.size.height, null, null);
                  break;
              }
            }
          }
          else
          {
            double x = rectangle.left;
            double top = rectangle.top;
            foreach (ILineStringMetricsResult current in lines)
            {
              // top grows by each line's height before drawing: with top 10 and two lines of
              // height 12, the lines are drawn at y 22 and 34.
              top += current.size.height;
              switch (alignment)
              {
                case HAlign.Left:
                  renderEngine.drawString(current.text, x, top, null, null);
                  break;
                case HAlign.Center:
                  // Centering adds half the spare width: rectangle width 100 and line width 40
                  // give x + 30.
                  renderEngine.drawString(current.text, x + (rectangle.width - current.size.width) / 2.0, top, null, null);
                  break;
                case HAlign.Right:
                  renderEngine.drawString(current.text, x + rectangle.width - current.size.width, top, null, null);
                  break;
              }
            }
          }
        }

        public void drawMultiLines(IRenderEngine renderEngine, List<ILineStringMetricsResult> lines, IRectangle rectangle, HAlign alignment, IRegion clipping = null, IMatrix transform = null)
        {
          if (lines == null)
            return;
          if (clipping == null && transform == null)
          {
            this.drawLines(renderEngine, lines, rectangle, alignment);
          }
          else
          {
            // The group carries clipping and transform for every line, which is why drawLines
            // passes null for both; endGroup must follow to close it.
            renderEngine.startGroup(null, clipping, transform);
            this.drawLines(renderEngine, lines, rectangle, alignment);
            renderEngine.endGroup();
          }
        }

        public string api
        {
            get
            {
                return this._api;
            }
            private set
            {
                this._api = value;
            }
        }

        static _DrawMultiLinesRenderApi()
        {
          _DrawMultiLinesRenderApi._drawMultiLinesRenderApi = new _DrawMultiLinesRenderApi();
        }
    }
}
