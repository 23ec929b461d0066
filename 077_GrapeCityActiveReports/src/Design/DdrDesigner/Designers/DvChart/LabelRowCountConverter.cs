/*
 * Restricts typed label row counts to whole numbers from 1 to 10 inclusive.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal class LabelRowCountConverter : IntTypeConverter
    {
        public LabelRowCountConverter()
            : base(1, 10)
        {
        }
    }
}
