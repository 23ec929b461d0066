/*
 * Kinds of change made to a pages collection: add, insert, remove or clear.
 */
namespace GrapeCity.ActiveReports.Core.Document
{
	internal enum PagesAction { Add, Insert, Remove, Clear }
}
