/*
 * Read-only struct holding a map kind, one property, a property path array and a name, all set
 * once in the constructor and exposed through getters.
 */
using System.Reflection;
using GrapeCity.ActiveReports.Core.DataProviders.Internal;
namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
    internal struct OrdinalMapEntry
    {
        private readonly GrapeCity.BI.Data.DataProviders.ObjectDataSource.OrdinalMapKind mapKind;
        private readonly PropertyInfo propertyToMap;
        private readonly PropertyInfo[] propertyPath;
        private readonly string propertyName;

        public OrdinalMapEntry(GrapeCity.BI.Data.DataProviders.ObjectDataSource.OrdinalMapKind mapKind, PropertyInfo propertyToMap, PropertyInfo[] propertyPath,
            string propertyName)
        {
            this.mapKind = mapKind;
            this.propertyToMap = propertyToMap;
            this.propertyPath = propertyPath;
            this.propertyName = propertyName;
        }

        public GrapeCity.BI.Data.DataProviders.ObjectDataSource.OrdinalMapKind MapKind
        {
            get { return mapKind; }
        }

        public PropertyInfo Property
        {
            get { return propertyToMap; }
        }

        /// <summary>
        /// Returns the stored array itself, so a change a caller makes to it shows in this entry
        /// and in every copy of the struct.
        /// </summary>
        public PropertyInfo[] Properties
        {
            get { return propertyPath; }
        }

        public string Name
        {
            get { return propertyName; }
        }

    }
}
