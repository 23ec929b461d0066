namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    using System.Collections.Generic;
    
    
    /// <summary>
    /// описывает и возвращает информацию SQL-инструкции FROM
    /// </summary>
    internal class FromClause {
        
        /// <summary>
        /// Базовая таблица
        /// </summary>
        private TableReference baseTable;
        
        /// <summary>
        /// список объединений
        /// </summary>
        private List<JoinClause> joins;
        
        /// <summary>
        /// Инициализирует новый экземпляр класса FromClause
        /// </summary>
        public FromClause() {
            // Joins starts as an empty list, while BaseTable stays null until it is set.
            this.Joins = new List<JoinClause>();
        }
        
        /// <summary>
        /// Получает или задает базовую таблицу
        /// </summary>
        public TableReference BaseTable {
            get {
                return this.baseTable;
            }
            set {
                // SelectQuery.Format renders nothing while this is null.
                this.baseTable = value;
            }
        }
        
        /// <summary>
        /// Получает или задает список объединений
        /// </summary>
        public List<JoinClause> Joins {
            get {
                return this.joins;
            }
            set {
                // Any list can be assigned here, including null, and it replaces the whole list.
                this.joins = value;
            }
        }
    }
}
