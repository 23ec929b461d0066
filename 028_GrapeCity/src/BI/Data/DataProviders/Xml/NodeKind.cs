/*
 * Names three node kinds, numbered 1 to 3, so zero is no member.
 */
namespace GrapeCity.BI.Data.DataProviders.Xml
{
    internal enum NodeKind
    {
        ChildDataSet = 1,
        SingleValue,
        ArrayOfValues
    }
}
