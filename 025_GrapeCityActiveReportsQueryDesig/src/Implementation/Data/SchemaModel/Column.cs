/*
 * Describes one schema column by name, CLR type and primary-key flag, all fixed at construction; a
 * null name or type throws.
 */
using System;
using System.Diagnostics;
namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

/// <summary>
/// The debugger display adds ", IsPrimaryKey" only when the flag is set.
/// </summary>
[DebuggerDisplay("{Name}, DataType={DataType}{IsPrimaryKey ? \", IsPrimaryKey\" : \"\",nq}")]
public sealed class Column
{
    public Column(string name, Type dataType, bool isPrimaryKey)
    {
        if (name == null)
        {
            throw new ArgumentNullException("name");
        }
        if (dataType == null)
        {
            throw new ArgumentNullException("dataType");
        }
        DataType = dataType;
        Name = name;
        IsPrimaryKey = isPrimaryKey;
    }

    public string Name { get; private set; }

    public Type DataType { get; private set; }

    public bool IsPrimaryKey { get; private set; }
}
