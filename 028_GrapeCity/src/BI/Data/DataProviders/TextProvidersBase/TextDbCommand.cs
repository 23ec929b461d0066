/*
 * Base DbCommand for text providers that holds the command text, the command type and an
 * XmlParameterCollection; readers come from subclasses, since ExecuteDbDataReader is not
 * overridden here.
 */
using System;
using GrapeCity.ActiveReports.Core.DataProviders.Adapters;
using System.Data.Common;
using System.Data;

namespace GrapeCity.BI.Data.DataProviders.TextProvidersBase
{
	public abstract class TextDbCommand : DbCommand
	{
		/// <summary>
		/// Default delegate returns null for any input string; subclasses can replace it.
		/// </summary>
		protected Func<string, object> nullData = s => null;

		public TextDbCommand()
		{
			// New commands default to CommandType.Text.
			CommandType = CommandType.Text;
        }

		protected override DbParameterCollection DbParameterCollection { get; } = new XmlParameterCollection();

		public override object ExecuteScalar()
		{
			throw new NotImplementedException();
		}

		private string _commandText = string.Empty;

        public override void Prepare()
        {
            throw new NotImplementedException();
        }

        #region Members of DbCommand

		/// <summary>
		/// Null is stored as an empty string, so the getter never returns null.
		/// </summary>
		public override string CommandText { get => _commandText; set => _commandText = value ?? string.Empty; }

		/// <summary>
		/// Always reads 0, and assignments are ignored.
		/// </summary>
		public override int CommandTimeout { get => 0; set { } }

		public override CommandType CommandType { get; set; }

		protected override DbConnection DbConnection { get; set; }

		protected override DbTransaction DbTransaction {  get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

		public override UpdateRowSource UpdatedRowSource { get; set; }

		protected override DbParameter CreateDbParameter()
		{
            // Returns XmlDbParameter, so parameters made through CreateParameter pass the cast in
            // XmlParameterCollection.Add.
            return new XmlDbParameter();
        }

		public override int ExecuteNonQuery()
		{
			throw new NotSupportedException();
		}

		public override void Cancel()
        {
            
        }

		public override bool DesignTimeVisible { get; set; }

        #endregion
    }
}
