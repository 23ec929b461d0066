/*
 * Binds data items by treating the whole path as one segment and converting each value found with
 * _DataValueTypeExtension._toDataValueType.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DataItemBinding : _BaseBinding<GrapeCity.DataVisualization.Options.DataValueType>
    {
        public _DataItemBinding(string path) : base(path)
        {
        }

        protected override System.Collections.Generic.List<string> _splitPath(string path)
        {
            // A null path yields no segments, and a dotted path stays whole; for example, "a.b"
            // gives ["a.b"].
            if (path != null)
            {
                return new System.Collections.Generic.List<string>() { path };
            }

            return new System.Collections.Generic.List<string>();
        }

        protected override GrapeCity.DataVisualization.Options.DataValueType _convert(object value)
        {
            return _DataValueTypeExtension._toDataValueType(value);
        }

        /// <summary>
        /// Paths the base cannot resolve give null.
        /// </summary>
        protected override object _getValueFromUnsupportedPath(object obj, string path)
        {
            return null;
        }
    }
}
