/*
 * Applies an aggregate transform to data sources in place. For each data source that passes the
 * name filter, it either splits the items into groups by the groupby fields and aggregates each
 * group, or aggregates all items at once. Each result row is spliced into the same items list at a
 * position picked by the concat type. The source is then re-indexed and any new output properties
 * are added to its schema. Custom concat targets are resolved to item objects before any row is
 * inserted, so earlier insertions do not move them.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _AggregateDataSourceTransformPlugin:IDataSourceTransform, IQueryInterface, IPlugin
    {
        /// <summary>
        /// The constructor is private, so this shared instance is the only one.
        /// </summary>
        public static readonly _AggregateDataSourceTransformPlugin _defaultPlugin = new _AggregateDataSourceTransformPlugin();
        private _AggregateDataSourceTransformPlugin()
        {
            name="Aggregate";
            type="DataSourceTransform";
            priority=0;
        }
        public string name
        {
            get{return _name;}
            private set { _name = value; }
        }
        public string type
        {
            get{return _type;}
            private set { _type = value; }
        }
        public double priority
        {
            get{return _priority;}
            private set { _priority = value; }
        }
        /// <summary>
        /// If the option is not an IAggregateTransformOption, nothing changes. When names is
        /// non-null, a data source is skipped if its schema name is null or not in the list. When
        /// names is null, every data source is processed.
        /// </summary>
        public void transform(IDataSourceDictionary dataSourceDictionary,ITransformOption option,PluginCollection pluginCollection = null)
        {
            if(!(option is IAggregateTransformOption))
            {
               return  ;
            }
            var names= option.names;
            var dataSources= dataSourceDictionary._dataSources;
            foreach (var ds in dataSources)
            {
                if(names!=null&&(ds._schema._name==null||names.indexOf(ds._schema._name)<0))
                {
                    continue;
                }
                var aggregateOption = (IAggregateTransformOption)option;
                var groupby=aggregateOption.groupby;
                var items= ds._items;
                var aggregate= aggregateOption.aggregate;
                var concat= aggregateOption.concat;
                var concatItems= new List<object>();

                // Custom indices are turned into item references here, while the list still has
                // its original positions. Later insertions are located with indexOf on these
                // references.
                if(concat.type== ConcatType.Custom) {
                    concatItems= this._getConcatItems(items,concat.customArray);
                }

                if(groupby!=null) {
                    var dataItemsGroups= this._groupItems(ds,groupby);
                    foreach(var innerGroup in dataItemsGroups)
                    {
                        var aggregatedValues= innerGroup._aggregate(aggregate);
                        if(aggregatedValues==null)
                        {
                            continue;
                        }
                        var concatItem= default(object);
                        // Groups take concat items in order while more than one remains, and the
                        // last one is then reused. For example, with customArray [0,5] and three
                        // groups, group one goes before item 0, and groups two and three both go
                        // before item 5. A group whose aggregate is null is skipped and uses up no
                        // concat item.
                        if(concatItems.Count>1)
                        {
                            concatItem= concatItems.shift();
                        }
                        else if(concatItems.Count>0)
                        {
                            concatItem= ArrayExtension.get(concatItems,0);
                        }
                        this._insertItem(items,innerGroup,aggregatedValues,concat.type,concatItem);
                    }
                }
                else {
                    // With no groupby, each aggregate runs over all items. Its result is keyed by
                    // outputAs, or by field when outputAs is null, and is dropped if both are
                    // null.
                    var aggregatedValues=new Dictionary<string,DataValueType>();
                    foreach(var aggregateItem in aggregateOption.aggregate)
                    {
                        var binding= new _DataItemBinding(aggregateItem.field);
                        var aggregatedValue=_AggregateValueBuilder._defaultAggregateValueBuilder._build(aggregateItem.op,items,binding);
                        var outputAs= aggregateItem.outputAs??aggregateItem.field;
                        if(outputAs!=null)
                        {
                            aggregatedValues[outputAs] = aggregatedValue;
                        }
                    }

                    var groupItem=new _DataItemsGroup(aggregatedValues);

                    this._insertItem(items,groupItem,aggregatedValues,concat.type,ArrayExtension.get(concatItems,0));
                }

                // Re-indexing and field inference come after the insertions, because the new rows
                // carry output keys that the schema may not have yet.
                ds._reIndexes(null);
                this._inferFields(ds);
            }
        }

        public IQueryInterface queryInterface(string name)
        {
            switch(name)
            {
                 case"IPlugin":
                 case"IDataSourceTransform":
                {
                     return this;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans the items in order and compares each item's group values with every existing
        /// group. The item joins the first group that matches, together with its index, or else
        /// starts a new group. Groups therefore keep the order in which they first appear, and the
        /// cost grows with items times groups.
        /// </summary>
        private List<_DataItemsGroup> _groupItems(IDataSource dataSource,List<string> groupFields)
        {
        {
            var dataGroups=new List<_DataItemsGroup>();
            for(var i=0;i<dataSource._items.Count;i+=1)
            {
                var item= dataSource._items[i];
                var groupValues= new Dictionary<string,DataValueType>();
                foreach(var item1 in groupFields)
                {
                    var prop= item1;
                    // A missing group property is simply left out of groupValues, so items that
                    // lack a field are grouped only on the fields they have.
                    if(_NativeExtension.hasProperty(item,prop, true))
                    {
                        // The presence check uses the groupby name, but the value is read through
                        // the schema field's _name for that key.
                        groupValues[prop] = _DataValueTypeExtension._toDataValueType(_NativeExtension.getPropertyValue(item,DictionaryExtension.get(dataSource._schema._fields,prop)._name));
                    }
                    else
                    {
                        continue;
                    }
                }
                var hasDuplicateGroup=false;
                for(var  j=0; j <dataGroups.Count; j++) {
                    var dataGroup= dataGroups[j];
                    if(dataGroup._isDuplicate(groupValues)) {
                        dataGroup._append(item,i);
                        hasDuplicateGroup=true;
                        break;
                    }
                }
                if(!hasDuplicateGroup)
                {
                    var dataGroup=new _DataItemsGroup(groupValues);
                    dataGroup._append(item,i);
                    dataGroups.push(dataGroup);
                }
            }
            return dataGroups;
        }
    }

        /// <summary>
        /// Works out the insertion index from the concat type and splices one converted row into
        /// the caller's list, which is the same list the data source holds. For example, with items
        /// [a,b,c] and a group whose end item is b, GroupEnd gives indexOf(b)+1 = 2, so the list
        /// becomes [a,b,row,c].
        /// </summary>
        private void _insertItem(List<object> items, _DataItemsGroup group, Dictionary<string,DataValueType> values, ConcatType concatType, object concatItem)
        {
    {
        var newItems= items;
        var index=0;
        switch(concatType)
        {
        case ConcatType.Start:
        {
            index=0;
        }
        break;
        case ConcatType.End:
        {
            index= newItems.Count;
        }
        break;
        case ConcatType.GroupStart:
        {
            // GroupStart inserts before the group's first item, or at index 0 when the group has
            // none.
            index= group._startItem!=null?newItems.indexOf(group._startItem):0;
        }
        break;
        case ConcatType.GroupEnd:
        {
            index= group._endItem!=null?newItems.indexOf(group._endItem)+1:newItems.Count;
        }
        break;
        case ConcatType.Custom:
        {
            // Custom inserts before the chosen item, or appends when the index was out of range
            // and produced null.
            index= concatItem!=null?newItems.indexOf(concatItem):newItems.Count;
        }
        break;
        default:
        {
            index=0;
        }
        break;
        }

        newItems.splice(index,0, new object[]{ _DataValueTypeExtension._toObjectItem(values) } );
    }
        }

        /// <summary>
        /// Returns one entry per requested index, in the same order, with null for any index
        /// outside the items list. This keeps the positions lined up with customArray.
        /// </summary>
        private List<object> _getConcatItems(List<object> items, List<int> indices)
        {
    {
        var ret= new List<object>();
        {
            var enumerator= indices.GetEnumerator();
            try
            {
                while(enumerator.MoveNext())
                {
                    var index = enumerator.Current;
                    var newItem= default(object);
                    if(index>=0&&index<items.Count)
                    {
                        newItem= items[index];
                    }

                    ret.push(newItem);
                }
            }
            finally
            {
                enumerator.Dispose();
            }
        }
        return ret;
        }
        }

        /// <summary>
        /// Visits every property of every item. A property with no schema field gets a
        /// _NullDataField tied to this source's name.
        /// </summary>
        private void _inferFields(IDataSource dataSource)
        {
            {
                var dataFields= dataSource._schema._fields;
                var items= dataSource._items;
                var name= dataSource._schema._name;
                {
                    var enumerator= items.GetEnumerator();
                    try
                    {
                        while(enumerator.MoveNext())
                        {
                            var item = enumerator.Current;
                            var props = _NativeExtension.properties(item, true).GetEnumerator();

                            while(props.MoveNext())
                            {
                                string prop = props.Current;
                                var field= DictionaryExtension.get(dataFields,prop);
                                if(field==null)
                                {
                                    field= new _NullDataField(prop,name);
                                    dataFields[prop] = field;
                                }
                                var value = _NativeExtension.getPropertyValue(item,prop);
                                // Only a _NullDataField is upgraded, to _NumberDataField, once a
                                // numeric value is seen. Fields that already have another type are
                                // never replaced.
                                if(field is _NullDataField)
                                {
                                    if(Functions.TypeOf(value)=="number")
                                    {
                                        field= new _NumberDataField(prop,name);
                                        dataFields[prop] = field;
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        enumerator.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// These backing fields are set once by the constructor and cannot be changed from outside,
        /// because the property setters are private.
        /// </summary>
        private string _name;
        private string _type;
        private double _priority;
    }
}
