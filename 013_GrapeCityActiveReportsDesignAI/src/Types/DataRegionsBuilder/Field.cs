/*
 * Names one data field by its string name; the name is not checked.
 */
namespace GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder
{
    public sealed class Field
    {
        public string FieldName { get; set; }
    }
}
