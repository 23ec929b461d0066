using System;
using System.CodeDom;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Serializer
{
	/// <summary>
	///		Serializes DbDataSource values; derived types are handed to the serializer of their base type.
	/// </summary>
	public class CustomDbDataSourceSerializer : CodeDomSerializer
	{
		/// <summary>
		/// Writes a DbDataSource as a local variable, its settings, and an assignment to
		/// this.DataSource. Throws for a null argument or a value that is not a DbDataSource.
		/// </summary>
		public override object Serialize( IDesignerSerializationManager manager, object value )
		{
			if( manager == null ) throw new ArgumentNullException( "manager" );
			if( value == null ) throw new ArgumentNullException( "value" );

			DbDataSource ds = value as DbDataSource;
			if( ds == null )
				throw new ArgumentOutOfRangeException( "value", "Value must be of type DbDataSource" );

			// For a type deriving directly from DbDataSource, BaseType.BaseType is the base class
			// of DbDataSource itself.
			if( value.GetType() != typeof(DbDataSource) )
			{
				// do not serialize custom derivatives of the DbDataSource (including DbDataSource<TDataRow>) here
				var baseSerializer = (CodeDomSerializer)manager.GetSerializer( value.GetType().BaseType.BaseType, typeof( CodeDomSerializer ) );
				return baseSerializer.Serialize( manager, value );
			}
			else
			{
				// Every setting is written even when it holds its default value, so the generated
				// code always sets all five properties.
				var statements = new CodeStatementCollection();

				// we declare variable strictly to the DbDataSource type, so it will comply with the field type in the DataSources
				// for a report compiled as in-memory assembly. Otherwise, it would find a property of a different type.
				// this serializer is applied only to the DbDataSource type, however if we write
				// var datasource = new DesignTimeDataSource(@"providerName");
				// then the property will be inferred as DesignTimeDataSource<DbDataRow>, which is incompatible.
				string variableName = "datasource";
				statements.Add( new CodeVariableDeclarationStatement( typeof(DbDataSource), variableName,
					new CodeObjectCreateExpression( typeof(DbDataSource),
						new CodePrimitiveExpression( ds.ProviderName ) ) ) );

				// set the corresponding properties
				statements.Add(
					new CodeAssignStatement(
						new CodePropertyReferenceExpression(
							new CodeVariableReferenceExpression( variableName ), "ConnectionString" ),
						new CodePrimitiveExpression( ds.ConnectionString ) ) );

				statements.Add(
					new CodeAssignStatement(
						new CodePropertyReferenceExpression(
							new CodeVariableReferenceExpression( variableName ), "CommandTimeout" ),
						new CodePrimitiveExpression( ds.CommandTimeout ) ) );

				statements.Add(
					new CodeAssignStatement(
						new CodePropertyReferenceExpression(
							new CodeVariableReferenceExpression( variableName ), "SQL" ),
						new CodePrimitiveExpression( ds.SQL ) ) );

				// Written as an enum field reference such as CredentialsMode.<member>, not as a
				// number.
				statements.Add(
					new CodeAssignStatement(
						new CodePropertyReferenceExpression(
							new CodeVariableReferenceExpression( variableName ), "CredentialsMode" ),
						new CodeFieldReferenceExpression(
							new CodeTypeReferenceExpression( typeof(CredentialsMode) ), ds.CredentialsMode.ToString() ) ) );

				// source the variable to the DataSource property of the report.
				statements.Add(
					new CodeAssignStatement(
						new CodePropertyReferenceExpression(
							new CodeThisReferenceExpression(), "DataSource"
						),
						new CodeVariableReferenceExpression( variableName )
					)
				);

				return statements;
			}
		}
	}
}
