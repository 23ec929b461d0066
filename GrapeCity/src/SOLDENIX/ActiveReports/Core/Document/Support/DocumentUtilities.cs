/*
 * Declares an empty internal class with a private constructor.
 */
namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal class DocumentUtilities
	{
		private DocumentUtilities() { }
	}
}
