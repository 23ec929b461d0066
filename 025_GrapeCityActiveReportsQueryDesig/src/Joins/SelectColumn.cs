namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    /// <summary>
    /// Описывает отдельный столбец в запросе
    /// </summary>
    internal sealed class SelectColumn {
        
        /// <summary>
        /// Выражение столбца
        /// </summary>
        private SqlExpression expression;
        
        /// <summary>
        /// Псевдоним столбца
        /// </summary>
        private string alias;

        public SqlExpression Expression {
            get {
                return this.expression;
            }
            set {
                // This is stored without validation, so null is accepted.
                this.expression = value;
            }
        }
        
        public string Alias {
            get {
                return this.alias;
            }
            set {
                // A null or empty alias is stored as given.
                this.alias = value;
            }
        }
        
        /// <summary>
        /// Инициализирует новый экземпляр класса SelectColumn
        /// </summary>
        public SelectColumn() {
        }
        
        /// <summary>
        /// Инициализирует новый экземпляр класса SelectColumn
        /// </summary>
        /// <param name="expression">Выражение столбца</param>
        /// <param name="alias">Псевдоним столбца</param>
        public SelectColumn(SqlExpression expression, string alias) {
            // Both values are stored exactly as passed.
            this.Expression = expression;
            this.Alias = alias;
        }
    }
}
