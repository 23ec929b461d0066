namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    using GrapeCity.ActiveReports.QueryDesigner.Implementation;
    
    
    /// <summary>
    /// Представляет одну запись в разделе SQL-выражения ORDER BY
    /// </summary>
    internal sealed class OrderByItem {
        
        /// <summary>
        /// Выражение (столбец), по которому выполняется сортировка
        /// </summary>
        private SqlExpression by;
        
        /// <summary>
        /// Тип сортировки (по возрастанию или по убыванию)
        /// </summary>
        private OrderByDirection direction;
        
        /// <summary>
        /// Получает или задает выражение (столбец), по которому выполняется сортировка
        /// </summary>
        public SqlExpression By {
            get {
                // This holds the sort expression, which may be null when the parameterless
                // constructor is used.
                return this.by;
            }
            set {
                this.by = value;
            }
        }
        
        /// <summary>
        /// Получает или задает тип сортировки (по возрастанию или по убыванию)
        /// </summary>
        public OrderByDirection Direction {
            get {
                // With the parameterless constructor this field keeps the enum's default value.
                return this.direction;
            }
            set {
                this.direction = value;
            }
        }
        
        /// <summary>
        /// Инициализирует новый экземпляр класса OrderByItem
        /// </summary>
        public OrderByItem() {
        }
        
        /// <summary>
        /// Инициализирует новый экземпляр класса OrderByItem
        /// </summary>
        /// <param name="by">Выражение (столбец), по которому выполняется сортировка</param>
        /// <param name="direction">Тип сортировки (по возрастанию или по убыванию)</param>
        public OrderByItem(SqlExpression by, OrderByDirection direction) {
            // Both values are stored unchecked.
            this.By = by;
            this.Direction = direction;
        }
    }
}
