/*
 * Wraps a property value so a found value, including null, can be told apart from a lookup that
 * returns no result at all. The value is fixed in the constructor because the setter is private.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class PropertyValueResult
    {
        private object _value;
        /// <summary>
        /// 获取当前的属性值。
        /// </summary>
        
        public object value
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
        /// <summary>
        /// 初始化PropertyValueResult的新实例。
        /// </summary>
        public PropertyValueResult(object value)
        {
            this.value = value;
        }
    }
}
