/*
 * Turns a series of chart points into step-shaped polylines by inserting corner points between
 * each pair of neighbouring points. The segment method drops null points, then builds one short
 * polyline per consecutive pair, with the corner placement chosen by the LineAspect and by whether
 * the axes are swapped. The flattening method calls it and joins those segments into one
 * continuous point list. Any other aspect passes the points through as a single segment.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  public class _StepShapesUtility
  {
    /// <summary>
    /// Each segment's final point is also the next segment's first point, so the join keeps it only
    /// once.
    /// </summary>
    public static List<IPoint> _interpolatePointDataValues(List<IPoint> pointDataValues,LineAspect lineAspect,bool swapAxes)
    {
      var segments=_interpolatePointDataValuesAsSegment(pointDataValues,lineAspect,swapAxes);
      var interpolatedPoints=new List<IPoint>();
      for(var segmentIndex=0;segmentIndex<segments.Count;segmentIndex++)
      {
        var segment=segments.get(segmentIndex);
        // Stops one short of the end so the shared endpoint is not added twice.
        for(var pointIndex=0;pointIndex<segment.Count-1;pointIndex++)
        {
          interpolatedPoints.push(segment.get(pointIndex));
        }
      }

      // Adds the overall last point back once. With no points, the only segment is empty, so
      // nothing is added and the result is empty.
      if(segments.Count>0)
      {
        var lastSegment=segments.get(segments.Count-1);
        if(lastSegment.Count>0)
        {
          interpolatedPoints.push(lastSegment.get(lastSegment.Count-1));
        }
      }

      return interpolatedPoints;
    }

    public static List<List<IPoint>> _interpolatePointDataValuesAsSegment(List<IPoint> pointDataValues,LineAspect lineAspect,bool swapAxes)
    {
      // Nulls are removed before pairing, so the points on either side of a null become direct
      // neighbours.
      pointDataValues=pointDataValues.filter(a=>a!=null);
      var interpolatedSegments=new List<List<IPoint>>();
      // Zero or one point leaves nothing to pair, so the filtered list is returned as the only
      // segment.
      if(pointDataValues.Count<=1)
      {
        interpolatedSegments.push(pointDataValues);
        return interpolatedSegments;
      }

      if(lineAspect==LineAspect.StepLeft)
      {
        var interpolatedPoints=new List<IPoint>();
        for(var i=0;i<pointDataValues.Count-1;i++)
        {
          interpolatedPoints.push(pointDataValues.get(i));
          if(!swapAxes)
          {
            // The corner takes this point's x and the next point's y, so the step rises first. For
            // (0,0) to (2,4) the segment is (0,0), (0,4), (2,4).
            interpolatedPoints.push(new Point(pointDataValues.get(i).x,pointDataValues.get(i+1).y));
          }
          else 
          {
            interpolatedPoints.push(new Point(pointDataValues.get(i+1).x,pointDataValues.get(i).y));
          }

          interpolatedPoints.push(pointDataValues.get(i+1));
          interpolatedSegments.push(interpolatedPoints);
          interpolatedPoints=new List<IPoint>();
        }
      }
      else if(lineAspect==LineAspect.StepRight)
      {
        var interpolatedPoints=new List<IPoint>();
        for(var i=0;i<pointDataValues.Count-1;i++)
        {
          interpolatedPoints.push(pointDataValues.get(i));
          // StepRight uses the reverse corner. For (0,0) to (2,4) the corner is (2,0), so the line
          // runs flat first and then rises.
          if(!swapAxes)
          {
            interpolatedPoints.push(new Point(pointDataValues.get(i+1).x,pointDataValues.get(i).y));
          }
          else 
          {
            interpolatedPoints.push(new Point(pointDataValues.get(i).x,pointDataValues.get(i+1).y));
          }

          interpolatedPoints.push(pointDataValues.get(i+1));
          interpolatedSegments.push(interpolatedPoints);
          interpolatedPoints=new List<IPoint>();
        }
      }
      else if(lineAspect==LineAspect.StepCenter)
      {
        // With swapped axes the split happens at the y midpoint instead of the x midpoint.
        if(swapAxes)
        {
          var interpolatedNewPoints=new List<List<IPoint>>();
          var interpolatedPoints=new List<IPoint>();
          for(var i=0;i<pointDataValues.Count-1;i++)
          {
            interpolatedPoints.push(pointDataValues.get(i));
            var centerY=pointDataValues.get(i).y+(pointDataValues.get(i+1).y-pointDataValues.get(i).y)/2;
            interpolatedPoints.push(new Point(pointDataValues.get(i).x,centerY));
            interpolatedPoints.push(new Point(pointDataValues.get(i+1).x,centerY));
            interpolatedPoints.push(pointDataValues.get(i+1));
            interpolatedNewPoints.push(interpolatedPoints);
            interpolatedPoints=new List<IPoint>();
          }

          interpolatedSegments=interpolatedNewPoints;
        }
        else 
        {
          var interpolatedNewPoints=new List<List<IPoint>>();
          var interpolatedPoints=new List<IPoint>();
          for(var i=0;i<pointDataValues.Count-1;i++)
          {
            interpolatedPoints.push(pointDataValues.get(i));
            // For (0,0) to (2,4), centerX = 0 + (2-0)/2 = 1, which gives the segment (0,0), (1,0),
            // (1,4), (2,4).
            var centerX=pointDataValues.get(i).x+(pointDataValues.get(i+1).x-pointDataValues.get(i).x)/2;
            interpolatedPoints.push(new Point(centerX,pointDataValues.get(i).y));
            interpolatedPoints.push(new Point(centerX,pointDataValues.get(i+1).y));
            interpolatedPoints.push(pointDataValues.get(i+1));
            interpolatedNewPoints.push(interpolatedPoints);
            interpolatedPoints=new List<IPoint>();
          }

          interpolatedSegments=interpolatedNewPoints;
        }
      }
      else
      {
        // Non-step aspects get a single segment holding all the filtered points.
        interpolatedSegments.push(pointDataValues);
      }

      return interpolatedSegments;
    }
  }
}
