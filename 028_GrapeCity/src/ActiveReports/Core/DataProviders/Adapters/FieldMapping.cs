using System.Data;
using GrapeCity.BI.Data.DataProviders.DataSet;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    /// <summary>
    /// This struct encapsulates info of one mapping.
    /// </summary>
    internal struct FieldMapping
    {
        /// <summary>
        /// The kind of the map.
        /// </summary>
        private OrdinalMapKind mapKind;

        /// <summary>
        /// The column in the current context.
        /// </summary>
        private DataColumn column;

        /// <summary>
        /// The relation between parent tables and the table where <see cref="Column"/> is.
        /// </summary>
        private DataRelation[] childRelations;

        /// <summary>
        /// The relation of this map.
        /// </summary>
        private DataRelation relation;

        /// <summary>
        /// Full field name.
        /// </summary>
        private string fullFieldName;

        /// <summary>
        /// Instantiates a new instance of <see cref="FieldMapping"/>.
        /// </summary>
        /// <param name="mapKind"></param>
        public FieldMapping(OrdinalMapKind mapKind, DataColumn column, DataRelation[] childRelations, DataRelation relation, string fullFieldName)
        {
            // Which members are set depends on the map kind. Column is null for RelationOnly.
            // Relation is set only for RelationOnly and FieldWithSingleRelation. The relations
            // array is set only for FieldWithNestedRelations.
            this.mapKind = mapKind;
            this.column = column;
            this.childRelations = childRelations;
            this.relation = relation;
            this.fullFieldName = fullFieldName;
        }

        /// <summary>
        /// Gets the kind of map.
        /// </summary>
        public OrdinalMapKind MapKind => this.mapKind;

        /// <summary>
        /// Gets the relation of this map.
        /// </summary>
        public DataRelation Relation => this.relation;

        /// <summary>
        /// Gets the column of this map.
        /// </summary>
        public DataColumn Column => this.column;

        /// <summary>
        /// Gets the child relations of this map.
        /// </summary>
        public DataRelation[] ChildRelations => this.childRelations;

        /// <summary>
        /// Gets the full field name. When it is nested relation, it is the full field name, else it is field name.
        /// </summary>
        public string FullFieldName => this.fullFieldName;
    }
}
