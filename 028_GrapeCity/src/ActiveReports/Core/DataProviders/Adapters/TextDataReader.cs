using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GrapeCity.BI.Data.DataProviders.DataProviders;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
  /// <summary>
  /// Reads the text of a testing command as a table. The first line names the fields, separated
  /// by commas, each as Name or Name(Type) with a System type name (string when none is given);
  /// each further non-empty line is one record of comma-separated values in the invariant
  /// culture. An empty value is null.
  /// </summary>
  sealed class TextDataReader : TextDbDataReader
  {
    readonly TextReader reader;
    readonly FieldDescriptor[] fields;
    object[] current;

    public TextDataReader(TextReader reader)
    {
      this.reader = reader ?? throw new ArgumentNullException(nameof(reader));
      var header = reader.ReadLine();
      fields = string.IsNullOrWhiteSpace(header)
        ? new FieldDescriptor[0]
        : header.Split(',').Select(ParseField).ToArray();
    }

    static FieldDescriptor ParseField(string text)
    {
      text = text.Trim();
      var open = text.IndexOf('(');
      if (open < 0 || !text.EndsWith(")"))
        return new FieldDescriptor(text, typeof(string));
      var typeName = text.Substring(open + 1, text.Length - open - 2).Trim();
      var type = Type.GetType(typeName) ?? Type.GetType("System." + typeName);
      if (type == null)
        throw new ArgumentException("Unknown type " + typeName + " of field " + text.Substring(0, open).Trim());
      return new FieldDescriptor(text.Substring(0, open).Trim(), type);
    }

    public override bool Read()
    {
      string line;
      do
      {
        line = reader.ReadLine();
        if (line == null)
        {
          current = null;
          return false;
        }
      } while (line.Trim().Length == 0);
      var values = line.Split(',');
      current = new object[fields.Length];
      for (var i = 0; i < fields.Length; i++)
      {
        var value = i < values.Length ? values[i].Trim() : string.Empty;
        current[i] = value.Length == 0
          ? DBNull.Value
          : Convert.ChangeType(value, fields[i].DataType, CultureInfo.InvariantCulture);
      }
      return true;
    }

    public override int FieldCount => fields.Length;

    public override string GetName(int ordinal) => fields[ordinal].FieldName;

    public override Type GetFieldType(int ordinal) => fields[ordinal].DataType;

    public override int GetOrdinal(string name)
    {
      for (var i = 0; i < fields.Length; i++)
        if (string.Equals(fields[i].FieldName, name, StringComparison.OrdinalIgnoreCase))
          return i;
      throw new IndexOutOfRangeException(name);
    }

    public override object GetValue(int ordinal)
    {
      if (current == null)
        throw new InvalidOperationException("No current record.");
      return current[ordinal];
    }

    public override bool IsDBNull(int ordinal) => GetValue(ordinal) == DBNull.Value;

    public override void Close() => reader.Dispose();
  }
}
