namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface ITreeItem
	{
		object Item { get; }
	}
}
