/*
 * Lists the four DTD attribute default keywords as internal values.
 */
namespace GrapeCity.ActiveReports.Win.DDWord
{
	internal enum AttributePresence
	{
		DEFAULT,
		FIXED,
		REQUIRED,
		IMPLIED
	}
}
