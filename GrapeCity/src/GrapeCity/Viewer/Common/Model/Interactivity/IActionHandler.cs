/*
 * Declares two action entry points, a general IAction one and a separate drillthrough one, each
 * returning a bool.
 */
namespace GrapeCity.Viewer.Common.Model.Interactivity
{
	public interface IActionHandler
	{
		bool ProcessAction(IAction action);
		bool Drillthrough(DrillthroughAction action);
	}
}
