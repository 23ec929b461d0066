/*
 * Provides chart render APIs: a lazily created singleton collection of render-API builders, a
 * donut and ring drawer, and a multi-line text drawer. The collection resolves an API name by
 * asking each builder in turn and keeping the first non-null result. The text drawer uses that
 * same singleton to find a "measureMultiLineString" API and falls back to a built-in measurer when
 * none is found. It then places each measured line either horizontally or in vertical writing
 * mode. When clipping or a transform is given, text drawing is wrapped in a render-engine group so
 * that startGroup and endGroup stay paired.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public class _BuildInRenderApiBuilderCollection : _BuildInObjectCollection<IRenderApiBuilder> {
        /// <summary>
        /// Shared instance, created on the first call to _buildInRenderApiBuilders and reused
        /// afterwards.
        /// </summary>
        private static _BuildInRenderApiBuilderCollection _buildInRenderApiBuilders_property;
        
        public const string _pluginType = "RenderApi";

        /// <summary>
        /// A synchronized static method locks on the type, so concurrent first calls cannot create
        /// two collections.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInRenderApiBuilderCollection _buildInRenderApiBuilders () {
          if (_buildInRenderApiBuilders_property == null)
            _buildInRenderApiBuilders_property = new _BuildInRenderApiBuilderCollection (new List<IRenderApiBuilder> (), _pluginType);

          return _buildInRenderApiBuilders_property;
        }

        public _BuildInRenderApiBuilderCollection(List<IRenderApiBuilder> objects, string type) : base (objects, type) {}
        
        /// <summary>
        /// Plugins that do not implement IRenderApiBuilder map to null.
        /// </summary>
        protected override IRenderApiBuilder _convert (IPlugin plugin) {
          return plugin is IRenderApiBuilder ? plugin as IRenderApiBuilder : null;
        }

        /// <summary>
        /// Returns the first non-null API built, in the order _objects yields items; returns null
        /// when no builder recognises the name or there are no items.
        /// </summary>
        public IRenderApi renderApi (string api, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions = null, PluginCollection pluginCollection = null) {
            IRenderApi renderApi = null;

            foreach (var item in _objects (pluginOptions, pluginCollection))
            {
                // Each item pairs a builder with its option, and the option is passed along so the
                // builder can configure the API it returns.
                renderApi = item.item.buildRenderApi (api, item.option);

                if (renderApi != null)
                    break;
            }

            return renderApi;
        }
    }

    public class _DrawDonutRenderApi : IDrawDonutRenderApi, IRenderApi {
      /// <summary>
      /// Shared instance; its only state is the fixed api name.
      /// </summary>
      public static readonly _DrawDonutRenderApi _drawDonutRenderApi = new _DrawDonutRenderApi();

      public _DrawDonutRenderApi() {
          api = "drawDonut";
      }

      public void drawDonut(IRenderEngine renderEngine, double cx, double cy, double radius, double innerRadius, double startAngle, double sweepAngle, IRegion clipping = null, IMatrix transform = null)
      {
          // A non-positive radius or a zero sweep draws nothing. Angles are compared with
          // _Utility._PI2, so a sweep of at least that value counts as a full ring.
          if (radius <= 0) 
              return;
          if (sweepAngle == 0)
              return;

          if (innerRadius < 0)
          {
              // A negative inner radius draws a whole circle and ignores the angles. The transform
              // is passed as null in this branch.
              renderEngine.drawEllipse(cx, cy, radius, radius, clipping, null);
          }
          else if (innerRadius == radius && sweepAngle >= _Utility._PI2)
          {
              // A ring whose inner and outer radii are equal has no area, so fill is switched to
              // none to draw only the outline. The previous fill is restored afterwards for later
              // drawing calls.
              IColor fill = renderEngine.fill;
              renderEngine.fill = _CssColor.NoneColor();
              renderEngine.drawEllipse(cx, cy, radius, radius, clipping, null);
              renderEngine.fill = fill;
          }
          else if (innerRadius == radius && sweepAngle < _Utility._PI2)
          {
              IColor rgbaColor = renderEngine.fill;
              renderEngine.fill = _CssColor.NoneColor();
              // Partial arc of the zero-width ring, drawn as a path segment with the fill
              // temporarily switched off.
              IPath path = _PathBuilder._defaultPathBuilder._buildDonutSegment(cx, cy, radius, innerRadius, startAngle, sweepAngle);
              renderEngine.drawPath(path, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, clipping, transform);
              renderEngine.fill = rgbaColor;
          }
          else
          {
              // General case, which also covers an inner radius larger than the outer one. For
              // example, radius 50, innerRadius 30 and sweep π/2 give a quarter-ring segment.
              IPath path = _PathBuilder._defaultPathBuilder._buildDonutSegment(cx, cy, radius, innerRadius, startAngle, sweepAngle);
              renderEngine.drawPath(path, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, clipping, transform);
          }
      }

      public String api {
        get;
        private set;
      }
    }

    public class _DrawMultiLineStringRenderApi : IDrawMultiLineStringRenderApi, IRenderApi {
        /// <summary>
        /// Plugin collection used when looking up the measuring API.
        /// </summary>
        private PluginCollection _pluginCollection;

        public _DrawMultiLineStringRenderApi(PluginCollection pluginCollection) {
          api = "drawMultiLineString";
          _pluginCollection = pluginCollection;
        }

        /// <summary>
        /// The measurer is resolved again on every call, with no plugin options.
        /// </summary>
        protected IMeasureMultiLineStringRenderApi _measureMultiLineStringRenderApi (IStringWrapPolicy wordWrapPolicy) {
            IRenderApi renderApi = _BuildInRenderApiBuilderCollection._buildInRenderApiBuilders ().renderApi ("measureMultiLineString", null, _pluginCollection);

            if (renderApi is IMeasureMultiLineStringRenderApi)
              return renderApi as IMeasureMultiLineStringRenderApi; 
            else
              return new _MeasureMultiLineStringRenderApi (wordWrapPolicy);
        }

        private void drawLines(IRenderEngine renderEngine, IStringWrapPolicy wordWrapPolicy, string s, IRectangle rectangle, GrapeCity.DataVisualization.Options.TextOverflow overflow, GrapeCity.DataVisualization.Options.HAlign alignment, List<string> separators)
        {
            IMeasureMultiLineStringRenderApi measureApi = _measureMultiLineStringRenderApi(wordWrapPolicy);
            // In vertical mode the wrap limit is the rectangle's height, and columns are laid out
            // from right to left.
            if (renderEngine.textWritingMode == TextWritingMode.Vertical) 
            {
                IMultiLineStringMetricsResult verticalResult = measureApi.measureMultiLineString(renderEngine, s, rectangle.height, overflow, separators);
                double x = rectangle.right;
                double y = rectangle.top;
                foreach (ILineStringMetricsResult line in verticalResult.lineMetricsResults)
                {
                    // x moves left before each draw. With right=100 and two columns of width 20,
                    // the columns are drawn at x=80 and then x=60.
                    x -= line.size.width;
                    // Here alignment acts along the vertical axis. An alignment other than Left,
                    // Center or Right draws nothing.
                    if (alignment == GrapeCity.DataVisualization.Options.HAlign.Left)
                        renderEngine.drawString(line.text, x, y, null, null);
                    else if (alignment == GrapeCity.DataVisualization.Options.HAlign.Center)
                        renderEngine.drawString(line.text, x, y + (rectangle.height - line.size.height) / 2d, null, null);
                    else if (alignment == GrapeCity.DataVisualization.Options.HAlign.Right)
                        renderEngine.drawString(line.text, x, y + rectangle.height - line.size.height, null, null);
                }
                return;
            }

            IMultiLineStringMetricsResult result = measureApi.measureMultiLineString(renderEngine, s, rectangle.width, overflow, separators);
            double m = rectangle.left;
            double n = rectangle.top;
            foreach (ILineStringMetricsResult line in result.lineMetricsResults)
            {
                // n advances before drawing, so each line's y is top plus the heights up to and
                // including that line. With top=10 and line heights of 12, the lines are drawn at
                // y=22 and y=34.
                n += line.size.height;
                // Center offsets a line by half the spare width. With width 100 and a line width
                // of 40, the line starts at left+30.
                if (alignment == GrapeCity.DataVisualization.Options.HAlign.Left)
                    renderEngine.drawString(line.text, m, n, null, null);
                else if (alignment == GrapeCity.DataVisualization.Options.HAlign.Center)
                    renderEngine.drawString(line.text, m + (rectangle.width - line.size.width) / 2d, n, null, null);
                else if (alignment == GrapeCity.DataVisualization.Options.HAlign.Right)
                    renderEngine.drawString(line.text, m + rectangle.width - line.size.width, n, null, null);
            }
        }

        public void drawMultiLineString(IRenderEngine renderEngine, IStringWrapPolicy wordWrapPolicy, string s, IRectangle rectangle, GrapeCity.DataVisualization.Options.TextOverflow overflow, GrapeCity.DataVisualization.Options.HAlign alignment, IRegion clipping = null, IMatrix transform = null, List<string> separators = null)
        {
            // A null or empty string returns before any group is opened.
            if (_NativeExtension._isNullOrEmptyString(s))
                return;

            if (clipping != null || transform != null)
            {
                // A group is opened only when clipping or a transform must be applied, and
                // endGroup closes it after the lines are drawn.
                renderEngine.startGroup((String)null, clipping, transform);
                this.drawLines(renderEngine, wordWrapPolicy, s, rectangle, overflow, alignment, separators);
                renderEngine.endGroup();
            }
            else
                this.drawLines(renderEngine, wordWrapPolicy, s, rectangle, overflow, alignment, separators);
        }

        public String api {
          get;
          private set;
        }
    }
}
