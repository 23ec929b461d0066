/*
 * Pairs a column name, fixed at construction, with a data type that stays settable; the
 * one-argument constructor leaves the type null.
 */
using System;

namespace GrapeCity.ActiveReports.Core.DataProviders.Excel.Internal
{
	internal struct ColumnInfo
	{
		private readonly string _name;
		private Type _dataType;
		public readonly string Name
		{
			get { return _name; }
		}
		public Type DataType
		{
			readonly get { return _dataType; }
			set { _dataType = value; }
		}
		public ColumnInfo(string name)
		{
			_name = name;
			DataType = null;
		}

		public ColumnInfo(string name, Type dataType) : this(name)
		{
			DataType = dataType;
		}
	}
}
