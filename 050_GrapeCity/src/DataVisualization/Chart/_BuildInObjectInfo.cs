/*
 * Stores one item of any type together with three numeric values and a plugin option, all set once
 * by the constructor and changeable later through the properties. The properties are plain
 * wrappers over private fields, with no checks or conversions.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInObjectInfo<T>
    {
        /// <summary>
        /// The default! initializers only silence nullable warnings, since the constructor sets
        /// every field before the object can be used.
        /// </summary>
        private T _itemValue = default!;
        private double _indexValue;
        private double _priorityValue;
        private double _optionIndexValue;
        private GrapeCity.DataVisualization.Options.IConfigPluginOption _optionValue = default!;
        /// <summary>
        /// _BuildInObjectInfo
        /// </summary>
        public _BuildInObjectInfo(T item, double index, double priority, double specified, GrapeCity.DataVisualization.Options.IConfigPluginOption option)
        {
            // Values are stored exactly as given, so a null item or option, or a negative or NaN
            // number, is kept without complaint.
            this.item = item;
            this.index = index;
            this.priority = priority;
            // The constructor parameter named specified is the one stored as optionIndex, so
            // callers must pass it in that position.
            this.optionIndex = specified;
            this.option = option;
        }
        /// <summary>
        /// item
        /// </summary>
        public T item
        {
            get
            {
                return this._itemValue;
            }

            set
            {
                this._itemValue = value;
            }
        }
        /// <summary>
        /// index
        /// </summary>
        public double index
        {
            get
            {
                return this._indexValue;
            }

            set
            {
                this._indexValue = value;
            }
        }
        /// <summary>
        /// priority
        /// </summary>
        public double priority
        {
            get
            {
                return this._priorityValue;
            }

            set
            {
                this._priorityValue = value;
            }
        }
        /// <summary>
        /// optionIndex
        /// </summary>
        public double optionIndex
        {
            get
            {
                return this._optionIndexValue;
            }

            set
            {
                this._optionIndexValue = value;
            }
        }
        /// <summary>
        /// option
        /// </summary>
        public GrapeCity.DataVisualization.Options.IConfigPluginOption option
        {
            get
            {
                return this._optionValue;
            }

            set
            {
                this._optionValue = value;
            }
        }
    }
}
