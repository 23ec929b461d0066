/*
 * Defines the exceptions the spreadsheet builder throws. Seven of them derive from
 * SpreadBuilderException, itself an ApplicationException, and carry [Serializable] with a
 * protected SerializationInfo constructor so they can be rebuilt on deserialization. The two
 * sheet-name exceptions derive from ArgumentException instead, so a handler for
 * SpreadBuilderException does not catch them.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.SpreadBuilder
{
   /// <summary>
   /// Common base; catching it handles every type here except the two ArgumentException-based
   /// sheet-name exceptions.
   /// </summary>
   [Serializable]
   public class SpreadBuilderException : ApplicationException
   {
      public SpreadBuilderException( string message, Exception innerException ) : base( message, innerException )
      {
      }

      public SpreadBuilderException( string message ) : base( message )
      {
      }

      /// <summary>
      /// Used by the serializer to rebuild the exception; each serializable subclass forwards its
      /// own such constructor here.
      /// </summary>
      protected SpreadBuilderException( SerializationInfo info, StreamingContext context ) : base( info, context )
      {
      }

      public SpreadBuilderException()
      {
      }
   }

   [Serializable]
   public class InvalidPasswordException : SpreadBuilderException
   {
      public InvalidPasswordException( string message ) : base( message )
      {
      }

      /// <summary>
      /// Chains to the message constructor with Resources.ExceptionDefaultInvalidPassword as the
      /// message.
      /// </summary>
      public InvalidPasswordException() : this( Resources.ExceptionDefaultInvalidPassword )
      {
      }

      protected InvalidPasswordException( SerializationInfo info, StreamingContext context ) : base( info, context )
      {
      }
   }

   [Serializable]
   public class ColumnCountOutOfRangeException : SpreadBuilderException
   {
      public ColumnCountOutOfRangeException( string message ) : base( message )
      {
      }

      /// <summary>
      /// Uses the same worksheet size limit message as RowCountOutOfRangeException.
      /// </summary>
      public ColumnCountOutOfRangeException() : this( Resources.ExceptionDefaultWorksheetSizeLimit )
      {
      }

      protected ColumnCountOutOfRangeException( SerializationInfo info, StreamingContext context ) : base( info, context )
      {
      }
   }

   [Serializable]
   public class RowCountOutOfRangeException : SpreadBuilderException
   {
      public RowCountOutOfRangeException( string message ) : base( message )
      {
      }

      public RowCountOutOfRangeException() : this( Resources.ExceptionDefaultWorksheetSizeLimit )
      {
      }

      protected RowCountOutOfRangeException( SerializationInfo info, StreamingContext context ) : base( info, context )
      {
      }
   }

   [Serializable]
   public class NoDDSheetsException : SpreadBuilderException
   {
       /// <summary>
       /// Always returns this fixed text, whatever message the base holds; the parameterless
       /// constructor passes none.
       /// </summary>
       public override string Message
       {
           get
           {
               return "There must be at least one sheet in the Workbook.Sheets collection.";
           }
       }

       public NoDDSheetsException()
      {
      }

      protected NoDDSheetsException( SerializationInfo info, StreamingContext context ) : base( info, context )
      {
      }
   }

   /// <summary>
   /// Has no parameterless constructor, so a message must always be supplied.
   /// </summary>
   [Serializable]
   public class VersionNotImplementedException : SpreadBuilderException
   {
      public VersionNotImplementedException( string message ) : base( message )
      { 
      }

      public VersionNotImplementedException( string message, Exception innerException ) : base( message, innerException )
      {
      }

      protected VersionNotImplementedException( SerializationInfo info, StreamingContext context )
            : base( info, context )
      {
      }

      /// <summary>
      /// Message returns the message passed to a constructor, as the base property does.
      /// </summary>
      public override string Message
      {
         get
         {
            return base.Message;
         }
      }
   }

   [Serializable]
   public class CompressionException : SpreadBuilderException
   {
      #region Constructors

      public CompressionException()
      {}

      public CompressionException(string sMessage) : base(sMessage)
      {}

      public CompressionException(string sMessage, Exception oInnerException) : base(sMessage, oInnerException)
      {}

      // This constructor deserializes a series of bytes for use with remoting.
      protected CompressionException( SerializationInfo info, StreamingContext context )
         : base( info, context )
      {}
      #endregion
   }
   
   /// <summary>
   /// Thrown by DDSheets.UpdateKey when the new name is already in use, compared ignoring case;
   /// unlike the SpreadBuilderException family it is not marked [Serializable].
   /// </summary>
   public class DDSheetNameAlreadyExistsException : ArgumentException 
   {
      public DDSheetNameAlreadyExistsException() : base("A sheet with the specified name already exists in the collection.") { }
   }

   /// <summary>
   /// Both constructors take the message from Resources.ExceptionInvalidSheetName; the first also
   /// records which parameter held the rejected name.
   /// </summary>
   public class InvalidDDSheetNameException : ArgumentException
   {
       public InvalidDDSheetNameException(string paramName) : base(Resources.ExceptionInvalidSheetName, paramName) { }
       public InvalidDDSheetNameException() : base(Resources.ExceptionInvalidSheetName) { }
   }
}
