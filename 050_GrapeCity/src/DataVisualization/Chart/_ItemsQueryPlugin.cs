/*
 * A single plugin object builds item queries over data slices and answers capability lookups by
 * interface name. Its name, type and priority are set once in the private constructor, so callers
 * use the static default instance.
 */
namespace GrapeCity.DataVisualization.Chart
{

    public class _ItemsQueryPlugin : IQueryBuilder, IQueryInterface, IPlugin
    {
        public static readonly _ItemsQueryPlugin _defaultPlugin = new _ItemsQueryPlugin();

        private string nameInternal;

        private string typeInternal;

        private double priorityValue;

        private _ItemsQueryPlugin()
        {
            this.name = "ItemsQuery";
            this.type = "Query";
            this.priority = 0;
        }

        public IQuery _buildQuery(IDataSlices dataSlices)
        {
            // Only the concrete _DataSlices type can be wrapped in an _ItemsQuery; any other
            // IDataSlices implementation, or null, yields null.
            if (dataSlices is _DataSlices _dataSlices) return new _ItemsQuery(_dataSlices);
            return null;
        }

        public string name
        {
            get
            {
                return this.nameInternal;
            }
            private set
            {
                this.nameInternal = value;
            }
        }

        public string type
        {
            get
            {
                return this.typeInternal;
            }
            private set
            {
                this.typeInternal = value;
            }
        }

        public double priority
        {
            get
            {
                return this.priorityValue;
            }
            private set
            {
                this.priorityValue = value;
            }
        }

        /// <summary>
        /// Asking for "IPlugin" or "IQueryBuilder" returns this same object; any other name returns
        /// null, including "IQueryInterface".
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IQueryBuilder":
                    return this;
                default:
                    return null;
            }
        }
    }
}
