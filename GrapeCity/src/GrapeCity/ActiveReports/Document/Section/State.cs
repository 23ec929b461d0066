/*
 * Progress state: InProgress, which is 0 and the default, or Finished.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum State
{
	InProgress,
	Finished
}
