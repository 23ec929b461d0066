/*
 * Binds a data item by path and turns the value it finds into a DataValueType. The path is kept
 * whole as one key, a null path gives no keys, and unsupported paths resolve to null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DataItemBinding : _BaseBinding<GrapeCity.DataVisualization.Options.DataValueType>
    {
        public _DataItemBinding(string path) : 
                base(path)
        {
        }
        
        /// <summary>
        /// The path is not split: "a.b" becomes the single key "a.b", not "a" followed by "b".
        /// </summary>
        protected override System.Collections.Generic.List<string> _splitPath(string path)
        {
            if (path != null)
            {
                return new System.Collections.Generic.List<string>(new string[] {
                            path});
            }
            else
            {
                return new System.Collections.Generic.List<string>();
            }
        }
        
        protected override GrapeCity.DataVisualization.Options.DataValueType _convert(object value)
        {
            return _DataValueTypeExtension._toDataValueType(value);
        }
        
        protected override object _getValueFromUnsupportedPath(object obj, string path)
        {
            return null;
        }
    }
}
