/*
 * Supplies a field descriptor keyed by name and a minimal text provider in which the command text
 * is itself the data. TextConnection creates TextCommands bound to it, and executing one reads
 * CommandText through a StringReader into a TextDataReader.
 */
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using GrapeCity.BI.Data.DataProviders;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
  struct FieldDescriptor
  {
    readonly string fieldName;
    readonly Type dataType;
    public FieldDescriptor(string fieldName, Type dataType)
    {
      if (fieldName == null)
        throw new ArgumentNullException("fieldName");
      if (dataType == null)
        throw new ArgumentNullException("dataType");
      this.fieldName = fieldName;
      this.dataType = dataType;
    }
    public string FieldName { get { return this.fieldName; } }
    public Type DataType { get { return this.dataType; } }
    public override string ToString()
    {
      return FieldName + "(" + DataType.ToString() + ")";
    }
    /// <summary>
    /// Equality and hashing use FieldName only, so "Id(Int32)" and "Id(String)" compare equal and
    /// collide in a hash set.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is FieldDescriptor)
        return Equals((FieldDescriptor)obj);
      return false;
    }
    public override int GetHashCode()
    {
      return FieldName.GetHashCode();
    }
    public bool Equals(FieldDescriptor column)
    {
      return column.FieldName == FieldName;
    }
  }

  sealed class TextCommand : TextDbCommand
  {
    public TextCommand() : this("") { }
    public TextCommand(string commandText): this(commandText, null) { }
    /// <summary>
    /// Connection may be null, since execution reads only CommandText.
    /// </summary>
    public TextCommand(string commandText, TextConnection? connection)
    {
      this.CommandText = commandText;
      this.Connection = connection;
    }
    ///<inheritdoc/>
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => new TextDataReader(new StringReader(this.CommandText));
  }

  /// <summary>
  /// Every command it creates starts with empty text, so the data must be placed in CommandText
  /// before executing.
  /// </summary>
  sealed class TextConnection : TextDbConnection
  {
    ///<inheritdoc/>
    protected override DbCommand CreateDbCommand() => new TextCommand(string.Empty, this);
  }
}
