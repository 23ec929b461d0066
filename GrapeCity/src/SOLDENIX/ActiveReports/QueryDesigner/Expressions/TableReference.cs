/*
 * Names a table in a FROM or JOIN by the parts of its qualified name, plus an alias. SchemaName
 * and TableName read the first and last parts, and Name joins or splits the parts.
 */
using System;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal sealed class TableReference : IRelationInfo
	{
		/// <summary>
		/// Leaves QualifiedName null, so it must be set before SchemaName, TableName, Name or
		/// ToString are read.
		/// </summary>
		public TableReference()
		{
		}

		public TableReference(string[] qualifiedName, string alias)
		{
			if (qualifiedName == null)
				throw new ArgumentNullException(StringResolver.GetString(29120));
			if (qualifiedName.Length == 0)
				throw new ArgumentException(StringResolver.GetString(29089));
			QualifiedName = qualifiedName;
			Alias = alias;
		}

		public string[] QualifiedName { get; set; }

		/// <summary>
		/// Only multi-part names have a schema: [dbo, Orders] gives dbo and [Orders] gives null,
		/// and with three parts the first part is returned.
		/// </summary>
		public string SchemaName => QualifiedName.Length > 1 ? QualifiedName[0] : null;

		public string TableName => QualifiedName[QualifiedName.Length - 1];

		public string Name
		{
			get => string.Join(StringResolver.GetString(29040), QualifiedName);
			set
			{
				// Null or empty text throws; otherwise the text is split on '.', so dbo.Orders
				// becomes [dbo, Orders].
				if (string.IsNullOrEmpty(value))
					throw new ArgumentNullException(StringResolver.GetString(28997));
				QualifiedName = value.Split('.');
			}
		}

		public string Alias { get; set; }

		public RelationType RelationType => RelationType.Table;

		public override string ToString()
		{
			return Name;
		}
	}
}
