/*
 * Holds one item of type T together with three numbers (index, priority and option index) and a
 * plugin option. Each is exposed as a plain read/write property backed by a private field, with no
 * checks.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInObjectInfo<T>
    {
        private T _item;
        private double _index;
        private double _priority;
        private double _optionIndex;
        private GrapeCity.DataVisualization.Options.IConfigPluginOption _option;

        /// <summary>
        /// The specified argument is stored as optionIndex. All five values are assigned through
        /// the properties, so any change made to a setter also applies here.
        /// </summary>
        public _BuildInObjectInfo(T item, double index, double priority, double specified, GrapeCity.DataVisualization.Options.IConfigPluginOption option)
        {
            this.item = item;
            this.index = index;
            this.priority = priority;
            this.optionIndex = specified;
            this.option = option;
        }

        /// <summary>
        /// Each setter stores the value unchanged, and null is accepted for option and for a
        /// reference-type T.
        /// </summary>
        public T item
        {
            get
            {
                return this._item;
            }
            set
            {
                this._item = value;
            }
        }

        public double index
        {
            get
            {
                return this._index;
            }
            set
            {
                this._index = value;
            }
        }

        public double priority
        {
            get
            {
                return this._priority;
            }
            set
            {
                this._priority = value;
            }
        }

        public double optionIndex
        {
            get
            {
                return this._optionIndex;
            }
            set
            {
                this._optionIndex = value;
            }
        }

        public GrapeCity.DataVisualization.Options.IConfigPluginOption option
        {
            get
            {
                return this._option;
            }
            set
            {
                this._option = value;
            }
        }
    }
}
