/*
 * Pairs a string key with a field item, copying the item's caption into its own settable Caption
 * when constructed.
 */
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal class DictionaryItemWrapper
    {
        public string Key { get; set; } = string.Empty;
        public FieldItem Value { get; set; }

        public string Caption { get; set; }

        public DictionaryItemWrapper(string key, FieldItem value)
        {
            Key = key;
            Value = value;
            // Caption is read once here, so assigning Value later does not update it, and a null
            // value makes this line throw.
            Caption = Value.Caption;
        }
    }
}
