/*
 * Holds data sources looked up by schema name, together with a default source and the list of
 * every added source in order. _add registers a name only the first time it is seen, but always
 * appends the source to the list. _dataSource resolves a blank name to the default and falls back
 * to a new empty source when nothing matches.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;
	
	
    public class _DataSourceDictionary : IDataSourceDictionary
    {
        public IDataSource _defaultDataSource
        {
          get 
          {
            return this.__defaultDataSource;
          }
          
        }
        public System.Collections.Generic.List<IDataSource> _dataSources
        {
          get 
          {
            return this.__dataSources;
          }
          
        }
        private IDataSource __defaultDataSource;

        private readonly System.Collections.Generic.Dictionary<string, IDataSource> _dictionary;

        private readonly System.Collections.Generic.List<IDataSource> __dataSources;
        public _DataSourceDictionary()
        {
            this._dictionary = new System.Collections.Generic.Dictionary<string, IDataSource>();
            this.__dataSources = new System.Collections.Generic.List<IDataSource>();
        }
        public void _add(IDataSource dataSource)
        {
            string name = dataSource._schema._name;
            if (!_NativeExtension._isNullOrWhiteSpace(name))
            {
                // When a name is added again, the later source is not put in the dictionary but
                // still goes into the list.
                if (DictionaryExtension.get(this._dictionary, name) == null)
                {
                    // A named source becomes the default only when there is no default yet.
                    if (this.__defaultDataSource == null)
                    {
                        this.__defaultDataSource = dataSource;
                    }
                    this._dictionary[name] = dataSource;
                }
            }
            else if (this.__defaultDataSource == null || !_NativeExtension._isNullOrWhiteSpace(this.__defaultDataSource._schema._name))
            {
                this.__defaultDataSource = dataSource;
            }
            this.__dataSources.push(dataSource);
        }
        
        public IDataSource _dataSource(string name)
        {
            if (_NativeExtension._isNullOrWhiteSpace(name))
            {
                if (this.__defaultDataSource != null)
                {
                    return this.__defaultDataSource;
                }
            }
            else if (name != null && DictionaryExtension.get(this._dictionary, name) != null)
            {
                return DictionaryExtension.get(this._dictionary, name);
            }
            // Each miss builds a new, unshared empty source with an empty schema, so callers get
            // no null.
            return new _DataSource(new System.Collections.Generic.List<object>(), null, new _DataSchemaBuilder()._buildEmptyDataSchema());
        }
    }
}
