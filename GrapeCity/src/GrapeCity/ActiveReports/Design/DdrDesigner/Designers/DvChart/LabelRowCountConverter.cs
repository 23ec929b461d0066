/*
 * Limits label row counts to whole numbers from 1 through 10.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	class LabelRowCountConverter : IntTypeConverter
   {
		public LabelRowCountConverter() : base(1,10)
		{
		}
	}
}
