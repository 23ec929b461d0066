namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    using GrapeCity.ActiveReports.QueryDesigner.Implementation;
    using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
    using System;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// Представляет команду SELECT, а также получает или задает параметры команды
    /// </summary>
    internal class SelectQuery : QueryElement {

        /// <summary>
        /// SQL-выражение, которое не удалось разобрать
        /// </summary>
        private string unsupportedSql;

        /// <summary>
        /// Значение TOP
        /// </summary>
        private int top;

        /// <summary>
        /// Указан ли TOP
        /// </summary>
        private bool hasTop;

        /// <summary>
        /// Часть FROM
        /// </summary>
        private FromClause from;

        /// <summary>
        /// Часть GROUP BY
        /// </summary>
        private List<SqlExpression> groupBy;

        /// <summary>
        /// Часть ORDER BY
        /// </summary>
        private List<OrderByItem> orderBy;

        /// <summary>
        /// Часть WHERE
        /// </summary>
        private SqlExpression where;

        /// <summary>
        /// Часть HAVING
        /// </summary>
        private SqlExpression having;

        /// <summary>
        /// Возвращаемые столбцы
        /// </summary>
        private List<SelectColumn> columns;

        /// <summary>
        /// Признак SELECT DISTINCT
        /// </summary>
        private bool isDistinct;

        /// <summary>
        /// Initializes a new instance of the SelectQuery
        /// </summary>
        private SelectQuery() {
            // These four members are never null on a fresh query, so Format can read Columns.Count
            // without a null check.
            this.From = new FromClause();
            this.Columns = new List<SelectColumn>();
            this.GroupBy = new List<SqlExpression>();
            this.OrderBy = new List<OrderByItem>();
        }
        
        /// <summary>
        /// Initializes a new instance of the SelectQuery
        /// </summary>
        /// <param name="unsupportedSql">SQL-выражение, которое не может быть разобрано</param>
        private SelectQuery(string unsupportedSql) : 
                this() {
            // A non-empty string here makes IsSqlUnsupported true, and Format then returns it as
            // it is.
            this.UnsupportedSql = unsupportedSql;
        }
        
        /// <summary>
        /// Создает копию текущего объекта
        /// </summary>
        public SelectQuery Copy() {
            // The copy gets its own three lists, but the From object is still shared with the
            // original.
            return new SelectQuery(this.UnsupportedSql) {
                    IsDistinct = this.IsDistinct, 
                    Top = this.Top, 
                    HasTop = this.HasTop, 
                    From = this.From, 
                    Columns = new List<SelectColumn>(this.Columns), 
                    GroupBy = new List<SqlExpression>(this.GroupBy), 
                    OrderBy = new List<OrderByItem>(this.OrderBy), 
                    Where = this.Where, 
                    Having = this.Having};
        }
        
        /// <summary>
        /// Получает или задает SQL-выражение, которое не может быть проанализировано, и этот объект просто получает его от пользователя и сохраняет для последующего сохранения
        /// </summary>
        public string UnsupportedSql {
            get {
                return this.unsupportedSql;
            }
            private set {
                this.unsupportedSql = value;
            }
        }
        
        /// <summary>
        /// Указывает, содержит ли объект SQL-выражение, которое нельзя разобрать
        /// </summary>
        public bool IsSqlUnsupported {
            get {
                // Null and empty strings both count as parsed, so this is false for an empty
                // query.
                return !string.IsNullOrEmpty(this.UnsupportedSql);
            }
        }
        
        /// <summary>
        /// Получает или задает значение TOP, т. е. количество записей, возвращаемых запросом. Используется только при HasTop=true
        /// </summary>
        public int Top {
            get {
                return this.top;
            }
            set {
                // This value is written unchecked; it is only meaningful when HasTop is true.
                this.top = value;
            }
        }
        
        /// <summary>
        /// Получает или задает значение, указывающее, указан ли <see cref="Top"/>(TOP)
        /// </summary>
        public bool HasTop {
            get {
                return this.hasTop;
            }
            set {
                this.hasTop = value;
            }
        }
        
        /// <summary>
        /// Получает или задает часть запроса FROM, т.е. используемые таблицы (и их соединения)
        /// </summary>
        public FromClause From {
            get {
                return this.from;
            }
            set {
                this.from = value;
            }
        }
        
        /// <summary>
        /// Получает или задает часть запроса GROUP BY, т.е. группирующие выражения
        /// </summary>
        public List<SqlExpression> GroupBy {
            get {
                return this.groupBy;
            }
            set {
                this.groupBy = value;
            }
        }
        
        /// <summary>
        /// Получает или задает часть запроса ORDER BY, т. е. сортировку по столбцам
        /// </summary>
        public List<OrderByItem> OrderBy {
            get {
                return this.orderBy;
            }
            set {
                this.orderBy = value;
            }
        }
        
        /// <summary>
        /// Получает или задает часть запроса WHERE, т. е. выражение выбора строк
        /// </summary>
        public SqlExpression Where {
            get {
                return this.where;
            }
            set {
                this.where = value;
            }
        }
        
        /// <summary>
        /// Получает или задает часть запроса HAVING, т.е. выражение выбора строк группы
        /// </summary>
        public SqlExpression Having {
            get {
                return this.having;
            }
            set {
                this.having = value;
            }
        }
        
        /// <summary>
        /// Получает или задает, какие столбцы возвращает запрос
        /// </summary>
        public List<SelectColumn> Columns {
            get {
                return this.columns;
            }
            set {
                this.columns = value;
            }
        }
        
        /// <summary>
        /// Получает или задает, является ли SELECT DISTINCT, т. е. удаляет ли запрос строки-дубликаты из результата
        /// </summary>
        public bool IsDistinct {
            get {
                return this.isDistinct;
            }
            set {
                this.isDistinct = value;
            }
        }
        
        /// <summary>
        /// Получает тип реляции
        /// </summary>
        public RelationType RelationType {
            get {
                // A query always reports the Query relation type, whatever its content.
                return RelationType.Query;
            }
        }
        
        /// <summary>
        /// Разбирает SQL-выражение и создает соответствующий запрос; при ошибке разбора сохраняет выражение как неразбираемое
        /// </summary>
        /// <param name="sql">SQL-выражение для разбора</param>
        /// <param name="dialect">Синтаксис SQL-выражения (Access, Oracle, ...)</param>
        public static SelectQuery Parse(string sql, SqlDialect dialect) {
            // A null or empty string, and the literal ="" text, both produce an empty query rather
            // than being passed to the parser.
            if (string.IsNullOrEmpty(sql) || (sql == "=\"\"")) {
                return new SelectQuery();
            }
            // Any exception from lexing or building is caught, so Parse never throws on bad SQL
            // text.
            try {
                var lexer = new QueryParser(new SqlDialectAdapter(dialect));
                var statements = lexer.Parse(sql);
                return new QueryBuilder().BuildSelect(statements);
            }
            catch (Exception) {
                // The original text is kept so that Format can return it unchanged.
                return SelectQuery.UnsupportedSqlQuery(sql);
            }
        }
        
        /// <summary>
        /// Создает заглушку для неразбираемых SQL-выражений
        /// </summary>
        /// <param name="sql">Разбираемое SQL-выражение</param>
        public static SelectQuery UnsupportedSqlQuery(string sql) {
            return new SelectQuery(sql);
        }
        
        /// <summary>
        /// Возвращает отформатированное SQL-выражение запроса
        /// </summary>
        /// <param name="dialect">Синтаксис SQL-выражения (Access, Oracle, ...)</param>
        public string Format(SqlDialect dialect) {
            // Unparsed text takes priority over every other member, and the SQL is returned
            // exactly as it was entered.
            if ((this.IsSqlUnsupported && !string.IsNullOrEmpty(this.UnsupportedSql))) {
                return this.UnsupportedSql;
            }
            // Without a base table or at least one column there is nothing valid to render, so an
            // empty string comes back instead of partial SQL.
            if (((this.From == null) 
                        || ((this.From.BaseTable == null) 
                        || (this.Columns.Count == 0)))) {
                return string.Empty;
            }
            // A new renderer is created for each call, using the dialect that was passed in.
            SqlQueryRenderer formatter = new SqlQueryRenderer(dialect);
            return formatter.RenderSelect(this);
        }
    }
}
