namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
    using System;
    using System.Linq;
    
    
    /// <summary>
    /// Представляет таблицы схемы, на которые ссылается запрос
    /// </summary>
    internal struct QuerySources {
        
        /// <summary>
        /// Схема, в которой находятся необходимые таблицы
        /// </summary>
        public readonly DataSchema Schema;
        
        /// <summary>
        /// Таблицы схемы, на которые ссылается запрос
        /// </summary>
        public readonly Table[] Tables;
        
        /// <summary>
        /// Инициализация структуры.
        /// </summary>
        /// <param name="schema">Схема, из который производится сопоставление</param>
        /// <param name="query">Запрос-выборка</param>
        public QuerySources(DataSchema schema, SelectQuery query) {
            // Both arguments are required; a null one throws before any lookup happens.
            if ((schema == null)) {
                throw new ArgumentNullException("schema");
            }
            if ((query == null)) {
                throw new ArgumentNullException("query");
            }
            this.Schema = schema;
            // Each referenced table is looked up in the schema by its qualified name. Tables that
            // are not found are dropped, so Tables can be shorter than the query's table list or
            // empty.
            this.Tables = QueryTableExtractor.Tables(query)
                .Select(t => SchemaTableExtensions.FindTableByQualifiedName(schema, t.QualifiedName))
                .Where(t => t != null)
                .ToArray();
        }
    }
}
