/*
 * Plain DbParameter that stores every property in a backing field without validation or
 * conversion, so values come back exactly as set; TextDbCommand creates this type, and
 * XmlParameterCollection accepts only this type.
 */
using System;
using System.Data;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal class XmlDbParameter : DbParameter
    {
        /// <summary>
        /// Starts at the enum's zero value, DbType.AnsiString, until it is assigned.
        /// </summary>
        private DbType _dbType;
        private ParameterDirection _direction;
        private bool _isNullable;
        private string _parameterName;
        private string _sourceColumn;
        private object _value;
        private bool _SourceColumnNullMapping;
        /// <summary>
        /// Size is only stored; nothing here truncates Value to it.
        /// </summary>
        private int _size;

        /// <summary>
        /// Reset chooses DbType.String, which differs from the AnsiString a new parameter starts
        /// with.
        /// </summary>
        public override void ResetDbType()
        {
            DbType = DbType.String;
        }

        public override DbType DbType
        {
            get => _dbType;
            set => _dbType = value;
        }

        public override ParameterDirection Direction
        {
            get => _direction;
            set => _direction = value;
        }

        public override bool IsNullable
        {
            get => _isNullable;
            set => _isNullable = value;
        }

        public override string ParameterName
        {
            get => _parameterName;
            set => _parameterName = value;
        }

        public override string SourceColumn
        {
            get => _sourceColumn;
            set => _sourceColumn = value;
        }

        public override object Value
        {
            get => _value;
            set => _value = value;
        }

        public override bool SourceColumnNullMapping
        {
            get => _SourceColumnNullMapping;
            set => _SourceColumnNullMapping = value;
        }

        public override int Size
        {
            get => _size;
            set => _size = value;
        }
    }
}
