namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    using GrapeCity.ActiveReports.QueryDesigner.Implementation;
    using System;
    
    
    /// <summary>
    /// Представляет имя объекта базы данных (таблица, представление, функция)
    /// </summary>
    internal sealed class TableReference : QueryElement {
        
        /// <summary>
        /// Имя. Часть, разделенная точкой
        /// </summary>
        private string[] qualifiedName;
        
        /// <summary>
        /// Псеводним (переименование)
        /// </summary>
        private string alias;
        
        /// <summary>
        /// Инициализирует новый экземпляр класса TableReference
        /// </summary>
        public TableReference() {
        }
        
        /// <summary>
        /// Инициализирует новый экземпляр класса TableReference
        /// </summary>
        /// <param name="qualifiedName">Имя, составленное из имени схемы и имя таблицы</param>
        /// <param name="alias">Псевдоним таблицу</param>
        public TableReference(string[] qualifiedName, string alias) {
            // This constructor rejects null and empty names, because SchemaName and TableName
            // index into the array.
            if ((qualifiedName == null)) {
                throw new System.ArgumentNullException("qualifiedName");
            }
            if ((qualifiedName.Length == 0)) {
                // The parameterless constructor leaves the name null, so SchemaName, TableName and
                // Name fail until a name is set.
                throw new System.ArgumentException("qualifiedName is empty");
            }
            this.QualifiedName = qualifiedName;
            this.Alias = alias;
        }
        
        /// <summary>
        /// Получает или задает полное имя таблицы
        /// </summary>
        public string[] QualifiedName {
            get {
                return this.qualifiedName;
            }
            set {
                this.qualifiedName = value;
            }
        }
        
        /// <summary>
        /// Возвращает первую часть составного имени, например «northwind_user» в «northwind_user.customers»; null, если имя состоит из одной части
        /// </summary>
        public string SchemaName {
            get {
                // A name with one part has no schema. For a.b.c this returns a, the first part,
                // and not b.
                if ((this.QualifiedName.Length <= 1)) {
                    return null;
                }
                return this.QualifiedName[0];
            }
        }
        
        /// <summary>
        /// Возвращает название таблицы, например, «customers» в названии «myserver.northwind_user.customers»
        /// </summary>
        public string TableName {
            get {
                // The last part is the table name, e.g. c for a.b.c.
                return this.QualifiedName[(this.QualifiedName.Length - 1)];
            }
        }
        
        /// <summary>
        /// Получает или задает полное имя таблицы
        /// </summary>
        public string Name {
            get {
                return string.Join(".", this.QualifiedName);
            }
            set {
                // An empty value is rejected with ArgumentNullException, the same exception used
                // for null.
                if (string.IsNullOrEmpty(value)) {
                    throw new System.ArgumentNullException("value");
                }
                // The value is split on every dot without regard for quoting, so a bracketed name
                // that contains a dot becomes extra parts.
                this.QualifiedName = value.Split(new char[] {
                            '.'});
            }
        }
        
        /// <summary>
        /// Получает или задает псевдоним (переименование) таблицы
        /// </summary>
        public string Alias {
            get {
                return this.alias;
            }
            set {
                this.alias = value;
            }
        }
        
        /// <summary>
        /// Получает тип реляции
        /// </summary>
        public RelationType RelationType {
            get {
                return RelationType.Table;
            }
        }
        
        /// <summary>
        /// Возвращает квалифицированное имя таблицы
        /// </summary>
        public override string ToString() {
            return this.Name;
        }
    }
}
