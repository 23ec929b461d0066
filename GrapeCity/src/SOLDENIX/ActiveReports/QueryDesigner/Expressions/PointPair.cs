/*
 * Plain mutable value type that holds two integer coordinates, X and Y.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal struct PointPair
	{
        public int X;
		public int Y;
    }
}
