/*
 * An immutable record of how one requested field name resolves against the enumerated objects: its
 * kind, a single property for PropertyOnly fields, an ordered property chain for NestedProperty
 * fields, and the name as requested. The constructor stores whatever it is given, so which members
 * are filled depends on the caller.
 */
using System.Reflection;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal struct OrdinalMap
    {
        private readonly GrapeCity.BI.Data.DataProviders.ObjectDataSource.OrdinalMapKind _mapKind;
        private readonly PropertyInfo _propertyInfo;
        /// <summary>
        /// Ordered from the outermost property to the innermost. The reader takes the last
        /// element's PropertyType as the field's type.
        /// </summary>
        private readonly PropertyInfo[] _childProperties;
        private readonly string _fullFieldName;

        public OrdinalMap(GrapeCity.BI.Data.DataProviders.ObjectDataSource.OrdinalMapKind mapKind, PropertyInfo property, PropertyInfo[] childProperties, string fullFieldName)
        {
            _mapKind = mapKind;
            _propertyInfo = property;
            _childProperties = childProperties;
            _fullFieldName = fullFieldName;
        }

        public GrapeCity.BI.Data.DataProviders.ObjectDataSource.OrdinalMapKind MapKind
        {
            get { return _mapKind; }
        }

        public PropertyInfo Property
        {
            get { return _propertyInfo; }
        }

        public PropertyInfo[] ChildProperties
        {
            get { return _childProperties; }
        }

        public string FullFieldName
        {
            get { return _fullFieldName; }
        }
    }
}
