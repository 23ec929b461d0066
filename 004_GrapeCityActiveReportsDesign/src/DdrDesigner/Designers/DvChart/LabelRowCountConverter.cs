/*
 * Integer converter for label row counts that passes the bounds 1 and 10 to its integer converter
 * base.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    // for label rows: 1-10
    class LabelRowCountConverter : IntTypeConverter
    {
        public LabelRowCountConverter() : base(1, 10)
        { }
    }
}
