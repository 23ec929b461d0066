/*
 * Parses and writes the CSV provider's connection string and supplies the ADO.NET connection,
 * command and factory types that give a CsvDataReader its input stream. The factory creates a
 * CsvDbConnection. Its commands build a CsvDataReader from the connection string and pass
 * OpenStream as the callback that turns a path into a stream. OpenStream first uses in-memory text
 * from LocateDataSource, then an http(s) download, then the connection's resource locator.
 * ColumnNames fills empty column names from source names or numbered "Column" defaults,
 * ColumnTypeExtensions maps declared column types to CLR types, and DataErrors builds a not-found
 * DataException.
 */
using System.Linq;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
   static internal  class ColumnNames
   {
      internal const string DefaultFieldName = "Column";
      /// <summary>
      /// Works in three passes. Non-empty explicit names are kept and recorded as used. Empty slots
      /// then take the source name at the same index if it is non-empty and unused. Remaining slots
      /// get a numbered name built from the source name, or from "Column" when that is empty.
      /// Example: sourceNames {"A","A",""} with no names gives "A", "A1" and "Column1".
      /// </summary>
      internal static string[] ResolveNames( string[] sourceNames , string[] names = null )
      {
        // With no explicit names, an all-null array of the source length is used, so every slot
        // goes through the source-name fallback and the result has sourceNames.Length entries;
        // otherwise the result has names.Length entries.
        names = ((names != null) && (names.Length != 0)) ? names : new string[ sourceNames.Length ];
        string[] result = new string[ names.Length ];
        var usedNames = new System.Collections.Generic.HashSet< string >();
        var unresolved = new System.Collections.Generic.HashSet< int >();

        System.Collections.Generic.Dictionary< string , int > counters;
        for ( int i = 0 ; i < names.Length ; i++)
        {
           string name = names[ i ];
           if ( !string.IsNullOrEmpty( name ) )
           {
              result[ i ] = name;
              usedNames.Add( name );
           }
        }

        for ( int i = 0 ; i < result.Length ; i++)
        {
           if ( string.IsNullOrEmpty( result[ i ] ) )
           {
              // An index beyond the source array counts as an empty source name.
              string sourceName = (sourceNames.Length > i) ? sourceNames[ i ] : string.Empty;
              // A source name that is already taken, either explicitly or by an earlier column, is
              // deferred so it is not copied a second time.
              if ( !string.IsNullOrEmpty( sourceName ) && !usedNames.Contains( sourceName ) )
              {
                 result[ i ] = sourceName;
                 usedNames.Add( sourceName );
              }
              else
              {
                 unresolved.Add( i );
              }
           }
        }

        // One counter table serves all deferred slots, so repeated bases keep counting: a second
        // "Column" slot gets "Column2" without retrying "Column1".
        counters = new System.Collections.Generic.Dictionary< string , int >();
        foreach ( int index in unresolved )
        {
           string sourceName = (sourceNames.Length > index) ? sourceNames[ index ] : string.Empty;
           string uniqueName = MakeUniqueName( string.IsNullOrEmpty( sourceName ) ? ColumnNames.DefaultFieldName : sourceName , usedNames , counters );
           result[ index ] = uniqueName;
           // Adding each generated name here lets MakeUniqueName skip it for later slots, because
           // MakeUniqueName does not record its result itself.
           usedNames.Add( uniqueName );
        }

        return result;
      }

      /// <summary>
      /// Appends an increasing number to the base, starting after the last number stored for that
      /// base and skipping candidates already in usedNames. Example: base "Column" with "Column1"
      /// in use and no counter yields "Column2" and stores 2.
      /// </summary>
      static private string MakeUniqueName( string baseName , System.Collections.Generic.HashSet< string > usedNames , System.Collections.Generic.Dictionary< string , int > counters )
      {
        int counter = counters.ContainsKey( baseName ) ? counters[ baseName ] : 0;
        string candidate;
        do
        {
           candidate = baseName + ++counter;
        }
        while ( usedNames.Contains( candidate ) );

        counters[ baseName ] = counter;
        return candidate;
      }

   }

}

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
   /// <summary>
   /// Keeps the last reader handed out, the timeout passed to HTTP loading, and the data source
   /// object once LocateDataSource has produced it.
   /// </summary>
   sealed internal  class CsvDbCommand : GrapeCity.BI.Data.DataProviders.TextProvidersBase.TextDbCommand, GrapeCity.BI.Data.DataProviders.IExDbCommand
   {
      const string DatareaderAlreadyOpenErrorMessage = "There is already an open DataReader associated with this Command which must be closed first";
      int commandTimeout ;
      GrapeCity.BI.Data.DataProviders.Csv.CsvDataReader dataReader ;
      object dataSource ;
      System.Func< object > locateDataSource ;
      public override int CommandTimeout
      {
         get
         {
            return commandTimeout ;
         }
         set
         {
            commandTimeout = value;
         }
      }

      public CsvDbCommand() : this( string.Empty )
      {
      }

      public CsvDbCommand( string commandText) : this( commandText , null )
      {
      }

      public CsvDbCommand( string commandText , CsvDbConnection connection )
      {
        CommandText = commandText;
        Connection = connection;
      }

      /// <summary>
      /// A command hands out one reader. A second call throws while the stored reader is still open.
      /// </summary>
      protected override System.Data.Common.DbDataReader ExecuteDbDataReader( System.Data.CommandBehavior behavior )
      {
        if ( dataReader != null && !dataReader.IsClosed )
        {
          throw new System.InvalidOperationException( CsvDbCommand.DatareaderAlreadyOpenErrorMessage );
        }
        // The reader gets the connection's string and OpenStream, so opening the stream is
        // deferred until the reader asks for a path.
        dataReader = new GrapeCity.BI.Data.DataProviders.Csv.CsvDataReader( Connection.ConnectionString , OpenStream );
        return dataReader;
      }

      /// <summary>
      /// Resolution order is a cached or located in-memory object first, then the path. A non-empty
      /// string becomes a UTF-8 MemoryStream, and any other non-null object throws
      /// NotSupportedException naming its type. An http(s) path is loaded with CommandTimeout,
      /// another path goes through the connection's resource locator, and a null stream throws
      /// InvalidOperationException.
      /// </summary>
      System.IO.Stream OpenStream( string path )
      {
        // nullData is used when no locator has been assigned.
        System.Func< object > locator = (LocateDataSource ?? nullData);
        System.Func< string , System.IO.Stream > resourceLocator;
        // The located object is stored in dataSource, so later calls reuse it without calling the
        // locator again. A located empty string reaches the throw below rather than the path
        // branch.
        if ( dataSource != null || (dataSource = locator( )) != null )
        {
           string text = dataSource as string;
           if ( !string.IsNullOrEmpty( text ) )
           {
              return new System.IO.MemoryStream( System.Text.Encoding.UTF8.GetBytes( text ) );
           }

           throw new System.NotSupportedException( string.Format( ResourceLookup.LookupString( 16745 ) , dataSource.GetType( ).Name ) );
        }

        if ( string.IsNullOrEmpty( path ) )
        {
           throw new System.InvalidOperationException( "Data source path is empty." );
        }

        // The locator comes only from a connection implementing IResourceLocatorEnabled, which
        // CsvDbConnection does.
        resourceLocator = (Connection as GrapeCity.BI.Data.DataProviders.IResourceLocatorEnabled)?.ResourceLocator;
        var source = new JsonDataSource2( path );
        System.IO.Stream stream = null;
        // HTTP URIs take precedence over the resource locator. Without a locator, a non-HTTP path
        // ends in the exception below.
        if ( IsHttpUri( source.bpjm ) )
        {
           stream = HttpStreamLoader.bdht( source , CommandTimeout );
        }
        else if ( resourceLocator != null )
        {
           stream = resourceLocator( path );
        }

        if ( stream == null )
        {
          throw new System.InvalidOperationException( "local file or URI is required to read from csv file" );
        }

        return stream;
      }

      bool IsHttpUri( System.Uri uri )
      {
        // This is a case-sensitive prefix test on the URI's original text, not a check of the
        // parsed scheme.
        return uri.OriginalString.StartsWith( System.Uri.UriSchemeHttp ) || uri.OriginalString.StartsWith( System.Uri.UriSchemeHttps );
      }

      public System.Func< object > LocateDataSource
      {
         get
         {
            return locateDataSource ;
         }
         set
         {
            locateDataSource = value;
         }
      }

      /// <summary>
      /// Reading this property calls the locator and stores its result in dataSource, which also
      /// primes OpenStream. It returns true only when no in-memory source is held. With no locator
      /// set, it reports on whatever dataSource already holds.
      /// </summary>
      public bool CanBeCached
      {
         get
         {
            if ( LocateDataSource != null )
            {
               dataSource = LocateDataSource( );
            }
            return dataSource == null ;
         }
      }

   }

}

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
   sealed internal  class CsvDbConnection : GrapeCity.BI.Data.DataProviders.TextProvidersBase.TextDbConnection, GrapeCity.BI.Data.DataProviders.IResourceLocatorEnabled
   {
        protected override System.Data.Common.DbCommand CreateDbCommand( )
        {
            // Each command is bound to this connection, so OpenStream can read the connection
            // string and the resource locator.
            return new CsvDbCommand( string.Empty , this );
        }
        System.Func< string , System.IO.Stream > resourceLocator ;
        [System.ObsoleteAttribute]
        public System.Func< string , System.IO.Stream > ResourceLocator
        {
            get
            {
            return resourceLocator ;
            }
            set
            {
            resourceLocator = value;
            }
        }

   }

}

namespace GrapeCity.BI.Data.DataProviders.Csv
{
    /// <summary>
    /// Public fields map one-to-one to connection-string keys. Defaults are UTF-8 encoding, an
    /// empty Columns list, zero and false. Parsing is lenient and never throws on bad input: parts
    /// without '=' and unknown keys are skipped.
    /// </summary>
    public class CsvConnectionString
   {
      public string Path ;
      [System.CLSCompliantAttribute( false )]
      public uint DataStartLine ;
      public string ColumnsSeparator ;
      public string RowsSeparator ;
      public System.Globalization.CultureInfo Locale ;
      public bool JoinRowsSeparators ;
      public bool JoinColumnsSeparators ;
      public string TextQualifier ;
      public bool HasHeaders ;
      public System.Text.Encoding Encoding = System.Text.Encoding.UTF8;
      public System.Collections.Generic.IList< CsvConnectionString.Column > Columns = new System.Collections.Generic.List< CsvConnectionString.Column >();

      public CsvConnectionString( string connectionString )
      {
         Parse( connectionString );
      }

      public CsvConnectionString()
      {
      }

      /// <summary>
      /// Keys are not unescaped and are matched case-sensitively in SetValue. Values are unescaped
      /// before they are stored.
      /// </summary>
      void Parse( string connectionString )
      {
        if ( string.IsNullOrEmpty( connectionString ) )
        {
          return;
        }

        foreach ( var part in from System.Text.RegularExpressions.Match match in SplitRegex.Matches( connectionString ) select match.Captures[ 0 ].ToString( ) )
        {
          if ( part == string.Empty )
          {
             continue;
          }

          // The part is split on the first '=' only, so the value keeps any further '='
          // characters.
          string[] keyValue = part.Split( CsvConnectionString.EqualsMark , 2 );
          if ( keyValue.Length != 2 )
          {
            continue;
          }

          SetValue( keyValue[ 0 ] , CsvConnectionString.Unescape( keyValue[ 1 ] , CsvConnectionString.EscapeMap ) );
        }
      }

      void SetValue( string key , string value )
      {
        switch ( key )
        {
         case CsvConnectionString.ConnectionStringKeys.Path :
          Path = value;
          break;
         case CsvConnectionString.ConnectionStringKeys.Encoding :
          try
          {
            // An unknown encoding name is ignored and the previous Encoding stays.
            Encoding = System.Text.Encoding.GetEncoding( value );
          }
          catch
          {
          }

          break;
         case CsvConnectionString.ConnectionStringKeys.DataStartLine :
          // TryParse writes 0 to the field on failure, so an invalid value resets DataStartLine
          // instead of keeping an earlier one; the boolean keys below likewise reset to false.
          uint.TryParse( value , out DataStartLine );
          break;
         case CsvConnectionString.ConnectionStringKeys.Columns :
          try
          {
            // Any failure while parsing the column list leaves an empty list instead of a partial
            // one.
            Columns = ParseColumns( value );
          }
          catch
          {
            Columns = new System.Collections.Generic.List< CsvConnectionString.Column>();
          }

          break;
         case CsvConnectionString.ConnectionStringKeys.ColumnsSeparator :
          ColumnsSeparator = value;
          break;
         case CsvConnectionString.ConnectionStringKeys.RowsSeparator :
          RowsSeparator = value;
          break;
         case CsvConnectionString.ConnectionStringKeys.Locale :
          try
          {
            // An empty or unknown culture name leaves Locale unchanged.
            Locale = ParseLocale( value );
          }
          catch
          {
          }

          break;
         case CsvConnectionString.ConnectionStringKeys.JoinRowsSeparators :
          bool.TryParse( value , out JoinRowsSeparators );
          break;
         case CsvConnectionString.ConnectionStringKeys.JoinColumnsSeparators :
          bool.TryParse( value , out JoinColumnsSeparators );
          break;
         case CsvConnectionString.ConnectionStringKeys.TextQualifier :
          TextQualifier = value;
          break;
         case CsvConnectionString.ConnectionStringKeys.HasHeaders :
          bool.TryParse( value , out HasHeaders );
          break;
        }
      }

      System.Globalization.CultureInfo ParseLocale( string locale )
      {
        if ( string.IsNullOrEmpty( locale ) )
        {
          throw new System.ArgumentException( "The locale parameter in the CSV connection string is empty." );
        }

        return System.Globalization.CultureInfo.GetCultureInfo( locale );
      }

      /// <summary>
      /// Splits on commas; a backslash makes the next character literal and is itself dropped, and
      /// a lone trailing backslash ends the scan. Example: "A\,B,C(Integer)" gives items "A,B" and
      /// "C(Integer)". The last item is always added, so an empty value yields one column with an
      /// empty name.
      /// </summary>
      System.Collections.Generic.List< CsvConnectionString.Column > ParseColumns( string columns )
      {
        var items = new System.Collections.Generic.List< string >();
        System.CharEnumerator enumerator = columns.GetEnumerator( );
        string current = string.Empty;
        while ( enumerator.MoveNext( ) )
        {
          if ( enumerator.Current == ',' )
          {
            items.Add( current );
            current = string.Empty;
          }
          else
          {
            if ( (enumerator.Current == '\\') && !enumerator.MoveNext( ) )
            {
              break;
            }
            current = current + enumerator.Current;
          }
        }

        items.Add( current );
        return items.Select( CsvConnectionString.Column.FromString ).ToList( );
      }

      /// <summary>
      /// Writes key=value; pairs in a fixed order, skipping values equal to their defaults and
      /// removing the final semicolon. Example: only Path "c:\a.csv" and HasHeaders true give
      /// "Path=c:\\a.csv;HasHeaders=True", which Parse reads back to the same values.
      /// </summary>
      public override string ToString()
      {
        var builder = new System.Text.StringBuilder();
        AppendValue( builder , CsvConnectionString.ConnectionStringKeys.Path , Path , null );
        AppendValue( builder , CsvConnectionString.ConnectionStringKeys.Encoding , (Encoding != null) ? Encoding.WebName : null , System.Text.Encoding.UTF8.WebName );
        AppendValue( builder , CsvConnectionString.ConnectionStringKeys.DataStartLine , DataStartLine.ToString( System.Globalization.CultureInfo.InvariantCulture ) , "0" );
        AppendValue( builder , CsvConnectionString.ConnectionStringKeys.Locale , (Locale != null) ? Locale.Name : null , null );
        AppendValue( builder , CsvConnectionString.ConnectionStringKeys.TextQualifier , TextQualifier , null );
        AppendValue( builder , CsvConnectionString.ConnectionStringKeys.ColumnsSeparator , ColumnsSeparator , null );
        AppendValue( builder , CsvConnectionString.ConnectionStringKeys.RowsSeparator , RowsSeparator , null );
        AppendValue( builder , CsvConnectionString.ConnectionStringKeys.Columns , (Columns != null) ? string.Join( "," , (from e in Columns select e.ToString( )).ToArray( ) ) : null , string.Empty );
        AppendValue( builder , CsvConnectionString.ConnectionStringKeys.JoinRowsSeparators , JoinRowsSeparators.ToString( ) , bool.FalseString );
        AppendValue( builder , CsvConnectionString.ConnectionStringKeys.JoinColumnsSeparators , JoinColumnsSeparators.ToString( ) , bool.FalseString );
        AppendValue( builder , CsvConnectionString.ConnectionStringKeys.HasHeaders , HasHeaders.ToString( ) , bool.FalseString );
        if ( builder.Length > 0 )
        {
          builder.Remove( builder.Length - 1 , 1 );
        }
        return builder.ToString();
      }

      void AppendValue( System.Text.StringBuilder builder , string key , string value , string defaultValue )
      {
        // Plain string equality: a null value is skipped when the default is null, and "0",
        // "False", "utf-8" or an empty column list are skipped as well.
        if ( value == defaultValue )
        {
          return;
        }

        builder.Append( key );
        builder.Append( CsvConnectionString.EqualsMark[ 0 ] );
        builder.Append( CsvConnectionString.Escape( value , CsvConnectionString.EscapeMap ) );
        builder.Append( ";" );
      }

      /// <summary>
      /// Maps each character to the escape of the first pair whose source equals that character;
      /// other characters are copied unchanged.
      /// </summary>
      static string Escape( string text , string[][] map )
      {
        if ( !map.Any( ) )
        {
          return text;
        }

        var builder = new System.Text.StringBuilder();
        string source = text;
        for ( int i = 0 ; i < source.Length ; i++)
        {
          char current = source[ i ];
          string character = current.ToString( System.Globalization.CultureInfo.InvariantCulture );
          string[] pair = map.FirstOrDefault( e => e[ 0 ] == character );
          builder.Append( (pair == null) ? character : pair[ 1 ] );
        }

        return builder.ToString();
      }

      /// <summary>
      /// Recursive: splits on the first pair's escape sequence, unescapes each piece with the rest
      /// of the map, then rejoins with the plain character. Because the backslash pair comes first,
      /// @"x\\n" becomes a literal backslash followed by n, while @"x\n" becomes a newline.
      /// </summary>
      static string Unescape( string text , string[][] map )
      {
        if ( !map.Any( ) )
        {
          return text;
        }

        var parts = text.Split( new string[]{ map.First( )[ 1 ] } , System.StringSplitOptions.None);
        for ( int i = 0 ; i < parts.Length ; i++)
        {
           parts[ i ] = CsvConnectionString.Unescape( parts[ i ] , map.Skip( 1 ).ToArray( ) );
        }

        return string.Join( map.First( )[ 0 ] , parts );
      }

      /// <summary>
      /// Each match is a run of characters other than ';' and backslash, backslash pairs, or "\;",
      /// so an escaped semicolon stays inside its part.
      /// </summary>
      static readonly System.Text.RegularExpressions.Regex SplitRegex = new System.Text.RegularExpressions.Regex( "(?:[^;\\\\]|\\\\[^;]|\\\\;)+" , System.Text.RegularExpressions.RegexOptions.Compiled );
      static char[] EqualsMark = new char[]{ '=' };
      /// <summary>
      /// The order of pairs matters to Unescape, which handles the doubled backslash before the
      /// others.
      /// </summary>
      static readonly string[][] EscapeMap = new string[][]{ new string[]{"\\" , @"\\"}, new string[]{";" , @"\;"}, new string[]{"=" , @"\="}, new string[]{"\n" , @"\n"
      }} ;
      /// <summary>
      /// A column descriptor written as "Name(Type[Width])" or "Name[Width]", for example
      /// "Price(Decimal[10])" or "Code[5]".
      /// </summary>
      public class Column
      {
         string name ;
         CsvConnectionString.ColumnType type ;
         int width ;
         public string Name
         {
            get
            {
               return name ;
            }
            set
            {
               name = value;
            }
         }

         public CsvConnectionString.ColumnType Type
         {
            get
            {
               return type ;
            }
            set
            {
               type = value;
            }
         }

         public int Width
         {
            get
            {
               return width ;
            }
            set
            {
               width = value;
            }
         }

         static private readonly System.Text.RegularExpressions.Regex ParsingExpression = new System.Text.RegularExpressions.Regex( ParsingExpressionStr , System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.ExplicitCapture | System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.CultureInvariant );
         static private readonly string[][] ColumnNameEscapeMap = new string[][]{ new string[]{"\\" , @"\\"}, new string[]{"[" , @"\["}, new string[]{"]" , @"\]"
         }, new string[]{ GrapeCity.ActiveReports.Core.DataProviders.Internal.ResourceLookup.LookupString( 17512 ) , GrapeCity.ActiveReports.Core.DataProviders.Internal.ResourceLookup.LookupString( 17457 ) }} ;
         /// <summary>
         /// Name runs up to an unescaped '(' or '['. An optional "(Type" and an optional "[digits]"
         /// follow, and the conditional requires a closing ')' only when the Type group took part.
         /// </summary>
         const string ParsingExpressionStr = @"^(?<Name>(?(?<=\\).|[^\(\[])+)?(\(\s*(?<Type>[\w]*)\s*)?(\[\s*(?<Width>[\d]+)\s*\])?\s*(?(Type)\))";

         static public CsvConnectionString.Column FromString( string str )
         {
            var column = new CsvConnectionString.Column();
            System.Text.RegularExpressions.Match match = CsvConnectionString.Column.ParsingExpression.Match( str );
            // If the match fails, the column keeps a null name, type String and width 0.
            if ( match.Success )
            {
               column.Name = CsvConnectionString.Unescape( match.Groups[ "Name" ].Value , CsvConnectionString.Column.ColumnNameEscapeMap );
               string typeText = match.Groups[ "Type" ].Value;
               if ( !string.IsNullOrEmpty( typeText ) )
               {
                  CsvConnectionString.ColumnType parsedType;
                  int number;
                  // Numeric text is rejected because Enum.TryParse would accept numbers, so "(3)"
                  // becomes String rather than Integer. Unknown names also become String, and
                  // names are matched case-insensitively.
                  if ( int.TryParse( typeText , out number ) || !System.Enum.TryParse< CsvConnectionString.ColumnType>( typeText , true , out parsedType ) )
                  {
                     column.Type = CsvConnectionString.ColumnType.String;
                  }
                  else
                  {
                     column.Type = parsedType;
                  }
               }

               string widthText = match.Groups[ "Width" ].Value;
               int parsedWidth = 0;
               if ( !string.IsNullOrEmpty( widthText ) )
               {
                 // Digits that overflow int make TryParse return 0, so the width stays 0.
                 int.TryParse( widthText , out parsedWidth );
               }

               column.Width = parsedWidth;
            }

            return column;
         }

         /// <summary>
         /// The type is written only when it is not String, and the width then goes inside the
         /// parentheses; otherwise the width appears alone in brackets. Example: Decimal with width
         /// 10 gives "Price(Decimal[10])", and String with width 5 gives "Code[5]".
         /// </summary>
         public override string ToString()
         {
            string widthText = Width != 0 ? string.Format( "[{0}]" , Width ) : string.Empty;
            string suffix = Type != 0 ? string.Format( "({0}{1})" , Type , widthText ) : widthText;
            return CsvConnectionString.Escape( Name ?? string.Empty , CsvConnectionString.Column.ColumnNameEscapeMap ) + suffix;
         }

      }

      /// <summary>
      /// String is 0, the default value, which Column.ToString leaves out.
      /// </summary>
      public enum ColumnType : int
      {
         String = 0,
         Boolean = 1,
         DateTime = 2,
         Integer = 3,
         Float = 4,
         Decimal = 5,
         Double = 6,
         Long = 7,
      }

      static private class ConnectionStringKeys
      {
         public const string Path = "Path";
         public const string Encoding = "Encoding";
         public const string DataStartLine = "DataStartLine";
         public const string Columns = "Columns";
         public const string ColumnsSeparator = "ColumnsSeparator";
         public const string RowsSeparator = "RowsSeparator";
         public const string Locale = "Locale";
         public const string JoinRowsSeparators = "JoinRowsSeparators";
         public const string JoinColumnsSeparators = "JoinColumnsSeparators";
         public const string TextQualifier = "TextQualifier";
         public const string HasHeaders = "HasHeaders";
      }

   }

}

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
   static internal  class ColumnTypeExtensions
   {
      /// <summary>
      /// Any value not listed, including undefined numbers cast to the enum, maps to string.
      /// </summary>
      static internal  System.Type ToClrType( this GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.ColumnType type )
      {
      switch (type)
      {
         case GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.ColumnType.Boolean :
            return typeof( bool );
         case GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.ColumnType.DateTime :
            return typeof( System.DateTime );
         case GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.ColumnType.Float :
            return typeof( float );
         case GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.ColumnType.Integer :
            return typeof( int );
         case GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.ColumnType.Long :
            return typeof( long );
         case GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.ColumnType.Decimal :
            return typeof( decimal );
         case GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.ColumnType.Double :
            return typeof( double );
         case GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.ColumnType.String :
            return typeof( string );
        default :
            return typeof( string );
      }
      }

   }

}

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
    internal  class DataErrors
   {

      /// <summary>
      /// The code name and the resource are added to Data under keys taken from the resource
      /// lookup, so callers can read them without parsing the message.
      /// </summary>
      public static System.Data.DataException CreateNotFoundException( string resource )
      {
        var exception = new System.Data.DataException(GrapeCity.ActiveReports.Core.DataProviders.Resources.LocalizedText02);
        exception.Data.Add( ResourceLookup.LookupString( 18026 ) , DataErrors.ErrorCodes.DataNotFound.ToString( ) );
        exception.Data.Add( ResourceLookup.LookupString( 17951 ) , resource );
        return exception;
      }

      public enum ErrorCodes : int
      {
         DataNotFound = 0,
      }

   }

}

namespace GrapeCity.BI.Data.DataProviders.Csv
{
    /// <summary>
    /// The private constructor leaves Instance as the only object. Only CreateConnection is
    /// overridden, so the factory's other create methods keep the base class behavior.
    /// </summary>
    public sealed class CsvDataProviderFactory : System.Data.Common.DbProviderFactory
   {
      CsvDataProviderFactory()
      {
      }

      public override System.Data.Common.DbConnection CreateConnection()
      {
         return new GrapeCity.ActiveReports.Core.DataProviders.Internal.CsvDbConnection();
      }

      static public CsvDataProviderFactory Instance{ get; } = new CsvDataProviderFactory();
   }

}
