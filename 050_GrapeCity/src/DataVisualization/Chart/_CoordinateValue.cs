/*
 * Holds a chart coordinate that is either the keyword center or a numeric x,y pair. The center
 * flag is set once in the constructor, while x and y stay writable. A center value ignores its
 * stored numbers when printed or cloned.
 */
using GrapeCity.DataVisualization.TypeScript;
    
namespace GrapeCity.DataVisualization.Chart
{
    public class _CoordinateValue : ICoordinateValue, IQueryInterface
    {
        private readonly bool isCenter;
        private double xValue;
        private double yValue;
        public double x
        {
            get
            {
                return this.xValue;
            }
            set
            {
                // Assigning NaN is silently ignored and keeps the previous value, so NaN can only
                // come from the constructor defaults.
                if (Functions.isNaN(value))
                {
                    return;
                }
                this.xValue = value;
            }
        }
        public double y
        {
            get
            {
                return this.yValue;
            }
            set
            {
                if (Functions.isNaN(value))
                {
                    return;
                }
                this.yValue = value;
            }
        }
        public _CoordinateValue(bool __center, double __x = double.NaN, double __y = double.NaN)
        {
            this.isCenter = __center;
            this.xValue = __x;
            this.yValue = __y;
        }
        public bool _center()
        {
            return this.isCenter;
        }
        public string _toString()
        {
            if (this.isCenter)
            {
                return "center";
            }
            // Joins the two numbers with a comma and no space, the same form the coordinate value
            // builder parses.
            return NumberExtension.toString(this.xValue) + "," + NumberExtension.toString(this.yValue);
        }
        public ICoordinateValue _clone()
        {
            if (this.isCenter)
            {
                // A center clone resets x and y to NaN rather than copying them.
                return new _CoordinateValue(true, double.NaN, double.NaN);
            }
            return new _CoordinateValue(false, this.xValue, this.yValue);
        }
        public IQueryInterface queryInterface(string name)
        {
            // Returns itself only for this exact name and null for any other.
            if (name == "ICoordinateValues")
            {
                return this;
            }
            else
            {
                return null;
            }
        }
    }
}
