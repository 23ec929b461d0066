namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    using GrapeCity.ActiveReports.QueryDesigner.Implementation;
    using System;
    
    
    /// <summary>
    /// Представляет одно объединение
    /// </summary>
    internal sealed class JoinClause : QueryElement {
        
        /// <summary>
        /// Левая сторона
        /// </summary>
        private QueryElement left;
        
        /// <summary>
        /// Правая сторона
        /// </summary>
        private QueryElement right;
        
        /// <summary>
        /// Выражение ограничения
        /// </summary>
        private SqlExpression condition;
        
        /// <summary>
        /// Тип
        /// </summary>
        private JoinType type;
        
        /// <summary>
        /// Инициализирует новый экземпляр класса JoinClause
        /// </summary>
        public JoinClause() {
        }

        /// <summary>
        /// Every argument is stored unchecked; a null condition or side is accepted.
        /// </summary>
        public JoinClause(QueryElement left, QueryElement right, JoinType type, SqlExpression condition) {
            this.Left = left;
            this.Right = right;
            this.Type = type;
            this.Condition = condition;
        }
        
        /// <summary>
        /// Получает или задает запись со стороны объединения "слева"
        /// </summary>
        public QueryElement Left {
            get {
                // Either side can be any QueryElement, so one join can nest inside another.
                return this.left;
            }
            set {
                this.left = value;
            }
        }
        
        /// <summary>
        /// Получает или задает запись со стороны объединения "справа"
        /// </summary>
        public QueryElement Right {
            get {
                return this.right;
            }
            set {
                this.right = value;
            }
        }
        
        /// <summary>
        /// Получает или задает выражение условия ON
        /// </summary>
        public SqlExpression Condition {
            get {
                // This holds the ON expression and can be null.
                return this.condition;
            }
            set {
                this.condition = value;
            }
        }
        
        /// <summary>
        /// Получает или задает тип объединения («INNER JOIN», «LEFT JOIN» и др.)
        /// </summary>
        public JoinType Type {
            get {
                return this.type;
            }
            set {
                this.type = value;
            }
        }
        
        /// <summary>
        /// Получает тип реляции
        /// </summary>
        public RelationType RelationType {
            get {
                // A join always reports the Join relation type.
                return RelationType.Join;
            }
        }
    }
}
