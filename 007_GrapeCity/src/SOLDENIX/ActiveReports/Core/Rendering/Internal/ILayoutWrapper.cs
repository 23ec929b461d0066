namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface ILayoutWrapper : ILayoutItem
	{
		ILayoutItem Content { get; }
	}
}
