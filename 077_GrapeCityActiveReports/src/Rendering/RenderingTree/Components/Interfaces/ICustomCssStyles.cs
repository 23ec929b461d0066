namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Interfaces
{
    public interface ICustomCssStyles
    {
        /// <summary>
        /// Extra CSS class names, returned together as a single string.
        /// </summary>
        string CustomCSSClasses { get; }
    }
}
