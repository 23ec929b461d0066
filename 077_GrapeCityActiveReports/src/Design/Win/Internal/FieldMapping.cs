/*
 * Carries the source field name for one mapping.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class FieldMapping
	{
		#region Fields

		internal string SourceFieldName;

		#endregion
	}
}
