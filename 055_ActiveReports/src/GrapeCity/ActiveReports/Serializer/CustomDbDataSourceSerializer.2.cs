/*
 * Emits designer code for a DbDataSource. The code declares a local variable created with the
 * provider name and assigns its connection string, command timeout, SQL and credentials mode. It
 * then assigns that variable to this.DataSource. Subclasses of DbDataSource are not built here;
 * they go to the serializer registered for their type's grandparent.
 */
using System;
using System.CodeDom;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Serializer
{
    public class CustomDbDataSourceSerializer : CodeDomSerializer
	{
		public override object Serialize(IDesignerSerializationManager manager, object value)
		{
			if (manager == null) throw new ArgumentNullException(nameof(manager));
			if (value == null) throw new ArgumentNullException(nameof(value));

			// A null argument throws ArgumentNullException, and a value that is not a DbDataSource
			// throws ArgumentOutOfRangeException, before any code is built.
			if (value is not DbDataSource c)
				throw new ArgumentOutOfRangeException(nameof(value), "Value must be of type DbDataSource");

			if (value.GetType() != typeof(DbDataSource))
			{
				// Takes BaseType.BaseType of the actual type, two levels up the hierarchy; for a
				// direct subclass of DbDataSource this is DbDataSource's own base type.
				CodeDomSerializer baseSerializer = 
					(CodeDomSerializer)manager.GetSerializer(value.GetType().BaseType.BaseType, typeof(CodeDomSerializer));
				return baseSerializer.Serialize(manager, value);
			}

			CodeStatementCollection statements = new CodeStatementCollection();

			// The local name is fixed, so the output reads like: DbDataSource datasource = new
			// DbDataSource(provider); datasource.ConnectionString = ...; this.DataSource =
			// datasource.
			string dsName = "datasource";

			statements.Add(new CodeVariableDeclarationStatement(typeof(DbDataSource), dsName, new CodeObjectCreateExpression(typeof(DbDataSource), new CodePrimitiveExpression(c.ProviderName))));
			statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(dsName), nameof(DbDataSource.ConnectionString)), new CodePrimitiveExpression(c.ConnectionString)));
			statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(dsName), nameof(DbDataSource.CommandTimeout)), new CodePrimitiveExpression(c.CommandTimeout)));
			statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(dsName), nameof(DbDataSource.SQL)), new CodePrimitiveExpression(c.SQL)));
			// CredentialsMode is written as a field reference on the enum type, using the value's
			// name rather than its number.
			statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(dsName), nameof(DbDataSource.CredentialsMode)), new CodeFieldReferenceExpression( new CodeTypeReferenceExpression(typeof(CredentialsMode)), c.CredentialsMode.ToString())));
			
			statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), "DataSource"), new CodeVariableReferenceExpression(dsName)));

			return statements;
		}

	}
}
