/*
 * Static helpers for chart annotations: parsing statement strings into point paths and coordinate
 * values, expanding a text template against a Cartesian point, and deriving direction vectors and
 * rectangle corners for placement. _getXYDirection builds unit x/y directions from the axis mode,
 * the axis swap and each axis's reversal, and _PointAutoDirectionBuilder reuses it for non-radial
 * points. _getRotateRectangleFromRectAndDir labels a rectangle's corners relative to such a pair
 * of directions, and getRectangleAttachmentPoints takes the edge midpoints of a rotated rectangle.
 * The methods share no state and read only their arguments and the views reached through them.
 */
namespace GrapeCity.DataVisualization.Chart
{
   public class AnnotationLib
   {
      /// <summary>
      /// Parses the statement with the shared default builder, then resolves the expressions
      /// against every point view of the plot; a null parse result gives null instead of an empty
      /// list.
      /// </summary>
      public static System.Collections.Generic.List<IPointView> _parsePointPath(IPlotView plotView, string statement)
      {
         System.Collections.Generic.List<IDataPointPointPathExpression> expressions = _DataPointPointPathExpressionBuilder._defaultBuilder._build(statement);
         if (expressions != null)
         {
            PointViewPointPathBuilder builder = new PointViewPointPathBuilder(expressions);
            return builder._build(plotView._getPointViews());
         }
         return null;
      }

      /// <summary>
      /// Same two-stage pattern as _parsePointPath: a null expression from the shared builder
      /// short-circuits to null, otherwise a fresh builder produces the value.
      /// </summary>
      public static ICoordinateValue _parseCoordinateValue(string statement)
      {
         ICoordinateValueExpression expression = _CoordinateValueExpressionBuilder._defaultBuilder._build(statement);
         if (expression != null)
         {
            _CoordinateValueBuilder builder = new _CoordinateValueBuilder(expression);
            return builder._build();
         }
         return null;
      }

      /// <summary>
      /// The loop body returns on every path, so it runs exactly once. Only a _CartesianPointView
      /// gets its template evaluated; a null or other model returns str unchanged.
      /// </summary>
      public static string _parseTextBoundValues(IViewModel model, string str)
      {
         while (true)
         {
            if (model != null)
            {
               if (model is _CartesianPointView)
               {
                  _TemplateSyntaxEngine engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
                  ITemplateSyntaxExpression expression = engine.parse(str);
                  // Text encodings come from the plot definition, reached by walking point,
                  // series, group and plot views upward.
                  System.Collections.Generic.List<IContentEncodingDefinition> encodings = (model as _CartesianPointView)._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._encodingsDefinition._textEncodingDefinitions;
                  System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> plugins = (model as _CartesianPointView)._getPlotView()._getDefinition()._plotConfigOption.plugins;
                  PluginCollection pluginCollection = (model as _CartesianPointView)._getPlotView()._getDefinition()._pluginCollection;
                  _PointViewTokenProxy tokenProxy = new _PointViewTokenProxy(model as _CartesianPointView, encodings, (model as _CartesianPointView)._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._stringFormatting(), model as _CartesianPointView);
                  // Number and text formatting in the template follows the format of the plot's
                  // data label option.
                  _PointViewTextFormatProxy _textFormatProxy = new _PointViewTextFormatProxy((model as _CartesianPointView)._getPlotView()._dataPointDataLabelOption().format, model as _CartesianPointView);
                  // The agent combines the token values, the point itself and the formatter;
                  // plugins from both the config option and the plugin collection are passed to
                  // evaluation.
                  string text = engine.evaluate(expression, new _TemplateProxyAgent(tokenProxy, model as _CartesianPointView, _textFormatProxy), plugins, pluginCollection);
                  System.Collections.Generic.List<string> lines = (model as _CartesianPointView)._toLines(text);
                  // If the point yields no lines, control falls through and the raw template str
                  // is returned, not the evaluated text.
                  if (lines != null)
                  {
                     return GrapeCity.DataVisualization.TypeScript.ArrayExtension.join<string>(lines, "\n");
                  }
               }
            }
            return str;
         }
      }

      /// <summary>
      /// Reads reversal from the x axis view's scale model; _getXYDirection uses it to flip xDir.
      /// </summary>
      public static bool _xReversed(ICartesianGroupView groupView)
      {
         return groupView._xAxisView()._scaleModel._getReversed();
      }

      public static bool _yReversed(ICartesianGroupView groupView)
      {
         return groupView._yAxisView()._scaleModel._getReversed();
      }

      /// <summary>
      /// Starts from horizontal and vertical unit vectors. Radial and Polygonal modes rotate them
      /// by sweep, then the axis swap is applied, then each reversal. Because swapping comes first,
      /// the x reversal flag flips whichever vector ends up in xDir.
      /// </summary>
      public static _XYDirection _getXYDirection(ICartesianGroupView groupView, double? sweep = default)
      {
         Vector xDir = Vector.horizon();
         Vector yDir = Vector.vertical();
         GrapeCity.DataVisualization.Options.AxisMode axisMode = groupView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
         switch (axisMode)
         {
            case GrapeCity.DataVisualization.Options.AxisMode.Radial:
            case GrapeCity.DataVisualization.Options.AxisMode.Polygonal:
            {
               // A missing sweep means no rotation, so x stays (1, 0) and y is (0, 1).
               if (sweep == null)
               {
                  sweep = (double)0;
               }

               xDir = new Vector(GrapeCity.DataVisualization.TypeScript.Math.cos(sweep), GrapeCity.DataVisualization.TypeScript.Math.sin(sweep));
               // yDir is xDir turned a quarter turn: for sweep = π/2, xDir = (0, 1) and yDir =
               // (-1, 0), up to rounding.
               double? yAngle = sweep + (GrapeCity.DataVisualization.TypeScript.Math.PI / 2);

               yDir = new Vector(GrapeCity.DataVisualization.TypeScript.Math.cos(sweep + (GrapeCity.DataVisualization.TypeScript.Math.PI / 2)), GrapeCity.DataVisualization.TypeScript.Math.sin(yAngle));
            }
               break;
         }

         if (groupView._getCartesianPlotView()._swapAxes())
         {
            Vector swap = xDir;
            xDir = yDir;
            yDir = swap;
         }

         if (_xReversed(groupView))
         {
            xDir = xDir.reverse();
         }

         if (_yReversed(groupView))
         {
            yDir = yDir.reverse();
         }

         return new _XYDirection(xDir, yDir);
      }

      /// <summary>
      /// Directions for a single point. In Radial or Polygonal mode only radial bar points get
      /// vectors; any other point in those modes returns both as null.
      /// </summary>
      public static _XYDirection _PointAutoDirectionBuilder(ICartesianPointView pointView)
      {
         Vector xDir = null;
         Vector yDir = null;
         GrapeCity.DataVisualization.Options.AxisMode axisMode = pointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
         switch (axisMode)
         {
            case GrapeCity.DataVisualization.Options.AxisMode.Radial:
            case GrapeCity.DataVisualization.Options.AxisMode.Polygonal:
               if (pointView is IBarRadialCartesianPointView)
               {
                  IBarRadialCartesianPointView radialPointView = pointView as IBarRadialCartesianPointView;
                  // yDir points along the bar's middle angle and xDir is a quarter turn ahead:
                  // start 0 and sweep π give angle π/2, so yDir = (0, 1) and xDir = (-1, 0).
                  double angle = radialPointView._getStartAngle() + radialPointView._getSweep() / 2;
                  yDir = new Vector(GrapeCity.DataVisualization.TypeScript.Math.cos(angle), GrapeCity.DataVisualization.TypeScript.Math.sin(angle));
                  xDir = new Vector(GrapeCity.DataVisualization.TypeScript.Math.cos(angle + (GrapeCity.DataVisualization.TypeScript.Math.PI / 2)), GrapeCity.DataVisualization.TypeScript.Math.sin(angle + (GrapeCity.DataVisualization.TypeScript.Math.PI / 2)));
               }

               break;

            default:
            {
               _XYDirection vectors = _getXYDirection(pointView._getCartesianSeriesView()._getCartesianGroupView(), null);
               xDir = vectors.xDir;
               yDir = vectors.yDir;
            }
               // A non-positive point flips yDir so it points away from the baseline the same way
               // its value does.
               if (!pointView._isPositive())
               {
                  yDir = yDir.reverse();
               }

               // If the y flip reversed the pair's handedness, xDir is flipped too, keeping yDir ×
               // xDir non-negative.
               if (yDir.cross(xDir) < 0)
               {
                  xDir = xDir.reverse();
               }

               break;
         }

         return new _XYDirection(xDir, yDir);
      }

      /// <summary>
      /// Labels the four corners of coreRect as top/bottom along yDir and left/right along xDir; a
      /// null rectangle gives null.
      /// </summary>
      public static _RectangleAttachInfo _getRotateRectangleFromRectAndDir(Vector xDir, Vector yDir, IRectangle coreRect)
      {
         if (coreRect == null)
         {
            return null;
         }

         _RectangleAttachInfo info = new _RectangleAttachInfo();
         System.Collections.Generic.List<Vector> proj = new System.Collections.Generic.List<Vector> {
            new Vector(coreRect.left, coreRect.top),
            new Vector(coreRect.right, coreRect.top),
            new Vector(coreRect.left, coreRect.bottom),
            new Vector(coreRect.right, coreRect.bottom),
         };
         // The comparator b − a sorts descending, so proj[0] and proj[1] are the two corners
         // furthest along yDir and become the top pair. With yDir = (0, 1) and a rect from top 0
         // to bottom 5, the corners at y = 5 land in the top pair.
         GrapeCity.DataVisualization.TypeScript.ArrayExtension.sort<Vector>(proj, (a, b) => b.dot(yDir) - a.dot(yDir));

         // Within the top pair, the corner with the larger projection onto xDir is the right one;
         // ties put proj[1] on the right.
         if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 0).dot(xDir) > GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 1).dot(xDir))
         {
            info.rightTop = new Point(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 0).X, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 0).Y);
            info.leftTop = new Point(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 1).X, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 1).Y);
         }
         else
         {
            info.rightTop = new Point(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 1).X, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 1).Y);
            info.leftTop = new Point(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 0).X, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 0).Y);
         }

         // The bottom pair, proj[2] and proj[3], is split the same way.
         if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 2).dot(xDir) > GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 3).dot(xDir))
         {
            info.rightBottom = new Point(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 2).X, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 2).Y);
            info.leftBottom = new Point(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 3).X, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 3).Y);
         }
         else
         {
            info.rightBottom = new Point(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 3).X, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 3).Y);
            info.leftBottom = new Point(GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 2).X, GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<Vector>(proj, 2).Y);
         }

         return info;
      }

      /// <summary>
      /// Returns the midpoints of the bottom, left, top and right edges, in that order.
      /// </summary>
      public static System.Collections.Generic.List<IPoint> getRectangleAttachmentPoints(_RotateRectangle rect)
      {
         return new System.Collections.Generic.List<IPoint> {
            new Point((rect.leftBottom.x + rect.rightBottom.x) / 2, (rect.leftBottom.y + rect.rightBottom.y) / 2),
            new Point((rect.leftBottom.x + rect.leftTop.x) / 2, (rect.leftBottom.y + rect.leftTop.y) / 2),
            new Point((rect.leftTop.x + rect.rightTop.x) / 2, (rect.leftTop.y + rect.rightTop.y) / 2),
            new Point((rect.rightTop.x + rect.rightBottom.x) / 2, (rect.rightTop.y + rect.rightBottom.y) / 2),
         };
      }

      /// <summary>
      /// Origin angle for Radial and Polygonal modes only; any other mode returns null.
      /// </summary>
      public static double? getRadialOriginAngle(ICartesianGroupView groupView)
      {
         GrapeCity.DataVisualization.Options.AxisMode axisMode = groupView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
         if (axisMode == GrapeCity.DataVisualization.Options.AxisMode.Radial || axisMode == GrapeCity.DataVisualization.Options.AxisMode.Polygonal)
         {
            IRadialAxisView viewAngle = groupView._horizontalAxisView() as IRadialAxisView;
            double? origin = viewAngle._getOriginAngle();
            // An explicit origin angle on the horizontal axis view wins and is returned directly.
            if (origin.HasValue)
            {
               return viewAngle._getOriginAngle();
            }

            IRadialAxisView viewRadius = groupView._verticalAxisView() as IRadialAxisView;
            // Otherwise the origin option comes from the radius view when axes are swapped, else
            // from the angle view.
            IAxisView v = groupView._getCartesianPlotView()._swapAxes() ? viewRadius : viewAngle;
            double value = 0;
            // Percentage and stacked groups ignore the configured origin and use 0.
            if (!groupView._isPercentage() && !groupView._isStack())
            {
               origin = v._getDefinition()._option.origin;
               if (origin.HasValue)
               {
                  value = origin.Value;
               }
            }

            // The chosen value is mapped through the radius axis scale, whichever view supplied
            // it.
            return viewRadius._scaleModel._value(value);
         }

         return null;
      }
   }
}
