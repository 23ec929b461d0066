/*
 * Builds a line segment through a center point (cx, cy) at a given angle. The end point lies
 * rightwidth along the angle's direction and the start point lies leftwidth the opposite way. The
 * center stays read-only, but the endpoints and the angle can be set later without recalculating
 * anything.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 类
    /// </summary>
    public class _RotatedLine
    {
        /// <summary>
        /// 字段
        /// </summary>
        private readonly double _centerX;
        /// <summary>
        /// 字段
        /// </summary>
        private readonly double _centerY;
        /// <summary>
        /// 成员变量
        /// </summary>
        public IPoint startPoint { get; set; }
        /// <summary>
        /// Both points are computed once by the constructor; changing angle afterwards does not
        /// move them.
        /// </summary>
        public IPoint endPoint { get; set; }
        public double angle { get; set; }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="cx"></param>
        /// <param name="cy"></param>
        /// <param name="leftwidth"></param>
        /// <param name="rightwidth"></param>
        /// <param name="angle"></param>
        public _RotatedLine(double cx, double cy, double leftwidth, double rightwidth, double angle)
        {
            
            
                
            this._centerX = cx;
                
            this._centerY = cy;
                
            this.angle = angle;
                
            endPoint = new Point(0, 0);
                
            // The end offset is (sin·rightwidth, −cos·rightwidth); for angle 0, cx 100, cy 50 and
            // rightwidth 20, this gives (100, 30).
            endPoint.x = cx + (GrapeCity.DataVisualization.TypeScript.Math.sin(this.angle) * rightwidth);
                
            endPoint.y = cy - (GrapeCity.DataVisualization.TypeScript.Math.cos(this.angle) * rightwidth);
                
            startPoint = new Point(0, 0);
                
            // The start offset mirrors the end one with leftwidth; for the same center, angle 0
            // and leftwidth 10, this gives (100, 60), so the line is vertical.
            startPoint.x = cx - (GrapeCity.DataVisualization.TypeScript.Math.sin(this.angle) * leftwidth);
                
            startPoint.y = cy + (GrapeCity.DataVisualization.TypeScript.Math.cos(this.angle) * leftwidth);
        }
        /// <summary>
        /// 成员变量
        /// </summary>
        public double cx
        { 
            // Returns the center stored by the constructor, even after the endpoints have been
            // changed.
            get
            { 
                return this._centerX;
            }
        }
        public double cy
        { 
            get
            { 
                return this._centerY;
            }
        }
    }
}
