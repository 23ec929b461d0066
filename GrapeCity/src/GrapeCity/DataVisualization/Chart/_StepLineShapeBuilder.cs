/*
 * Converts a polyline's points into a stepped line, joining each pair of neighbouring points with
 * axis-parallel segments instead of a slant. Each step is kept as its own point list, and the
 * steps are also merged into one flat point list, and the returned shape holds both. Swapped axes
 * exchange the left and right variants and move the centre step onto y.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _StepLineShapeBuilder {
        public static readonly _StepLineShapeBuilder _defaultBuilder = new _StepLineShapeBuilder();

        public IPolylineShape _buildStepLineShape(List<IPoint> points, LineAspect lineAspect, bool swapAxes) {
            var count = points.Count;
            var steps = new List<List<IPoint>>();
            var newPoints = new List<IPoint>();
            var aspect = lineAspect;
            // StepLeft and StepRight trade places here, while StepCenter is handled in its own
            // branch below.
            if (swapAxes) {
                if (aspect == LineAspect.StepLeft) {
                    aspect = LineAspect.StepRight;
                }
                else if (aspect == LineAspect.StepRight) {
                    aspect = LineAspect.StepLeft;
                }
            }

            // With zero or one point there is no pair to step between, so the input comes back as
            // a single step and as the flat list.
            if (count < 2) {
                steps.push(points);
                newPoints.push(points.toArray());
                return new _StepLineShape(newPoints, steps);
            }

            switch (aspect) {
                case LineAspect.StepLeft:
                    for (var i = 0; i < count - 1; ++i) {
                        var step = new List<IPoint>();
                        step.push(points[i]);
                        // The turn is at this point's x and the next point's y, so (0,0) to (2,4)
                        // gives (0,0),(0,4),(2,4).
                        step.push(new Point(points[i].x, points[i + 1].y));
                        step.push(points[i + 1]);
                        steps.push(step);
                        this._pushPoints(newPoints, step, i);
                    }

                    break;
                case LineAspect.StepRight:
                    for (var i = 0; i < count - 1; ++i) {
                        var step = new List<IPoint>();
                        step.push(points[i]);
                        // The turn is at the next point's x and this point's y, so (0,0) to (2,4)
                        // gives (0,0),(2,0),(2,4).
                        step.push(new Point(points[i + 1].x, points[i].y));
                        step.push(points[i + 1]);
                        steps.push(step);
                        this._pushPoints(newPoints, step, i);
                    }

                    break;
                case LineAspect.StepCenter:
                    if (swapAxes) {
                        for (var i = 0; i < count - 1; ++i) {
                            var step = new List<IPoint>();
                            step.push(points[i]);
                            var yCenter = points[i].y + (points[i + 1].y - points[i].y) / 2;
                            step.push(new Point(points[i].x, yCenter));
                            step.push(new Point(points[i + 1].x, yCenter));
                            step.push(points[i + 1]);
                            steps.push(step);
                            this._pushPoints(newPoints, step, i);
                        }
                    }
                    else {
                        for (var i = 0; i < count - 1; ++i) {
                            var step = new List<IPoint>();
                            step.push(points[i]);
                            // The jump sits halfway along x, so (0,0) to (4,2) gives xCenter 2 and
                            // the points (0,0),(2,0),(2,2),(4,2).
                            var xCenter = points[i].x + (points[i + 1].x - points[i].x) / 2;
                            step.push(new Point(xCenter, points[i].y));
                            step.push(new Point(xCenter, points[i + 1].y));
                            step.push(points[i + 1]);
                            steps.push(step);
                            this._pushPoints(newPoints, step, i);
                        }
                    }

                    break;
                // Any other aspect leaves both lists empty.
                default:
                    break;
            }

            return new _StepLineShape(newPoints, steps);
        }

        /// <summary>
        /// Each step starts where the previous one ended, so only the first step adds all its
        /// points and every later step drops its first. Three points under StepLeft therefore give
        /// five flat points, not six.
        /// </summary>
        void _pushPoints(List<IPoint> target, List<IPoint> step, int index) {
            if (index == 0) {
                target.push(step.toArray());
            }
            else {
                target.push(step.slice(1).toArray());
            }
        }
    }
}
