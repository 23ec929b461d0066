/*
 * Restricts typed label angles to whole numbers from -90 to 90 inclusive.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal class LabelAngleConverter : IntTypeConverter
    {
        public LabelAngleConverter()
            : base(-90, 90)
        {
        }
    }
}
