namespace GrapeCity.Viewer.Common.Model.Interactivity
{
	// Written for the build: declared nowhere in the tree. An interactive action (bookmark, hyperlink,
	// drill-through, apply parameters) that action handlers process; it carries no members of its own.
	public interface IAction
	{
	}
}
