/*
 * Wraps a looked-up value so that a found null can be told apart from a missing entry, which
 * callers report as a null result.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;

    public class PropertyValueResult
    {

        private Object _value;

        public Object value
        {
            get
            {
                return this._value;
            }
            private set
            {
                this._value = value;
            }
        }


        public PropertyValueResult(Object value)
        {
            this.value = value;
        }
    }
}
