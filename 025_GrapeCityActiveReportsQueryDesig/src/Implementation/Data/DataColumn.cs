/*
 * Immutable pair of a column name and its data type, the type held as a string.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;

public struct DataColumn
{
    public readonly string Name;
    public readonly string DataType;

    public DataColumn(string name, string dataType)
    {
        Name = name;
        DataType = dataType;
    }
}
