/*
 * Emits CodeDom statements that rebuild a DbDataSource in generated designer code. A local named
 * datasource is constructed from the provider name, its ConnectionString, CommandTimeout, SQL and
 * CredentialsMode are assigned, and the local is then assigned to this.DataSource. Values of
 * derived types are handed to another serializer instead of being written here.
 */
using System.CodeDom;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Serializer
{
    public class CustomDbDataSourceSerializer : CodeDomSerializer
    {
        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            if (manager == null)
            {
                throw new System.ArgumentNullException("manager");
            }
            if (value == null)
            {
                throw new System.ArgumentNullException("value");
            }
            Data.DbDataSource dbDataSource = value as Data.DbDataSource;
            if (dbDataSource == null)
            {
                throw new System.ArgumentOutOfRangeException("value", "Value must be of type DbDataSource");
            }

            // This exact-type check is separate from the cast above. A subclass passes the cast
            // but is sent to the serializer the manager returns for valueType.BaseType.BaseType,
            // the grandparent of its runtime type.
            var valueType = value.GetType();
            if (valueType != typeof(Data.DbDataSource))
            {
                // We encountered an object derived from DbDataSource. We return the serializer of the base object
                // because we don't intend to serialize it
                var baseSerializer = manager.GetSerializer(valueType.BaseType.BaseType, typeof(CodeDomSerializer));
                return ((CodeDomSerializer)baseSerializer).Serialize(manager, value);
            }

            CodeStatementCollection statements = new CodeStatementCollection();

            // The local name is fixed, so every serialized data source declares a variable with
            // this same name.
            string name = "datasource";

            // create the variable declaration
            statements.Add(new CodeVariableDeclarationStatement(typeof(Data.DbDataSource), name,
                new CodeObjectCreateExpression(typeof(Data.DbDataSource), new CodePrimitiveExpression(dbDataSource.ProviderName))));
            // hook-up the properties
            statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(name), "ConnectionString"), new CodePrimitiveExpression(dbDataSource.ConnectionString)));
            statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(name), "CommandTimeout"), new CodePrimitiveExpression(dbDataSource.CommandTimeout)));
            statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(name), "SQL"), new CodePrimitiveExpression(dbDataSource.SQL)));
            // CredentialsMode is written as a field reference on the enum type, using the member
            // name from ToString, so the generated code holds an enum member access and not a
            // numeric literal.
            statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(name), "CredentialsMode"), new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(Data.CredentialsMode)), dbDataSource.CredentialsMode.ToString())));
            // associate the result with the actual component
            statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), "DataSource"), new CodeVariableReferenceExpression(name)));

            return statements;
        }
    }
}
