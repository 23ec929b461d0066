/*
 * Limits label angles to whole numbers from -90 through 90.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	class LabelAngleConverter : IntTypeConverter
	{
		public LabelAngleConverter() : base(-90, 90)
		{
		}
   }
}
