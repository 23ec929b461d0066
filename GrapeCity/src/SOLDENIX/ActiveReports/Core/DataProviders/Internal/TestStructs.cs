/*
 * Provides a string-backed provider. StringDbConnection hands out StringDbCommand instances bound
 * to itself, and executing one wraps the command text in a StringReader for StringDataReader, so
 * the text itself is the data. NameTypePair pairs a field name with its type.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	struct NameTypePair
	{
		private readonly string	field;
		private readonly Type	type;

		/// <summary>
		/// Both arguments must be non-null, otherwise ArgumentNullException is thrown.
		/// </summary>
		public NameTypePair( string field, Type type )
		{
			if( field == null )
				throw new ArgumentNullException( ResourceLookup.LookupString(22205) );

			if( type == null )
				throw new ArgumentNullException( ResourceLookup.LookupString(22187) );

			this.field	= field;
			this.type	= type;
		}

		public string Name => field;

        public Type Type => type;

		public override string ToString()
		{
			return Name + ResourceLookup.LookupString(22031) + Type + ResourceLookup.LookupString(22064);
		}

		public override bool Equals( object obj )
		{
			// Equality compares names only, through SameName; the type is not considered.
			return obj is NameTypePair? SameName( (NameTypePair)obj ): false;
		}

		public override int GetHashCode()
		{
			return Name.GetHashCode( ) + Type.GetHashCode( );
		}

		public bool SameName( NameTypePair cmp )
		{
			return cmp.Name == Name;
		}
	}

	sealed class StringDbCommand : TextDbCommand
	{
		/// <summary>
		/// Default commands start with empty text and no connection.
		/// </summary>
		public StringDbCommand():		this(""){}
		public StringDbCommand(string s):	this(s, null){}
		public StringDbCommand(string s, StringDbConnection c)
		{
			CommandText	= s;
			base.Connection	= c;
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
            return new StringDataReader(new StringReader(CommandText));
		}
	}

	sealed class StringDbConnection : TextDbConnection
	{

		protected override DbCommand CreateDbCommand()
		{
			return new StringDbCommand( string.Empty, this );
		}
	}
}
