namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// A renderer of report items: the common base of the graphics, image and text renderers that
	/// <see cref="IRenderersFactory"/> hands out.
	/// </summary>
	public interface IRenderer
	{
	}
}
